using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Xunit;

namespace RalleLio.Tests
{
    using DataGrid = RalleLio.Silverlight.Controls.DataGrid;

    public class Sale
    {
        public string Region { get; set; }
        public int Year { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>The pivot grid through its public API, as a page's code uses it.</summary>
    public class DataGridTests
    {
        readonly DataGrid grid = new DataGrid { Width = 600, Height = 400 };

        static List<Sale> Sales()
        {
            return new List<Sale>
            {
                new Sale { Region = "East", Year = 2020, Amount = 10 },
                new Sale { Region = "East", Year = 2020, Amount = 30 },
                new Sale { Region = "West", Year = 2020, Amount = 5 },
                new Sale { Region = "East", Year = 2021, Amount = 7 },
            };
        }

        static HierarchyItem Item(Hierarchy hierarchy, string text)
        {
            return hierarchy.GetChildItemsRecursive().First(i => i.Text == text);
        }

        // binds the sales with Region in the rows, Year in the columns and Amount by the function
        void BindPivot(PivotFieldFunction function)
        {
            grid.BoundPivotRows.Add(new BoundField("Region", "Region"));
            grid.BoundPivotColumns.Add(new BoundField("Year", "Year"));
            grid.BoundPivotValues.Add(new BoundValueField("Amount", "Amount", function));
            grid.PivotRowsTotalsEnabled = true;
            grid.ItemsSource = Sales();
            PageHost.Show(grid);
        }

        [Fact]
        public void DataBoundPivotAggregatesByTheFieldsFunctionWithTotalsAndDrillThrough()
        {
            BindPivot(PivotFieldFunction.Sum);
            Assert.Equal(GridBindingState.BoundPivot, grid.BindingState);
            HierarchyItem east = Item(grid.RowsHierarchy, "East"), total = Item(grid.RowsHierarchy, "Grand Total");
            HierarchyItem amount2020 = Item(grid.ColumnsHierarchy, "2020").SummaryItems[0];
            Assert.Equal(40.0, grid.CellsArea.GetCellValue(east, amount2020));
            Assert.Equal(45.0, grid.CellsArea.GetCellValue(total, amount2020));
            Assert.Equal(new[] { 0, 1 }, grid.DrillThroughPivotCell(east, amount2020));

            foreach (var pair in new[] { Tuple.Create(PivotFieldFunction.Count, 2.0), Tuple.Create(PivotFieldFunction.Average, 20.0),
                Tuple.Create(PivotFieldFunction.Min, 10.0), Tuple.Create(PivotFieldFunction.Max, 30.0) })
            {
                grid.BoundPivotValues.Clear();
                grid.BoundPivotValues.Add(new BoundValueField("Amount", "Amount", pair.Item1));
                grid.DataBind();
                Assert.Equal(pair.Item2, Convert.ToDouble(grid.CellsArea.GetCellValue(Item(grid.RowsHierarchy, "East"), Item(grid.ColumnsHierarchy, "2020").SummaryItems[0])));
            }
        }

        [Fact]
        public void HierarchiesByCodeExpandCollapseAndHoldCellValues()
        {
            HierarchyItem all = grid.RowsHierarchy.Items.Add("All");
            HierarchyItem usa = all.Items.Add("USA");
            HierarchyItem canada = all.Items.Add("Canada");
            HierarchyItem year = grid.ColumnsHierarchy.Items.Add("2020");
            grid.CellsArea.SetCellValue(usa, year, 5.0);
            var events = new List<string>();
            grid.HierarchyItemExpanded += (s, e) => events.Add("expanded " + e.HierarchyItem.Text);
            grid.HierarchyItemCollapsed += (s, e) => events.Add("collapsed " + e.HierarchyItem.Text);
            PageHost.Show(grid);

            all.Expand();
            grid.Refresh();
            Assert.Equal(new[] { 0.0, 23.0 }, new[] { usa.Y, canada.Y });
            Assert.Equal(46, grid.RowsHierarchy.Height);
            all.Collapse();
            grid.Refresh();
            Assert.Equal(23, grid.RowsHierarchy.Height);
            Assert.Equal(new[] { "expanded All", "collapsed All" }, events);
            Assert.Equal(5.0, grid.CellsArea.GetCellValue(usa, year));
            Assert.Equal(all, usa.ParentItem);
        }
    
        // rows A, B, C with the values 2, 3, 1 in the column "Amount"
        HierarchyItem ThreeRows(out HierarchyItem[] rows)
        {
            HierarchyItem column = grid.ColumnsHierarchy.Items.Add("Amount");
            rows = new[] { "A", "B", "C" }.Select(t => grid.RowsHierarchy.Items.Add(t)).ToArray();
            double[] values = { 2, 3, 1 };
            for (int i = 0; i < 3; i++)
                grid.CellsArea.SetCellValue(rows[i], column, values[i]);
            PageHost.Show(grid);
            return column;
        }

        string[] RowsTopDown(HierarchyItem[] rows)
        {
            grid.Refresh();
            return rows.OrderBy(r => r.Y).Select(r => r.Text).ToArray();
        }

        [Fact]
        public void SortingByAColumnOrdersTheRowsAndRemovingItRestoresThem()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            grid.SortBy(column, false);
            Assert.Equal(new[] { "C", "A", "B" }, RowsTopDown(rows));
            grid.SortBy(column, true);
            Assert.Equal(new[] { "B", "A", "C" }, RowsTopDown(rows));
            Assert.True(grid.IsRowsSortOrderDESC);
            grid.RemoveValueSort(column);
            Assert.Equal(new[] { "A", "B", "C" }, RowsTopDown(rows));
            Assert.Null(grid.SortColumnItem);
        }

        [Fact]
        public void TheFilterWindowHidesTheRowsOfTheValuesUncheckedInItsList()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            column.AllowFiltering = true;
            FilterValuesLoadedEventArgs loaded = null;
            grid.FilterValuesLoaded += (s, e) => loaded = e;
            grid.Refresh();
            Plugin.Pump();
            HierarchyItemElement header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            Plugin.MouseMove(Plugin.CenterOf(header));
            header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            Plugin.Click(Ui.Named<ToggleButton>(header, "FilterButton"));

            Assert.NotNull(loaded);
            Assert.Equal(Visibility.Visible, Ui.Named<Window>(grid, "filteringWindow").Visibility);
            CheckedListBoxItem three = Ui.Named<CheckedListBox>(grid, "filterCheckedListBox").Items.Cast<CheckedListBoxItem>().First(i => i.Text == "3");
            three.IsChecked = false;
            Plugin.Click(Ui.Named<Button>(grid, "btnFilterWindowOk"));
            grid.Refresh();
            Assert.Equal(new[] { false, true, false }, rows.Select(r => r.Filtered));
        }
    
