/*
 * Builds a pivot grid demo in the Office Black theme. Rows run from All Countries to three
 * countries, each with seven regions. Columns run from All Customers to four degree columns and a
 * Total. Random values fill the region cells and are rolled up into the country and All Countries
 * rows. Total and All Customers are virtual columns, so their values are computed on request in
 * the CellValueNeeded handler.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Controls;
using System.ComponentModel;


namespace RalleLio.Silverlight.Examples.Grid
{
	[Category("RalleLio.Silverlight.Examples")]
	public partial class ThemeOfficeBlack : UserControl
	{
		#region Constructors

		public ThemeOfficeBlack()
		{
			InitializeComponent();

			HierarchyItem allCountriesItem = this.pivotGrid1.RowsHierarchy.Items.Add("All Countries");
            HierarchyItem country = allCountriesItem.Items.Add("USA"); 
            country.DataTemplate = this.itemDataTemplate; 
            country.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/usa.png", UriKind.Relative));
			country.Items.Add("California");
			country.Items.Add("Oregon");
			country.Items.Add("Washington");
			country.Items.Add("Idaho");
			country.Items.Add("Arizona");
			country.Items.Add("Montana");
			country.Items.Add("Alaska");

			HierarchyItem country2 = allCountriesItem.Items.Add("Canada");
			country2.DataTemplate = this.itemDataTemplate;
			country2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/canada.png", UriKind.Relative));
			country2.Items.Add("Ontario");
			country2.Items.Add("Quebec");
			country2.Items.Add("Nova Scotia");
			country2.Items.Add("Manitoba");
			country2.Items.Add("British Columbia");
			country2.Items.Add("Saskatchewan");
			country2.Items.Add("Alberta");

			HierarchyItem country3 = allCountriesItem.Items.Add("Mexico");
			country3.DataTemplate = this.itemDataTemplate;
			country3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/mexico.png", UriKind.Relative));
			country3.Items.Add("Baja California");
			country3.Items.Add("Distrito Federal");
			country3.Items.Add("San Luis Potosí");
			country3.Items.Add("Guanajuato");
			country3.Items.Add("Nuevo León");
			country3.Items.Add("Tamaulipas");
			country3.Items.Add("Sonora");

			// The Total column must stay fifth (index 4), because later code reaches it as
			// Items[4].
			HierarchyItem allCustomersItem = this.pivotGrid1.ColumnsHierarchy.Items.Add("All Customers");			
			allCustomersItem.Items.Add("Graduate degree");
			allCustomersItem.Items.Add("Bachelors degree");
			allCustomersItem.Items.Add("Associate degree");
			allCustomersItem.Items.Add("High School diploma");
			HierarchyItem totalItem = allCustomersItem.Items.Add("Total");

			this.pivotGrid1.RowsHierarchy.CompactStyleRenderingEnabled = true;
			this.pivotGrid1.RowsHierarchy.ExpandAllItems();
			this.pivotGrid1.ColumnsHierarchy.ExpandAllItems();
			this.pivotGrid1.ColumnsHierarchy.AutoResize(AutoResizeMode.FIT_ALL);
			this.pivotGrid1.RowsHierarchy.SetColumnWidth(0, 131);

			totalItem.Width = 100;

			Random r = new Random();
			// Fills only leaf cells, one per region and degree, with whole numbers from 100 to
			// 1999, since the upper bound of Next is exclusive. The inner loop stops at Total,
			// which is virtual and gets no stored value.
			for (int i = 0; i < allCountriesItem.Items.Count; i++)
			{
				HierarchyItem child = allCountriesItem.Items[i];
				foreach (HierarchyItem cityItem in child.Items)
				{
					foreach (HierarchyItem colItem in this.pivotGrid1.ColumnsHierarchy.Items[0].Items)
					{
						if (colItem.Text == "Total")
						{
							break;
						}

						double val = r.Next(100, 2000);
						this.pivotGrid1.CellsArea.SetCellValue(cityItem, colItem, val);
					}
				}
			}

			// Rolls up each degree column but not Total. After this, every country row holds the
			// sum of its seven regions, and All Countries holds the sum of the three countries.
			foreach (HierarchyItem customerDegree in allCustomersItem.Items)
			{
				if (customerDegree.Text == "Total")
				{
					break;
				}
				
				RollupData(customerDegree, this.pivotGrid1.RowsHierarchy.Items[0]);
			}

			// Sets a currency template for ordinary cells. Total rows and columns get a separate
			// total template.
			this.pivotGrid1.CellsArea.DefaultCellDataTemplate = this.currencyCellDataTemplate;
			allCountriesItem.CellDataTemplate = this.currencyCellTotalDataTemplate;
			foreach (HierarchyItem templateChild in allCountriesItem.Items)
			{
				templateChild.CellDataTemplate = this.currencyCellTotalDataTemplate;
			}
			allCustomersItem.CellDataTemplate = this.currencyCellTotalDataTemplate;
			allCustomersItem.Items[4].CellDataTemplate = this.currencyCellTotalDataTemplate;

			// Virtual cells hold no stored data, so their values come from
			// pivotGrid1_CellValueNeeded, which is attached just below.
			allCustomersItem.CellDataSource = GridCellDataSource.Virtual;
			allCustomersItem.Items[4].CellDataSource = GridCellDataSource.Virtual;

			this.pivotGrid1.CellValueNeeded += new DataGrid.CellValueNeededEventHandler(pivotGrid1_CellValueNeeded);

			Style officeBlackHierarchyItemElementStyle = (Style)this.Resources["OfficeBlackHierarchyItemElementStyle"];
			Style officeBlackScrollBarStyle = (Style)this.Resources["OfficeBlackScrollBarStyle"];

			this.pivotGrid1.RowsHierarchy.HierarchyItemDefaultStyle = officeBlackHierarchyItemElementStyle;
			this.pivotGrid1.ColumnsHierarchy.HierarchyItemDefaultStyle = officeBlackHierarchyItemElementStyle;

			this.pivotGrid1.VerticalScrollBarStyle = officeBlackScrollBarStyle;
			this.pivotGrid1.HorizontalScrollBarStyle = officeBlackScrollBarStyle;

			this.pivotGrid1.Refresh();

			this.pivotGrid1.ColumnsHierarchy.AutoStretchColumns = true;
		}

		/// <summary>
		/// Supplies values for the two virtual columns and leaves every other column unchanged.
		/// </summary>
		private void pivotGrid1_CellValueNeeded(object sender, CellValueNeededEventArgs args)
		{
			if (args.ColumnItem.Text == "Total")
			{
				double total = 0;

				// Adds up the siblings that come before Total, which are the four degree columns.
				// For example, 100, 200, 300 and 400 give 1000. Only double values are counted, so
				// empty cells are skipped.
				foreach (HierarchyItem secondLevelChild in args.ColumnItem.ParentItem.Items)
				{
					if (secondLevelChild == args.ColumnItem)
					{
						break;
					}

					object cellValue = this.pivotGrid1.CellsArea.GetCellValue(args.RowItem, secondLevelChild);
					if (cellValue != null && cellValue.GetType() == typeof(double))
					{
						total += (double)cellValue;
					}
				}

				args.CellValue = total;
			}
			else if (args.ColumnItem.Text == "All Customers")
			{
				// All Customers shows the same value as the row's Total column, which is Items[4].
				args.CellValue = this.pivotGrid1.CellsArea.GetCellValue(
					args.RowItem, args.ColumnItem.Items[4]);
			}
		}

		/// <summary>
		/// Works depth first: a child row that has its own children is summed before its value is
		/// added. Every leaf row must already hold a double for this column, because each value is
		/// cast without a check.
		/// </summary>
		private void RollupData(HierarchyItem columnItem, HierarchyItem rowItem)
		{
			double sum = 0;

			foreach (HierarchyItem childRowItem in rowItem.Items)
			{
				if (childRowItem.Items.Count > 0)
				{
					RollupData(columnItem, childRowItem);
				}

				sum += (double)this.pivotGrid1.CellsArea.GetCellValue(childRowItem, columnItem);
			}

			this.pivotGrid1.CellsArea.SetCellValue(rowItem, columnItem, sum);
		}

		#endregion
	}
}
