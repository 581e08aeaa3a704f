using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Controls;

namespace RalleLio.Silverlight.Examples.Grid
{
    /// <summary>
    /// This example shows how to change the appearance of the control with the theme office blue.
    /// </summary>
    [CategoryAttribute("RalleLio.Silverlight.Examples")]
    public partial class ThemeOfficeBlue : UserControl
    {
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public ThemeOfficeBlue()
        {
            // The pivot grid and the data templates used below come from the XAML, so
            // InitializeComponent must run first.
            InitializeComponent();

            // Creates the rows headers by adding items into the rows hierarchy
            HierarchyItem topItem1 = this.pivotGrid1.RowsHierarchy.Items.Add("All Countries");
            HierarchyItem bottomItem1 = topItem1.Items.Add("USA");
            bottomItem1.DataTemplate = itemDataTemplate;
            bottomItem1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/usa.png", UriKind.Relative));


            bottomItem1.Items.Add("California");
            bottomItem1.Items.Add("Oregon");
            bottomItem1.Items.Add("Washington");
            bottomItem1.Items.Add("Idaho");
            bottomItem1.Items.Add("Arizona");
            bottomItem1.Items.Add("Montana");
            bottomItem1.Items.Add("Alaska");

            HierarchyItem bottomItem2 = topItem1.Items.Add("Canada");
            bottomItem2.DataTemplate = itemDataTemplate;
            bottomItem2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/canada.png", UriKind.Relative));
            

            bottomItem2.Items.Add("Ontario");
            bottomItem2.Items.Add("Quebec");
            bottomItem2.Items.Add("Nova Scotia");
            bottomItem2.Items.Add("Manitoba");
            bottomItem2.Items.Add("British Columbia");
            bottomItem2.Items.Add("Saskatchewan");
            bottomItem2.Items.Add("Alberta");

            HierarchyItem bottomItem3 = topItem1.Items.Add("Mexico");
            bottomItem3.DataTemplate = itemDataTemplate;
            bottomItem3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/mexico.png", UriKind.Relative));
            
            bottomItem3.Items.Add("Baja California");
            bottomItem3.Items.Add("Distrito Federal");
            bottomItem3.Items.Add("San Luis Potosí");
            bottomItem3.Items.Add("Guanajuato");
            bottomItem3.Items.Add("Nuevo León");
            bottomItem3.Items.Add("Tamaulipas");
            bottomItem3.Items.Add("Sonora");

            // Creates the columns headers by adding items into the columns hierarchy
            
            HierarchyItem topItem3 = this.pivotGrid1.ColumnsHierarchy.Items.Add("All Customers");
            topItem3.Items.Add("Graduate degree");
            topItem3.Items.Add("Bachelors degree");
            topItem3.Items.Add("Associate degree");
            topItem3.Items.Add("High School diploma");
            

            // new column where total values should be spawned
            HierarchyItem topItem4 = topItem3.Items.Add("Total");
            

            // Compacting
            this.pivotGrid1.RowsHierarchy.CompactStyleRenderingEnabled = true;
            

            // expand all items - if not expanded, the data won't appear
            ((Hierarchy)pivotGrid1.RowsHierarchy).ExpandAllItems();
            ((Hierarchy)pivotGrid1.ColumnsHierarchy).ExpandAllItems();
            ((Hierarchy)pivotGrid1.ColumnsHierarchy).AutoResize(AutoResizeMode.FIT_ALL);
            ((Hierarchy)pivotGrid1.RowsHierarchy).SetColumnWidth(0, 131);
            // The Total width is set after the auto-resize so that the auto-resize does not
            // override it.
            topItem4.Width = 100;
            // populate the table with cells with random values
            // used for the initial demo only
            Random rand = new Random();
            // Only the state and province leaves get random values; country and All Countries rows
            // are filled by RollupData.
            for (int i = 0; i < topItem1.Items.Count; i++)
            {
                HierarchyItem ri = topItem1.Items[i];
                foreach (HierarchyItem item in ri.Items)
                {
                    foreach (HierarchyItem cs in ((Hierarchy)pivotGrid1.ColumnsHierarchy).Items[0].Items)
                    {
                        // Total is computed on demand in CellValueNeeded, so no stored value is
                        // written for it.
                        if (cs.Text == "Total")
                            break;

                        // Next(100, 2000) gives whole numbers from 100 to 1999, stored as double
                        // so the rollup casts work.
                        double d = rand.Next(100, 2000);
                        pivotGrid1.CellsArea.SetCellValue(item, cs, d);
                    }
                }
            }

            // roll up cells
            foreach (HierarchyItem csi in topItem3.Items)
            {
                if (csi.Text == "Total")
                    break;

                // Starting at All Countries, the recursion sums provinces into each country and
                // countries into the top row.
                RollupData(csi, ((Hierarchy)(pivotGrid1.RowsHierarchy)).Items[0]);
            }

            // set cells data templates
            pivotGrid1.CellsArea.DefaultCellDataTemplate = currencyCellDataTemplate; ;
            topItem1.CellDataTemplate = currencyCellTotalDataTemplate;
            foreach (HierarchyItem item in topItem1.Items)
            {
                item.CellDataTemplate = currencyCellTotalDataTemplate;

            }

            // demonstrate cell data source
            topItem3.CellDataTemplate = currencyCellTotalDataTemplate;

            // last column and last row in the hierarchy
            topItem3.Items[4].CellDataTemplate = currencyCellTotalDataTemplate;
            topItem3.CellDataSource = GridCellDataSource.Virtual;
            // With a Custom data source these cells are filled by CellValueNeeded instead of
            // stored values.
            topItem3.Items[4].CellDataSource = GridCellDataSource.Virtual;

            pivotGrid1.CellValueNeeded += new DataGrid.CellValueNeededEventHandler(pivotGrid1_CellValueNeeded);

            // apply the office blue styles
            Style itemStyle = (Style)this.Resources["OfficeBlueHierarchyItemElementStyle"];
            Style scrollBarStyle = (Style)this.Resources["OfficeBlueScrollBarStyle"];
            ((Hierarchy)pivotGrid1.RowsHierarchy).HierarchyItemDefaultStyle = itemStyle;
            ((Hierarchy)pivotGrid1.ColumnsHierarchy).HierarchyItemDefaultStyle = itemStyle;
            pivotGrid1.VerticalScrollBarStyle = scrollBarStyle;
            pivotGrid1.HorizontalScrollBarStyle = scrollBarStyle;
            pivotGrid1.Refresh();
            pivotGrid1.ColumnsHierarchy.AutoStretchColumns = true;
		}