        [Fact]
        public void EditingACellRaisesItsEventsCommitsTheEditorsValueAndCancelKeepsTheOldOne()
        {
            var sales = Sales();
            grid.BoundFields.Add(new BoundField("Region", "Region"));
            grid.BoundFields.Add(new BoundField("Amount", "Amount")
            {
                CellEditTemplate = (DataTemplate)System.Windows.Markup.XamlReader.Load(
                    "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><TextBox Text='{Binding Amount, Mode=TwoWay}' /></DataTemplate>"),
                CellEditorActivationFlags = EditorActivationFlags.PROGRAMMATIC,
                CellEditorDeActivationFlags = EditorActivationFlags.PROGRAMMATIC,
            });
            grid.ItemsSource = sales;
            PageHost.Show(grid);
            grid.Refresh();
            HierarchyItem row = grid.RowsHierarchy.Items[0], amount = grid.ColumnsHierarchy.Items[1];
            Assert.Equal(10.0, grid.CellsArea.GetCellValue(row, amount));
            var events = new List<string>();
            grid.CellEditorActivated += (s, e) => events.Add("activated");
            grid.CellValidating += (s, e) => events.Add("validating");
            grid.CellValidated += (s, e) => events.Add("validated");
            grid.CellEndEdit += (s, e) => events.Add("end");
            grid.CellEditorDeActivated += (s, e) => events.Add("deactivated");

            grid.ShowEditor(row, amount);
            Plugin.Pump();
            System.Windows.Controls.TextBox editor = Ui.Find<System.Windows.Controls.TextBox>(grid, t => t.DataContext == sales[0]);
            Assert.Equal("10", editor.Text);
            editor.Text = "12";
            grid.CloseEditor(false);
            Assert.Equal(12.0, sales[0].Amount);
            Assert.Equal(new[] { "activated", "validating", "validated", "end", "deactivated" }, events);

            grid.ShowEditor(row, amount);
            Plugin.Pump();
            Ui.Find<System.Windows.Controls.TextBox>(grid, t => t.DataContext == sales[0]).Text = "99";
            grid.CloseEditor(true);
            Assert.Equal(12.0, sales[0].Amount);
        }
    
        [Fact]
        public void TheDemosThreeGridPagesOpenWithTheirHierarchiesAndTotals()
        {
            foreach (string page in new[] { "ThemeOfficeBlack", "ThemeOfficeBlue", "ThemeOfficeSilver" })
            {
                int exitCode;
                string output = LauncherProcess.Run("IntegratedDemo.dll", out exitCode, "select ExampleList " + page, "tick 200");
                Assert.Equal(0, exitCode);
                string shown = output.Substring(output.IndexOf("> tick", StringComparison.Ordinal));
                Assert.Contains("DataGrid 'pivotGrid1'", shown);
                foreach (string header in new[] { "All Countries", "California", "Sonora", "All Customers", "Total" })
                    Assert.Contains("HierarchyItemElement \"" + header + "\"", shown);
                Assert.Contains("TextBlock \"Mexico\"", shown);
                Assert.Contains("GridCellElement", shown);
            }
        }
    }

    public class DataGridDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.DataGrid.VisualStudio.Design");

        [Fact]
        public void TheGridAndThePivotDesignGetTheirInitializersAndTheirPartsStayOffTheToolbox()
        {
            Assert.Equal(new[] { "DataGrid", "DataGridGroupsHeader" }, table.AttributedTypes
                .Where(t => table.GetCustomAttributes(t).OfType<FeatureAttribute>().Any(f => f.FeatureProviderType.Name == "DataGridControlInitializer")).Select(t => t.Name).OrderBy(n => n));
            Assert.False(table.GetCustomAttributes(typeof(GridCellElement)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            Assert.False(table.GetCustomAttributes(typeof(HierarchyItemElement)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);

            DataGrid grid = DesignHost.Drop<DataGrid>(table);
            Assert.Equal(new[] { 200.0, 200.0 }, new[] { grid.Width, grid.Height });
            DataGridPivotDesign design = DesignHost.Drop<DataGridPivotDesign>(table);
            Assert.Equal(new[] { 250.0, 250.0 }, new[] { design.Width, design.Height });
        }
    }
}
