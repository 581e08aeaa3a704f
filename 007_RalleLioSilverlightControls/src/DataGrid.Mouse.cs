/*
 * Turns raw mouse input on the grid canvas into column and row resizing, header drag and drop,
 * cell hover and highlight, tooltips, selection, editor activation, and click or double-click
 * events. Every mouse move passes through grid_MouseMove and then HandleMouseMove, which tries
 * drag and drop first, then an active resize, then hierarchy headers, then cells. Resizing is a
 * three-step state machine kept in colResizeState: ItemMouseMove arms it when the pointer is near
 * an edge, the left button press starts it, and later moves call DoResize. The handlers share
 * state across events, including currentPosition, resizingItem, gridCellMouseOver,
 * isMouseLeftButtonDown and the down and up timestamps. EnsureVisible and
 * GetVisibleCellsZeroBasedRect scroll an item or cell into view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Browser;
using System.Windows.Controls.Primitives;
using RalleLio.Silverlight.Menu;
using RalleLio.Silverlight.Utilities;
namespace RalleLio.Silverlight.Controls
{
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable 
    {
        /// <summary>
        /// Draws the resize guide line and the size tooltip for resizingItem while the button is
        /// held; the item's own size is not changed here. The new size is the distance from the
        /// item's grid origin to the pointer. For example, a column starting at X=120 with the
        /// pointer at X=250 gives 130, and "Width: 130 pixels" is shown if 130 lies within the
        /// column's minimum and maximum width.
        /// </summary>
        private void DoResize(Point point)
        {
            if (this.resizingItem == null || !resizingItem.Hierarchy.AllowResize)
                return;


            // Grouping columns keep a fixed width, so no guide is drawn for them.
            if (columnsHierarchy.IsGroupingColumn(resizingItem))
                return;

            if (isHorizontalResize)
            {
                UpdateCursor(CURSOR_TYPE.COLUMN_RESIZE);
            }
            else
            {
                UpdateCursor(CURSOR_TYPE.ROW_RESIZE);
            }

            // Keeps the item being resized focused, so hover logic elsewhere treats it as the
            // current item during the drag.
            this.FocusedItem = resizingItem;
            double oldone,oldtwo;
            Point ppp = resizingItem.GridCoordinates;
            oldone = ppp.X;
            oldtwo = resizingItem.GridCoordinates.Y;

            bool showTooltip = false;

            if (this.ResizeLine.Visibility == Visibility.Collapsed)
                this.ResizeLine.Visibility = Visibility.Visible;

            // The z-order values here and below stack the drop indicator at 10000, the resize line
            // at 10001 and the tooltip at 10002, which keeps the tooltip above the line.
            this.ResizeLine.SetValue(Canvas.ZIndexProperty, 10001);
            if (isHorizontalResize)
            {
                double value  = Math.Abs(point.X - oldone);

                //Check if turned on the other side
                if (point.X < oldone)
                    return;

                ResizeLine.X1 = ResizeLine.X2 = point.X;
                // The vertical guide spans the whole height of the cells area, starting at its
                // top.
                ResizeLine.Y1 = this.CellsArea.Bounds.Y;
                ResizeLine.Y2 = ResizeLine.Y1 + GetHeight();
                // Outside the allowed range the line still follows the pointer, but the tooltip is
                // not shown for this move.
                if (value >= resizingItem.MinimumWidth && value <= resizingItem.MaximumWidth)
                {
                    if (this.ResizeTooltipEnabled)
                        this.ResizeTooltip.Content = "Width: " + (int)value + " pixels";
                    showTooltip = true;
                }
            }
            else
            {
                double value = Math.Abs(point.Y - oldtwo);
                // Same rule for rows: a pointer above the row's top edge is ignored.
                if (point.Y < oldtwo)
                    return;

                ResizeLine.Y1 = ResizeLine.Y2 = point.Y;
                ResizeLine.X1 = this.CellsArea.Bounds.X;
                ResizeLine.X2 = ResizeLine.X1 + GetWidth();
                if (value >= resizingItem.MinimumHeight && value <= resizingItem.MaximumHeight)
                {
                    if (this.ResizeTooltipEnabled)
                        this.ResizeTooltip.Content = "Height: " + (int)value + " pixels";
                    showTooltip = true;
                }
            }

            if (showTooltip && this.ResizeTooltipEnabled)
            {
                if (this.ResizeTooltip.Visibility != Visibility.Visible)
                    ResizeTooltip.Visibility = Visibility.Visible;

                // The tooltip sits at the pointer in grid coordinates.
                this.ResizeTooltip.SetValue(Canvas.LeftProperty, point.X);
                this.ResizeTooltip.SetValue(Canvas.TopProperty, point.Y);
                this.ResizeTooltip.SetValue(Canvas.ZIndexProperty, 10002);
            } 
        }

        private void grid_GotFocus(object sender, RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }

        private void grid_LostFocus(object sender, RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Entry point for every mouse move on the grid. Input is ignored while the disabled
        /// overlay is visible. Keyboard focus is then put back on the active editor, or on the grid
        /// if there is none, so key input keeps going to the right place.
        /// </summary>
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.disabledRect.Visibility == Visibility.Visible)
                return;
            base.OnMouseMove(e);
            // cursorPosition is set on left-button press, so when the pointer is still at that
            // point only the cursor shape is refreshed and no hover or drag logic runs.
            if (cursorPosition == e.GetPosition(this))
            {
                //No cursor position changed
                RefreshMouseCursor();
                return;
            }
            // currentPosition is the shared pointer location used by every hit test in this file,
            // including those in the button handlers.
            currentPosition = e.GetPosition(this);
            HandleMouseMove(e);
            if (activeEditor.Editor != null)
            {
               EnsureEditorFocus();
            }
            else this.Focus();
            return;
        }

        /// <summary>
        /// Moves the drag element and updates the drop indicators, or begins a drag
        /// </summary>
        /// <returns>true when a drag was begun, false while a drag is in progress</returns>
        private bool HandleDragDrop()
        {
            HierarchyItem hitTestItem = columnsHierarchy.HitTest(currentPosition);
          
            if (hitTestItem != null && columnsHierarchy.IsGroupingColumn(hitTestItem))
                    hitTestItem = null;

            if (hitTestItem == null)
                hitTestItem = rowsHierarchy.HitTest(currentPosition);
            
            // A visible drag element means a drag is already under way; otherwise the first move
            // after a press on a header starts one.
            if (this.dragElement.Visibility == Visibility.Visible)
            {
                dragElement.SetValue(Canvas.LeftProperty, currentPosition.X);
                dragElement.SetValue(Canvas.TopProperty, currentPosition.Y);
                // The target changed, so the grid is redrawn to erase the indicator drawn for the
                // previous target.
                if (lastDragItem != hitTestItem)
                {
                    InternalRefresh();
                }
                
                bool isFirstLastSpanCell = false;
                if (hitTestItem != null)
                {
                    List<CellSpan> spansList = this.CellsArea.GetItemSpans(hitTestItem);
                    // Items covered by a cell span get no drop indicator.
                    if (spansList != null && spansList.Count > 0) //Means in span area
                        isFirstLastSpanCell = true;
                }

                // The dragged item itself and fixed items are also excluded as targets.
                if (hitTestItem != null && hitTestItem != draggingItem && this.AllowDragDropIndication && !isFirstLastSpanCell && !hitTestItem.Fixed)
                {
                    // A target that refuses the drop gets a redraw to wipe any stale indicator,
                    // and no new indicator is drawn.
                    if (!CanDrop(hitTestItem))
                    {
                        InternalRefresh();
                        return false;
                    }
                    UpdateDragDropIndicators(hitTestItem);
                }
                lastDragItem = hitTestItem;
                RefreshMouseCursor();
                return false;
            }
            BeginDrag(hitTestItem);
            return true;
        }

        /// <summary>
        /// Runs the move pipeline in order: drag and drop, an active resize, a hovered hierarchy
        /// header, then a hovered cell. The tooltip and drop indicator are hidden at the start of
        /// each move and shown again only if a later step asks for them.
        /// </summary>
        private void HandleMouseMove(MouseEventArgs args)
        {
            this.gridToolTip.Visibility = Visibility.Collapsed;
            this.dragIndicator.Visibility = Visibility.Collapsed;

            // canDrag is set by a left press on a header. A drag in progress consumes the move.
            // When HandleDragDrop has just started a drag it returns true, and the rest of this
            // pipeline still runs for that move.
            if (canDrag && !HandleDragDrop())
                return;


            // While RESIZING, moves only update the guide line, and no hit testing or selection
            // happens.
            if (colResizeState == COL_RESIZE_STATES.RESIZING)
            {
                DoResize(currentPosition);
                RefreshMouseCursor();
                return;
            }

            // Resize state is reset on each move so that ItemMouseMove re-arms it only while the
            // pointer is actually on an edge.
            colResizeState = COL_RESIZE_STATES.NO_RESIZE;
            this.resizingItem = null;
            HierarchyItem colItem = columnsHierarchy.HitTest(currentPosition);
            HierarchyItem rowItem = rowsHierarchy.HitTest(currentPosition);
            if (colItem != null || rowItem != null)
            {
                // The column header takes priority when both hierarchies report a hit.
                HierarchyItem item = colItem == null ? rowItem : colItem;
                HierarchyItemEventArgs arg = new HierarchyItemEventArgs(item);
                OnHierarchyItemMouseMove(arg);
                // Moving onto a header counts as leaving any hovered cell, which also closes a
                // hover-opened editor.
                HandleCellMouseLeave(this.gridCellMouseOver);
                gridCellMouseOver = null;
                ItemMouseMove(currentPosition, item);

                if (this.FocusedItem != item) //Now on another item
                {
                    this.FocusedItem = item;
                    // Dragging with the left button across headers extends the selection.
                    if (this.isMouseLeftButtonDown)
                        UpdateSelection();
                }


                if (this.enableToolTips)
                    StartTooltipTimer(rowItem, colItem);

                //Highlight column or row on the grid
                Rect highlightRect = Rect.Empty;
                if ( CellsHighlightOnHierarchyItemMoveEnabled)
                {
                    // cellsHighlightMode is a flag set. A row header highlights its whole row, and
                    // a column header its whole column, only when the matching flag is set.
                    if ((item.IsRowsHierarchyItem && (this.cellsHighlightMode & CELLS_HIGHLIGHT_MODE.ROW) == CELLS_HIGHLIGHT_MODE.ROW) ||
                        (item.IsColumnsHierarchyItem && (this.cellsHighlightMode & CELLS_HIGHLIGHT_MODE.COLUMN) == CELLS_HIGHLIGHT_MODE.COLUMN))
                    {
                        if (item.IsColumnsHierarchyItem)
                        {
                            highlightRect = new Rect(item.X, 0, item.DisplayWidth, this.RowsHierarchy.Height);
                        }
                        else
                        {
                            highlightRect = new Rect(0, item.Y, this.ColumnsHierarchy.Width, item.DisplayHeight);
                        }
                        // No header highlight is shown while columns are grouped, or when the
                        // pointer is over a row's details area.
                        if ((item.IsColumnsHierarchyItem && GroupingEnabled && groupingColumns.Count > 0) ||
                                (item.IsRowsHierarchyItem && RowsHierarchy.IsOnRowDetails(currentPosition, item))
                            )
                            highlightRect = Rect.Empty;
                    }
                }
                if (highlightRect.IsEmpty)
                    this.CellsArea.HideHighlight();
                else this.CellsArea.DisplayCellsHighlight(highlightRect);
                
                RefreshMouseCursor();
                return;
            }

            // The pointer is on no header, so resize and focus state are cleared before the cells
            // are tested.
            this.resizingItem = null;
            this.FocusedItem = null;
            this.colResizeState = COL_RESIZE_STATES.NO_RESIZE;
            
            //Last position is not on any item, hence normal cursor
            UpdateCursor(CURSOR_TYPE.ARROW);

            //Check if cell location
           
            GridCell prevCell = this.gridCellMouseOver;

            int visibleRowIndex = -1, visibleColumnIndex = -1;


            Point loc = currentPosition;
            if (this.CellsArea.HitTest(loc, ref colItem, ref rowItem, ref visibleRowIndex, ref visibleColumnIndex))
            {
                // The existing GridCell is reused while the pointer stays in the same row and
                // column. A new instance is made only when the cell changes, which keeps the
                // IsSameAs checks below from firing enter and leave events on every move.
                if (gridCellMouseOver == null || gridCellMouseOver.RowItem != rowItem || gridCellMouseOver.ColumnItem != colItem)
                    gridCellMouseOver = new GridCell(rowItem, colItem, this.CellsArea);

                Rect cellHighlightRect = Rect.Empty;
                // Exact COLUMN or exact ROW highlights the full column or row. Any other value
                // that includes SINGLE_CELL highlights only this cell.
                if (cellsHighlightMode == CELLS_HIGHLIGHT_MODE.COLUMN)
                {
                    cellHighlightRect = new Rect(gridCellMouseOver.ColumnItem.X, 0, gridCellMouseOver.ColumnItem.DisplayWidth, this.RowsHierarchy.Height);
                }
                else if (cellsHighlightMode == CELLS_HIGHLIGHT_MODE.ROW)
                {
                    cellHighlightRect = new Rect(0, gridCellMouseOver.RowItem.Y, this.ColumnsHierarchy.Width, gridCellMouseOver.RowItem.DisplayHeight);
                }
                else if ((cellsHighlightMode & CELLS_HIGHLIGHT_MODE.SINGLE_CELL) == CELLS_HIGHLIGHT_MODE.SINGLE_CELL)
                {
                    cellHighlightRect = gridCellMouseOver.Bounds;
                    // Selected cells and group rows that have child items get no single-cell
                    // highlight.
                    if (gridCellMouseOver.Selected)
                        cellHighlightRect = Rect.Empty;

                    if (GroupingEnabled && groupingColumns.Count > 0 && gridCellMouseOver.RowItem.Items.Count > 0)
                        cellHighlightRect = Rect.Empty;

                    // Shrinks the highlight so it covers the cell but not the row's visible
                    // details panel below it.
                    if (!cellHighlightRect.IsEmpty && gridCellMouseOver.RowItem.RowDetailsVisiblity == Visibility.Visible)
                        cellHighlightRect.Height -= gridCellMouseOver.RowItem.RowDetailsHeight;
                }

                // Grouping columns and row-detail areas never get a highlight, whatever the mode.
                if (this.ColumnsHierarchy.IsGroupingColumn(gridCellMouseOver.ColumnItem) || this.RowsHierarchy.IsOnRowDetails(currentPosition, gridCellMouseOver.RowItem))
                    cellHighlightRect = Rect.Empty;

                if (cellHighlightRect.IsEmpty)
                    this.CellsArea.HideHighlight();
                else this.CellsArea.DisplayCellsHighlight(cellHighlightRect);
            }
            else
            {
                this.CellsArea.HideHighlight();
                gridCellMouseOver = null;
            }

            // Leave fires for the old cell before enter fires for the new one. Both are skipped
            // while the pointer stays inside one cell.
            if (prevCell != null && !prevCell.IsSameAs(gridCellMouseOver))
                HandleCellMouseLeave(prevCell);

            if (gridCellMouseOver != null && !gridCellMouseOver.IsSameAs(prevCell))
            {
                OnCellMouseEnter(new CellEventArgs(gridCellMouseOver));
                OnCellMouseMove(new CellMouseEventArgs(gridCellMouseOver, args));

                if (this.enableToolTips)
                    StartTooltipTimer(rowItem, colItem);

                // Hovering a cell can open an editor only when none is already active.
                if (activeEditor.Editor == null)
                    ShowEditor(rowItem, colItem, EditorActivationFlags.MOUSE_MOVE);

                if (this.isMouseLeftButtonDown)
                    UpdateSelection();
            }
        }

        /// <summary>
        /// Raises the cell-leave event for cell, then closes any active editor with the mouse-move
        /// flag. Nothing happens when cell is null.
        /// </summary>
        private void HandleCellMouseLeave(GridCell cell)
        {
            if (cell == null)
                return;

            OnCellMouseLeave(new CellEventArgs(cell));
            if (activeEditor.Editor != null)
            {
                KeyEventArgs keyArgs = null;
                HideEditor(EditorActivationFlags.MOUSE_MOVE, keyArgs, true);
            }
        }

        /// <summary>
        /// When both items are given, they are replaced by the origin items of the cell span that
        /// contains them, so a merged cell gets one tooltip. Restarting the timer means the tooltip
        /// appears only after the pointer rests for toolTipShowDelay.
        /// </summary>
        private void StartTooltipTimer(HierarchyItem rowItem, HierarchyItem colItem)
        {
            if (rowItem != null && colItem != null)
            {
                CellSpan span = cellsArea.GetCellSpan(rowItem, colItem);
                rowItem = span.RowItem;
                colItem = span.ColumnItem;
            }

            toolTipEventArgs = new ToolTipEventArgs(rowItem, colItem);
            timerToolTip.Stop();
            timerToolTip.Interval = toolTipShowDelay;
            timerToolTip.Start();
        }

        /// <summary>
        /// Stopping the show timer makes each rest fire at most once. The hide timer is stopped
        /// too, so it cannot collapse the tooltip that is about to appear.
        /// </summary>
        private void timerToolTip_Tick(object sender, EventArgs e)
        {
            timerToolTip.Stop();
            timerToolTipHide.Stop();
            if (toolTipEventArgs != null)
                OnToolTipShow(toolTipEventArgs);
        }

        private void timerToolTipHide_Tick(object sender, EventArgs e)
        {
            timerToolTipHide.Stop();
            if (this.gridToolTip.Visibility == Visibility.Visible)
                this.gridToolTip.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Draws the drop indicator over the half of dragItem that the pointer is in: left or right
        /// for columns, upper or lower for rows. lastIndicatorDirection remembers the chosen side
        /// for the drop.
        /// </summary>
        private void UpdateDragDropIndicators(HierarchyItem dragItem)
        {
            // DrawBounds are relative to the hierarchy. Adding the hierarchy offset and
            // subtracting its scroll position gives grid coordinates, so they can be compared with
            // currentPosition.
            Rect bounds = dragItem.DrawBounds;
            if (dragItem.IsRowsHierarchyItem && this.RowsHierarchy.CompactStyleRenderingEnabled)
                bounds.Height = dragItem.Height;

            if (dragItem.IsColumnsHierarchyItem)
            {
                bounds.X += this.ColumnsHierarchy.X - this.ColumnsHierarchy.ViewPort.X;
                bounds.Y += this.ColumnsHierarchy.Y;
            }
            else
            {
                bounds.X += this.RowsHierarchy.X;
                bounds.Y += this.RowsHierarchy.Y - this.RowsHierarchy.ViewPort.Y;
            }

            // The unclipped bounds are kept as the fallback indicator for when the pointer is in
            // neither half.
            Rect indicatorRect = bounds;
            if (dragItem.IsColumnsHierarchyItem)
            {
                // Clips the part of the column that is scrolled under the row headers before
                // splitting it. For example, bounds X=80 and Width=100 with the hierarchy at X=100
                // become X=100 and Width=80, giving halves from 100 to 140 and from 140 to 180.
                if (bounds.X < this.ColumnsHierarchy.X)
                {
                    bounds.Width -= this.ColumnsHierarchy.X - bounds.X;
                    bounds.X = this.ColumnsHierarchy.X;
                }

                Rect leftHalf = new Rect(bounds.X, bounds.Y, bounds.Width / 2, bounds.Height);
                Rect rightHalf = new Rect(bounds.X + bounds.Width / 2, bounds.Y, bounds.Width / 2, bounds.Height);
                if (leftHalf.Contains(currentPosition))
                {
                    // Switching sides needs a redraw to remove the arrow drawn for the other side.
                    if (lastIndicatorDirection != ArrowDirection.Left)
                        InternalRefresh();
                    lastIndicatorDirection = ArrowDirection.Left;
                    indicatorRect = leftHalf;
                }
                if (rightHalf.Contains(currentPosition))
                {
                    if (lastIndicatorDirection != ArrowDirection.Right)
                        InternalRefresh();
                    lastIndicatorDirection = ArrowDirection.Right;
                    indicatorRect = rightHalf;
                }
            }
            else
            {
                // Row version of the clip: the part scrolled above the rows hierarchy's top is cut
                // off before splitting.
                if (bounds.Y < this.RowsHierarchy.Y)
                {
                    bounds.Height -= this.RowsHierarchy.Y - bounds.Y;
                    bounds.Y = this.RowsHierarchy.Y;
                }

                Rect upperHalf = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2);
                Rect lowerHalf = new Rect(bounds.X, bounds.Y + bounds.Height / 2, bounds.Width, bounds.Height / 2);
                if (upperHalf.Contains(currentPosition))
                {
                    if (lastIndicatorDirection != ArrowDirection.Up)
                        InternalRefresh();
                    lastIndicatorDirection = ArrowDirection.Up;
                    indicatorRect = upperHalf;
                }
                if (lowerHalf.Contains(currentPosition))
                {
                    if (lastIndicatorDirection != ArrowDirection.Down)
                        InternalRefresh();
                    lastIndicatorDirection = ArrowDirection.Down;
                    indicatorRect = lowerHalf;
                }
            }

            if (!allowDragDropIndication)
            {
                this.dragIndicator.Visibility = Visibility.Collapsed;
                return;
            }

            dragIndicator.SetValue(Canvas.LeftProperty, indicatorRect.X);
            dragIndicator.SetValue(Canvas.TopProperty, indicatorRect.Y);
            dragIndicator.Width = indicatorRect.Width;
            dragIndicator.Height = indicatorRect.Height;
            dragIndicator.Visibility = Visibility.Visible;
            dragIndicator.SetValue(Canvas.ZIndexProperty, 10000);
        }

        private void dragBtn_LocationChanged(object sender, EventArgs e)
        {
            InternalRefresh();
        }

        /// <summary>
        /// Clamps a point to the cell region. When row headers are shown, X may not go left of them
        /// (plus the horizontal scroll offset). X is kept at least 20 pixels from the right edge. Y
        /// is kept below the column headers and no lower than the bottom of the rows hierarchy.
        /// </summary>
        private Point AdjustCurrentPosition(Point point)
        {
            if (rowsHierarchy.Visible)
            {
                double minX = rowsHierarchy.Width + ScrollOffset.X;
                if (point.X <= minX)
                    point.X = minX;
            }
            else if (point.X < 0)
                point.X = 0;

            if (rowsHierarchy.Visible)
            {
                if (point.X > GetWidth() - 20)
                    point.X = GetWidth() - 20;
            }
            else if (point.X > GetWidth() - rowsHierarchy.Width - 20)
                point.X = GetWidth() - rowsHierarchy.Width - 20;

            if (columnsHierarchy.Visible)
            {
                if (point.Y < columnsHierarchy.Height)
                    point.Y = columnsHierarchy.Height;
            }
            else if (point.Y < 0)
                point.Y = 0;

            if (point.Y > this.RowsHierarchy.Y + this.RowsHierarchy.Height)
                point.Y = this.RowsHierarchy.Y + this.RowsHierarchy.Height;

            return point;
        }

        /// <summary>
        /// Resets the grid to an empty state. Bindings, groupings, pivot fields, data and items are
        /// all cleared. The canvases of the old hierarchies and cells area are removed from
        /// gridCanvas before new instances replace them, so the old visuals do not stay on screen,
        /// and Refresh then lays out the new ones.
        /// </summary>
        public void Clear()
        {
            BoundFields.Clear();
            GroupingColumns.Clear();
            BoundPivotColumns.Clear();
            BoundPivotRows.Clear();
            ItemsSource = null;
            columnsHierarchy.Items.Clear();
            rowsHierarchy.Items.Clear();
            cellsArea.Clear();
            gridCanvas.Children.Remove(columnsHierarchy.ItemsCanvas);
            gridCanvas.Children.Remove(rowsHierarchy.ItemsCanvas);
            gridCanvas.Children.Remove(cellsArea.CellsAreaCanvas);
            columnsHierarchy = new ColumnsHierarchy(this);
            rowsHierarchy = new RowsHierarchy(this);
            cellsArea = new CellsArea(this);
            Refresh();
        }

        /// <summary>
        /// Returns the cell viewport in scrolled content coordinates. Header sizes are subtracted,
        /// then each visible scroll bar plus one pixel, with a floor of zero. The rectangle is then
        /// offset by the scroll values. For example, a grid 500 wide with 100-pixel row headers and
        /// a 17-pixel vertical bar gives a width of 382.
        /// </summary>
        private Rect GetVisibleCellsZeroBasedRect()
        {
            Rect rect = new Rect(0, 0, GetWidth(), GetHeight());
            if (columnsHierarchy.Visible)
            {
                if (rect.Height - columnsHierarchy.Height < 0)
                    rect.Height = 0;
                else
                    rect.Height -= columnsHierarchy.Height;
            }

            if (rowsHierarchy.Visible)
            {
                if (rect.Width - rowsHierarchy.Width < 0)
                    rect.Width = 0;
                else
                    rect.Width -= rowsHierarchy.Width;
            }

            if (vScrollBar.Visibility == Visibility.Visible)
            {
                if (rect.Width - vScrollBar.Width < 0)
                    rect.Width = 0;
                else
                    rect.Width -= vScrollBar.Width + 1;
            }

            if (hScrollBar.Visibility == Visibility.Visible)
            {
                if (rect.Height - hScrollBar.Height < 0)
                    rect.Height = 0;
                else
                    rect.Height -= hScrollBar.Height + 1;
            }

            rect.X += hScrollBar.Value;
            rect.Y += vScrollBar.Value;
            return rect;
        }

        /// <summary>
        /// Scrolls so that item is in view, without animation. It does nothing for null or already
        /// visible items. Column items are scrolled only horizontally.
        /// </summary>
        public void EnsureVisible(HierarchyItem item)
        {
            if (item == null || item.Visible)
                return;

            Rect visibleRect = GetVisibleCellsZeroBasedRect();
            Rect itemBounds = item.DrawBounds;

            // A positive offset scrolls back toward the start and a negative one scrolls forward.
            // For example, with the view starting at X=200 and an item at X=150, the offset is 50
            // and hScrollBar moves from 200 to 150. With the view's right edge at 600 and the
            // item's right edge at 650, the offset is -50, so the bar moves forward 50.
            double offsetX = 0;
            if (itemBounds.X < visibleRect.X)
                offsetX = visibleRect.X - itemBounds.X;
            else if (itemBounds.Right > visibleRect.Right)
                offsetX = visibleRect.Right - itemBounds.Right;

            double offsetY = 0;
            if (!item.IsColumnsHierarchyItem && itemBounds.Y < visibleRect.Top)
                offsetY = visibleRect.Top - itemBounds.Y;
            else if (!item.IsColumnsHierarchyItem && itemBounds.Bottom > visibleRect.Bottom)
                offsetY = visibleRect.Bottom - itemBounds.Bottom;

            // Animation is turned off for these two scroll changes, so the item is in place when
            // the method returns. The caller's mode is then restored.
            ScrollAnimationModes previousMode = ScrollAnimationMode;
            ScrollAnimationMode = ScrollAnimationModes.NO_ANIMATION;
            vScrollBar.Value -= offsetY;
            hScrollBar.Value -= offsetX;
            ScrollAnimationMode = previousMode;
        }

        /// <summary>
        /// Cell version of EnsureVisible. The column's bounds give the horizontal offset and the
        /// row's bounds the vertical one. It does nothing when the cell is incomplete or when both
        /// of its items are already visible.
        /// </summary>
        public void EnsureVisible(GridCell cell)
        {
            if (cell == null || cell.RowItem == null || cell.ColumnItem == null)
                return;

            if (cell.RowItem.Visible && cell.ColumnItem.Visible)
                return;

            Rect rowBounds = cell.RowItem.DrawBounds;
            Rect columnBounds = cell.ColumnItem.DrawBounds;
            Rect visibleRect = GetVisibleCellsZeroBasedRect();

            double offsetX = 0;
            if (columnBounds.X < visibleRect.X)
                offsetX = visibleRect.X - columnBounds.X;
            else if (columnBounds.Right > visibleRect.Right)
                offsetX = visibleRect.Right - columnBounds.Right;

            double offsetY = 0;
            if (rowBounds.Y < visibleRect.Top)
                offsetY = visibleRect.Top - rowBounds.Y;
            else if (rowBounds.Bottom > visibleRect.Bottom)
                offsetY = visibleRect.Bottom - rowBounds.Bottom;

            ScrollAnimationModes previousMode = ScrollAnimationMode;
            ScrollAnimationMode = ScrollAnimationModes.NO_ANIMATION;
            vScrollBar.Value -= offsetY;
            hScrollBar.Value -= offsetX;
            ScrollAnimationMode = previousMode;
        }

        /// <summary>
        /// Sets the hover cursor over a header and arms a resize when the pointer is within 3
        /// pixels of a resizable edge. The right edge sizes widths and, for non-column headers, the
        /// bottom edge sizes heights. If an item is already armed, only the matching resize cursor
        /// is kept.
        /// </summary>
        private void ItemMouseMove(Point point, HierarchyItem item)
        {
            if (this.resizingItem != null)
            {
                if (isHorizontalResize)
                {
                    UpdateCursor(CURSOR_TYPE.COLUMN_RESIZE);
                    return;
                }
                UpdateCursor(CURSOR_TYPE.ROW_RESIZE);
                return;
            }

            UpdateCursor(CURSOR_TYPE.CROSS);
            Rect bounds = item.DrawBounds;
            // Converts to grid coordinates. In compact row style only the row's own height counts,
            // not the space of its children.
            bounds.X += item.Hierarchy.X - item.Hierarchy.ViewPort.X;
            bounds.Y += item.Hierarchy.Y - item.Hierarchy.ViewPort.Y;
            if (item.IsRowsHierarchyItem && rowsHierarchy.CompactStyleRenderingEnabled)
                bounds.Height = item.Height;

            double top = bounds.Y;
            double right = bounds.Right;
            double bottom = bounds.Bottom;

            if (Math.Abs(right - point.X) <= 3 && point.Y >= top && point.Y <= bottom)
            {
                isHorizontalResize = true;
                if (item.Hierarchy.AllowResize && !columnsHierarchy.IsGroupingColumn(item))
                {
                    UpdateCursor(CURSOR_TYPE.COLUMN_RESIZE);
                    // Dragging a parent column's edge sizes its last visible leaf, the rightmost
                    // column actually shown.
                    this.resizingItem = item.IsColumnsHierarchyItem ? HierarchyItem.GetLastVisibleLeaf(item) : item;
                    // For a collapsed row item, resizingItem ends up as the last visible leaf
                    // anywhere in the rows hierarchy whose level is deeper than the item's.
                    if (!resizingItem.IsColumnsHierarchyItem && !resizingItem.Expanded)
                    {
                        List<HierarchyItem> leafItems;
                        this.RowsHierarchy.GetVisibleLeafLevelItems(out leafItems);
                        foreach (HierarchyItem leafItem in leafItems)
                        {
                            if (leafItem.itemLevel > resizingItem.itemLevel)
                                this.resizingItem = leafItem;
                        }
                    }
                    colResizeState = COL_RESIZE_STATES.READY_RESIZE;
                }
                return;
            }

            // Bottom-edge resizing applies only to row items, and it sizes the last visible leaf
            // unless compact row style is on.
            if (!item.IsColumnsHierarchyItem && Math.Abs(bottom - point.Y) <= 3)
            {
                isHorizontalResize = false;
                if (!item.IsRowsHierarchyItem || !this.RowsHierarchy.CompactStyleRenderingEnabled)
                    item = HierarchyItem.GetLastVisibleLeaf(item);

                if (item.Hierarchy.AllowResize)
                {
                    UpdateCursor(CURSOR_TYPE.ROW_RESIZE);
                    this.resizingItem = item;
                    colResizeState = COL_RESIZE_STATES.READY_RESIZE;
                }
            }
        }

        /// <summary>
        /// Ends a left-button gesture. Scroll-bar thumb drags are cancelled and mouse capture is
        /// released before the shared button-up handling runs.
        /// </summary>
        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CancelScrollBarDrag(vScrollBar, "VerticalThumb");
            CancelScrollBarDrag(hScrollBar, "HorizontalThumb");
            e.Handled = true;
            gridCanvas.ReleaseMouseCapture();
            HandleLeftMouseButtonUp(e);

            if (this.ResizeTooltipEnabled)
                this.ResizeTooltip.Visibility = Visibility.Collapsed;

            // A visible resize line means a resize gesture just finished, so the click and
            // double-click checks are skipped.
            if (this.ResizeLine.Visibility == Visibility.Visible)
            {
                this.isMouseLeftButtonDown = false;
                this.ResizeLine.Visibility = Visibility.Collapsed;
                return;
            }

            // A release within 400 ms of the press counts as a click. A release within 400 ms of
            // the previous release counts as a double click, so a quick second release raises
            // both.
            TimeSpan elapsed = DateTime.Now - timeLastDown;
            if (elapsed.TotalMilliseconds < 400)
                HandleMouseClick(e, MouseButton.Left);

            elapsed = DateTime.Now - timeLastUp;
            timeLastUp = DateTime.Now;
            if (elapsed.TotalMilliseconds < 400)
                HandleMouseDoubleClick(e, MouseButton.Left);

            // When no editor opened and exactly one cell is selected, selection is updated once
            // more on release.
            if (activeEditor.Editor == null && this.CellsArea.SelectedCellsCount == 1)
                UpdateSelection();

            InternalRefresh();
            this.isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// Starts a left-button gesture. Mouse capture keeps move and release events coming even
        /// when the pointer leaves the grid. A press on an armed edge only switches the state to
        /// RESIZING and returns, so no selection or editor logic runs.
        /// </summary>
        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            timeLastDown = DateTime.Now;
            RalleLio.Silverlight.Utilities.Licensing.LICheck(this);
            e.Handled = true;
            gridCanvas.CaptureMouse();

            bool isShiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            cursorPosition = e.GetPosition(this);
            this.isMouseLeftButtonDown = true;

            if (colResizeState == COL_RESIZE_STATES.READY_RESIZE)
            {
                colResizeState = COL_RESIZE_STATES.RESIZING;
                UpdateCursor(isHorizontalResize ? CURSOR_TYPE.COLUMN_RESIZE : CURSOR_TYPE.ROW_RESIZE);
                RefreshMouseCursor();
                return;
            }

            // A press that arrives while a resize is already in progress is ignored.
            if (colResizeState == COL_RESIZE_STATES.RESIZING)
                return;

            if (activeEditor.Editor != null)
                EnsureEditorFocus();
            else this.Focus();

            keysList.Clear();
            valuesList.Clear();

            bool isOverButton = false;
            // The hit tests below use currentPosition from the last move, not the press location.
            // A header hit enables dragging and chooses column or row selection mode; anything
            // else means cell selection.
            HierarchyItem hitItem = HitTest(currentPosition, ref isOverButton);
            if (hitItem != null)
            {
                OnHierarchyItemMouseDown(hitItem, e, MouseButton.Left);
                canDrag = true;
                if (isOverButton)
                    UpdateCursor(CURSOR_TYPE.ARROW);
                else
                    UpdateCursor(CURSOR_TYPE.CROSS);

                if (hitItem.IsColumnsHierarchyItem)
                    internalSelectMode = INTERNAL_SELECT_MODE.COL_SELECT;
                else
                    internalSelectMode = INTERNAL_SELECT_MODE.ROW_SELECT;
            }
            else
            {
                internalSelectMode = INTERNAL_SELECT_MODE.CELLS_SELECT;
            }

            // With Shift held the previous anchor is kept, so the selection extends from it
            // instead of starting again here.
            if (!isShiftPressed)
                selectStartPosition = currentPosition;

            HierarchyItem colItem = null;
            HierarchyItem rowItem = null;
            int visibleRowIndex = -1, visibleColumnIndex = -1;
            if (this.CellsArea.HitTest(currentPosition, ref colItem, ref rowItem, ref visibleRowIndex, ref visibleColumnIndex))
            {
                OnCellMouseDown(new CellMouseButtonEventArgs(new GridCell(rowItem, colItem, this.CellsArea), e, MouseButton.Left));
                KeyEventArgs keyArgs = null;
                // A press on an already selected cell passes an extra flag, so editors can open on
                // a second click instead of the first.
                if (this.CellsArea.IsCellSelected(rowItem, colItem))
                    ShowEditor(rowItem, colItem, EditorActivationFlags.MOUSE_CLICK | EditorActivationFlags.MOUSE_CLICK_SELECTED_CELL, keyArgs);
                else
                    ShowEditor(rowItem, colItem, EditorActivationFlags.MOUSE_CLICK, keyArgs);
            }

            // Selection is updated only when the press did not open an editor.
            if (activeEditor.Editor == null)
                UpdateSelection();

            RefreshMouseCursor();
        }

        /// <summary>
        /// A right press goes to a header if one is hit, otherwise to a cell. It shares
        /// timeLastDown with the left button for click timing.
        /// </summary>
        private void gridCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            timeLastDown = DateTime.Now;
            bool isOverButton = false;
            HierarchyItem hitItem = HitTest(currentPosition, ref isOverButton);
            if (hitItem != null)
            {
                OnHierarchyItemMouseDown(hitItem, e, MouseButton.Right);
                e.Handled = true;
                return;
            }

            GridCell cell = cellsArea.HitTest(currentPosition);
            if (cell != null)
            {
                OnCellMouseDown(new CellMouseButtonEventArgs(cell, e, MouseButton.Right));
                e.Handled = true;
            }
        }

        private void gridCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool isOverButton = false;
            // On right release a header hit raises the up event and shows that header's context
            // menu, then returns, so header right-clicks never reach the click and double-click
            // checks.
            HierarchyItem hitItem = HitTest(currentPosition, ref isOverButton);
            if (hitItem != null)
            {
                OnHierarchyItemMouseUp(hitItem, e, MouseButton.Right);
                DisplayContextMenu(hitItem);
                e.Handled = true;
                return;
            }

            GridCell cell = cellsArea.HitTest(currentPosition);
            if (cell != null)
            {
                OnCellMouseUp(new CellMouseButtonEventArgs(cell, e, MouseButton.Right));
                e.Handled = true;
            }

            // The 400 ms click and double-click timing is the same as for the left button, and it
            // uses the same timestamp fields.
            if ((DateTime.Now - timeLastDown).TotalMilliseconds < 400)
                HandleMouseClick(e, MouseButton.Right);

            if ((DateTime.Now - timeLastUp).TotalMilliseconds < 400)
                HandleMouseDoubleClick(e, MouseButton.Right);

            timeLastUp = DateTime.Now;
        }
    }
}