        /// <summary>
        /// Occurs when the value of a cell is needed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Contains information about the event.</param>
        void pivotGrid1_CellValueNeeded(object sender, CellValueNeededEventArgs args)
        {
            // for each row in the column total you have to sum all cells in that row
            if (args.ColumnItem.Text == "Total")
            {
                // rollup cells manually
                double amount = 0;
                // Sums the sibling columns to the left of Total; for example 500 + 700 + 300 + 200
                // gives 1700.
                foreach (HierarchyItem item in args.ColumnItem.ParentItem.Items)
                {
                    if (item == args.ColumnItem)
                        break;

                    object cellValue = pivotGrid1.CellsArea.GetCellValue(args.RowItem, item);
                    // Only double values are added, so an empty cell counts as zero.
                    if (cellValue != null && cellValue.GetType() == typeof(double))
                    {
                        amount += (double)cellValue;
                    }
                }
                args.CellValue = amount;
            }
            else if (args.ColumnItem.Text == "All Customers")
            {
                // All Customers shows the same value as its fifth child, the Total column.
                args.CellValue = pivotGrid1.CellsArea.GetCellValue(args.RowItem, args.ColumnItem.Items[4]);
            }
        }

        /// <summary>
        /// Rolls up the data in the grid.
        /// </summary>
        /// <param name="columnItem">The column item.</param>
        /// <param name="rowItem">The row item.</param>
        private void RollupData(HierarchyItem columnItem, HierarchyItem rowItem)
        {
            double amount = 0;
            foreach (HierarchyItem item in rowItem.Items)
            {
                if (item.Items.Count > 0)
                {
                    RollupData(columnItem, item);
                }
                // The child is rolled up first when it has children, so its value is already set
                // here; a missing value would make this cast throw.
                amount += (double)pivotGrid1.CellsArea.GetCellValue(item, columnItem);
            }
            pivotGrid1.CellsArea.SetCellValue(rowItem, columnItem, amount);
        }

	}
}
