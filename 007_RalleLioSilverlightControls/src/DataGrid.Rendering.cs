using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Browser;
using System.ComponentModel;
using System.Text;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RalleLio.Silverlight;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represent the DataGrid Control.
    /// </summary>
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {  
        #region Events and Delegates

        /// <summary>
        /// The event that will be raised after a cell is bound to data.
        /// </summary>
        public event BindFieldHandler BindField
        {
            // The handler is combined into the delegate field behind this event, and the remove
            // accessor detaches it again; the other events below use the same add and remove
            // pattern, each with its own delegate.
            add
            {
                this.q += value;
            }
            remove
            {
                this.q -= value;
            }
        }

        /// <summary>
        /// Occurs after the binding is complete.
        /// </summary>
        public event EventHandler BindingComplete
        {
            add
            {
                this.r += value;
            }
            remove
            {
                this.r -= value;
            }
        }

        /// <summary>
        /// Occurs when the binding process is started.
        /// </summary>
        public event EventHandler BindingStart
        {
            add
            {
                this.s += value;
            }
            remove
            {
                this.s -= value;
            }
        }

        /// <summary>
        /// Occurs when row details need to be loaded.
        /// </summary>
        public event EventHandler<RowDetailsEventArgs> LoadRowDetails
        {
            add
            {
                this.t += value;
            }
            remove
            {
                this.t -= value;
            }
        }

        /// <summary>
        /// Occurs when the loading values for the filter is complete.
        /// </summary>
        public event EventHandler<FilterValuesLoadedEventArgs> FilterValuesLoaded
        {
            add
            {
                this.u += value;
            }
            remove
            {
                this.u -= value;
            }
        }

        /// <summary>
        /// Method called when the loading values for the filter is complete.
        /// </summary>
        /// <param name="args">The details about the event.</param>
        protected virtual void OnFilterValuesLoaded(FilterValuesLoadedEventArgs args)
        {
            // With no subscribers the delegate is null, so the check skips the call; handlers run
            // synchronously with this grid as sender.
            if (this.u != null)
            {
                this.u(this, args);
            }
        }

        /// <summary>
        /// Method called when row details need to be loaded.
        /// </summary>
        /// <param name="e">The details of the event.</param>
        protected internal virtual void OnLoadRowDetails(RowDetailsEventArgs e)
        {
            // Raised only when someone has subscribed; the caller's RowDetailsEventArgs instance
            // is passed straight through, so handlers can fill it in for the caller to read.
            if (this.t != null)
            {
                this.t(this, e);
            }
        } 

        /// <summary>
        /// Method called when tooltip is about to show.
        /// </summary>
        /// <param name="args">The tooltip arguments.</param>
        protected internal virtual void OnToolTipShow(ToolTipEventArgs args)
        {
            // Three early exits come first: tooltips disabled, null arguments, or arguments naming
            // neither a row nor a column item. Each returns before the current tooltip is hidden,
            // so a tooltip already on screen stays as it is.
            if (!this.enableToolTips)
            {
                return;
            }
            if (args == null)
            {
                return;
            }
            if (args.RowItem == null && args.ColumnItem == null)
            {
                return;
            }
            // Set before handlers run, so the next cursor change reaching OnCursorChanged restores
            // the cursor type last chosen by UpdateCursor.
            this.isTooltipCursorChange = true;
            if (this.ToolTipShow != null)
            {
                this.ToolTipShow(this, args);
            }

            // Any tooltip already shown is hidden here, so the editor check and an empty content
            // result both leave no tooltip visible.
            this.gridToolTip.Visibility = Visibility.Collapsed;

            Point pt = this.currentPosition;
            // While a cell editor is open no tooltip appears, although ToolTipShow handlers have
            // already been called.
            if(this.activeEditor.Editor != null)
            {
                return;
            }
            // Hit testing uses the last recorded mouse position; the cell is null when that point
            // is not over the cells area.
            GridCell cell = this.CellsArea.HitTest(pt);

            pt.Y += 25;

            object tooltipContent = null;

            // Content is picked by priority: handler-supplied content when Handled is set, then a
            // generated description of the cell under the mouse, then the column item's tooltip,
            // and last the row item's tooltip.
            if (args.Handled)
            {
                tooltipContent = args.ToolTipContent;
            }
            else if (cell != null)
            {
                // A merged cell is resolved to its span, so the value shown is the one stored for
                // the span's row and column while the labels come from the hit cell; a cell in row
                // "A", column "B" holding 5 gives three lines Row: A, Column: B, Value: 5, and a
                // null value shows as empty.
                CellSpan span = this.cellsArea.GetCellSpan(cell.RowItem, cell.ColumnItem);
                object o = this.CellsArea.GetCellValue(span.RowItem, span.ColumnItem);
                string content = o != null ? o.ToString() : "";
                tooltipContent = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Row: {0}\nColumn: {1}\nValue: {2}", cell.RowItem.Text, cell.ColumnItem.Text, content);
            }
            else if (args.ColumnItem != null)
            {
                tooltipContent = args.ColumnItem.TooltipContent;
            }
            else if (args.RowItem != null)
            {
                tooltipContent = args.RowItem.TooltipContent;
            }

            // When every source produced null, nothing is displayed and ToolTipShown is not
            // raised.
            if (tooltipContent != null)
            {
                this.gridToolTip.Content = tooltipContent;
                this.gridToolTip.Visibility = Visibility.Visible;

                // The tooltip is placed at the mouse position on the canvas with a very high
                // z-index so it draws above cells and headers.
                this.gridToolTip.SetValue(Canvas.LeftProperty, this.currentPosition.X);
                this.gridToolTip.SetValue(Canvas.TopProperty, this.currentPosition.Y);
                this.gridToolTip.SetValue(Canvas.ZIndexProperty, 1000000);

                // New arguments carry the final content to ToolTipShown subscribers, and the
                // tooltip element, not the grid, is the sender.
                ToolTipEventArgs toolTipArgs = new ToolTipEventArgs(args.RowItem, args.ColumnItem);
                toolTipArgs.ToolTipContent = tooltipContent;
                this.OnToolTipShown(this.gridToolTip, toolTipArgs);

                // The hide timer is restarted with the configured duration each time a tooltip is
                // shown, so a new tooltip gets a full display period.
                this.timerToolTipHide.Interval = this.toolTipDuration;
                this.timerToolTipHide.Start();
            }
        }

        protected internal virtual void OnToolTipShown(object sender, ToolTipEventArgs args) {
            if (this.ToolTipShown != null) {
                this.ToolTipShown(sender,args);
            }
        }

        /// <summary>
        /// Acts once per tooltip display: it clears the flag set in OnToolTipShow and reapplies the
        /// stored cursor type. Any other cursor change passes through untouched.
        /// </summary>
        private void OnCursorChanged(object sender, EventArgs e)
        {
            if (this.isTooltipCursorChange)
            {
                this.isTooltipCursorChange = false;
                this.UpdateCursor(this.currentCursorType);
            }
        }

        #endregion Events and Delegates 

        #region Properties (23) 

        /// <summary>
        /// Gets the CellsArea instance.
        /// </summary>
        public CellsArea CellsArea
        {
            get
            {
                return this.cellsArea;
            }
        }

        /// <summary>
        /// Gets or sets whether data can be copied from the Grid.
        /// </summary>
        [CategoryAttribute("Behavior")]
        public bool AllowCopy
        {
            get
            {
                return this.allowCopy;
            }
            set
            {
                // Assigning the current value returns early, so PropertyChanged is raised only for
                // real changes; the other setters here follow the same rule.
                if (this.allowCopy == value)
                {
                    return;
                }
                this.allowCopy = value;

                this.OnPropertyChanged("AllowCopy");
            }
        }

        /// <summary>
        /// Gets or sets whether data can be pasted in the Grid.
        /// </summary>
        [CategoryAttribute("Behavior")]
        public bool AllowPaste
        {
            get
            {
                return this.allowPaste;
            }
            set
            {
                if (this.allowPaste == value)
                {
                    return;
                }
                this.allowPaste = value;

                this.OnPropertyChanged("AllowPaste");
            }
        }

        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        [CategoryAttribute("Behavior.Selection")]
        public SELECTION_MODE SelectionMode
        {
            get
            {
                return this.selectionMode;
            }
            set
            {
                if (this.selectionMode == value)
                {
                    return;
                }
                // Changing the mode drops the whole selection inside a begin/end selection-update
                // pair and then redraws, so no cell keeps a highlight from the old mode.
                this.selectionMode = value;
                this.BeginSelectionUpdate();
                this.InternalClearSelection();
                this.EndSelectionUpdate();
                this.InternalRefresh(); 
                
                this.OnPropertyChanged("SelectionMode");
            }
        }

        /// <summary>
        /// Gets or sets whether set the multiple selection is enabled.
        /// </summary>
        [CategoryAttribute("Behavior.Selection")]
        public bool MultipleSelectionEnabled
        {
            get
            {
                return this.multipleSelectionEnabled;
            }
            set
            {
                if (this.multipleSelectionEnabled == value)
                {
                    return;
                }
                this.multipleSelectionEnabled = value;

                this.OnPropertyChanged("MultipleSelectionEnabled");
            }
        }

        /// <summary>
        /// Gets the rows hierarchy.
        /// </summary>
        public RowsHierarchy RowsHierarchy
        {
            get
            {
                return this.rowsHierarchy;
            }
        }

        /// <summary>
        /// Gets the top level rows items collection.
        /// </summary>
        public HierarchyItemsCollection RowsHierarchyItems
        {
            get
            {
                return this.rowsHierarchy.Items;
            }
        }

        /// <summary>
        /// Gets the columns hierarchy.
        /// </summary>
        public ColumnsHierarchy ColumnsHierarchy
        {
            get
            {
                return this.columnsHierarchy;
            }
        }

        /// <summary>
        /// Gets the top level columns items collection.
        /// </summary>
        public HierarchyItemsCollection ColumnsHierarchyItems
        {
            get
            {
                return this.columnsHierarchy.Items;
            }
        }

        /// <summary>
        /// Gets or sets whether painting is suspended.
        /// </summary>
        internal bool PaintSuspended
        {
            get
            {
                // True while painting is explicitly suspended or while a bulk update runs; the
                // setter touches only the explicit flag, so setting it to false does not end an
                // update in progress.
                return this.isPaintSuspended || this.isUpdating;
            }
            set
            {
                this.isPaintSuspended = value;
            }
        }

        /// <summary>
        /// Gets or sets the focused hierarchy item.
        /// </summary>
        internal HierarchyItem FocusedItem
        {
            get
            {
                return this.focusedItem;
            }
            set
            {
                // Both the new and the previous item re-render so the focus visual moves between
                // them. Assigning the same item does nothing, and assigning null re-renders only
                // the old item.
                if (value != this.focusedItem)
                {
                    HierarchyItem oldItem = this.focusedItem;
                    this.focusedItem = value;
                    if (this.focusedItem != null)
                    {
                        this.focusedItem.Render();
                    }
                    if (oldItem != null)
                    {
                        oldItem.Render();
                    }
                }
            }
        }

        #endregion Properties 

        #region Methods (47) 

        #region Public Methods (2) 

        /// <summary>
        /// Gets the current height of the control.
        /// </summary>
        /// <returns></returns>
        internal double GetHeight()
        {
            // Before layout, ActualHeight is NaN or 0, so the declared Height is used instead. An
            // exception or a NaN result yields 0; for example, an unset Height before the first
            // layout gives 0, which makes RenderGridContent skip drawing.
            double height = 0;
            try
            {
                if (double.IsNaN(this.ActualHeight) ||
                    this.ActualHeight == 0)
                {
                    height = this.Height;
                }
                else
                {
                    height = this.ActualHeight;
                }
            }
            catch (Exception)
            {
                height = 0;
            }
            if (double.IsNaN(height))
            {
                height = 0;
            }
            return height;
        }

        /// <summary>
        /// Gets the current width of the control.
        /// </summary>
        /// <returns></returns>
        internal double GetWidth()
        {
            double width = 0;
            try
            {
                // Unlike GetHeight, an ActualWidth of 0 is kept, and the fallback to Width applies
                // only to NaN or negative values. The final checks keep the result a non-negative
                // number.
                if (double.IsNaN(this.ActualWidth) ||
                    this.ActualWidth < 0)
                {
                    width = this.Width;
                }
                else
                {
                    width = this.ActualWidth;
                }
            }
            catch (Exception)
            {
                width = 0;
            }
            if (double.IsNaN(width))
            {
                width = 0;
            }
            if (width < 0)
            {
                width = 0;
            }
            return width;
        } 

        /// <summary>
        /// Gets the hierarchy item at the specified point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="isOnItemButton">A value indicating whether the point is on item button.</param>
        /// <returns></returns>
        internal HierarchyItem HitTest(Point point, ref bool isOnItemButton)
        {
            // Rows are tested before columns, so a point matching both hierarchies resolves to a
            // row item; a hidden hierarchy is not tested.
            isOnItemButton = false;
            HierarchyItem item = null;
            if (this.RowsHierarchy.Visible)
            {
                item = this.rowsHierarchy.HitTest(point);
            }
            if (item == null)
            {
                if (this.ColumnsHierarchy.Visible)
                {
                    item = this.columnsHierarchy.HitTest(point);
                }
            }

            // Only an item that has children, allows expand/collapse and belongs to a hierarchy
            // showing the buttons can report a button hit.
            if (item != null && item.ItemsCount != 0 && item.ExpandCollapseEnabled && item.Hierarchy.ShowExpandCollapseButtons)
            {
                // Item coordinates are relative to their hierarchy, so the hierarchy's own offset
                // is added to get control coordinates before the button box is tested.
                double x = item.X + (item.IsColumnsHierarchyItem ? this.ColumnsHierarchy.X : this.RowsHierarchy.X);
                double y = item.Y + (item.IsColumnsHierarchyItem ? this.ColumnsHierarchy.Y : this.RowsHierarchy.Y);
                // The button box spans x+1 to x+11 horizontally and y+3 to y+11 vertically. For
                // example, a row item at (10,20) in a rows hierarchy placed at (0,30) has its box
                // at 11..21 by 53..61, so a point at (15,55) is on the button.
                if (point.X >= (x + 1) && point.X <= (x + 11) && point.Y >= (y + 3) && point.Y <= (y + 11))
                {
                    isOnItemButton = true;
                }
            }

            return item;
        }

        #endregion Public Methods 

        #region Protected Methods (3) 

        /// <summary>
        /// Handles the key down event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {            
            // Grid key handling runs first. When it marks the event handled, the grid redraws and
            // focus returns to an open editor or to the grid itself; otherwise the base class
            // processes the key.
            this.HandleKeyboardEvent(e); 
            if (e.Handled)
            {
                this.InternalRefresh();
                if (this.activeEditor.Editor != null)
                {
                    this.EnsureEditorFocus();
                }
                else
                {
                    this.Focus();
                }                
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Paste data from clipboard.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void PasteDataFromClipBoard(System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // With no selected cell there is no anchor position, so nothing is pasted.
                if (this.CellsArea.SelectedCells.Length == 0)
                {
                    return;
                }

                char[] delim1 = new char[] { '\r', '\n' };
                char[] delim2 = new char[] { '\t' };

                // Reading the clipboard can throw; the catch at the end swallows any exception, so
                // a failure partway leaves the cells already written in place.
                string text = System.Windows.Clipboard.GetText();

                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                // Text is split into lines on CR and LF with empty entries removed, so CRLF
                // endings and blank lines add no empty rows; each line is then split on tabs into
                // cell values.
                string[] columns = text.Split(delim1, StringSplitOptions.RemoveEmptyEntries);

                // The first selected cell is the anchor: its absolute row and column indexes
                // offset every pasted value.
                int x = this.CellsArea.SelectedCells[0].RowItem.GetAbsoluteIndex();
                int startCol = this.CellsArea.SelectedCells[0].ColumnItem.GetAbsoluteIndex();

                // The previous selection is cleared, so after pasting only the cells that received
                // values are selected.
                this.BeginSelectionUpdate();
                this.InternalClearSelection();
                this.EndSelectionUpdate();

                List<HierarchyItem> visibleRowItems = null;
                this.rowsHierarchy.GetVisibleLeafLevelItems(out visibleRowItems);
                List<HierarchyItem> visibleColumns = null;
                this.columnsHierarchy.GetVisibleLeafLevelItems(out visibleColumns);

                for (int i = 0; i < columns.Length; i++)
                {
                    string[] cells = columns[i].Split(delim2);
                    for (int j = 0; j < cells.Length; j++)
                    {
                        // Values that would land past the last visible row or column are dropped.
                        // For example, with the anchor at row 2, column 3 and 5 visible columns, a
                        // line of four tab-separated values fills columns 3 and 4 and discards the
                        // last two.
                        if (visibleColumns.Count - 1 >= startCol + j && visibleRowItems.Count - 1 >= i + x)
                        {                           

                            // A new GridCell is built for each target position, selected, and then
                            // given the text as its value.
                            GridCell cell = new GridCell(visibleRowItems[i + x], visibleColumns[j + startCol], this.CellsArea);
                            this.CellsArea.SelectCell(cell);
                            cell.Value = cells[j];
                        }
                    }
                }

                // After a paste that follows a cut, the clipboard is set to empty text and the
                // flag is reset, so a second paste finds empty text and returns early.
                if (this.cutOperation)
                {
                    Clipboard.SetText("");
                    this.cutOperation = false;
                }
                this.InternalRefresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Execute cut operation.
        /// </summary>
        private void CutSelectedDataToClipBoard()
        {
            // Cells are blanked only when the copy reached Clipboard.SetText without an exception,
            // so a failed copy does not erase the selection.
            this.CopySelectedDataToClipBoard();
            if (this.copySucceeded)
            {
                this.DeleteSelectedData();
            }
        }

        /// <summary>
        /// Whether the last copy to the clipboard completed.
        /// </summary>
        private bool copySucceeded;

        /// <summary>
        /// Copy the selected cells to clipboard.
        /// </summary>
        private void CopySelectedDataToClipBoard()
        {
            // Reset first, so an exception anywhere below leaves the copy reported as failed.
            this.copySucceeded = false;
            try
            {
                // Fills selectedRowsCount and selectedColumnsCount, which set the size of the
                // block scanned below.
                this.GetSelectedShape();
                System.Text.StringBuilder str = new System.Text.StringBuilder();

                // The smallest row and column indexes give the top-left corner. The largest column
                // index marks the last column, whose values get no trailing tab.
                int x = int.MaxValue;
                int startCol = int.MaxValue;
                int endCol = 0;
                foreach (GridCell cell in this.cellsArea.SelectedCells)
                {
                    x = Math.Min(cell.RowItem.GetAbsoluteIndex(), x);
                    startCol = Math.Min(cell.ColumnItem.GetAbsoluteIndex(), startCol);
                    endCol = Math.Max(cell.ColumnItem.GetAbsoluteIndex(), endCol);
                }

                // Scans a block of the distinct-row count by the distinct-column count from the
                // top-left corner, and appends the value of each selected cell found at each
                // position; every row ends with CRLF. For example, cells at (1,2), (1,3), (2,2)
                // and (2,3) give counts 2 and 2, producing "a\tb\r\nc\td\r\n". Each position scans
                // the whole selection.
                for (int i = x; i < this.selectedRowsCount + x; i++)
                {
                    for (int j = startCol; j < this.selectedColumnsCount+startCol; j++)
                    {
                        foreach (GridCell cell in this.cellsArea.SelectedCells)
                        {
                            int absRowIndex = cell.RowItem.GetAbsoluteIndex();
                            int absColIndex = cell.ColumnItem.GetAbsoluteIndex();
                            if (absRowIndex == i && absColIndex == j)
                            {
                                str.Append(this.CellsArea.GetCellValue(cell.RowItem, cell.ColumnItem));
                                if (endCol != absColIndex)
                                {
                                    str.Append('\t');                                 
                                }
                            }
                        }
                    }
                    str.Append("\r\n");
                }

                // Reached only when the text was built and written; any exception before this
                // leaves copySucceeded false.
                Clipboard.SetText(str.ToString());
                this.copySucceeded = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delete the selected data in the grid.
        /// </summary>
        private void DeleteSelectedData()
        {
            // Every selected cell is set to empty text; the selection itself is kept.
            foreach (GridCell cell in this.CellsArea.SelectedCells)
            {
                cell.Value = string.Empty;
            }
        }

        /// <summary>
        /// Gets the cell dimension.
        /// </summary>
        /// <param name="visibleRowItems">The visible rows collection.</param>
        /// <param name="visibleColItems">The visible columns collection.</param>
        /// <param name="cell">The cell.</param>
        /// <param name="rowNum">The row number.</param>
        /// <param name="colNum">The column number.</param>
        private void GetCellDimension(List<HierarchyItem> visibleRowItems, List<HierarchyItem> visibleColItems, GridCell cell, out int rowNum, out int colNum)
        {
            // The outputs are positions in the visible leaf lists, not absolute indexes. Each
            // stays -1 when the cell's row or column item is not among the visible leaves.
            colNum = -1;
            rowNum = -1;
            for (int i = 0; i < visibleRowItems.Count; i++)
            {
                HierarchyItem rowItem = visibleRowItems[i];
                if (rowItem == cell.RowItem)
                {
                    rowNum = i;
                }
                for (int j = 0; j < visibleColItems.Count; j++)
                {
                    HierarchyItem colItem = visibleColItems[j];
                    if (colItem == cell.ColumnItem)
                    {
                        colNum = j;
                    }
                }
            }
        }

        /// <summary>
        /// Select all cells in the area, defined by the start and cells.
        /// </summary>
        /// <param name="startCell">The start cell.</param>
        /// <param name="endCell">The end cell.</param>
        private void SelectAllCellsInArea(GridCell startCell, GridCell endCell)
        {
            // Corner positions come from the visible leaf lists, so the rectangle follows
            // on-screen order whichever corner the drag started from.
            List<HierarchyItem> visibleRowItems = null;
            this.rowsHierarchy.GetVisibleLeafLevelItems(out visibleRowItems);
            List<HierarchyItem> visibleColItems = null;
            this.columnsHierarchy.GetVisibleLeafLevelItems(out visibleColItems);

            int minY = -1;
            int maxY = -1;
            int minX = -1;
            int maxX = -1;

            for (int i = 0; i < visibleRowItems.Count; i++)
            {
                HierarchyItem rowItem = visibleRowItems[i];
                if (rowItem == startCell.RowItem)
                {
                    minY = i;
                }
                if (rowItem == endCell.RowItem)
                {
                    maxY = i;
                }
                for (int j = 0; j < visibleColItems.Count; j++)
                {
                    HierarchyItem colItem = visibleColItems[j];
                    if (colItem == startCell.ColumnItem)
                    {
                        minX = j;
                    }
                    if (colItem == endCell.ColumnItem)
                    {
                        maxX = j;
                    }
                }
            }
            // Min and max put the corners in order. For example, a start at row 5, column 1 and an
            // end at row 2, column 3 select rows 2 to 5 and columns 1 to 3, twelve cells in all.
            int yMin = Math.Min(minY, maxY);
            int yMax = Math.Max(maxY, minY);

            int xMin = Math.Min(minX, maxX);
            int xMax = Math.Max(maxX, minX);

            for (int i = yMin; i <= yMax; i++)
            {
                HierarchyItem rowItem = visibleRowItems[i];

                for (int j = xMin; j <= xMax; j++)
                {
                    HierarchyItem colItem = visibleColItems[j];
                    this.CellsArea.InternalSelectCell(rowItem, colItem);
                }
            }
        }

        #endregion Protected Methods 

        #region Private Methods (10) 

        /// <summary>
        /// Renders the grid content.
        /// </summary>
        private void RenderGridContent()
        {
            // The drawing area starts at the current scroll offset and has the control's full
            // size, and cells are drawn.
            Rect res;
            Point pt = this.ScrollOffset;
            res = new Rect(pt.X, this.ScrollOffset.Y, this.GetWidth(), this.GetHeight());
            this.RenderGridContent(true, res);
        }

        /// <summary>
        /// Renders the grid content.
        /// </summary>
        /// <param name="drawCells">if set to <c>true</c> [draw cells].</param>
        private void RenderGridContent(bool drawCells, Rect rect)
        {
            // Forwards with updateSelection set to false, which requests a full cell refresh
            // rather than a selection-only one.
            this.RenderGridContent(drawCells, false, rect);
        }

        /// <summary>
        /// Renders the grid content.
        /// </summary>
        /// <param name="drawCells">if set to <c>true</c> [draw cells].</param>
        private void RenderGridContent(bool drawCells, bool updateSelection, Rect rect)
        {
            // PaintSuspended is set for the whole pass, so nested calls during drawing return at
            // once. A column resize in progress or an empty rect also skips drawing.
            if (this.PaintSuspended)
            {
                return;
            }          

            if (this.colResizeState == COL_RESIZE_STATES.RESIZING)
            {
                return;
            }

            if (rect.Width == 0 ||
                rect.Height == 0)
            {
                return;
            }

            this.PaintSuspended = true;
            // Recorded for this pass; the same flag also picks the cell refresh mode near the end.
            this.isUpdatingSelection = updateSelection;


            // Column visibility, counts and indexes are rebuilt only when flagged; the rows
            // hierarchy refreshes its counts and indexes in the same way.
            if (this.ColumnsHierarchy.ColumnsCountRequresUpdate)
            {
                this.ColumnsHierarchy.UpdateVisibleLeaves();
                this.ColumnsHierarchy.UpdateColumnsCount();
                this.ColumnsHierarchy.UpdateColumnsIndexes();

            }

            if (this.RowsHierarchy.ColumnsCountRequresUpdate)
            {
                this.RowsHierarchy.UpdateColumnsCount();
                this.RowsHierarchy.UpdateColumnsIndexes();
            }

            // Before layout has produced a size nothing is drawn. PaintSuspended must be cleared
            // on every exit after it was set, or all later renders would be skipped.
            if (this.GetWidth() == 0 || this.GetHeight() == 0)
            {
                this.PaintSuspended = false;
                return;
            }

            // The disabled overlay mirrors the filter window's visibility. The filter window's
            // z-index rises by one on every pass that gets this far.
            this.disabledRect.Visibility = this.filteringWindow.Visibility;

            int val = (int)this.filteringWindow.GetValue(Canvas.ZIndexProperty);
            this.filteringWindow.SetValue(Canvas.ZIndexProperty, val + 1);

            // While the filter window is open the grid content is not redrawn, and the cursor is
            // forced to an arrow.
            if (this.filteringWindow.Visibility == Visibility.Visible)
            {
                this.Cursor = Cursors.Arrow;
                this.PaintSuspended = false;
                return;
            }

            ((Panel)this.gridCanvas).Background = this.Background;

            // Grouping by at least one column hides the rows hierarchy for this and later passes.
            if (this.GroupingEnabled && this.groupingColumns.Count > 0)
            {
                this.rowsHierarchy.Visible = false;
            }

            // Pre-rendering runs before the hierarchy widths and heights below are read, and only
            // for a hierarchy that reports it is needed.
            bool preRenderRequired = this.columnsHierarchy.PreRenderRequired || this.rowsHierarchy.PreRenderRequired;
            if (preRenderRequired)
            {
                if (this.columnsHierarchy.PreRenderRequired)
                {
                    this.columnsHierarchy.PreRender();
                }
                if (this.rowsHierarchy.PreRenderRequired)
                {
                    this.rowsHierarchy.PreRender();
                }
            }

            // Offsets are the header sizes of the visible hierarchies: cells start below the
            // column headers and to the right of the row headers.
            double topOffset = this.ColumnsHierarchy.Visible ? columnsHierarchy.Height : 0;
            double leftOffset = this.RowsHierarchy.Visible ? rowsHierarchy.Width : 0;

            // The scrollable extent is the full content size; for example, columns 800 wide plus
            // visible row headers 40 wide give a width of 840. The scroll bars resynchronize only
            // when this size changes or a sync was requested.
            Size sz = new Size(columnsHierarchy.Width + (this.rowsHierarchy.Visible ? rowsHierarchy.Width : 0), rowsHierarchy.Height + (this.columnsHierarchy.Visible ? columnsHierarchy.Height : 0));

            if (this.scrollableAreaSize != sz ||
                this.isSyncScrollRequired)
            {
                this.scrollableAreaSize = sz;
                this.SynchronizeScrollBars();
            }

            this.AdjustBorderLines();

            // When rect spans the full control height, the visible row height leaves out the
            // column header and a visible horizontal scroll bar; for example, a height of 300 with
            // a 30 header and an 18 scroll bar gives 252. A negative result falls back to the full
            // height.
            double vh = rect.Height;
            if (rect.Height == this.GetHeight())
            {
                vh = rect.Height - topOffset - (this.hScrollBar.Visibility == Visibility.Visible ? this.hScrollBar.Height : 0);
                if (vh < 0)
                {
                    vh = rect.Height;
                }
            }

            this.RowsHierarchy.X = 0;
            this.RowsHierarchy.Y = topOffset;

            // The rows viewport starts at rect.Top, the vertical scroll position, and spans the
            // row header width.
            this.RowsHierarchy.ViewPort = new Rect(this.RowsHierarchy.X, rect.Top, this.RowsHierarchy.Width, vh);

            // Same rule for width: a full-width rect loses the row header and a visible vertical
            // scroll bar, with the full width as fallback when the result would be negative.
            double vw = rect.Width;
            if (rect.Width == this.GetWidth())
            {
                vw = rect.Width - leftOffset - (this.vScrollBar.Visibility == Visibility.Visible ? this.vScrollBar.Width : 0);
                if (vw < 0)
                {
                    vw = rect.Width;
                }
            }

            this.ColumnsHierarchy.X = leftOffset;
            this.ColumnsHierarchy.Y = 0;

            // The columns viewport starts at rect.Left, the horizontal scroll position, and spans
            // the header height.
            this.ColumnsHierarchy.ViewPort = new Rect(rect.Left, this.ColumnsHierarchy.Y, vw, this.ColumnsHierarchy.Height);

            // Headers refresh before cells. The cells then get bounds at the header offsets
            // covering the full hierarchy sizes, and a viewport equal to rect.
            this.RowsHierarchy.RefreshContent();
            this.ColumnsHierarchy.RefreshContent();
            if (drawCells)
            {
                this.CellsArea.Bounds = new Rect(this.ColumnsHierarchy.X, this.RowsHierarchy.Y, this.ColumnsHierarchy.Width, this.RowsHierarchy.Height);
                this.CellsArea.ViewPort = new Rect(rect.X, rect.Y, rect.Width, rect.Height);
                // A full refresh passes whether either hierarchy flagged a render; a
                // selection-only pass refreshes just the selection visuals.
                if (!updateSelection)
                {
                    this.CellsArea.RefreshContent(this.rowsHierarchy.IsRenderRequired || this.columnsHierarchy.IsRenderRequired);
                }
                else
                {
                    this.CellsArea.RefreshSelectionContent();
                }
            }
            // Dirty item properties and render flags are cleared only after every part of the pass
            // has used them.
            this.rowsHierarchy.ItemProperties.ClearDirty();
            this.columnsHierarchy.ItemProperties.ClearDirty();
            // A visible drag element is moved to a z-index that keeps it above the refreshed
            // content.
            if (this.draggingItem != null &&
                this.dragElement.Visibility == Visibility.Visible)
            {
                this.dragElement.SetValue(Canvas.ZIndexProperty, 10000);
            }
            
            this.rowsHierarchy.IsRenderRequired = false;
            this.columnsHierarchy.IsRenderRequired = false;
            this.PaintSuspended = false;
        }

        /// <summary>
        /// Adjusts the border lines.
        /// </summary>
        private void AdjustBorderLines()
        {
            // Four lines frame the control at its current width and height. The bottom and right
            // lines are hidden while the matching scroll bar is visible.
            this.leftBorder.Stroke = this.BorderBrush;
            this.rightBorder.Stroke = this.BorderBrush;
            this.topBorder.Stroke = this.BorderBrush;
            this.bottomBorder.Stroke = this.BorderBrush;
            this.topBorder.X1 = this.bottomBorder.X1 = 0;
            this.topBorder.X2 = this.bottomBorder.X2 = this.rightBorder.X1 = this.rightBorder.X2 = this.GetWidth();
            this.leftBorder.Y1 = this.rightBorder.Y1 = 0;
            this.leftBorder.Y2 = this.rightBorder.Y2 = this.bottomBorder.Y1 = this.bottomBorder.Y2 = this.GetHeight();

            if (this.hScrollBar.Visibility == Visibility.Visible)
            {
                this.bottomBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.bottomBorder.Visibility = Visibility.Visible;
            }

            if (this.vScrollBar.Visibility == Visibility.Visible)
            {
                this.rightBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.rightBorder.Visibility = Visibility.Visible;
            }


        } 

        /// <summary>
        /// Refreshes the mouse cursor.
        /// </summary>
        private void RefreshMouseCursor()
        {
            // A drag in progress always shows the hand cursor. Otherwise the item under the last
            // mouse position decides the cursor through ItemMouseMove.
            if (this.draggingItem != null)
            {
                this.UpdateCursor(CURSOR_TYPE.HAND);
                return;
            }
            Point pt = this.currentPosition;

            HierarchyItem item = this.RowsHierarchy.HitTest(pt);

            if (item == null)
            {
                item = this.ColumnsHierarchy.HitTest(pt);
            }
            if (item != null)
            {
                this.ItemMouseMove(pt, item);
            }
            else
            {
                // Outside any item, an active resize keeps the resize cursor for its direction;
                // otherwise the arrow is used.
                if (this.resizingItem != null)
                {
                    this.UpdateCursor(this.isHorizontalResize ? CURSOR_TYPE.COLUMN_RESIZE : CURSOR_TYPE.ROW_RESIZE);
                }
                else
                {
                    this.UpdateCursor(CURSOR_TYPE.ARROW);
                }
            }
        }

        /// <summary>
        /// Update the mouse cursor.
        /// </summary>
        /// <param name="cursorType">
        /// The cursor type.
        /// </param>
        private void UpdateCursor(CURSOR_TYPE cursorType)
        {
            // Most cases assign only when the cursor differs from the one wanted, and CROSS maps
            // to the hand cursor; unknown types fall back to the arrow.
            switch (cursorType)
            {
                case CURSOR_TYPE.ARROW:
                    {
                        if (this.Cursor != Cursors.Arrow)
                        {
                            this.Cursor = Cursors.Arrow;
                        }
                        break;
                    }
                case CURSOR_TYPE.CROSS:
                    {
                        this.Cursor = Cursors.Hand;
                        break;
                    }
                case CURSOR_TYPE.COLUMN_RESIZE:
                    {
                        if (this.Cursor != Cursors.SizeWE)
                        {
                            this.Cursor = Cursors.SizeWE;
                        }
                        break;
                    }
                case CURSOR_TYPE.ROW_RESIZE:
                    {
                        if (this.Cursor != Cursors.SizeNS)
                        {
                            this.Cursor = Cursors.SizeNS;
                        }
                        break;
                    }
                case CURSOR_TYPE.HAND:
                    {
                        if (this.Cursor != Cursors.Hand)
                        {
                            this.Cursor = Cursors.Hand;
                        }
                        break;
                    }
                default:
                    {
                        if (this.Cursor != Cursors.Arrow)
                        {
                            this.Cursor = Cursors.Arrow;
                        }
                        break;
                    }
            }
            // The requested type is stored even when the cursor did not change, so OnCursorChanged
            // can reapply it after a tooltip.
            this.currentCursorType = cursorType;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e); 
            // Deltas larger than one small change are capped at three small changes in the wheel's
            // direction; for example, a delta of 120 with SmallChange 10 becomes 30. Positive
            // deltas are subtracted from the value, moving toward the top.
            double s = e.Delta;
            if (Math.Abs(s) > this.vScrollBar.SmallChange)
            {
                s = s / Math.Abs(s) * this.vScrollBar.SmallChange * 3;
            }
            
            // The new value is clamped to the scroll bar's minimum and maximum instead of being
            // assigned out of range.
            if (this.vScrollBar.Maximum < this.vScrollBar.Value - s)
            {
                this.vScrollBar.Value = this.vScrollBar.Maximum;
            }
            else if (this.vScrollBar.Minimum > this.vScrollBar.Value - s)
            {
                this.vScrollBar.Value = this.vScrollBar.Minimum;
            }
            else
            {
                this.vScrollBar.Value = this.vScrollBar.Value - s;
            }
            // Marked handled so the wheel event does not also reach enclosing elements.
            e.Handled = true;
        }

        /// <summary>
        /// Return the hierarchy item after the current based on the search parameters 
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <param name="searchRow">Pass true to search the rows, false to search the columns.</param>
        /// <param name="previous">Pass true to get the preivous item</param>
        /// <param name="column">The current column item.</param>
        /// <param name="row">The current row item.</param>
        /// <returns></returns>
        private HierarchyItem HitTest(Point pt,bool searchRow, bool previous, HierarchyItem column, HierarchyItem row)
        {
            // Finds the given row (or column) among the visible leaf items by list order and
            // returns the next item, or, when previous is set, the one before it.
            List<HierarchyItem> visibleRowItems = null;
            this.rowsHierarchy.GetVisibleLeafLevelItems(out visibleRowItems);
            List<HierarchyItem> visibleColItems = null;
            this.columnsHierarchy.GetVisibleLeafLevelItems(out visibleColItems);

            bool b = false;

            HierarchyItem _prev = null;
           

            foreach (HierarchyItem item in visibleRowItems)
            {
                bool sFound = false;
                if (searchRow)
                {
                    // Items before the target are kept in _prev, reaching the target sets b, and
                    // the following item ends the search. For example, visible rows A, B, C with
                    // row B give C, or A when previous is set.
                    if (item != row && !b)
                    {
                        _prev = item;
                        continue;
                    }
                    if (!b)
                    {
                        b = true;
                        continue;
                    } 

                    if (b)
                    {
                        if (!previous)
                        {
                            return item;
                        }
                        else
                        {
                            return _prev;
                        }
                    }
                }
                else
                {
                    // Columns follow the same scheme, and the search repeats for each visible row.
                    // With no visible rows nothing is searched and the result is null.
                    foreach (HierarchyItem cItem in visibleColItems)
                    {
                        if (cItem != column && !sFound)
                        {
                            _prev = cItem;                            
                            continue;
                        }
                        if (!sFound)
                        {
                            sFound = true;
                            continue;
                        }

                        if (sFound)
                        {
                            if (!previous)
                            {
                                return cItem;
                            }
                            else
                            {
                                return _prev;
                            }
                        }
                    }
                }
            }
            // When the target is last or absent, previous yields the last item kept before it, and
            // next yields null.
            if (previous)
            {
                return _prev;
            }
            return null;
        }       

        /// <summary>
        /// Gets the selected shape.
        /// </summary>
        private void GetSelectedShape()
        {
            // Counts the distinct row and column items among the selected cells; for example,
            // cells in rows A, A, B and columns X, Y, X give 2 rows and 2 columns. Contains makes
            // this quadratic in the selection size.
            List<HierarchyItem> selRows = new List<HierarchyItem>();
            List<HierarchyItem> selCols = new List<HierarchyItem>();
            foreach (GridCell cell in this.CellsArea.SelectedCells)
            {
                if (selRows.Contains(cell.RowItem) == false)
                {
                    selRows.Add(cell.RowItem);
                }

                if (selCols.Contains(cell.ColumnItem) == false)
                {
                    selCols.Add(cell.ColumnItem);
                }
            }

            this.selectedRowsCount = selRows.Count;
            this.selectedColumnsCount = selCols.Count;
        }

        #endregion Private Methods 

        #endregion Methods 
    }
}
