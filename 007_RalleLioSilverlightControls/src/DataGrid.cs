using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

using System.Collections;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace RalleLio.Silverlight.Controls
{
#if !WPF
    /// <summary>
    /// Represents DataGrid for Silverlight.
    /// </summary>
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region - Variables

        #region - Context menu related

        private MenuItem menuItemSortAsc;
        private MenuItem menuItemSortDesc;
        private MenuItem menuItemSortClear;
        private MenuItem menuItemFilter;
        private MenuItem menuItemFilterClear;

        private HierarchyItem itemContextMenuHit;

        internal const char PropertyNameSeparator = '.';
        internal const char LeftIndexerToken = '[';
        internal const char RightIndexerToken = ']';

        #endregion

        #region - Grouping columns

        internal bool suspendGroupingColumnsCollectionChanged;

        #endregion

        #region - Localization

        private DataGridLocalizationBase localization;

        #endregion

        internal RenderingManager<HierarchyItem> rmRowsHierarchy;

        private bool isUpdating;

        private CURSOR_TYPE currentCursorType = CURSOR_TYPE.ARROW;

        /// <summary>
        /// The current position of the mouse
        /// </summary>
        private System.Windows.Point currentPosition;

        /// <summary>
        /// The starting mouse position while selecting cells by dragging the cursor on the grid
        /// </summary>
        private System.Windows.Point selectStartPosition = new System.Windows.Point(-1, -1);

        private GridLinesDisplayMode gridLinesDisplayMode = GridLinesDisplayMode.DISPLAY_ALL;

        private bool allowCellMerge;

        private bool enableToolTips = true;

        internal bool useVirtualCellsByDefault;

        #region - Internal properties

        private COL_RESIZE_STATES colResizeState = COL_RESIZE_STATES.NO_RESIZE;

        internal HierarchyItem resizingItem = null;

        internal INTERNAL_SELECT_MODE internalSelectMode = INTERNAL_SELECT_MODE.NO_SELECT;

        #endregion

        private RowsHierarchy rowsHierarchy;
        private ColumnsHierarchy columnsHierarchy;

        private bool isTooltipCursorChange;

        private CellsArea cellsArea;

        private bool isPaintSuspended;

        #region - Copy/paste

        private bool allowCopy;

        private bool allowPaste;

        private int selectedRowsCount, selectedColumnsCount;

        private bool cutOperation;

        #endregion


        #region - Drag and drop support functions

        private HierarchyItem focusedItem;
        private bool canDrag;
        internal HierarchyItem draggingItem;
        private HierarchyItem lastDragItem;
        private ArrowDirection lastIndicatorDirection;
        private System.Windows.Point cursorPosition;

        #endregion

        private ToolTipEventArgs toolTipEventArgs;

        #region --Cell activation helpers--
        internal GridCell gridCellMouseOver;
        private bool isMouseLeftButtonDown;
        private bool isActiveEditorFocused;
        private bool manualEditUpdateMode;
        #endregion

        #region - Disable redraw

        internal bool isUpdatingSelection;

        #endregion

        #region - Scrolling related

        private System.Windows.Rect mostRightItemBounds;

        #endregion

        #region - Sorting related

        internal bool rowsSortingByValIsDESC;
        internal bool columnsSortingByValIsDESC;
        internal HierarchyItem sortColumnItem;
        internal HierarchyItem sortRowItem;

        #endregion

        #region - Sorting
        /// <summary>
        /// Gets or sets the GridCell layout aligment sort comparer.
        /// </summary>
        public IComparer<GridCell> GridCellSortComparer;

        #endregion

        bool isAlternateRowColorsEnabled;

        private GridBindingState bindingState = GridBindingState.Unbound;

        #endregion

        #region Propeties

        #region - Data binding and generation

        private bool pivotRowsTotalsEnabled;

        private bool pivotColumnsTotalsEnabled;

        #endregion

        #region - Grouping related
        private bool isGroupingEnabled;

        #endregion

        #region - Pivot Table related

        /// <summary>
        /// Determines if we are binding at the moment
        /// </summary>
        internal bool bindingInProgress;

        private bool _pivotValuesOnRows;

        private Dictionary<HierarchyItem, List<int>> hashPivotItemsToTableRows;

        #endregion
        private bool cellsHighlightOnHierarchyItemMoveEnabled;
        #endregion

        #region RalleLio Controls

        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Canvas gridCanvas;

        #region - Column dragging

        internal HierarchyItemElement dragElement;
        internal Rectangle dragIndicator;

        #endregion

        #region - Resizing indicators

        internal Line ResizeLine;

        #endregion

        #region - Cell ToolTip

        internal ToolTip gridToolTip;
        internal ToolTip resizeTooltip;

        #endregion

        #region - Scrollbars

        internal System.Windows.Controls.Primitives.ScrollBar vScrollBar;
        internal System.Windows.Controls.Primitives.ScrollBar hScrollBar;

        #endregion

        #region - Column and row measurement

        internal HierarchyItemElement measureItem;

        internal GridCellElement measureGridCell;

        #endregion

        #region - Menu

        internal ContextMenu contextMenu;

        #endregion

        #region - Filter

        internal Window filteringWindow;
        internal System.Windows.Controls.TextBlock textBlockFilterBy;

        internal RalleLio.Silverlight.Controls.ToggleButton buttonCustomFilter;
        internal System.Windows.Controls.StackPanel simpleFilter;
        internal RalleLio.Silverlight.Controls.CheckedListBox filterCheckedListBox;
        internal System.Windows.Controls.StackPanel customFilter;
        internal RalleLio.Silverlight.Controls.ComboBox comboBoxFilters1;
        internal RalleLio.Silverlight.Controls.TextBox textBoxValue1;
        internal RalleLio.Silverlight.Controls.DateTimeEditor dateTimeEditorValue1;
        internal RalleLio.Silverlight.Controls.RadioButton radioButtonFilterAND;
        internal RalleLio.Silverlight.Controls.RadioButton radioButtonFilterOR;
        internal RalleLio.Silverlight.Controls.ComboBox comboBoxFilters2;
        internal RalleLio.Silverlight.Controls.TextBox textBoxValue2;
        internal RalleLio.Silverlight.Controls.DateTimeEditor dateTimeEditorValue2;
        internal RalleLio.Silverlight.Controls.Button btnFilterWindowOk;
        internal RalleLio.Silverlight.Controls.Button btnFilterWindowCancel;
        #endregion

        #region - Draw Level Lines

        internal System.Windows.Shapes.Line leftBorder;
        internal System.Windows.Shapes.Line rightBorder;
        internal System.Windows.Shapes.Line topBorder;
        internal System.Windows.Shapes.Line bottomBorder;

        #endregion

        #region - Disabled rectangle

        internal System.Windows.Shapes.Rectangle disabledRect;
        #endregion

        #endregion

        #region --Deferred scrolling helpers--
        private bool isDeferredScrollingEnabled;
        private System.Windows.Threading.DispatcherTimer deferredScrollTimer;
        private double targetVerticalOffset;
        private double targetHorizontalOffset;
        bool ignoreScroll;
        #endregion

        private bool scrollOnSelection;

        #region - Keyboard range selection helpers
        private HierarchyItem colItemRangeSelectionBeg;
        private HierarchyItem rowItemRangeSelectionBeg;
        private HierarchyItem colItemRangeSelectionEnd;
        private HierarchyItem rowItemRangeSelectionEnd;

        internal GridCell cellKBRangeSelectionStart;
        internal GridCell cellKBRangeSelectionEnd;
        #endregion

        private BoundField filterBoundField;

        /// <summary>
        /// Check if the last change was triggered from the CheckAll CheckBox
        /// </summary>
        private bool isCheckUpdate;
        bool _contentLoaded = false;

        #region Properties
        #region - Context menu

        /// <summary>
        /// Gets or sets the value indicating if the sorting options will be
        /// enabled when the context menu is displayed.
        /// </summary>
        [Category("Behavior")]
        public bool AllowContextMenuSorting
        {
            get
            {
                return allowContextMenuSorting;
            }
            set
            {
                if (allowContextMenuSorting == value)
                {
                    return;
                }
                allowContextMenuSorting = value;
                OnPropertyChanged("AllowContextMenuSorting");
            }
        }

        /// <summary>
        /// Gets or sets the value indicating if the filter options will be
        /// enabled when the context menu is displayed.
        /// </summary>
        [Category("Behavior")]
        public bool AllowContextMenuFiltering
        {
            get
            {
                return allowContextMenuFiltering;
            }
            set
            {
                if (allowContextMenuFiltering == value)
                {
                    return;
                }
                allowContextMenuFiltering = value;
                OnPropertyChanged("AllowContextMenuFiltering");
            }
        }

        #endregion
        #endregion
        #region Context menu helpers

        /******************************************************************/
        /// <summary>
        /// Fired when the DataGrid's context menu is opened
        /// </summary>
        /******************************************************************/
        void OnContextMenu(object sender, System.Windows.Browser.HtmlEventArgs e)
        {
            e.PreventDefault();

            // display the context menu
            bool b = false;
            HierarchyItem h = this.HitTest(currentPosition, ref b);
            if (h != null)
            {
                DisplayContextMenu(h);
            }
        }

        /// <summary>
        /// Create a new <see cref="MenuItem" /> based on the <paramref name="text" /> and 
        /// <paramref name="imagePath" />.
        /// </summary>
        /// <param name="text" type="string">
        ///     <para>
        ///         The text of the <see cref="MenuItem" />
        ///     </para>
        /// </param>
        /// <param name="imagePath" type="string">
        ///     <para>
        ///         The image inside the <see cref="MenuItem" />
        ///     </para>
        /// </param>
        /// <returns>Returns the created menu item</returns>
        internal MenuItem CreateMenuItemWithImage(string text, string imagePath)
        {
            // Create the menu item
            MenuItem item = new MenuItem(text);
            item.Padding = new Thickness(5, 5, 5, 5);
            if (!string.IsNullOrEmpty(imagePath))
            {
                // Load the template of the menu item from resources
                DataTemplate iconTemplate = (DataTemplate)this.Resources["MenuItemWithImageTemplate"];
                Grid gridContent = (Grid)iconTemplate.LoadContent();
                // Get the Text Block and the Image
                TextBlock tbText = gridContent.Children[0] as TextBlock;
                Image img = gridContent.Children[1] as Image;
                // set the text
                tbText.Text = text;
                // Create the image from the path passed to the function
                BitmapImage bitImg = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                // set the image source
                img.Source = bitImg;
                // set the header of the menu item as the grid content
                item.Header = gridContent;
            }
            // return the menu item
            return item;
        }
        /// <summary>
        /// Initialize the menu items.
        /// </summary>
        void InitializeMenuItems()
        {
            menuItemSortAsc = CreateMenuItemWithImage(Localization.GetString(LocalizationNames.ContextMenuSortSmallestToLargest), "Themes/icon_sortASC.png");
            menuItemSortDesc = CreateMenuItemWithImage(Localization.GetString(LocalizationNames.ContextMenuSortLargestToSmallest), "Themes/icon_sortDESC.png");
            menuItemSortClear = CreateMenuItemWithImage(Localization.GetString(LocalizationNames.ContextMenuRemoveSort), "Themes/icon_sortClear.png");
            menuItemFilter = CreateMenuItemWithImage(Localization.GetString(LocalizationNames.ContextMenuFilter), "Themes/icon_filter.png");
            menuItemFilterClear = CreateMenuItemWithImage(Localization.GetString(LocalizationNames.ContextMenuClearFilter), "Themes/icon_filterClear.png");

            menuItemSortAsc.Click += new EventHandler(menuItemSortAsc_Click);
            menuItemSortDesc.Click += new EventHandler(menuItemSortDesc_Click);
            menuItemSortClear.Click += new EventHandler(menuItemSortClear_Click);
            menuItemFilter.Click += new EventHandler(menuItemFilter_Click);
            menuItemFilterClear.Click += new EventHandler(menuItemFilterClear_Click);
        }
        /// <summary>
        /// UnInitialize the context menu items.
        /// </summary>
        void UnInitializeMenuItems()
        {
            if (menuItemSortAsc != null)
            {
                menuItemSortAsc.Click -= new EventHandler(menuItemSortAsc_Click);
            }
            if (menuItemSortDesc != null)
            {
                menuItemSortDesc.Click -= new EventHandler(menuItemSortDesc_Click);
            }
            if (menuItemSortClear != null)
            {
                menuItemSortClear.Click -= new EventHandler(menuItemSortClear_Click);
            }
            if (menuItemFilter != null)
            {
                menuItemFilter.Click -= new EventHandler(menuItemFilter_Click);
            }
            if (menuItemFilterClear != null)
            {
                menuItemFilterClear.Click -= new EventHandler(menuItemFilterClear_Click);
            }

            menuItemSortAsc = null;
            menuItemSortDesc = null;
            menuItemSortClear = null;
            menuItemFilter = null;
            menuItemFilterClear = null;
            
        }
        /// <summary>
        /// Displays the <see cref="HierarchyItem" /> context menu
        /// </summary>
        /// <param name="item" type="HierarchyItem">
        ///     <para>
        ///         The item that we will display the context menu for.
        ///     </para>
        /// </param>
        void DisplayContextMenu(HierarchyItem item)
        {
            if (menuItemSortAsc == null || menuItemSortDesc == null || menuItemSortClear == null ||
                menuItemFilter == null || menuItemFilterClear == null)
            {
                InitializeMenuItems();
            }
            this.itemContextMenuHit = item;

            // don't display the context menu for summary items
            if (item.SummaryItems.Count > 0)
            {
                return;
            }
            contextMenu.Items.Clear();
            contextMenu.Width = 200;
            if (item.SortMode != GridItemSortMode.NotSortable && allowContextMenuSorting)
            {
                contextMenu.Items.Add(menuItemSortAsc);
                contextMenu.Items.Add(menuItemSortDesc);
                contextMenu.Items.Add(menuItemSortClear);
                menuItemSortClear.IsEnabled = item.IsSorted;
            }
            if (item.AllowFiltering && allowContextMenuFiltering)
            {
                if (contextMenu.Items.Count > 0)
                {
                    MenuItem mSep = new MenuItem(""); //adding separator
                    mSep.IsSeparator = true; //adding separator
                    contextMenu.Items.Add(mSep); //adding separator
                }
                contextMenu.Items.Add(menuItemFilter);
                contextMenu.Items.Add(menuItemFilterClear);
                menuItemFilterClear.IsEnabled = item.HasFilterRule;
            }
            
            // display the context menu if there is anything to show

            if (contextMenu.Items.Count > 0)
            {
                ContextMenuShowingEventArgs args = new ContextMenuShowingEventArgs(contextMenu);
                OnContextMenuShowing(args);
                if (!args.Cancel)
                {
                    contextMenu.Open(this.currentPosition);                    
                }
            }
        }
        /// <summary>
        /// Occurs when the context menu is opening
        /// </summary>
        public event EventHandler<ContextMenuShowingEventArgs> ContextMenuShowing;
        /// <summary>
        /// Allows handling the ContextMenuShowing event without attaching a delegate.
        /// </summary>
        protected virtual void OnContextMenuShowing(ContextMenuShowingEventArgs args)
        {
            if (ContextMenuShowing != null)
            {
                ContextMenuShowing(this, args);
            }
        }

        void menuItemFilterClear_Click(object sender, EventArgs e)
        {
            Hierarchy hierarchy;

            if (!this.itemContextMenuHit.IsColumnsHierarchyItem)
            {
                hierarchy = this.ColumnsHierarchy;
            }
            else
            {
                hierarchy = this.RowsHierarchy;
            }

            // remove the column rule

            for (int i = 0; i < hierarchy.Filters.Count; i++)
            {
                if (hierarchy.Filters[i].Item == this.itemContextMenuHit)
                {
                    hierarchy.Filters.RemoveAt(i);
                    i--;
                }
            }
            // redraw the column to change the filter icon to clear
            this.itemContextMenuHit.IsDirty = true;
            this.itemContextMenuHit.Render();

            // rebind the table.
            InternalRefresh();
        }

        void menuItemFilter_Click(object sender, EventArgs e)
        {
            // display the filtering window
            this.ShowFilterForm(this.itemContextMenuHit);
        }

        void menuItemSortClear_Click(object sender, EventArgs e)
        {
            Cursor cur = this.Cursor;
            this.Cursor = Cursors.Wait;

            // clear sorting
            RemoveValueSort(itemContextMenuHit);

            // update the cursor
            this.Cursor = cur;
            // redraw the items.
            InternalRefresh();
        }

        void menuItemSortDesc_Click(object sender, EventArgs e)
        {
            Cursor cur = this.Cursor;
            this.Cursor = Cursors.Wait;

            // begin sorting
            this.SortBy(this.itemContextMenuHit, true);

            this.Cursor = cur;
            // redraw the items.
            InternalRefresh();
        }

        void menuItemSortAsc_Click(object sender, EventArgs e)
        {
            Cursor cur = this.Cursor;
            this.Cursor = Cursors.Wait;

            // begin sorting
            this.SortBy(this.itemContextMenuHit, false);

            this.Cursor = cur;
            // redraw the items.
            InternalRefresh();
        }

        #endregion
        #region --Drag Drop Functions--
        
        void BeginDrag(HierarchyItem dragItem)
        {
            if (dragItem == null)
            {
                return;
            }
            if (!dragItem.Hierarchy.AllowDragDrop)
            {
                return;
            }
            List<CellSpan> dragItemSpans = this.CellsArea.GetItemSpans(dragItem);

            // No merge
            if (dragItemSpans != null)
            {
                if (dragItemSpans.Count > 0)
                {
                    return;
                }
            }
            
            // Last remaining item
            if (dragItem.parentItem != null)
            {
                if (dragItem.parentItem.Items.Count + dragItem.parentItem.SummaryItems.Count <= 1)
                {
                    return;
                }
            }
            if (dragItem.Hierarchy.Items.isSorted || dragItem.Hierarchy.SummaryItems.isSorted)
            {
                return;
            }
            // Fixed Column/Row
            if (dragItem.Fixed)
            {
                return;
            }

            HierarchyItemDragCancelEventArgs args1 = new HierarchyItemDragCancelEventArgs(dragItem, null);
            this.OnHierarchyItemDragStarting(args1);
            if (args1.Cancel)
            {
                this.draggingItem = null;
                return;
            }
            else
            {
                this.draggingItem = dragItem;
            }

            if (dragElement.Visibility == Visibility.Collapsed)
            {
                dragElement.Visibility = Visibility.Visible;
            }

            System.Windows.Point p = currentPosition;
            dragElement.SetValue(Canvas.LeftProperty, p.X);
            dragElement.SetValue(Canvas.TopProperty, p.Y);

            dragElement.Content = draggingItem.Text;
            dragElement.Width = draggingItem.DrawBounds.Width;

            dragElement.SortButtonVisibility = Visibility.Collapsed;
            dragElement.IsFilterButtonEnabled = false;

            dragElement.Opacity = .8;
            HierarchyItemDragEventArgs args = new HierarchyItemDragEventArgs(dragItem, null);
            this.OnHierarchyItemDragStarted(args);
        }
        /// <summary>
        /// Drops the dragged item on the given item.
        /// </summary>
        void EndDrag(HierarchyItem item)
        {
            List<CellSpan> dragItemSpans =
                this.CellsArea.GetItemSpans(item);

            // Cannot drop on fixed column or row
            if (item.Fixed)
            {
                return;
            }

            HierarchyItem rootHierarchyDragSource = draggingItem.ParentItem;

            HierarchyItem old = draggingItem;

            HierarchyItemDragCancelEventArgs args = new HierarchyItemDragCancelEventArgs(draggingItem, item);
            this.OnHierarchyItemDragEnding(args);

            bool isInsertInSummaryItems = item.IsSummaryItem;

            if (rootHierarchyDragSource != null)
            {
                #region - Move
                if (args.Cancel)
                {
                    return;
                }

                int draggingIndex = draggingItem.ItemIndex;
                int targetIndex = item.ItemIndex;
                if (targetIndex > draggingIndex)
                {
                    targetIndex--;
                }

                HierarchyItem rootHierarchyDragTarget = item.ParentItem;

                if (rootHierarchyDragTarget != null)
                {
                    if (isInsertInSummaryItems)
                    {
                        rootHierarchyDragSource.SummaryItems.ItemsRendered.RemoveAt(draggingIndex);
                    }
                    else
                    {
                        rootHierarchyDragSource.Items.ItemsRendered.RemoveAt(draggingIndex);
                    }
                    rootHierarchyDragSource.Hierarchy.UpdateVisibleLeaves();
                    rootHierarchyDragSource.Hierarchy.PreRenderRequired = true;

                    HierarchyItem draggingItemImpl = this.draggingItem;
                    if (rootHierarchyDragSource == rootHierarchyDragTarget)
                    {
                        if (lastIndicatorDirection == ArrowDirection.Right || lastIndicatorDirection == ArrowDirection.Down)
                        {
                            targetIndex++;
                        }
                    }

                    if (isInsertInSummaryItems)
                    {
                        if (targetIndex >= rootHierarchyDragTarget.SummaryItems.ItemsRendered.Count)
                        {
                            rootHierarchyDragTarget.SummaryItems.ItemsRendered.Add(
                                draggingItemImpl);
                        }
                        else
                        {
                            rootHierarchyDragTarget.SummaryItems.ItemsRendered.Insert(targetIndex,
                                draggingItemImpl);
                        }
                    }
                    else
                    {
                        if (targetIndex >= rootHierarchyDragTarget.Items.Count)
                        {
                            rootHierarchyDragTarget.Items.ItemsRendered.Add(
                                draggingItemImpl);
                        }
                        else
                        {
                            rootHierarchyDragTarget.Items.ItemsRendered.Insert(targetIndex,
                                draggingItemImpl);
                        }
                    }
                    draggingItemImpl.SetItemIndex(
                         targetIndex);

                    draggingItemImpl.SetParentItem(rootHierarchyDragTarget);
                    draggingItem = null;

                    rootHierarchyDragTarget.Hierarchy.UpdateVisibleLeaves();
                    rootHierarchyDragTarget.Hierarchy.PreRenderRequired = true;

                    if (isInsertInSummaryItems)
                    {
                        for (int i = 0; i < rootHierarchyDragTarget.SummaryItems.ItemsRendered.Count; i++)
                        {
                            rootHierarchyDragTarget.SummaryItems.ItemsRendered[i].SetItemIndex(i);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < rootHierarchyDragTarget.Items.ItemsRendered.Count; i++)
                        {
                            rootHierarchyDragTarget.Items.ItemsRendered[i].SetItemIndex(i);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region - Change Hierarchy
                if (args.Cancel)
                {
                    return;
                }

                // remove from old hierarchy and add to new hierarchy
                Hierarchy old_hierarchy = draggingItem.Hierarchy;
                int old_index = draggingItem.ItemIndex;

                if (isInsertInSummaryItems)
                {
                    old_hierarchy.SummaryItems.ItemsRendered.RemoveAt(old_index);
                }
                else
                {
                    old_hierarchy.Items.ItemsRendered.RemoveAt(old_index);
                }
                
                old_hierarchy.UpdateVisibleLeaves();
                old_hierarchy.PreRenderRequired = true;

                Hierarchy new_hierarchy = item.Hierarchy;

                if ((new_hierarchy is ColumnsHierarchy && old_hierarchy is ColumnsHierarchy) ||
                    (new_hierarchy is RowsHierarchy && old_hierarchy is RowsHierarchy))
                {
                    if (new_hierarchy != null)
                    {
                        int new_index = item.ItemIndex;
                        if (new_index > old_index)
                        {
                            new_index--;
                        }
                        HierarchyItem onLevel =
                            draggingItem;

                        if (lastIndicatorDirection == ArrowDirection.Right ||
                            lastIndicatorDirection == ArrowDirection.Down)
                        {
                            new_index++;
                        }

                        if (isInsertInSummaryItems)
                        {
                            if (new_index >= new_hierarchy.SummaryItems.Count)
                            {
                                new_hierarchy.SummaryItems.ItemsRendered.Add(onLevel);
                            }
                            else
                            {
                                new_hierarchy.SummaryItems.ItemsRendered.Insert(new_index, onLevel);
                            }
                        }
                        else
                        {
                            if (new_index >= new_hierarchy.Items.Count)
                            {
                                new_hierarchy.Items.ItemsRendered.Add(onLevel);
                            }
                            else
                            {
                                new_hierarchy.Items.ItemsRendered.Insert(new_index, onLevel);
                            }
                        }
                        onLevel.SetParentItem(null);
                        draggingItem = null;

                        new_hierarchy.UpdateVisibleLeaves();
                        new_hierarchy.PreRenderRequired = true;

                        if (isInsertInSummaryItems)
                        {
                            for (int i = 0; i < new_hierarchy.SummaryItems.ItemsRendered.Count; i++)
                            {
                                new_hierarchy.SummaryItems.ItemsRendered[i].SetItemIndex(i);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < new_hierarchy.Items.ItemsRendered.Count; i++)
                            {
                                new_hierarchy.Items.ItemsRendered[i].SetItemIndex(i);
                            }
                        }

                    }

                }
                
                #endregion
            }

            this.OnHierarchyItemDragEnded(new HierarchyItemDragEventArgs(old, item));

            // update the clone
            item.Hierarchy.PreRenderRequired = true;
            draggingItem = null;
            dragElement.Visibility = Visibility.Collapsed;
            dragIndicator.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Determines if we can drop an Item on another one (base on the Hierarchy and ParentItem)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool CanDrop(HierarchyItem item)
        {
            if (item != null)
            {
                if (columnsHierarchy.IsGroupingColumn(item))
                {
                    return false;
                }
            }
            return (draggingItem != null && item != null && item.parentItem == draggingItem.parentItem &&
                item.Hierarchy == draggingItem.Hierarchy && item.IsSummaryItem == draggingItem.IsSummaryItem);
        }
        #endregion
    }
#endif
}
