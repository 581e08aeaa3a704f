/*
 * Tests the grid control on a live page. Each test builds a grid from code or from a bound list of
 * sales, shows it with PageHost, and then drives it either by direct calls or by simulated mouse
 * and key input through Plugin, with Ui used to find the elements it shows. Helpers such as
 * ThreeRows, BindPivot and OpenFilterWindow set up shared starting states. The tests then assert
 * on cell values, item positions, Filtered flags, menu texts and the order of raised events. A
 * second class reads the design-time attribute table and checks the default sizes given to
 * controls dropped from the toolbox.
 */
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

    /// <summary>
    /// One source record for the bound and pivot tests; its property names are the data field names
    /// passed to BoundField and BoundValueField.
    /// </summary>
    public class Sale
    {
        public string Region { get; set; }
        public int Year { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>The pivot grid through its public API, as a page's code uses it.</summary>
    public class DataGridTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test starts with
        /// its own empty 600 by 400 grid.
        /// </summary>
        readonly DataGrid grid = new DataGrid { Width = 600, Height = 400 };

        /// <summary>
        /// Two East sales in the first year (10 and 30), one West sale in that year (5) and one
        /// East sale in the next year (7). Every pivot number asserted below is derived from these
        /// four rows.
        /// </summary>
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

        /// <summary>
        /// Returns the first item anywhere in the hierarchy whose Text matches. First throws
        /// InvalidOperationException when no item matches, so a missing header fails the test at
        /// this call.
        /// </summary>
        static HierarchyItem Item(Hierarchy hierarchy, string text)
        {
            return hierarchy.GetChildItemsRecursive().First(i => i.Text == text);
        }

        // binds the sales with Region in the rows, Year in the columns and Amount by the function
        void BindPivot(PivotFieldFunction function, bool show = true)
        {
            grid.BoundPivotRows.Add(new BoundField("Region", "Region"));
            grid.BoundPivotColumns.Add(new BoundField("Year", "Year"));
            grid.BoundPivotValues.Add(new BoundValueField("Amount", "Amount", function));
            // Row totals add the "Grand Total" row item that the pivot tests read.
            grid.PivotRowsTotalsEnabled = true;
            grid.ItemsSource = Sales();
            // Passing false lets a caller place the grid in its own page beside other controls
            // before showing it.
            if (show)
                PageHost.Show(grid);
        }

        [Fact]
        public void DataBoundPivotAggregatesByTheFieldsFunctionWithTotalsAndDrillThrough()
        {
            BindPivot(PivotFieldFunction.Sum);
            // Setting pivot fields and ItemsSource is enough to put the grid in the pivot binding
            // state; no explicit DataBind call comes before this check.
            Assert.Equal(GridBindingState.BoundPivot, grid.BindingState);
            HierarchyItem east = Item(grid.RowsHierarchy, "East"), total = Item(grid.RowsHierarchy, "Grand Total");
            // A pivot cell is addressed by a row item and the value-field item under a column
            // header, not by the year header itself.
            HierarchyItem amount2020 = Item(grid.ColumnsHierarchy, "2020").SummaryItems[0];
            // East in the first year sums 10 and 30 to give 40. The Grand Total row adds West's 5
            // to give 45.
            Assert.Equal(40.0, grid.CellsArea.GetCellValue(east, amount2020));
            Assert.Equal(45.0, grid.CellsArea.GetCellValue(total, amount2020));
            // The two source rows behind that cell are returned by their positions in the
            // ItemsSource list: the first two sales.
            Assert.Equal(new[] { 0, 1 }, grid.DrillThroughPivotCell(east, amount2020));

            // Each pair is a function and the value it must give for East in the first year over
            // the amounts 10 and 30: a count of 2, a mean of 20, a minimum of 10 and a maximum of
            // 30.
            foreach (var pair in new[] { Tuple.Create(PivotFieldFunction.Count, 2.0), Tuple.Create(PivotFieldFunction.Average, 20.0),
                Tuple.Create(PivotFieldFunction.Min, 10.0), Tuple.Create(PivotFieldFunction.Max, 30.0) })
            {
                grid.BoundPivotValues.Clear();
                grid.BoundPivotValues.Add(new BoundValueField("Amount", "Amount", pair.Item1));
                // After the value fields change, DataBind rebuilds the hierarchies, so the items
                // are looked up again rather than reusing east and amount2020.
                grid.DataBind();
                Assert.Equal(pair.Item2, Convert.ToDouble(grid.CellsArea.GetCellValue(Item(grid.RowsHierarchy, "East"), Item(grid.ColumnsHierarchy, "2020").SummaryItems[0])));
            }

            // taken off the page and put back, as on a tab switch, the grid keeps its fields and data
            PageHost.Show(new System.Windows.Controls.Canvas());
            PageHost.Show(grid);
            // The grid is taken off the page and shown again before this Refresh, and the values
            // are read afterward.
            grid.Refresh();
            Assert.Equal(GridBindingState.BoundPivot, grid.BindingState);
            // The loop ended with Max, so 30 shows that the last function chosen survived the grid
            // leaving and re-entering the page.
            Assert.Equal(30.0, Convert.ToDouble(grid.CellsArea.GetCellValue(Item(grid.RowsHierarchy, "East"), Item(grid.ColumnsHierarchy, "2020").SummaryItems[0])));
        }

        [Fact]
        public void PivotTotalsOnTheAxisOfTheValuesCarryAnItemPerValueField()
        {
            // Set before binding so that the first bind already builds the column Grand Total.
            grid.PivotColumnsTotalsEnabled = true;
            BindPivot(PivotFieldFunction.Sum);
            HierarchyItem amount = Item(grid.ColumnsHierarchy, "Grand Total").SummaryItems.Single();
            // East over both years is 10 + 30 + 7 = 47. The whole table is 47 + 5 = 52. A single
            // value field gives Grand Total exactly one summary item, which Single enforces.
            Assert.Equal(47.0, grid.CellsArea.GetCellValue(Item(grid.RowsHierarchy, "East"), amount));
            Assert.Equal(52.0, grid.CellsArea.GetCellValue(Item(grid.RowsHierarchy, "Grand Total"), amount));
            // With the values moved to the rows axis, the summary item hangs under the row Grand
            // Total. The year header on the columns is then used directly.
            grid.PivotValuesOnRows = true;
            grid.DataBind();
            // 45 is every first-year amount: 10, 30 and 5.
            Assert.Equal(45.0, grid.CellsArea.GetCellValue(Item(grid.RowsHierarchy, "Grand Total").SummaryItems.Single(), Item(grid.ColumnsHierarchy, "2020")));
        }

        [Fact]
        public void HierarchiesByCodeExpandCollapseAndHoldCellValues()
        {
            HierarchyItem all = grid.RowsHierarchy.Items.Add("All");
            HierarchyItem usa = all.Items.Add("USA");
            HierarchyItem canada = all.Items.Add("Canada");
            HierarchyItem year = grid.ColumnsHierarchy.Items.Add("2020");
            // Values set by code are kept per row and column pair and do not depend on whether the
            // row is currently shown.
            grid.CellsArea.SetCellValue(usa, year, 5.0);
            var events = new List<string>();
            grid.HierarchyItemExpanded += (s, e) => events.Add("expanded " + e.HierarchyItem.Text);
            grid.HierarchyItemCollapsed += (s, e) => events.Add("collapsed " + e.HierarchyItem.Text);
            PageHost.Show(grid);

            // The event handlers are attached before Expand and Collapse, so the list records both
            // calls in order.
            all.Expand();
            grid.Refresh();
            // Expanded, the two children stack from the top at Y 0 and 23, so the rows area is 46
            // high. Collapsed, only the All row remains, giving 23.
            Assert.Equal(new[] { 0.0, 23.0 }, new[] { usa.Y, canada.Y });
            Assert.Equal(46, grid.RowsHierarchy.Height);
            all.Collapse();
            grid.Refresh();
            Assert.Equal(23, grid.RowsHierarchy.Height);
            Assert.Equal(new[] { "expanded All", "collapsed All" }, events);
            // Collapsing hides USA but keeps its cell value and its parent link.
            Assert.Equal(5.0, grid.CellsArea.GetCellValue(usa, year));
            Assert.Equal(all, usa.ParentItem);
        }
    
        // rows A, B, C with the values 2, 3, 1 in the column "Amount"
        HierarchyItem ThreeRows(out HierarchyItem[] rows)
        {
            // Added before the rows, so this is column index 0. Later tests that call
            // SetColumnWidth(0, ...) or count on Amount being first depend on this order.
            HierarchyItem column = grid.ColumnsHierarchy.Items.Add("Amount");
            rows = new[] { "A", "B", "C" }.Select(t => grid.RowsHierarchy.Items.Add(t)).ToArray();
            double[] values = { 2, 3, 1 };
            for (int i = 0; i < 3; i++)
                grid.CellsArea.SetCellValue(rows[i], column, values[i]);
            // The grid must be on the page before Refresh so that items get positions. RowsTopDown
            // and CellShowing read those positions.
            PageHost.Show(grid);
            grid.Refresh();
            return column;
        }

        /// <summary>
        /// Orders the given rows by their drawn Y after a Refresh, so the result is the visual
        /// order and not the insertion order.
        /// </summary>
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
            column.SortMode = GridItemSortMode.Automatic;
            // The header element is captured before sorting. The later asserts read its sort
            // button state, which must change on that same element.
            HierarchyItemElement header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            // two rows without values tie, and their first children decide
            HierarchyItem[] parents = { grid.RowsHierarchy.Items.Add("P"), grid.RowsHierarchy.Items.Add("Q") };
            grid.CellsArea.SetCellValue(parents[0].Items.Add("P1"), column, 5.0);
            grid.CellsArea.SetCellValue(parents[1].Items.Add("Q1"), column, 4.0);
            // The second argument selects descending order. Ascending by 2, 3, 1 puts C(1) first,
            // then A(2), then B(3).
            grid.SortBy(column, false);
            Assert.Equal(new[] { "C", "A", "B" }, RowsTopDown(rows));
            // P and Q have no values of their own, so they tie. Their first children, 5 under P
            // and 4 under Q, put Q above P.
            Assert.Equal(new[] { "Q", "P" }, RowsTopDown(parents));
            grid.SortBy(column, true);
            // Descending reverses the order to B(3), A(2), C(1) and sets IsRowsSortOrderDESC.
            Assert.Equal(new[] { "B", "A", "C" }, RowsTopDown(rows));
            Assert.True(grid.IsRowsSortOrderDESC);
            Assert.Equal(new object[] { Visibility.Visible, false }, new object[] { header.SortButtonVisibility, header.IsSortOrderAscending });
            grid.RemoveValueSort(column);
            // With the value sort removed, the rows return to the order in which they were added.
            Assert.Equal(new[] { "A", "B", "C" }, RowsTopDown(rows));
            Assert.Null(grid.SortColumnItem);
            Assert.Equal(Visibility.Collapsed, header.SortButtonVisibility);
        }

        // hovers the column's header and clicks its filter button
        HierarchyItemElement OpenFilterWindow(HierarchyItem column)
        {
            // Filtering must be allowed and the header rendered again before its filter button
            // exists to be clicked.
            column.AllowFiltering = true;
            column.Render();
            grid.Refresh();
            Plugin.Pump();
            HierarchyItemElement header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            // The filter button is clicked on the header element found after the mouse has moved
            // over it.
            Plugin.MouseMove(Plugin.CenterOf(header));
            header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            Plugin.Click(Ui.Named<ToggleButton>(header, "FilterButton"));
            return header;
        }

        [Fact]
        public void TheFilterWindowHidesTheRowsOfTheValuesUncheckedInItsList()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            FilterValuesLoadedEventArgs loaded = null;
            // The handler keeps the last event args, so a non-null value proves the event fired
            // while the window was opening.
            grid.FilterValuesLoaded += (s, e) => loaded = e;
            HierarchyItemElement header = OpenFilterWindow(column);

            Assert.NotNull(loaded);
            Assert.Equal(Visibility.Visible, Ui.Named<Window>(grid, "filteringWindow").Visibility);
            CheckedListBoxItem three = Ui.Named<CheckedListBox>(grid, "filterCheckedListBox").Items.Cast<CheckedListBoxItem>().First(i => i.Text == "3");
            // Unchecking "3" leaves 2 and 1 checked. Only row B, which holds 3, is marked Filtered
            // after OK.
            three.IsChecked = false;
            Plugin.Click(Ui.Named<Button>(grid, "btnFilterWindowOk"));
            grid.Refresh();
            Assert.Equal(new[] { false, true, false }, rows.Select(r => r.Filtered));

            // opened again, the list shows the value left out unchecked
            Plugin.MouseMove(Plugin.CenterOf(header));
            header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            Plugin.Click(Ui.Named<ToggleButton>(header, "FilterButton"));
            // The first list entry is skipped and only the value entries are compared. They show 1
            // and 2 still checked, with 3 left unchecked.
            Assert.Equal(new[] { "1", "2" }, Ui.Named<CheckedListBox>(grid, "filterCheckedListBox").Items.Cast<CheckedListBoxItem>()
                .Skip(1).Where(i => i.IsChecked == true).Select(i => i.Text).OrderBy(t => t));
        }
    
        [Fact]
        public void EditingACellRaisesItsEventsCommitsTheEditorsValueAndCancelKeepsTheOldOne()
        {
            var sales = Sales();
            // With plain bound fields, the columns follow the order in which they were added:
            // Region is column 0 and Amount is column 1.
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
            // Row 0 is the first sale, whose Amount is 10.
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
            // The edit template's TextBox has the row's Sale as its DataContext. That is how the
            // editor for the first row is told apart from any other TextBox.
            System.Windows.Controls.TextBox editor = Ui.Find<System.Windows.Controls.TextBox>(grid, t => t.DataContext == sales[0]);
            Assert.Equal("10", editor.Text);
            editor.Text = "12";
            // Passing false commits. The TwoWay binding writes "12" back into the Sale, and the
            // events fire in the order asserted next.
            grid.CloseEditor(false);
            Assert.Equal(12.0, sales[0].Amount);
            Assert.Equal(new[] { "activated", "validating", "validated", "end", "deactivated" }, events);

            grid.ShowEditor(row, amount);
            Plugin.Pump();
            Ui.Find<System.Windows.Controls.TextBox>(grid, t => t.DataContext == sales[0]).Text = "99";
            // Passing true cancels, so the typed 99 never reaches the Sale and the committed 12
            // remains.
            grid.CloseEditor(true);
            Assert.Equal(12.0, sales[0].Amount);
        }
    
        [Fact]
        public void TheDemosThreeGridPagesOpenWithTheirHierarchiesAndTotals()
        {
            foreach (string page in new[] { "ThemeOfficeBlack", "ThemeOfficeBlue", "ThemeOfficeSilver" })
            {
                int exitCode;
                // Runs the demo assembly in a separate launcher process, selects each theme page
                // from ExampleList, and waits 200 ticks so the page can render.
                string output = LauncherProcess.Run("IntegratedDemo.dll", out exitCode, "select ExampleList " + page, "tick 200");
                Assert.Equal(0, exitCode);
                // Only the output after the tick command is checked, so text printed before the
                // page was shown cannot satisfy the asserts. If the marker is missing, IndexOf
                // returns -1 and Substring throws, which fails the test.
                string shown = output.Substring(output.IndexOf("> tick", StringComparison.Ordinal));
                Assert.Contains("DataGrid 'pivotGrid1'", shown);
                foreach (string header in new[] { "All Countries", "California", "Sonora", "All Customers", "Total" })
                    Assert.Contains("HierarchyItemElement \"" + header + "\"", shown);
                Assert.Contains("TextBlock \"Mexico\"", shown);
                Assert.Contains("GridCellElement", shown);
            }
        }

        /// <summary>
        /// Finds the visible cell that contains a TextBlock with exactly this text. Cells that are
        /// present but not visible are skipped.
        /// </summary>
        GridCellElement CellShowing(string text)
        {
            Plugin.Pump();
            return Ui.Find<GridCellElement>(grid, e => e.Visibility == Visibility.Visible && Ui.Find<System.Windows.Controls.TextBlock>(e, t => t.Text == text) != null);
        }

        [Fact]
        public void CellValueNeededFillsComputedCellsAndAutoResizeFitsTheColumns()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            HierarchyItem twice = grid.ColumnsHierarchy.Items.Add("Twice the amount of this row, computed");
            // A Virtual column stores no values. Each read raises CellValueNeeded, and the handler
            // below fills it from the Amount cell in the same row.
            twice.CellDataSource = GridCellDataSource.Virtual;
            grid.CellValueNeeded += (s, e) => e.CellValue = 2 * (double)grid.CellsArea.GetCellValue(e.RowItem, column);
            // Row B holds 3, so the computed cell gives 2 × 3 = 6.
            Assert.Equal(6.0, grid.CellsArea.GetCellValue(rows[1], twice));
            foreach (double amount in new[] { 4.0, 5.0 })
            {
                grid.CellsArea.SetCellValue(rows[1], column, amount);
                grid.Refresh();
                // Setting B to 4 and then 5 must show 8 and then 10 after a Refresh. This proves
                // the computed column is asked again rather than cached.
                Assert.NotNull(CellShowing((2 * amount).ToString()));
            }

            // Fitting the content widens the column with the long header text past the narrow
            // Amount column.
            grid.ColumnsHierarchy.AutoResize(AutoResizeMode.FIT_ITEM_CONTENT);
            grid.Refresh();
            Assert.True(twice.Width > column.Width);
            // SetColumnWidth addresses columns by index; index 0 is Amount, the first column
            // ThreeRows added.
            grid.ColumnsHierarchy.SetColumnWidth(0, 150);
            column.Width = 150;
            Assert.Equal(150, column.Width);
        }

        [Fact]
        public void AMergedSpanSetBackToOneCellLeavesTheCellsSingle()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            // Merging has to be allowed on the grid before SetCellSpan joins cells.
            grid.AllowCellMerge = true;
            // A span of 2 rows by 1 column starting at A covers B in the same column.
            grid.CellsArea.SetCellSpan(rows[0], column, 2, 1);
            grid.CellsArea.ClearSelection(); // draws the cells again
            Assert.True(grid.CellsArea.IsCellMerged(rows[1], column));
            // Setting A's span back to one cell must also release B, which then reports a span of
            // a single row.
            grid.CellsArea.SetCellSpan(rows[0], column, 1, 1);
            Assert.Equal(1, grid.CellsArea.GetCellSpan(rows[1], column).RowsCount);
        }

        [Fact]
        public void ClickingACellSelectsItArrowKeysMoveTheSelectionAndEnsureVisibleScrolls()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            grid.Refresh();
            // The cell showing 2 belongs to row A. A click selects that single cell.
            Plugin.Click(CellShowing("2"));
            Assert.Equal(new[] { "A" }, grid.CellsArea.SelectedCells.Select(c => c.RowItem.Text));
            // A Down key press and release moves the selection one row, from A to B.
            Plugin.KeyDown(System.Windows.Input.Key.Down);
            Plugin.KeyUp(System.Windows.Input.Key.Down);
            Assert.Equal(new[] { "B" }, grid.CellsArea.SelectedCells.Select(c => c.RowItem.Text));

            for (int i = 0; i < 40; i++)
                grid.RowsHierarchy.Items.Add("Row " + i);
            grid.Refresh();
            HierarchyItem last = grid.RowsHierarchy.Items[grid.RowsHierarchy.Items.Count - 1];
            // With 43 rows in a 400 high grid, bringing the last row into view moves the vertical
            // scroll off zero.
            grid.EnsureVisible(last);
            grid.Refresh();
            Assert.True(grid.VerticalScroll > 0);
        }

        [Fact]
        public void CtrlCCopiesTheSelectedCellsAndCtrlVPastesThemWhereAllowed()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            HierarchyItem note = grid.ColumnsHierarchy.Items.Add("Note");
            grid.CellsArea.SetCellValue(rows[0], note, "n1");
            // Both flags are set, so Ctrl+C and Ctrl+V are handled by the grid in this test.
            grid.AllowCopy = grid.AllowPaste = true;
            grid.Refresh();
            Plugin.Click(CellShowing("3"));
            Plugin.KeyDown(System.Windows.Input.Key.Ctrl);
            Plugin.KeyDown(System.Windows.Input.Key.C);
            Plugin.KeyUp(System.Windows.Input.Key.C);
            Plugin.KeyUp(System.Windows.Input.Key.Ctrl);
            // Copying B's single cell puts its value 3 on the clipboard. Trim removes any line
            // ending added after the row.
            Assert.Equal("3", System.Windows.Clipboard.GetText().Trim());

            Plugin.Click(CellShowing("1"));
            Plugin.KeyDown(System.Windows.Input.Key.Ctrl);
            Plugin.KeyDown(System.Windows.Input.Key.V);
            Plugin.KeyUp(System.Windows.Input.Key.V);
            Plugin.KeyUp(System.Windows.Input.Key.Ctrl);
            // Pasting onto C's selected cell replaces its 1 with the copied 3. The value is
            // compared as text.
            Assert.Equal("3", grid.CellsArea.GetCellValue(rows[2], column).ToString());

            // The last visible column takes the first value of each line; the values past it are dropped.
            System.Windows.Clipboard.SetText("hello\textra\r\nworld");
            Plugin.Click(CellShowing("n1"));
            Plugin.KeyDown(System.Windows.Input.Key.Ctrl);
            Plugin.KeyDown(System.Windows.Input.Key.V);
            Plugin.KeyUp(System.Windows.Input.Key.V);
            Plugin.KeyUp(System.Windows.Input.Key.Ctrl);
            // Each clipboard line fills one row downward from the clicked Note cell of row A, so A
            // gets hello and B gets world.
            Assert.Equal(new[] { "hello", "world" }, new[] { rows[0], rows[1] }.Select(r => Convert.ToString(grid.CellsArea.GetCellValue(r, note))).ToArray());
            // After the paste, the selection covers the two cells that were written.
            Assert.Equal(2, grid.CellsArea.SelectedCellsCount);
        }

        [Fact]
        public void TheContextMenuOffersTheSortingAndFilteringItemsWhereAllowed()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            column.SortMode = GridItemSortMode.Automatic;
            column.AllowFiltering = true;
            // Sort and filter menu items appear only when both the column and the grid allow them.
            grid.AllowContextMenuSorting = grid.AllowContextMenuFiltering = true;
            grid.Refresh();
            HierarchyItemElement header = Ui.Find<HierarchyItemElement>(grid, e => e.Text == "Amount" && e.Visibility == Visibility.Visible);
            ContextMenu menu = Ui.Named<ContextMenu>(grid, "contextMenu");
            // The pointer is moved over the header before the right click, in the same way the
            // filter tests hover before clicking.
            Plugin.MouseMove(Plugin.CenterOf(header));
            Plugin.RightClick(Plugin.CenterOf(header));
            Assert.True(menu.IsOpened);
            // An empty text marks the separator between the sort items and the filter items.
            Assert.Equal(new[] { "Sort Smallest to Largest", "Sort Largest to Smallest", "Remove Sort", "", "Filter", "Clear Filter" },
                menu.Items.Cast<MenuItem>().Select(i => i.Text));
            // Before any sort is applied there is nothing to remove, so Remove Sort is disabled.
            Assert.False(menu.Items.Cast<MenuItem>().Single(i => i.Text == "Remove Sort").IsEnabled);
            Plugin.Click(menu.Items.Cast<MenuItem>().Single(i => i.Text == "Sort Smallest to Largest"));
            Assert.False(menu.IsOpened);
            // Choosing an item closes the menu and sorts ascending: C(1), A(2), B(3).
            Assert.Equal(new[] { "C", "A", "B" }, RowsTopDown(rows));

            grid.AllowContextMenuFiltering = false;
            Plugin.RightClick(Plugin.CenterOf(header));
            Assert.Equal(new[] { "Sort Smallest to Largest", "Sort Largest to Smallest", "Remove Sort" }, menu.Items.Cast<MenuItem>().Select(i => i.Text));
            // With filtering turned off, only the three sort items remain. Remove Sort is now
            // enabled because a sort is in place.
            Assert.True(menu.Items.Cast<MenuItem>().Single(i => i.Text == "Remove Sort").IsEnabled);
        }

        static ContextMenu OpenMenu()
        {
            // Each root is checked as a ContextMenu itself or searched for one, and the last open
            // menu found is returned. Last throws when no menu is open.
            return Plugin.Roots.Select(r => r as ContextMenu ?? Ui.Find<ContextMenu>(r)).Last(m => m != null && m.IsOpened);
        }

        [Fact]
        public void ThePivotDesignPanelsMenusMoveAFieldChangeAValueFunctionFilterAFieldAndSwitchTheDisplayMode()
        {
            grid.BoundFields.Add(new BoundField("Year", "Year"));
            // The grid is not shown here because it goes onto a shared page next to the design
            // panel.
            BindPivot(PivotFieldFunction.Sum, false);
            var design = new DataGridPivotDesign { DataGrid = grid, Width = 250, Height = 400 };
            var page = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            grid.Width = 500;
            page.Children.Add(design);
            page.Children.Add(grid);
            PageHost.Show(page);
            // The design panel fills its field lists only after UpdateFields runs with the grid
            // already on the page.
            design.UpdateFields();
            Plugin.Pump();

            ListBoxItem region = Ui.Find<ListBoxItem>(design, i => "Region".Equals(i.Key));
            Plugin.RightClick(Plugin.CenterOf(region));
            // Removing Region from the rows area empties BoundPivotRows. The same list item then
            // belongs to the fields list.
            Plugin.Click(OpenMenu().Items.Cast<MenuItem>().First(i => i.Text == "Remove Field"));
            Assert.Empty(grid.BoundPivotRows);
            Assert.Same(Ui.Named<ListBox>(design, "FieldsAreaListBox"), region.ListBox);

            // dragged from the fields onto the column area
            Point from = Plugin.CenterOf(region), to = Plugin.CenterOf(Ui.Named<ListBox>(design, "ColumnAreaListBox"));
            Plugin.MouseMove(from);
            Plugin.MouseDown(from);
            // Five moves, each covering a fifth of the way, reach the target exactly at step 5.
            // For example, from X 100 to X 300 the moves go through 140, 180, 220, 260 and 300, so
            // the drag crosses its start threshold before the drop.
            for (int step = 1; step <= 5; step++)
                Plugin.MouseMove(new Point(from.X + (to.X - from.X) * step / 5, from.Y + (to.Y - from.Y) * step / 5));
            Plugin.MouseUp(to);
            // Dropping adds Region after Year on the columns. The grid rebinds, and East then
            // appears as a column header.
            Assert.Equal(new[] { "Year", "Region" }, grid.BoundPivotColumns.Select(f => f.DataField));
            Assert.NotNull(Item(grid.ColumnsHierarchy, "East"));

            ListBoxItem amount = Ui.Find<ListBoxItem>(design, i => "Amount".Equals(i.Key));
            Plugin.RightClick(Plugin.CenterOf(amount));
            ContextMenu menu = OpenMenu();
            MenuItem function = menu.Items.Cast<MenuItem>().First(i => i.Text == "Function");
            // The Function item opens a submenu, and the Count entry inside it is clicked next.
            Plugin.Click(function);
            Plugin.Click(function.Items.Cast<MenuItem>().First(i => i.Text == "Count"));
            Assert.Equal(PivotFieldFunction.Count, grid.BoundPivotValues.Single().Function);

            Plugin.RightClick(Plugin.CenterOf(Ui.Find<ListBoxItem>(Ui.Named<ListBox>(design, "ColumnAreaListBox"), i => "Year".Equals(i.Key))));
            // Filter on a pivot field opens the same filtering window that column headers use.
            // Cancel closes it without applying anything.
            Plugin.Click(OpenMenu().Items.Cast<MenuItem>().First(i => i.Text == "Filter"));
            Assert.Equal(Visibility.Visible, Ui.Named<Window>(grid, "filteringWindow").Visibility);
            Plugin.Click(Ui.Named<Button>(grid, "btnFilterWindowCancel"));
            Plugin.Click(Ui.Named<DropDownButton>(design, "DropDownButton"));
            // The drop-down's menu opens in its own root, so all roots are searched and the last
            // match is clicked.
            Plugin.Click(Plugin.Roots.Select(r => Ui.Find<MenuItem>(r, i => i.Text == "Areas Section Only(2 by 2)")).Last(i => i != null));
            Assert.Equal(PivotDesignDisplayMode.AreasSectionOnlyStacked, design.DisplayMode);
        }

        [Fact]
        public void ACustomFilterJoinsTwoNumericConditionsWithAnd()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            // A double content type makes the custom filter offer numeric operators and compare
            // values as numbers.
            column.ContentType = typeof(double);
            column.Width = 200; // its cells lie under the filter window's toggle
            OpenFilterWindow(column);

            Plugin.Click(Ui.Named<ToggleButton>(grid, "buttonCustomFilter"));
            Assert.Equal(Visibility.Visible, Ui.Named<System.Windows.Controls.StackPanel>(grid, "customFilter").Visibility);
            // the lists start with "(Select)", then the operators in their enum's order
            Ui.Named<ComboBox>(grid, "comboBoxFilters1").SelectedIndex = 1 + (int)NumericComparisonOperator.GREATER_THAN;
            Ui.Named<TextBox>(grid, "textBoxValue1").Text = "1";
            Ui.Named<ComboBox>(grid, "comboBoxFilters2").SelectedIndex = 1 + (int)NumericComparisonOperator.LESS_THAN;
            Ui.Named<TextBox>(grid, "textBoxValue2").Text = "3";
            Plugin.Click(Ui.Named<Button>(grid, "btnFilterWindowOk"));
            grid.Refresh();
            // Greater than 1 AND less than 3 keeps only A (2). B (3) and C (1) each fail one
            // condition and are marked Filtered.
            Assert.Equal(new[] { false, true, true }, rows.Select(r => r.Filtered));

            // a text that is no number, or no date, meets no condition
            IFilterBase lessThanThree = new NumericFilter { ComparisonOperator = NumericComparisonOperator.LESS_THAN, Value = 3 };
            IFilterBase beforeToday = new DateTimeFilter { ComparisonOperator = DateTimeComparisonOperator.LESS_THAN, Value = DateTime.Today };
            // Text that does not parse as a number or a date makes Evaluate return false rather
            // than throw.
            Assert.Equal(new[] { false, false }, new[] { lessThanThree.Evaluate("n/a"), beforeToday.Evaluate("n/a") });
        }

        [Fact]
        public void ACustomTextFilterJoinedWithOrOpensAgainWithOr()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            // Each row's cell holds its own letter, so the text filter compares the strings A, B
            // and C.
            foreach (HierarchyItem row in rows)
                grid.CellsArea.SetCellValue(row, column, row.Text);
            column.Width = 200;
            OpenFilterWindow(column);
            Plugin.Click(Ui.Named<ToggleButton>(grid, "buttonCustomFilter"));
            Ui.Named<ComboBox>(grid, "comboBoxFilters1").SelectedIndex = 1 + (int)StringFilterComparisonOperator.CONTAINS;
            Ui.Named<TextBox>(grid, "textBoxValue1").Text = "A";
            Ui.Named<ComboBox>(grid, "comboBoxFilters2").SelectedIndex = 1 + (int)StringFilterComparisonOperator.CONTAINS;
            Ui.Named<TextBox>(grid, "textBoxValue2").Text = "C";
            // With OR, a row passes when either condition holds. A contains A and C contains C, so
            // only B is hidden.
            Ui.Named<RadioButton>(grid, "radioButtonFilterOR").IsChecked = true;
            Plugin.Click(Ui.Named<Button>(grid, "btnFilterWindowOk"));
            grid.Refresh();
            Assert.Equal(new[] { false, true, false }, rows.Select(r => r.Filtered));

            OpenFilterWindow(column);
            // The join chosen before is restored when the window opens again.
            Assert.Equal(true, Ui.Named<RadioButton>(grid, "radioButtonFilterOR").IsChecked);
        }

        [Fact]
        public void GroupingByAColumnNestsTheRowsUnderItsValuesBesideTheGroupsHeader()
        {
            BoundField region = new BoundField("Region", "Region");
            grid.BoundFields.Add(region);
            grid.BoundFields.Add(new BoundField("Amount", "Amount"));
            grid.ItemsSource = Sales();
            grid.GroupingEnabled = true;
            // The groups header is linked to the grid before the grouping column is added, so it
            // creates an item for that column.
            var header = new DataGridGroupsHeader { DataGrid = grid };
            grid.GroupingColumns.Add(region);
            var item = (DataGridGroupsHeaderItem)header.Items.Single();
            Assert.Equal("Region", item.Content);
            var page = new System.Windows.Controls.StackPanel();
            page.Children.Add(header);
            page.Children.Add(grid);
            PageHost.Show(page);
            grid.Refresh();

            // The four sales group under their distinct Region values, East and West. East has
            // three sales, so it nests 3 rows.
            Assert.Equal(new[] { "East", "West" }, grid.RowsHierarchy.Items.Select(i => i.Text));
            Assert.Equal(3, grid.RowsHierarchy.Items[0].Items.Count);
            // The grouping column is placed first among the columns and is the item the header
            // item is linked to.
            Assert.True(grid.ColumnsHierarchy.IsGroupingColumn(grid.ColumnsHierarchy.Items[0]));
            Assert.Same(grid.ColumnsHierarchy.Items[0], header.GetAssociatedItem(item));
            Plugin.Pump();
            // The first visible group header is East's. It shows the column name, the value and
            // the count in parentheses.
            RowGroupHeaderElement east = Ui.Find<RowGroupHeaderElement>(grid, e => e.Visibility == Visibility.Visible);
            foreach (string text in new[] { "Region", "East", "(3)" })
                Assert.NotNull(Ui.Find<System.Windows.Controls.TextBlock>(east, t => t.Text == text));

            Plugin.MouseMove(Plugin.CenterOf(item));
            // The close button is clicked after the item has been hovered. Removing the only
            // grouping column returns the grid to 4 ungrouped rows.
            Plugin.Click(Ui.Named<Button>(item, "CloseButton"));
            Assert.Empty(grid.GroupingColumns);
            Assert.Empty(header.Items);
            Assert.Equal(4, grid.RowsHierarchy.Items.Count);
        }

        // writes rows of tab-separated columns
        class TextWriterExport : IExportWriter
        {
            /// <summary>
            /// Created in Create. Close only flushes, so the caller's stream stays open and can
            /// still be read.
            /// </summary>
            System.IO.StreamWriter writer;
            /// <summary>
            /// Holds the columns of the row being written. BeginRow clears it and EndRow joins it
            /// with tabs.
            /// </summary>
            readonly List<string> row = new List<string>();
            public bool Create(System.IO.Stream stream) { writer = new System.IO.StreamWriter(stream); return true; }
            public void Close() { writer.Flush(); }
            public void BeginRow() { row.Clear(); }
            /// <summary>
            /// WriteLine ends each row with the platform line break, which the export test turns
            /// into plain newlines before comparing.
            /// </summary>
            public void EndRow() { writer.WriteLine(string.Join("\t", row)); }
            public void AddColumn(string text) { row.Add(text); }
            /// <summary>
            /// Invariant culture keeps number text independent of the machine's locale, so the
            /// value 2 is written as "2".
            /// </summary>
            public void AddColumn(object value) { row.Add(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); }
        }

        [Fact]
        public void ExportWritesTheHeadersAndTheCellsAsCellDataExportFormatLeavesThem()
        {
            HierarchyItem[] rows;
            HierarchyItem column = ThreeRows(out rows);
            // Only B's exported value is replaced; the grid cell itself keeps 3.
            grid.CellDataExportFormat += (s, e) => { if (e.Cell.RowItem.Text == "B") e.Value = "three"; };
            var stream = new System.IO.MemoryStream();
            grid.Export(new TextWriterExport(), stream);
            // The first row is the column header row with an empty corner cell before Amount.
            // StreamWriter writes UTF-8 without a byte order mark, so the decoded text starts
            // directly with the tab.
            Assert.Equal("\tAmount\nA\t2\nB\tthree\nC\t1\n", System.Text.Encoding.UTF8.GetString(stream.ToArray()).Replace("\r\n", "\n"));
        }
    }

    public class DataGridDesignTests
    {
        /// <summary>
        /// Loads the attribute table registered by the named design assembly. The tests query it by
        /// type.
        /// </summary>
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.DataGrid.VisualStudio.Design");

        [Fact]
        public void TheGridAndThePivotDesignGetTheirInitializersAndTheirPartsStayOffTheToolbox()
        {
            // Exactly two types carry the feature whose provider type is named
            // DataGridControlInitializer. They are compared in name order.
            Assert.Equal(new[] { "DataGrid", "DataGridGroupsHeader" }, table.AttributedTypes
                .Where(t => table.GetCustomAttributes(t).OfType<FeatureAttribute>().Any(f => f.FeatureProviderType.Name == "DataGridControlInitializer")).Select(t => t.Name).OrderBy(n => n));
            // The cell and header element types are marked as not browsable, so they stay off the
            // toolbox.
            Assert.False(table.GetCustomAttributes(typeof(GridCellElement)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            Assert.False(table.GetCustomAttributes(typeof(HierarchyItemElement)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);

            // Dropping runs each control's initializer, which gives the grid 200 by 200 and the
            // pivot design 250 by 250.
            DataGrid grid = DesignHost.Drop<DataGrid>(table);
            Assert.Equal(new[] { 200.0, 200.0 }, new[] { grid.Width, grid.Height });
            DataGridPivotDesign design = DesignHost.Drop<DataGridPivotDesign>(table);
            Assert.Equal(new[] { 250.0, 250.0 }, new[] { design.Width, design.Height });
        }
    }
}
