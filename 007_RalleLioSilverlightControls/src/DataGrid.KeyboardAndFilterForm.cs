/*
 * Keyboard navigation and the filter window for the grid. The two navigation handlers move the
 * keyboard selection from its current moving end: cell navigation stores the range as start/end
 * GridCell fields and expands it through GetCellsInKBSelectionRange, while item navigation stores
 * begin/end hierarchy items and hands them to ApplyItemsMultiSelect. The filter window opens
 * either for a hierarchy item, through DeSerializeFilter, or for a bound field. Both paths fill a
 * checked list of unique cell values through LoadFilterFormSimpleUI and then wire the window's
 * event handlers, which UnWireFilterEvents removes again. GetCellsDataType and ToNullable choose
 * the value type that the filter works with when no stored filter already fixes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Browser;
using RalleLio.Silverlight.Utilities;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace RalleLio.Silverlight.Controls
{
	public partial class DataGrid : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
        /// Moves the cell selection according to the pressed navigation key.
		/// </summary>
		/// <param name="e">The KeyEventArgs.</param>
        /// <returns>True if a cell was selected. False otherwise.</returns>
		private bool HandleCellsKeyboardNavigation(System.Windows.Input.KeyEventArgs e)
		{
            // Both modifiers are tested by bit mask, so Ctrl+Shift counts as both Control and
            // Shift here.
            bool isControlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool isShiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            // Navigation starts from the range's end cell, which is the end that moves, not from
            // its anchor; with no end cell there is nothing to move from and the key is not
            // handled.
            GridCell kbSelectionStart = cellKBRangeSelectionEnd;
            GridCell selectedCell = null;

            if (kbSelectionStart == null)
            {
                return false;
            }

			// Set for arrow keys and, further down, for any key pressed with Ctrl or Shift; it
			// decides whether OnNavigationKeyDown is raised, even when no cell ends up selected.
			bool raiseKeyDown = false;
			if (e.Key == Key.Down)
			{
                selectedCell = this.CellsArea.GetCellBelow(kbSelectionStart);
                raiseKeyDown = true;
            }
            else if (e.Key == Key.Up)
			{
                selectedCell = this.CellsArea.GetCellAbove(kbSelectionStart);
                raiseKeyDown = true;
            }
            else if (e.Key == Key.Left)
			{
                selectedCell = this.CellsArea.GetCellLeft(kbSelectionStart);
                raiseKeyDown = true;
            }
            else if (e.Key == Key.Right)
			{
                selectedCell = this.CellsArea.GetCellRight(kbSelectionStart);
                raiseKeyDown = true;
            }
            else if (e.Key == Key.Home || e.Key == Key.End)
			{
                // Home and End keep the current row and jump to the first or last visible leaf
                // column; with no visible columns, selectedCell stays null.
                List<HierarchyItem> visibleItems = null;
                columnsHierarchy.GetVisibleLeafLevelItems(out visibleItems);
                if (visibleItems.Count > 0 && kbSelectionStart != null)
                {
                    HierarchyItem firstVisibleLeafItem = (e.Key == Key.Home ? visibleItems[0] : visibleItems[visibleItems.Count - 1]);
                    HierarchyItem kbSelectionStartRowItem = kbSelectionStart.RowItem;
                    selectedCell = new GridCell(kbSelectionStartRowItem, firstVisibleLeafItem, this.CellsArea);
                }
            }
            else if (e.Key == Key.PageDown || e.Key == Key.PageUp)
            {
                // PageUp and PageDown look for the cell one vertical large scroll change away from
                // the current end cell; the change is negated for PageUp so the search goes
                // upward.
                List<HierarchyItem> visibleItems = null;
                rowsHierarchy.GetVisibleLeafLevelItems(out visibleItems);
                if (visibleItems.Count > 0 && kbSelectionStart != null)
                {
                    HierarchyItem kbSelectionStartColumnItem = kbSelectionStart.ColumnItem;
                    
                    double largeChange = VerticalScrollBarLargeChange;

                    if (e.Key == Key.PageUp)
                    {
                        largeChange = -largeChange;
                    }

                    // GetCellAtDistance returns null when the offset lands past the cells, which
                    // is handled just below.
                    selectedCell= cellsArea.GetCellAtDistance(kbSelectionStart, new Point(5, largeChange));
                    if (selectedCell == null)
					{
                        // Past the edge, the selection clamps to the first visible row for PageUp
                        // or the last visible row for PageDown, still in the starting column.
                        selectedCell = new GridCell(e.Key==Key.PageUp ? visibleItems[0] : visibleItems[visibleItems.Count-1], kbSelectionStartColumnItem, cellsArea);
                    }
					else if (selectedCell.ColumnItem != kbSelectionStart.ColumnItem)
					{
                        // The distance search can land in another column, so the found row is
                        // re-paired with the starting column to keep the page move purely
                        // vertical.
                        selectedCell = new GridCell(selectedCell.RowItem, kbSelectionStart.ColumnItem, cellsArea);                        
                    }
                }
			}


			// A Ctrl or Shift press counts as a navigation key even if the key itself moved
			// nothing.
			if (isControlPressed || isShiftPressed)
			{
                raiseKeyDown = true;
			}

            if (selectedCell != null)
            {
                // The selection changes below are bracketed by BeginSelectionUpdate and
                // EndSelectionUpdate, and the grid is refreshed only after EndSelectionUpdate.
                this.BeginSelectionUpdate();
                // Ctrl keeps the existing selection and adds to it; without Ctrl, the selected
                // cells are cleared first.
                if (!isControlPressed)
				{
                    this.CellsArea.InternalClearSelection();
                }
                // Without Shift, or when multiple selection is off, the range collapses to the new
                // cell. With Shift, the anchor stays and only the end moves. For example,
                // Shift+Down from a range A1..A1 gives start A1 and end A2.
                if (!isShiftPressed || !multipleSelectionEnabled)
                {
                    cellKBRangeSelectionStart = selectedCell;
                    cellKBRangeSelectionEnd = selectedCell;
                }
                else
                {
                    // If no anchor exists yet, the new cell becomes both ends of the range.
                    if (cellKBRangeSelectionStart == null)
                    {
                        cellKBRangeSelectionStart = selectedCell;
                    }
                    cellKBRangeSelectionEnd = selectedCell;
                }

                // The whole rectangle between start and end is reselected, so a Shift move that
                // shrinks the range also drops the cells it no longer covers, as long as the
                // earlier clear ran.
                List<GridCell> selectedCells = GetCellsInKBSelectionRange();
                foreach (GridCell cell in selectedCells)
                {
                    this.CellsArea.InternalSelectCell(cell.RowItem, cell.ColumnItem);
                }

                // When extending a range, the moving end is scrolled into view; otherwise the
                // single new cell is.
                if (!isShiftPressed || !multipleSelectionEnabled)
                {
                    EnsureVisible(selectedCell);
                }
                else
                {
                    EnsureVisible(cellKBRangeSelectionEnd);
                }
                this.EndSelectionUpdate();
                this.InternalRefresh(false);

                if (raiseKeyDown)
                {
                    OnNavigationKeyDown(this, e);
                }
                return true;
            }
            else if (raiseKeyDown)
			{
                // No cell moved, yet a Ctrl/Shift press or an arrow key at the edge still raises
                // the navigation event, and the method reports false.
                OnNavigationKeyDown(this, e);
            }
            return false;
		}

        /// <summary>
        /// Moves the selection of whole hierarchy items instead of cells: rows in full-row mode,
        /// columns otherwise. It reads the key, finds the neighbour or edge item, updates the
        /// begin/end range fields for the active mode and lets ApplyItemsMultiSelect select the
        /// range. It returns true only when an item was chosen.
        /// </summary>
        private bool HandleItemsKeyboardNavigation(System.Windows.Input.KeyEventArgs e)
        {
            Hierarchy hierarchy;
            if (selectionMode != SELECTION_MODE.FULL_ROW_SELECT)
            {
                hierarchy = this.columnsHierarchy;
            }
            else
            {
                hierarchy = rowsHierarchy;
            }

            // The moving end of the item range for the active mode is the starting point; without
            // one, the key is not handled.
            HierarchyItem kbSelectionStart = (selectionMode == SELECTION_MODE.FULL_ROW_SELECT) ? rowItemRangeSelectionEnd : colItemRangeSelectionEnd;
            HierarchyItem itemToBeSelected = null;
            if (kbSelectionStart == null)
			{
                return false;
            }

			if (e.Key == System.Windows.Input.Key.Up)
			{
                // Arrow keys use the item's own neighbour properties, which can be null at the
                // edge of the hierarchy, leaving nothing to select.
                itemToBeSelected = kbSelectionStart.ItemAbove;
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {            
                itemToBeSelected = kbSelectionStart.ItemBelow;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                itemToBeSelected = kbSelectionStart.ItemLeft;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                itemToBeSelected = kbSelectionStart.ItemRight;
            }
            else if (e.Key == System.Windows.Input.Key.Home || e.Key == System.Windows.Input.Key.End)
			{
                // Home and End pick the first or last visible leaf item of the hierarchy chosen
                // above.
                List<HierarchyItem> visibleItems = null;
                hierarchy.GetVisibleLeafLevelItems(out visibleItems);
                if (visibleItems.Count > 0 && kbSelectionStart != null)
                {
                    HierarchyItem firstVisibleLeafItem = (e.Key == Key.Home ? visibleItems[0] : visibleItems[visibleItems.Count - 1]);
                    itemToBeSelected = firstVisibleLeafItem;
                }
            }
            else if (e.Key == System.Windows.Input.Key.PageDown || e.Key == System.Windows.Input.Key.PageUp)
            {
                // Paging always measures along the rows hierarchy and the first top-level column.
                // It builds a cell on that column for the current item, moves it by one large
                // change and takes that cell's row as the item to select.
                List<HierarchyItem> visibleItems = null;
                rowsHierarchy.GetVisibleLeafLevelItems(out visibleItems);
                if (visibleItems.Count > 0 && kbSelectionStart != null)
                {
                    // The first column's item is the fixed column for the distance search, so
                    // every page move in this method is made on that column.
                    HierarchyItem kbSelectionStartColumnItem = this.ColumnsHierarchy.Items[0];
                    HierarchyItem kbSelectionStartRowItem = kbSelectionStart;

                    double largeChange = VerticalScrollBarLargeChange;

                    if (e.Key == Key.PageUp)
                    {
                        largeChange = -largeChange;
                    }

                    GridCell cell = cellsArea.GetCellAtDistance(new GridCell(kbSelectionStartRowItem, kbSelectionStartColumnItem, this.CellsArea), new Point(5, largeChange));
                    if (cell == null)
                    {
                        // No cell at that distance means the move went past the data, so the
                        // selection clamps to the first or last visible row.
                        cell = new GridCell(e.Key == Key.PageUp ? visibleItems[0] : visibleItems[visibleItems.Count - 1], kbSelectionStartColumnItem, cellsArea);
                    }
                    else if (cell.ColumnItem != this.ColumnsHierarchy.Items[0])
                    {
                        // A hit in a different column is re-paired with the first column, so only
                        // its row is used.
                        cell = new GridCell(cell.RowItem, this.ColumnsHierarchy.Items[0], cellsArea);
                    }
                    if (cell != null)
                    {
                        itemToBeSelected = cell.RowItem;
                    }
                }
			}

            if (itemToBeSelected != null)
            {
                hierarchy.BeginSelectionUpdate();
                // The modifiers are compared for exact equality here, so with both Ctrl and Shift
                // held the selection is cleared and the range is reset, unlike in cell navigation.
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    hierarchy.InternalClearSelection();
                }

                // A plain move sets both ends of the range for the current mode to the new item.
                // Shift with multiple selection enabled keeps the begin item and moves only the
                // end.
                if (Keyboard.Modifiers != ModifierKeys.Shift || !multipleSelectionEnabled)
                {
                    if (selectionMode == SELECTION_MODE.FULL_ROW_SELECT)
                    {
                        rowItemRangeSelectionBeg = itemToBeSelected;
                        rowItemRangeSelectionEnd = itemToBeSelected;
                        
                    }
                    else
                    {
                        colItemRangeSelectionBeg = itemToBeSelected;
                        colItemRangeSelectionEnd = itemToBeSelected;
                       
                    }
                }
                else
                {
                    if (selectionMode == SELECTION_MODE.FULL_ROW_SELECT)
                    {
                        if (rowItemRangeSelectionBeg == null)
                        {
                            rowItemRangeSelectionBeg = itemToBeSelected;
                        }
                        rowItemRangeSelectionEnd = itemToBeSelected;
                        
                    }
                    else
                    {
                        if (colItemRangeSelectionBeg == null)
                        {
                            colItemRangeSelectionBeg = itemToBeSelected;
                        }
                        colItemRangeSelectionEnd = itemToBeSelected;
                        
                    }

                }
                // ApplyItemsMultiSelect runs only after the range fields for the current mode have
                // been updated.
                this.ApplyItemsMultiSelect();

                hierarchy.EndSelectionUpdate();
                // The target item is scrolled into view after EndSelectionUpdate, and
                // InternalRefresh runs last.
                this.EnsureVisible(itemToBeSelected);
                this.InternalRefresh();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists every cell in the rectangle spanned by the keyboard range start and end. It walks
        /// the grid through the CellsArea neighbour methods and compares cell Bounds, so it follows
        /// the cells as they are laid out on screen.
        /// </summary>
        private List<GridCell> GetCellsInKBSelectionRange()
		{
            List<GridCell> cellsToSelect = new List<GridCell>();
            // No anchor gives an empty list; a missing or equal end collapses the range to the
            // single anchor cell and also stores that in the end field.
            if (cellKBRangeSelectionStart == null)
			{
                return cellsToSelect;
			}
            if (cellKBRangeSelectionEnd == null || cellKBRangeSelectionEnd==cellKBRangeSelectionStart)
			{
                cellKBRangeSelectionEnd = cellKBRangeSelectionStart;
                cellsToSelect.Add(cellKBRangeSelectionEnd);
                return cellsToSelect;
			}


            // The cell with the smaller X becomes the column the walk starts from, and the other
            // corner bounds it on the right. topCell and bottomCell are chosen the same way by Y.
            GridCell rightMostCell = cellKBRangeSelectionStart.Bounds.X <= cellKBRangeSelectionEnd.Bounds.X ? cellKBRangeSelectionStart : cellKBRangeSelectionEnd;
            GridCell leftMostCell = rightMostCell == cellKBRangeSelectionStart ? cellKBRangeSelectionEnd : cellKBRangeSelectionStart;
            GridCell topCell = cellKBRangeSelectionStart.Bounds.Y <= cellKBRangeSelectionEnd.Bounds.Y ? cellKBRangeSelectionStart : cellKBRangeSelectionEnd;
            GridCell bottomCell = topCell == cellKBRangeSelectionStart ? cellKBRangeSelectionEnd : cellKBRangeSelectionStart;

            //move cells up to get the top most.
            GridCell currentCell = rightMostCell;
            // Walks up from the starting-column corner until it reaches the top row. If a cell
            // above is missing or is the same cell, the empty list is returned.
            while (currentCell.Bounds.Y > topCell.Bounds.Y)
			{
                GridCell cellAbove = this.CellsArea.GetCellAbove(currentCell);
                if (cellAbove == null || cellAbove == currentCell)
				{
                    return cellsToSelect;
				}
                currentCell = cellAbove;
            }
            //at this point currentCell is the first column of the range on its top row, so we will select
            //each column going down and then move to the cell on the right
            GridCell deepcloned = currentCell;
            // Column by column: each column is walked down from the top row, then the walk moves
            // to the next column, while the X stays within the other corner's X. For example,
            // start at column 2 row 5 and end at column 1 row 3 collects rows 3 to 5 of column 1,
            // then rows 3 to 5 of column 2, six cells in all.
            while (deepcloned != null && deepcloned.Bounds.X <= leftMostCell.Bounds.X)
			{
                // The right-hand neighbour is taken from the column's top cell before walking
                // down, so the next column also begins on the top row.
                GridCell deepcloned2 = this.CellsArea.GetCellRight(deepcloned);
				while (deepcloned!=null && deepcloned.Bounds.Y<=bottomCell.Bounds.Y )
				{
                    cellsToSelect.Add(deepcloned);
                    GridCell tmp = this.CellsArea.GetCellBelow(deepcloned);
                    // A missing or identical cell below marks the bottom edge of the grid, which
                    // ends this column early.
                    if (tmp == null || tmp.IsSameAs(deepcloned))
					{
                        break;
					}
                    deepcloned = tmp;
                }
                // No right neighbour, or one in the same column, means the last column has been
                // reached.
                if (deepcloned2 == null || deepcloned2.ColumnItem == deepcloned.ColumnItem)
				{
                    break;
				}
                deepcloned = deepcloned2;                                
			}

            return cellsToSelect;
        }

        /// <summary>
        /// Converts a non nullable into a nullable type.
        /// </summary>
        /// <param name="type">The type to convert.</param>
        /// <returns>The nullabled type.</returns>
        private Type ToNullable(Type type)
        {
            // Already-nullable double, bool and DateTime are returned as they are. Any other type,
            // including string, maps to string. For example, int maps to string here, because
            // callers only pass types that GetCellsDataType has already reduced.
            if (type == typeof(double?) || type == typeof(bool?) || type == typeof(DateTime?))
            {
                return type;
            }
            if (type == typeof(double))
            {
                return typeof(double?);
            }
            if (type == typeof(DateTime))
            {
                return typeof(DateTime?);
            }
            if (type == typeof(bool))
            {
                return typeof(bool?);
            }

            return typeof(string);
        }

        /// <summary>
        /// Chooses the type a filter on this item works with: double for all numeric kinds,
        /// DateTime, bool or string, made nullable where nulls occur. A declared ContentType
        /// decides directly; otherwise the type is inferred by scanning the cell values along the
        /// item.
        /// </summary>
        private Type GetCellsDataType(HierarchyItem item)
        {
            Type dataType = typeof(string);



            // Integer and float kinds all widen to double. A ContentType outside these lists
            // leaves the result as string.
            if (item.ContentType != null)
            {
                if (
                    item.ContentType == typeof(double) ||
                    item.ContentType == typeof(float) ||
                    item.ContentType == typeof(int) ||
                    item.ContentType == typeof(short) ||
                    item.ContentType == typeof(int) ||
                    item.ContentType == typeof(long) ||
                    item.ContentType == typeof(uint) ||
                    item.ContentType == typeof(ushort) ||
                    item.ContentType == typeof(uint) ||
                    item.ContentType == typeof(ulong)
                    )
                {
                    dataType = typeof(double);
                }
                else if (item.ContentType == typeof(DateTime))
                {
                    dataType = typeof(DateTime);
                }
                else if (item.ContentType == typeof(bool))
                {
                    dataType = typeof(bool);
                }



                // This second test runs after the first and overrides it only for nullable content
                // types; a plain int passes the first test and keeps double.
                if (
                    item.ContentType == typeof(double?) ||
                    item.ContentType == typeof(float?) ||
                    item.ContentType == typeof(int?) ||
                    item.ContentType == typeof(short?) ||
                    item.ContentType == typeof(int?) ||
                    item.ContentType == typeof(long?) ||
                    item.ContentType == typeof(uint?) ||
                    item.ContentType == typeof(ushort?) ||
                    item.ContentType == typeof(uint?) ||
                    item.ContentType == typeof(ulong?)
                    )
                {
                    dataType = typeof(double?);
                }
                else if (item.ContentType == typeof(bool?))
                {
                    dataType = typeof(bool?);
                }
                else if (item.ContentType == typeof(DateTime?))
                {
                    dataType = typeof(DateTime?);
                }

            }
            else
            {
                // Without a declared type, the values are gathered across the opposite hierarchy:
                // a row item is scanned across the visible columns and a column item across the
                // visible rows.
                Hierarchy hieararchy;
                if (!item.IsColumnsHierarchyItem)
                {
                    hieararchy = item.GridControl.ColumnsHierarchy;
                }
                else
                {
                    hieararchy = item.GridControl.RowsHierarchy;
                }
                List<HierarchyItem> visibleItems = null;
                hieararchy.GetVisibleLeafLevelItems(out visibleItems);
                bool isThereNullData = false;
                foreach (HierarchyItem visibleItem in visibleItems)
                {
                    // When grouping is on, rows whose depth is less than the number of grouping
                    // columns are group levels rather than data rows, and they are skipped.
                    if (visibleItem.GridControl != null && 
                        visibleItem.IsRowsHierarchyItem &&
                         visibleItem.GridControl.GroupingEnabled && 
                         visibleItem.Depth < visibleItem.GridControl.GroupingColumns.Count)
                    {
                        continue;
                    }
                    object cellValue = null;
                    if (item.IsColumnsHierarchyItem)
                    {
                        cellValue = this.cellsArea.GetCellValue(item, visibleItem);
                    }
                    else
                    {
                        cellValue = this.cellsArea.GetCellValue(visibleItem, item);
                    }
                    // Null cells don't vote on the type; they only make the result nullable at the
                    // end.
                    if (cellValue == null)
                    {
                        isThereNullData = true;
                        continue;
                    }
                    // The first typed value fixes the type, and any later value of a different
                    // kind makes the result string. For example, the values 3, null, 5 give double
                    // and then double?, while 3 followed by a date returns string at once.
                    if (cellValue is DateTime || cellValue is DateTime?)
                    {
                        if (dataType == typeof(string))
                        {
                            dataType = typeof(DateTime);
                        }
                        if (dataType != typeof(DateTime))
                        {
                            return typeof(string);
                        }
                    }

                    if (
                        cellValue is double ||
                        cellValue is double? ||
                        cellValue is float ||
                        cellValue is float? ||
                        cellValue is int ||
                        cellValue is int? ||
                        cellValue is short ||
                        cellValue is short? ||
                        cellValue is int ||
                        cellValue is int? ||
                        cellValue is long ||
                        cellValue is long? ||
                        cellValue is uint ||
                        cellValue is uint? ||
                        cellValue is ushort ||
                        cellValue is ushort? ||
                        cellValue is uint ||
                        cellValue is uint? ||
                        cellValue is ulong ||
                        cellValue is ulong?
                        )
                    {
                        if (dataType == typeof(string))
                        {
                            dataType = typeof(double);
                        }
                        if (dataType != typeof(double))
                        {
                            return typeof(string);
                        }
                    }
                }
                // A column with only nulls stays string, and ToNullable leaves string unchanged.
                if (isThereNullData)
                {
                    dataType = ToNullable(dataType);
                }
            }
            return dataType;
        }

        /// <summary>
        /// Opens the filter window for a hierarchy item. The UI is loaded before the handlers are
        /// attached and the window is shown.
        /// </summary>
        internal void ShowFilterForm(HierarchyItem filterItem)
        {
            // A null bound field marks the window as working on a hierarchy item rather than a
            // bound field.
            filterBoundField = null;
            // The custom filter button is shown here, but DeSerializeFilter collapses it again for
            // bool data.
            this.buttonCustomFilter.Visibility = Visibility.Visible;
            this.DeSerializeFilter(filterItem);
            // Each call adds these handlers again, so UnWireFilterEvents has to run before the
            // window is opened again, or each event would fire the handler several times.
            comboBoxFilters1.SelectionChanged += new SelectionChangedEventHandler(comboBoxFilters1_SelectionChanged);
            comboBoxFilters2.SelectionChanged += new SelectionChangedEventHandler(comboBoxFilters2_SelectionChanged);
            filterCheckedListBox.CheckedChanged += new EventHandler<CheckedChangedEventArgs>(filterCheckedListBox_CheckedChanged);
            btnFilterWindowOk.Click += new RoutedEventHandler(btnFilterWindowOk_Click);
            btnFilterWindowCancel.Click += new RoutedEventHandler(btnFilterWindowCancel_Click);
            filteringWindow.Show();
            InternalRefresh(false);
            
        }

        /// <summary>
        /// Removes the handlers added by ShowFilterForm. Removing with a new delegate works because
        /// delegates for the same method and instance compare equal.
        /// </summary>
        internal void UnWireFilterEvents()
        {
            comboBoxFilters1.SelectionChanged -= new SelectionChangedEventHandler(comboBoxFilters1_SelectionChanged);
            comboBoxFilters2.SelectionChanged -= new SelectionChangedEventHandler(comboBoxFilters2_SelectionChanged);
            filterCheckedListBox.CheckedChanged -= new EventHandler<CheckedChangedEventArgs>(filterCheckedListBox_CheckedChanged);
            btnFilterWindowOk.Click -= new RoutedEventHandler(btnFilterWindowOk_Click);
            btnFilterWindowCancel.Click -= new RoutedEventHandler(btnFilterWindowCancel_Click);
        }


        /// <summary>
        /// Null gives an empty string. The format is used as a composite format, so it must contain
        /// a placeholder such as "{0:N2}"; a bare "N2" would be returned as literal text. A format
        /// that throws falls back to ToString.
        /// </summary>
        private string GetFormattedString(object value, string formatString)
        {
            if (value == null)
            {
                return "";
            }
            if (!string.IsNullOrEmpty(formatString))
            {
                try
                {
                    return string.Format(CultureInfo.CurrentCulture, formatString, value);
                }
                catch
                {
                    return value.ToString();
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// Opens the filter window for a bound field. It has no custom filter, so that button is
        /// collapsed, and the field is kept so other handlers can tell which mode the window is in.
        /// </summary>
        internal void ShowFilterForm(BoundField boundField)
        {
            filterBoundField = boundField;
            this.buttonCustomFilter.Visibility = Visibility.Collapsed;
            // If the unique values can't be read, this returns without reloading the list or the
            // header, and the window is shown anyway.
            DeserializeBoundFieldSimpleFilterAndLoadUI(boundField);
            comboBoxFilters1.SelectionChanged += new SelectionChangedEventHandler(comboBoxFilters1_SelectionChanged);
            comboBoxFilters2.SelectionChanged += new SelectionChangedEventHandler(comboBoxFilters2_SelectionChanged);
            filterCheckedListBox.CheckedChanged += new EventHandler<CheckedChangedEventArgs>(filterCheckedListBox_CheckedChanged);
            btnFilterWindowOk.Click += new RoutedEventHandler(btnFilterWindowOk_Click);
            btnFilterWindowCancel.Click += new RoutedEventHandler(btnFilterWindowCancel_Click);
            filteringWindow.Show();
            InternalRefresh(false);
        }

        /// <summary>
        /// Keeps the first "All" entry in step with the value entries: checking or unchecking "All"
        /// sets every item, and changing a value sets "All" to checked, unchecked or indeterminate.
        /// </summary>
        void filterCheckedListBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Nested CheckedChanged calls that arrive while this handler is running return at
            // once, so the check changes made here don't re-run this logic.
            if (isCheckUpdate)
            {
                return;
            }
            string allItemsText = Localization.GetString(LocalizationNames.FilterItemsAllText);
            isCheckUpdate = true;

            // The "All" entry is recognised by its localized text, so a value that formats to the
            // same text would be treated as "All".
            if (e.Item.Text == allItemsText)
            {
                if (e.Item.IsChecked==true)
                {
                    filterCheckedListBox.CheckAllItems();
                }
                else
                {
                    filterCheckedListBox.UnCheckAllItems();
                }
            }
            else
            {
                // Counting starts at index 1 because LoadFilterFormSimpleUI always puts "All" at
                // index 0. For example, with four values checked count 4 gives true, 0 gives
                // false, and 2 gives null, which is the indeterminate state.
                int checkValCount = 0;
                for (int i = 1; i < filterCheckedListBox.Items.Count; i++)
                {
                    if (((CheckedListBoxItem)(filterCheckedListBox.Items[i])).IsChecked == true)
                    {
                        checkValCount++;
                    }
                }

                if (checkValCount == filterCheckedListBox.Items.Count - 1)
                {
                    ((CheckedListBoxItem)(filterCheckedListBox.Items[0])).IsChecked = true;
                }
                else if (checkValCount == 0)
                {
                    ((CheckedListBoxItem)(filterCheckedListBox.Items[0])).IsChecked = false;
                }
                else
                {
                    ((CheckedListBoxItem)(filterCheckedListBox.Items[0])).IsChecked = null;
                }
            }
            // The guard is cleared only at the end; an exception in between would leave it set,
            // and later changes would then be ignored.
            isCheckUpdate = false;
        }

        /// <summary>
        /// Deserializes the correct filter if one exists.
        /// </summary>
        /// <param name="filterItem">The hierarchy item that contains the filtered data.</param>
        private void DeSerializeFilter(HierarchyItem filterItem)
        {
            // The filter for a column item is stored on the rows hierarchy and the filter for a
            // row item on the columns hierarchy, that is, on the hierarchy whose items it filters.
            Hierarchy filteredHierarchy;
            if (!filterItem.IsColumnsHierarchyItem)
            {
                filteredHierarchy = this.ColumnsHierarchy;
            }
            else
            {
                filteredHierarchy = this.RowsHierarchy;
            }

            // The search compares item references; -1 means the item has no filter yet.
            int filterIndex = -1;

            //find the filter index
            for (int i = 0; i < filteredHierarchy.Filters.Count; i++)
            {
                HierarchyItemFilter hierarchyColFilter = filteredHierarchy.Filters[i];
                if (hierarchyColFilter.Item == filterItem)
                {
                    filterIndex = i;
                    break;
                }
            }



            // With an existing filter, its generic argument fixes the type, whether it is a
            // condition group or a value set; otherwise the type is inferred from the cell data.
            if (filterIndex != -1) //there is a filter for that hierarchy item
            {
                IFilterBase filter = filteredHierarchy.Filters[filterIndex].Filter;
                if (filter is FilterGroup<DateTime?>)
                {
                    filterType = typeof(DateTime?);
                }
                else if (filter is FilterGroup<double?>)
                {
                    filterType = typeof(double?);
                }
                else if (filter is FilterGroup<string>)
                {
                    filterType = typeof(string);
                }
                else if (filter is SetFilter<DateTime?>)
                {
                    filterType = typeof(DateTime?);
                }
                else if (filter is SetFilter<double?>)
                {
                    filterType = typeof(double?);
                }
                else if (filter is SetFilter<string>)
                {
                    filterType = typeof(string);
                }
            }
            else
            {
                filterType = GetCellsDataType(filterItem);
            }
            textBlockFilterBy.Tag = filterItem;
            textBlockFilterBy.Text = Localization.GetString(LocalizationNames.FilterWindowFilterBy) + filterItem.Text;
            // The window tag holds the item text and the full type name, separated by a semicolon,
            // for example "Price;System.Nullable`1[System.Double]" for double?.
            filteringWindow.Tag = filterItem.Text + ";" + filterType.ToString();
            filteringWindow.Header = Localization.GetString(LocalizationNames.FilterCriteriaDefinition);
            DeserializeSimpleFilterAndLoadUI(filterItem,filteredHierarchy,filterIndex,filterType);

            // Bool data only gets the value list and no custom criteria UI.
            if (filterType == typeof(bool) || filterType == typeof(bool?))
            {
                buttonCustomFilter.Visibility = Visibility.Collapsed;
                return;
            }
            
            DeserializeCustomFilterAndLoadUI(filterItem, filteredHierarchy, filterIndex,filterType);
        }

        /// <summary>
        /// Builds the value list for a hierarchy item from the cells it crosses, restoring check
        /// states from the existing filter when there is one.
        /// </summary>
        private void DeserializeSimpleFilterAndLoadUI(HierarchyItem filterItem,
                                    Hierarchy filteredHierarchy, int filterIndex,
                                    Type filterType)
        {
            // All descendant items are taken recursively, not only the visible leaves, so items
            // hidden by collapse still provide values.
            List<HierarchyItem> visibleItems = filteredHierarchy.GetChildItemsRecursive();

            // The map holds each display pair and whether it starts checked; the first occurrence
            // decides the state.
            Dictionary<TextValuePair, bool> uniqueVals = new Dictionary<TextValuePair, bool>();

            foreach (HierarchyItem visibleItem in visibleItems)
            {
                // When grouping is active, row items with children are group headers and
                // contribute no value.
                if (visibleItem.IsRowsHierarchyItem &&
                    isGroupingEnabled &&
                    groupingColumns.Count > 0 &&
                    visibleItem.Items.Count > 0)
                {
                    continue;
                }

                TextValuePair pair = new TextValuePair();
                String formatString = "";
                if (filterItem.IsColumnsHierarchyItem)
                {
                    pair.Value = this.cellsArea.GetCellValue(visibleItem, filterItem);
                    formatString = this.cellsArea.GetCellTextFormatString(visibleItem, filterItem);
                }
                else
                {
                    pair.Value = this.cellsArea.GetCellValue(filterItem, visibleItem);
                    formatString = this.cellsArea.GetCellTextFormatString(filterItem, visibleItem);
                }
                bool isCheched = false;
                // A value stays checked when the stored filter accepts it, because the double
                // negation below stores Evaluate's result. Without a filter, every value starts
                // checked.
                if (filterIndex != -1) //already filtered by this item, restore from last time.
                {
                    isCheched = !filteredHierarchy.Filters[filterIndex].Filter.Evaluate(pair.Value);
                }

                if (pair.Value != null)
                {
                    pair.Text = GetFormattedString(pair.Value, formatString);
                    
                    // A value that formats to empty text is shown with the localized blanks label,
                    // and null is shown with the nulls label, so neither appears as an empty row.
                    if (pair.Text.Length == 0)
                    {
                        pair.Text = Localization.GetString(LocalizationNames.FilterItemsBlanksText);
                    }
                }
                else
                {
                    pair.Text = Localization.GetString(LocalizationNames.FilterItemsNullsText);
                }

                // Duplicates are dropped as far as TextValuePair equality treats them as equal,
                // which keeps one list entry per distinct value.
                if (!uniqueVals.ContainsKey(pair))
                {
                    uniqueVals.Add(pair, !isCheched);
                }

            }
            this.LoadFilterFormSimpleUI(filterItem.Text, uniqueVals, filterType);
        }

        /// <summary>
        /// The bound-field counterpart of the hierarchy path. It takes unique row values from
        /// GetUniqueRowValues and takes check states from the first set filter stored for the
        /// field.
        /// </summary>
        private void DeserializeBoundFieldSimpleFilterAndLoadUI(BoundField boundField)
        {
            Dictionary<object, bool> uniqueVals=null;
            
            Type recType = typeof(string);
            // recType is also an out value, so the list and the window tag use the type that
            // GetUniqueRowValues reports.
            if (!this.GetUniqueRowValues(boundField, out uniqueVals, out recType))
            {
                return;
            }



            IFilterBase filter = null;
            // Only set filters of the four listed value types count. The inner break stops at the
            // first one in each matching BoundFieldFilter; if several entries share the DataField,
            // the last of them wins.
            foreach (BoundFieldFilter bfFilter in boundFieldFilters)
            {
                if (bfFilter.DataField == boundField.DataField)
                {
                    foreach (IFilterBase filterInCollection in bfFilter.Filters)
                    {
                        if (
                            filterInCollection is SetFilter<Nullable<double>> ||
                            filterInCollection is SetFilter<Nullable<bool>> ||
                            filterInCollection is SetFilter<string> ||
                            filterInCollection is SetFilter<Nullable<DateTime>>)
                        {
                            filter = filterInCollection;
                            break;
                        }
                    }
                }
            }

            
            Dictionary<TextValuePair, bool> listItemData = new Dictionary<TextValuePair, bool>();
            // The values are formatted with the bound field's cell format and labelled the same
            // way as in the hierarchy path.
            foreach(object val in uniqueVals.Keys)
            {
                TextValuePair pair = new TextValuePair();
                pair.Value = val;
                bool isCheched = false;
                if (filter != null) 
                {
                    isCheched = !filter.Evaluate(pair.Value);
                }
                if (pair.Value != null)
                {
                    pair.Text = GetFormattedString(pair.Value, boundField.CellTextFormatString);
                    if (pair.Text.Length == 0)
                    {
                        pair.Text = Localization.GetString(LocalizationNames.FilterItemsBlanksText);
                    }
                }
                else
                {
                    pair.Text = Localization.GetString(LocalizationNames.FilterItemsNullsText);
                }

                if (!listItemData.ContainsKey(pair))
                {
                    listItemData.Add(pair, !isCheched);
                }
            }
            this.LoadFilterFormSimpleUI(boundField.Text, listItemData, recType);
            textBlockFilterBy.Tag = boundField;
            textBlockFilterBy.Text = Localization.GetString(LocalizationNames.FilterWindowFilterBy) + boundField.Text;
            // Unlike the hierarchy path, the tag is keyed by DataField rather than by the display
            // text.
            filteringWindow.Tag = boundField.DataField + ";" + recType.ToString();
            filteringWindow.Header = Localization.GetString(LocalizationNames.FilterCriteriaDefinition);
        }

        /// <summary>
        /// Rebuilds the checked list: "All" is always the first, three-state item, followed by one
        /// entry per value whose tag holds the raw value and whose check state comes from the map.
        /// </summary>
        private void LoadFilterFormSimpleUI(string filterBy, Dictionary<TextValuePair, bool> records, Type recordType)
        {
            filterCheckedListBox.Items.Clear();
            CheckedListBoxItem allItem = new CheckedListBoxItem();
            allItem.Text = Localization.GetString(LocalizationNames.FilterItemsAllText);
            allItem.IsThreeState = true;
            filterCheckedListBox.Items.Add(allItem);

            // The entries follow the dictionary's enumeration order.
            Dictionary<TextValuePair, bool>.Enumerator e = records.GetEnumerator();
            int totalChecked = 0;
            while (e.MoveNext())
            {
                CheckedListBoxItem item = new CheckedListBoxItem();
                item.IsChecked = e.Current.Value;

                if (e.Current.Value)
                {
                    totalChecked++;
                }
                item.Text = e.Current.Key.Text;
                item.Tag = e.Current.Key.Value;
                filterCheckedListBox.Items.Add(item);
            }

            // Listeners get the list after the value items are added but before the "All" state is
            // set.
            FilterValuesLoadedEventArgs args = new FilterValuesLoadedEventArgs(filterCheckedListBox);
            this.OnFilterValuesLoaded(args);

            // "All" becomes true when every value is checked, null when only some are, and false
            // when none are or the list is empty; the count is compared with records.Count, so it
            // counts entries as they were before any listener changes.
            allItem.IsChecked = false;
            if (totalChecked != 0)
            {
                if (totalChecked == records.Count)
                {
                    allItem.IsChecked = true;
                }
                else
                {
                    allItem.IsChecked = null;
                }
            }
            
        }
	}
}
