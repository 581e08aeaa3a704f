/*
 * Builds a pivot-grid demo in the constructor: a country and region row tree and a degree column
 * tree ending in Total. Each region-by-degree cell gets a random amount, then RollupData sums
 * regions into countries and countries into All Countries. The Total and All Customers columns
 * store nothing; pivotGrid1_CellValueNeeded computes their cells on demand from the degree cells.
 * Templates, styles and a Refresh come last.
 */
namespace RalleLio.Silverlight.Examples.Grid
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using RalleLio.Silverlight.Controls;

    /// <summary>
    /// A UserControl that demonstrates how the DataGrid control can be styled to look like
    /// a Microsoft Office (Silver theme) application.
    /// </summary>
    [System.ComponentModel.Category("RalleLio.Silverlight.Examples")]
    public partial class ThemeOfficeSilver : UserControl
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ThemeOfficeSilver" />
        /// </summary>
        public ThemeOfficeSilver()
        {
            // Must run first, because it creates pivotGrid1 and the data templates the following
            // lines use.
            InitializeComponent();

            // Row tree: All Countries on top, three countries beneath it and seven regions under
            // each; only the countries get the item template and a flag image.
            HierarchyItem all = ((Hierarchy)pivotGrid1.RowsHierarchy).Items.Add("All Countries");
            HierarchyItem usa = all.Items.Add("USA");
            usa.DataTemplate = itemDataTemplate;
            usa.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/usa.png", UriKind.Relative));
            usa.Items.Add("California");
            usa.Items.Add("Oregon");
            usa.Items.Add("Washington");
            usa.Items.Add("Idaho");
            usa.Items.Add("Arizona");
            usa.Items.Add("Montana");
            usa.Items.Add("Alaska");
            HierarchyItem canada = all.Items.Add("Canada");
            canada.DataTemplate = itemDataTemplate;
            canada.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/canada.png", UriKind.Relative));
            canada.Items.Add("Ontario");
            canada.Items.Add("Quebec");
            canada.Items.Add("Nova Scotia");
            canada.Items.Add("Manitoba");
            canada.Items.Add("British Columbia");
            canada.Items.Add("Saskatchewan");
            canada.Items.Add("Alberta");
            HierarchyItem mexico = all.Items.Add("Mexico");
            mexico.DataTemplate = itemDataTemplate;
            mexico.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/mexico.png", UriKind.Relative));
            mexico.Items.Add("Baja California");
            mexico.Items.Add("Distrito Federal");
            mexico.Items.Add("San Luis Potosí");
            mexico.Items.Add("Guanajuato");
            mexico.Items.Add("Nuevo León");
            mexico.Items.Add("Tamaulipas");
            mexico.Items.Add("Sonora");

            // Column tree: four degree columns followed by Total, which must stay last because the
            // fill, the rollup and the Total sum all stop when they reach it.
            HierarchyItem allCustomers = ((Hierarchy)pivotGrid1.ColumnsHierarchy).Items.Add("All Customers");
            allCustomers.Items.Add("Graduate degree");
            allCustomers.Items.Add("Bachelors degree");
            allCustomers.Items.Add("Associate degree");
            allCustomers.Items.Add("High School diploma");
            HierarchyItem total = allCustomers.Items.Add("Total");

            pivotGrid1.RowsHierarchy.CompactStyleRenderingEnabled = true;

            ((Hierarchy)pivotGrid1.RowsHierarchy).ExpandAllItems();
            ((Hierarchy)pivotGrid1.ColumnsHierarchy).ExpandAllItems();
            ((Hierarchy)pivotGrid1.ColumnsHierarchy).AutoResize(AutoResizeMode.FIT_ALL);

            ((Hierarchy)pivotGrid1.RowsHierarchy).SetColumnWidth(0, 131);
            // Runs after the auto-resize above, so this fixed width replaces the one it gave
            // Total.
            total.Width = 100;

            // Fills only leaf cells: each region and each degree column before Total gets a whole
            // amount from 100 to 1999, since Next excludes its upper bound.
            Random rnd = new Random();
            for (int i = 0; i < all.Items.Count; i++)
            {
                HierarchyItem countryItem = all.Items[i];
                foreach (HierarchyItem cityItem in countryItem.Items)
                {
                    foreach (HierarchyItem schoolDegreeItem in ((Hierarchy)pivotGrid1.ColumnsHierarchy).Items[0].Items)
                    {
                        if (schoolDegreeItem.Text == "Total")
                        {
                            break;
                        }
                        else
                        {
                            double value = rnd.Next(100, 2000);

                            pivotGrid1.CellsArea.SetCellValue(cityItem, schoolDegreeItem, value);
                        }
                    }
                }
            }

            // Starting the rollup. Calculate the totals buy cities.
            foreach (HierarchyItem schoolDegreeItem in allCustomers.Items)
            {
                // Total is skipped, as in the fill, because its column is computed on demand.
                if (schoolDegreeItem.Text == "Total")
                {
                    break;
                }
                else
                {
                    // Items[0] is All Countries. The recursion first sums each country's regions
                    // into that country's cell, then sums the countries: seven regions of 100 give
                    // a country 700, and three such countries give 2100.
                    RollupData(schoolDegreeItem, ((Hierarchy)pivotGrid1.RowsHierarchy).Items[0]);
                }
            }

            // Region cells use the default currency template, while the All Countries row and each
            // country row get the total template.
            pivotGrid1.CellsArea.DefaultCellDataTemplate = currencyCellDataTemplate;
            all.CellDataTemplate = currencyCellTotalDataTemplate;
            foreach (HierarchyItem countryItem in all.Items)
            {
                countryItem.CellDataTemplate = currencyCellTotalDataTemplate;
            }

            allCustomers.CellDataTemplate = currencyCellTotalDataTemplate;
            allCustomers.Items[4].CellDataTemplate = currencyCellTotalDataTemplate;
            // Items[4] is Total. Both columns are Virtual, so pivotGrid1_CellValueNeeded answers
            // their cells: for Total it sums the row's degree cells, and for All Customers it
            // returns that Total; 500+700+300+1000 gives 2500 in both.
            allCustomers.CellDataSource = GridCellDataSource.Virtual;
            allCustomers.Items[4].CellDataSource = GridCellDataSource.Virtual;

            pivotGrid1.CellValueNeeded +=new DataGrid.CellValueNeededEventHandler(pivotGrid1_CellValueNeeded);

            // Apply style.
            Style hierarchyItemStyle = (Style)this.Resources["OfficeSilverHierarchyItemElementStyle"];
            // One scroll bar style is applied to both the vertical and the horizontal bar.
            Style horizontalScrollBarStyle = (Style)this.Resources["OfficeSilverScrollBarStyle"];
            pivotGrid1.RowsHierarchy.HierarchyItemDefaultStyle = hierarchyItemStyle;
            pivotGrid1.ColumnsHierarchy.HierarchyItemDefaultStyle = hierarchyItemStyle;
            pivotGrid1.VerticalScrollBarStyle = horizontalScrollBarStyle;
            pivotGrid1.HorizontalScrollBarStyle = horizontalScrollBarStyle;
            pivotGrid1.Refresh();
            pivotGrid1.ColumnsHierarchy.AutoStretchColumns = true;

        }
    }
}
