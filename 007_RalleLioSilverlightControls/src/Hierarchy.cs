/*
 * Base class for the row and column axes of the grid. It holds the top-level and summary item
 * collections, the column widths and row heights, and the per-item selection, filter and
 * visibility state that rendering and hit testing read. UpdateVisibleLeaves flattens the tree into
 * a cached list of visible leaves, skipping hidden and filtered items and descending only into
 * expanded ones. BinSearchItems, PointToLeafItem and HitTest search that position-ordered list.
 * Selection edits run between BeginSelectionUpdate and EndSelectionUpdate so the grid hears only
 * about items whose state really changed. Setters that affect layout set PreRenderRequired, and
 * the subclass's PreRender or RefreshContent runs lazily before the next lookup.
 */
namespace RalleLio.Silverlight.Controls
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using RalleLio.Utilities;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Collections.ObjectModel;

    #endregion

    #region Hierarchy
    /// <include file='doc.xml' path='Hierarchy/Class' />  
    public abstract class Hierarchy : DependencyObject, INotifyPropertyChanged
    {        
        #region Public Events

        #region PropertyChanged
        /// <summary>
        /// Raised through OnPropertyChanged with the property's name by the setters below and by
        /// any change to the filter list.
        /// </summary>
        [Category("Action"), Description("Occurs when a Hierarchy property has changed.")]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invokes the handlers directly. The null check keeps a raise with no subscribers from
        /// throwing NullReferenceException.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        ///  Raises the PropertyChanged event for the specified property.
        /// </summary>

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // A new default item style changes how items are measured, so layout must be
            // recomputed before the next render or hit test.
            if (propertyName == "HierarchyItemDefaultStyle")
            {
                PreRenderRequired = true;
            }

            // Checked here as well so that no event args object is allocated when nobody listens.
            if (this.PropertyChanged != null)
            {
                OnNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
                
            }
            
        }

        #endregion

        #endregion

        #region Protected Members

        #region Constructors
        /// <summary>
        /// Field initializers have already created itemsCanvas, renderingManager and listFilters
        /// when this body runs, which is why the filter handler can be attached and the canvas
        /// handed to the rendering manager here. Both collections get a null owner item; AddTotals
        /// reads a null ownerItem as the top level and labels its total as a grand total.
        /// </summary>
        public Hierarchy()
        {
            this.gridControl = null;            
            this.columnWidths = new ObservableCollection<double>();
            this.rowHeights = new List<double>();            
            this.hierarchyItems = new HierarchyItemsCollection(null,this);
            this.hierarchySummaryItems = new HierarchyItemsCollection(null,this);
            this.visibleLeafItems = new List<HierarchyItem>();
            listFilters.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(listFilters_CollectionChanged);            
            this.renderingManager.ParentCanvas = this.itemsCanvas;
        }

        #endregion

        #region Fields        
        /// <summary>
        /// Lower bound enforced by AddColumn and SetColumnWidth: any smaller requested width, such
        /// as 10, is raised to 18.
        /// </summary>
        protected const double minColumnWidth = 18;
        private bool isFixed;
        /// <summary>
        /// Cache for MaxVisibleLevelDepth. A value of -1 means stale; setting PreRenderRequired to
        /// true stores -1.
        /// </summary>
        private int maxVisibleLevelDepth = 0;
        private Canvas graphicsContext;
        /// <summary>
        /// While true, Reset clears the items but keeps the existing column widths and row heights.
        /// </summary>
        internal bool SuspendWidthsReset = false;
        /// <summary>
        /// Cleared by UpdateColumnsCount once it has appended any missing columns.
        /// </summary>
        internal bool ColumnsCountRequresUpdate = false;                
        protected ObservableCollection<double> columnWidths;
        protected List<double> rowHeights;
        protected HierarchyItemsCollection hierarchyItems;
        protected HierarchyItemsCollection hierarchySummaryItems;
        /// <summary>
        /// Stored origin and size of this hierarchy's area. The X and Y getters can report 0
        /// instead of the stored origin when the hierarchy is fixed.
        /// </summary>
        protected Rect bounds = new Rect();
        internal DataGrid gridControl = null;
        /// <summary>
        /// Cache built by UpdateVisibleLeaves. GetVisibleLeafLevelItems treats an empty list as not
        /// yet built and rebuilds it.
        /// </summary>
        protected List<HierarchyItem> visibleLeafItems;        
        #endregion


        #region Methods


        /// <summary>
        /// Tells which axis the subclass represents. Selection, filtering, leaf collection, the X
        /// and Y getters and column counting all branch on it.
        /// </summary>
        internal abstract bool IsColumnsHierarchy
        {
            get;
        }

        #region RefreshContent()

        /// <summary>
        /// Called by HitTest while PreRenderRequired is set, before any item position is read.
        /// </summary>
        internal abstract void RefreshContent();
        #endregion

        #region UpdateBounds()

        internal abstract void UpdateBounds();

        #endregion

        #region PreRender()
        /// <summary>
        /// Called by PointToLeafItem while PreRenderRequired is set, so the binary search sees
        /// current positions.
        /// </summary>
        internal abstract void PreRender();
        #endregion
        #endregion

        #endregion

        #region Private Members

        #region Fields
        /// <summary>
        /// Selection state per item. Entries stay with IsSelected false until EndSelectionUpdate
        /// removes them, so the previous value is still there to compare against.
        /// </summary>
        Dictionary<HierarchyItem, ItemSelection> selectedItems = new Dictionary<HierarchyItem, ItemSelection>();
        
        bool allowDragDrop = false;
        #endregion

        #region Procedures

        #region Hierarchy Item Selection

        #region Selection Update

        /// <summary>
        /// Snapshots each tracked item's current flag into OldIsSelected. Every batch of selection
        /// edits must start here, or EndSelectionUpdate compares against a stale snapshot.
        /// </summary>
        internal void BeginSelectionUpdate()
        {
            foreach (HierarchyItem item in this.selectedItems.Keys)
            {
                this.selectedItems[item].OldIsSelected = this.selectedItems[item].IsSelected;
            }
        }

        /// <summary>
        /// Notifies the grid for each item whose flag differs from the snapshot, then drops entries
        /// that ended unselected. Removals are gathered into a separate list because a dictionary
        /// cannot change while its keys are enumerated. A newly added entry has OldIsSelected
        /// false, so selecting it counts as a change.
        /// </summary>
        internal void EndSelectionUpdate()
        {
            List<HierarchyItem> toRemove = new List<HierarchyItem>();
            foreach (HierarchyItem item in selectedItems.Keys)
            {
                if (!this.selectedItems[item].IsSelected)
                {
                    toRemove.Add(item);
                }

                if (selectedItems[item].IsSelected != this.selectedItems[item].OldIsSelected)
                {
                    // Fires for deselections as well as selections, because only the difference
                    // from the snapshot is tested.
                    this.GridControl.OnHierarchyItemSelectionChanged(item);                    

                }
            }

            foreach (HierarchyItem item in toRemove)
            {
                selectedItems.Remove(item);
            }
        }



        #endregion

        #region SelectItem()

        /// <summary>
        /// Public entry point. Wraps the recursive select in a begin/end pair so each changed item
        /// is reported once, then asks the grid to redraw the selection. Requires an attached grid.
        /// </summary>
        public void SelectItem(HierarchyItem item)
        {
            BeginSelectionUpdate();
            InternalSelectItem(item);
            EndSelectionUpdate();
            this.GridControl.InternalRefreshSelection();
        }

        /// <summary>
        /// Marks the item and, recursively, every child and summary item under it as selected. A
        /// null item, an item from the other axis or a grouping column makes the call do nothing
        /// for that branch.
        /// </summary>
        internal void InternalSelectItem(HierarchyItem item)
        {
            if (item == null)
                return;
            if (item.IsColumnsHierarchyItem != this.IsColumnsHierarchy)
                return;
            if (this.IsColumnsHierarchy && ((ColumnsHierarchy)this).IsGroupingColumn(item))
                return;
            
            // A new entry starts with OldIsSelected false, which EndSelectionUpdate reads as a
            // change.
            if (!selectedItems.ContainsKey(item))
            {
                selectedItems.Add(item, new ItemSelection(true));
            }
            else
            {
                this.selectedItems[item].IsSelected = true;
            }

            // With compact row rendering only the item itself is marked, and its descendants keep
            // their own state.
            if (!this.IsColumnsHierarchy && ((RowsHierarchy)item.Hierarchy).CompactStyleRenderingEnabled)
                return;

            foreach (HierarchyItem childItem in item.Items)
            {
                this.InternalSelectItem(childItem);
            }
            
            foreach (HierarchyItem childItem in item.SummaryItems)
            {
                this.InternalSelectItem(childItem);
            }
        }

        #endregion

        #region UnSelectItem()

        /// <summary>
        /// Public counterpart of SelectItem, with the same begin/end bracketing and grid refresh.
        /// </summary>
        public void UnSelectItem(HierarchyItem item)
        {
            BeginSelectionUpdate();
            this.InternalUnSelectItem(item);
            EndSelectionUpdate();
            this.GridControl.InternalRefreshSelection();
        }

        /// <summary>
        /// Clears the flag on the item and its descendants. There is no grouping-column check here.
        /// An item without an entry is skipped, but its children are still visited.
        /// </summary>
        internal void InternalUnSelectItem(HierarchyItem item)
        {
            if (item == null)
                return;
            if (item.IsColumnsHierarchyItem != this.IsColumnsHierarchy)
                return;

            if (selectedItems.ContainsKey(item))
            {
                selectedItems[item].IsSelected = false;
            }

            // As with selection, compact row rendering stops the walk at the item itself.
            if (!this.IsColumnsHierarchy && ((RowsHierarchy)item.Hierarchy).CompactStyleRenderingEnabled)
                return;

            foreach (HierarchyItem childItem in item.Items)
            {
                this.InternalUnSelectItem(childItem);
            }

            foreach (HierarchyItem childItem in item.SummaryItems)
            {
                this.InternalUnSelectItem(childItem);
            }
        }

        #endregion

        #region ClearSelection()

        /// <summary>
        /// Only flips flags to false. The entries stay until EndSelectionUpdate, which lets
        /// ClearSelection report every item that was deselected. Setting a property on the stored
        /// object does not modify the dictionary, so this is allowed while enumerating.
        /// </summary>
        internal void InternalClearSelection()
        {
            foreach (KeyValuePair<HierarchyItem, ItemSelection> selection in this.selectedItems)
            {
                if (selection.Value.IsSelected)                    
                    this.selectedItems[selection.Key].IsSelected = false;
            }
        }

        /// <summary>
        /// Clears every selection in one bracketed update, then refreshes the grid's selection
        /// display.
        /// </summary>
        public void ClearSelection()
        {
            BeginSelectionUpdate();
            InternalClearSelection();
            EndSelectionUpdate();
            this.GridControl.InternalRefreshSelection();
        }

        /// <summary>
        /// Walks upward from a selected item. A parent becomes selected when every non-hidden child
        /// (checked only while the parent is expanded) and every non-hidden summary item is
        /// selected, and the check then repeats for the grandparent. A collapsed parent is judged
        /// on its summary items alone.
        /// </summary>
        private void ApplySelectionToParentItem(HierarchyItem item)
        {
            HierarchyItem parentItem = item.ParentItem;

            if (parentItem == null)
                return;
            // Compact row rendering does not propagate selection to parents.
            if (item.IsRowsHierarchyItem  && GridControl.RowsHierarchy.CompactStyleRenderingEnabled)
                return;

            Hierarchy hier = item.Hierarchy;

            bool isSelected = true;
            if (parentItem.Expanded)
            {
                foreach (HierarchyItem child in parentItem.Items)
                {
                    // Hidden children never block the parent's selection.
                    if (!hier.IsItemSelected(child) && !child.Hidden)
                    {
                        isSelected = false;
                        break;
                    }
                }

            }
            if (isSelected)
            {
                foreach (HierarchyItem child in parentItem.SummaryItems)
                {
                    if (!hier.IsItemSelected(child) && !child.Hidden)
                    {
                        isSelected = false;
                        break;
                    }
                }
            }
            
            if (isSelected)
            {

                // A parent added here raises the grid notification at once, since this path is not
                // bracketed by BeginSelectionUpdate and EndSelectionUpdate.
                if (!selectedItems.ContainsKey(parentItem))
                {
                    hier.selectedItems.Add(parentItem, new ItemSelection(true));
                    GridControl.OnHierarchyItemSelectionChanged(parentItem);
                }
                else
                {
                    // A parent that already has an entry is set back to true without a
                    // notification.
                    this.selectedItems[parentItem].IsSelected = true;
                }

                ApplySelectionToParentItem(parentItem);
            }
        }

        /// <summary>
        /// Enumerates a snapshot array from SelectedItems, so parents added to the dictionary
        /// during the walk do not disturb the loop.
        /// </summary>
        internal void ApplySelectionToParentItems()
        {
            HierarchyItem[] items = this.SelectedItems;
            foreach (HierarchyItem item in items)
            {
                ApplySelectionToParentItem(item);                   
            }
        }
        #endregion

        #region IsItemSelected()

        /// <summary>
        /// Null or untracked items count as unselected. An entry whose flag is false, waiting for
        /// removal, also counts as unselected.
        /// </summary>
        public bool IsItemSelected(HierarchyItem item)
        {
            if (item == null)
                return false;

            return selectedItems.ContainsKey(item) && selectedItems[item].IsSelected;
        }

        #endregion

        /// <summary>
        /// Builds a new array on each read from the entries whose flag is true, in dictionary
        /// enumeration order. Cleared entries that are still pending removal are excluded.
        /// </summary>
        public HierarchyItem[] SelectedItems
        {
            get 
            {
                List<HierarchyItem> selectedItems = new List<HierarchyItem>();
                
                foreach (KeyValuePair<HierarchyItem, ItemSelection> selection in this.selectedItems)
                {
                    if (selection.Value.IsSelected)
                        selectedItems.Add(selection.Key);
                }
                
                return selectedItems.ToArray(); 
            }
        }

        /// <summary>
        /// Pairs the current flag with the snapshot that BeginSelectionUpdate takes.
        /// </summary>
        internal class ItemSelection
        {
            public ItemSelection(bool IsSelected)
            {
                this.IsSelected = IsSelected;
            }

            public bool IsSelected
            {
                get;
                set;
            }

            public bool OldIsSelected
            {
                get;
                set;
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Rows or columns of the other axis whose cell values decide which items of this hierarchy
        /// are filtered out.
        /// </summary>
        private ObservableCollection<HierarchyItemFilter> listFilters = new ObservableCollection<HierarchyItemFilter>();

        /// <summary>
        /// Any add, remove or replace marks only the Items collection as filtered and out of sync,
        /// so the next ApplyFilters pass re-evaluates it, and forces a layout recompute.
        /// </summary>
        void listFilters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {            
            this.Items.isFiltered = true;
            this.Items.isFilteringInSync = false;
            this.PreRenderRequired = true;
            OnPropertyChanged("Filters");
        }

        /// <summary>
        /// Applies all filter on specified item recursively.
        /// </summary>
        private bool ApplyFiltersOnItem(HierarchyItem item)
        {
            // Total items are never filtered, and their children are not visited.
            if (item.IsTotal)
            {
                item.Filtered = false;
                return false;
            }

            item.Filtered = false;

           
            // Row items shallower than the number of grouping columns, while grouping is enabled,
            // are not tested themselves. Their state comes only from their children further down.
            if(!item.IsRowsHierarchyItem || 
                  item.Depth >= this.gridControl.GroupingColumns.Count || 
                  !this.gridControl.GroupingEnabled)
            {
                foreach (HierarchyItemFilter filter in this.listFilters)
                {
                    // Each filter item must belong to the axis opposite both the item and this
                    // hierarchy. Otherwise the pass throws InvalidOperationException.
                    if (filter.Item.IsColumnsHierarchyItem == item.IsColumnsHierarchyItem)
                        throw new InvalidOperationException("Filters cannot be applied on items from the same hierarchy");
                    if (filter.Item.IsColumnsHierarchyItem == this.IsColumnsHierarchy)
                        throw new InvalidOperationException("Filters cannot be applied on items from the same hierarchy");

                    // GetCellValue always receives the row item first and the column item second,
                    // whichever axis the filtered item is on.
                    object value;
                    if (item.IsColumnsHierarchyItem)
                        value = gridControl.CellsArea.GetCellValue(filter.Item, item);
                    else
                        value = gridControl.CellsArea.GetCellValue(item, filter.Item);
                    // Filters combine as AND: the first one that rejects the value filters the
                    // item, and the rest are skipped.
                    item.Filtered = !filter.Filter.Evaluate(value);
                    if (item.Filtered) break;
                }
            }

            // An item that passes its own test is still filtered when it has children and
            // FilteredChildItemsCount equals their count. For example, with two items and one
            // summary item, l is 3, and a count of 3 filters the parent while 2 does not. A leaf,
            // with l 0, keeps its own result.
            if (!item.Filtered)
            {
                foreach (HierarchyItem child in item.Items)
                {
                    this.ApplyFiltersOnItem(child);
                }

                foreach (HierarchyItem child in item.SummaryItems)
                {
                    this.ApplyFiltersOnItem(child);
                }

                int l = item.Items.Count + item.SummaryItems.Count;
                item.Filtered = (l > 0 && item.FilteredChildItemsCount == l);
            }

            return item.Filtered;
        }

        /// <summary>
        /// Re-evaluates only the collections whose isFilteringInSync flag is cleared, so a second
        /// call in a row does no evaluation. The visible leaves are rebuilt only when some
        /// collection was re-evaluated.
        /// </summary>
        protected void ApplyFilters()
        {            
            bool applyFilters = false;
            if (!this.Items.isFilteringInSync)
            {
                foreach (HierarchyItem item in this.Items)
                {                        
                    ApplyFiltersOnItem(item);                        
                }

                this.Items.isFilteringInSync = true;
                applyFilters = true;
            }

            if (!this.SummaryItems.isFilteringInSync)
            {
                foreach (HierarchyItem item in this.SummaryItems)
                {
                    ApplyFiltersOnItem(item);
                }
                this.SummaryItems.isFilteringInSync = true;
                applyFilters = true;
            }
            // Every filter's own item is marked dirty and re-rendered on each call, even when
            // nothing was re-evaluated.
            foreach (HierarchyItemFilter filter in this.Filters )
            {
                filter.Item.IsDirty = true;
                filter.Item.Render();
            }

            if (applyFilters)
            {
                this.UpdateVisibleLeaves();
            }
        }
        #endregion

        #region Visible
        /// <summary>
        /// Determines whether the Hierarchy is visible or not. 
        /// Default value is <b>true</b>
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get 
            {                
                return isVisible; 
            }
            set
            {
                // Returns early when the value is unchanged, so there is no recompute and no
                // event.
                if (isVisible == value)
                    return;

                isVisible = value;
                if (this.gridControl != null)
                {                                        
                    // The grid recomputes positions, synchronizes scroll bars and refreshes before
                    // the canvas is shown or collapsed. This happens only when a grid is attached.
                    this.gridControl.PositionsRecompute();
                    this.gridControl.SynchronizeScrollBars();
                    this.gridControl.InternalRefresh();
                }
                this.itemsCanvas.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged("Visible");
            }
        }

        #endregion

        #region Fields

        #region isVisible
        private bool isVisible = true;

        #endregion

        #region isPreRenderRequired (Field)
        /// <summary>
        /// Starts true, so the first hit test or point lookup lays out before searching.
        /// </summary>
        bool isPreRenderRequired = true;                                                            

        #endregion        

        #region showExpandCollapseButtons (Field)
        private bool showExpandCollapseButtons = true;

        #endregion

        #region hashLeafItems
        /// <summary>
        /// Set of the current visible leaves for constant-time lookup in IsLeafHierarchyItem. Only
        /// the keys matter; each is stored with 0.
        /// </summary>
        Dictionary<HierarchyItem, byte> hashLeafItems = new Dictionary<HierarchyItem, byte>();

        #endregion                

        #region allowResize
        private bool allowResize = true;

        #endregion
        #endregion

        #region Procedures

        #region Properties

        #region ItemsCanvas

        /// <summary>
        /// Canvas the rendering manager draws into. The Visible setter collapses or shows it.
        /// </summary>
        Canvas itemsCanvas = new Canvas();
        internal Canvas ItemsCanvas
        {
            get { return itemsCanvas; }
        }

        #endregion

        #region RenderingManager

        /// <summary>
        /// Holds the rendered items and their scroll position. GetVisibleItems reads its index
        /// range.
        /// </summary>
        RenderingManager<HierarchyItem> renderingManager = new RenderingManager<HierarchyItem>();
        internal RenderingManager<HierarchyItem> RenderingManager
        {
            get { return renderingManager; }
        } 

        #endregion

        #region ViewPort (Property)

        Rect viewPort = new Rect();
        /// <summary>
        /// Scroll window in content coordinates. Its X and Y are added to incoming points in
        /// PointToLeafItem and HitTest.
        /// </summary>
        internal Rect ViewPort
        {
            get { return viewPort; }
            set
            {
                if (viewPort == value)
                    return;                

                viewPort = value;
            }
        }

        /// <summary>
        /// Empty hook called by ScrollToOffset after the viewport moves. Subclasses can override it
        /// to clip to the new window.
        /// </summary>
        protected virtual void UpdateClipRegion()
        {

        }

        /// <summary>
        /// Scrolls to specified offset
        /// </summary>
        internal void ScrollToOffset(double x, double y)
        {            
            // Only the origin moves; width and height are kept from the current viewport.
            ViewPort = new Rect(x, y, this.ViewPort.Width, this.ViewPort.Height);
            UpdateClipRegion();
            this.renderingManager.ScrollToOffset(x, y);
        }

        #endregion

        #region Fixed

        /// <summary>
        /// Reads as fixed when set explicitly or when the other axis has any fixed items or fixed
        /// summary items. The setter stores only the explicit flag, so reading it back can still
        /// give true after setting false.
        /// </summary>
        internal bool Fixed
        {
            get 
            {
                if (this.gridControl != null)
                {
                    Hierarchy mhier;
                    if (this.IsColumnsHierarchy)
                        mhier = gridControl.RowsHierarchy;
                    else
                        mhier = gridControl.ColumnsHierarchy;
                    return this.isFixed || (mhier.SummaryItems.FixedItemsCount > 0 || mhier.Items.FixedItemsCount > 0);
                 }
                return this.isFixed; 
            }
            set 
            {
                // Changing it always flags layout and raises the event, even when the value is the
                // same.
                this.isFixed = value;

                this.PreRenderRequired = true;
                OnPropertyChanged("Fixed");
            }
        }
        #endregion

        #region Filters (Property)        
        /// <summary>
        /// Returns the live collection. Adding or removing a filter triggers
        /// listFilters_CollectionChanged.
        /// </summary>
        public ObservableCollection<HierarchyItemFilter> Filters
        {
            get 
            {
                return listFilters; 
            }
        }

        #endregion

        #region Items (Property)
        public HierarchyItemsCollection Items
        {
            get
            {
                return hierarchyItems;
            }
        }

        #endregion

        #region SummaryItems (Property)
        public HierarchyItemsCollection SummaryItems
        {
            get
            {
                return hierarchySummaryItems;
            }
        }
        #endregion

        #region MaxVisibleLevelDepth (Property)
        /// <summary>
        /// Computed lazily. When the cache is -1, the visible leaves are scanned for the largest
        /// itemLevel. For example, leaves at levels 0, 2 and 1 give 2, and no leaves give 0.
        /// </summary>
        internal int MaxVisibleLevelDepth
        {
            get
            {
                if (this.maxVisibleLevelDepth == -1)
                {
                    List<HierarchyItem> pv;
                    this.GetVisibleLeafLevelItems(out pv);
                    this.maxVisibleLevelDepth = 0;
                    foreach (HierarchyItem item in pv)
                    {
                        if (item.itemLevel > this.maxVisibleLevelDepth)
                            this.maxVisibleLevelDepth = item.itemLevel;
                    }
                }

                return this.maxVisibleLevelDepth;
            }
        }

        #endregion

        #region PreRenderRequired (Property)
        /// <summary>
        /// Setting true invalidates the depth cache. Any assignment, true or false, also sets
        /// IsRenderRequired.
        /// </summary>
        internal bool PreRenderRequired
        {
            get
            {
                return isPreRenderRequired;
            }
            set 
            {
                isPreRenderRequired = value;
                if (value)
                {
                    this.maxVisibleLevelDepth = -1;
                }

                this.IsRenderRequired = true;
                
            }
        }
        #endregion

        #region ShowExpandCollapseButtons

        public bool ShowExpandCollapseButtons
        {
            get 
            {
                return showExpandCollapseButtons; 
            }
            set 
            {
                // Raises the event on every assignment without checking whether the value changed.
                showExpandCollapseButtons = value;
                OnPropertyChanged("ShowExpandCollapseButtons");
            }
        }

        #endregion

        #region HierarchyDepth

        /// <summary>
        /// Largest ChildItemsDepth among the top-level and summary items, or 0 when both are empty.
        /// UpdateColumnsCount uses it as the column count for a rows hierarchy.
        /// </summary>
        public int HierarchyDepth
        {
            get
            {

                int max = 0;
                foreach (HierarchyItem item in this.hierarchyItems)
                {
                    int depth = item.ChildItemsDepth;
                    if (depth > max)
                        max = depth;
                }

                foreach (HierarchyItem item in this.hierarchySummaryItems)
                {
                    int depth = item.ChildItemsDepth;
                    if (depth > max)
                        max = depth;
                }
                return max;
            }
        }
        #endregion
        #endregion

        #region BinSearchItems
        /// <summary>
        /// Searches the whole list. The list must be ordered by position along the axis, as the
        /// visible leaves are.
        /// </summary>
        internal int BinSearchItems(List<HierarchyItem> array, Point pt)
        {
            return BinSearchItems(array, pt, 0, array.Count);
        }

        /// <summary>
        /// Finds the item whose span along the axis contains the point: X for column items, Y for
        /// row items. A span runs from an item's position to the next item's position; the last one
        /// in range ends at position plus Width or TotalHeight. With rows at Y 0, 20 and 40 and a
        /// last height of 20, Y 25 returns 1 and Y 70 returns -1. A point exactly on a boundary,
        /// such as Y 40, resolves to the earlier item. An empty range returns -1.
        /// </summary>
        private int BinSearchItems(List<HierarchyItem> array, Point pt, int arrStart, int arrEnd)
        {
            int lower = arrStart;
            int upper = arrEnd;

            if (upper == lower)
                return -1;

            // The axis is taken from the first element of the list.
            bool r = array[0].IsColumnsHierarchyItem;

            while (lower < upper)
            {
                // split the difference
                int middle = (lower + upper) / 2;
                HierarchyItem item = array[middle];

                if (r)
                {
                    if (item.position.X > pt.X)
                        upper = middle;
                    else 
                    {
                        double r0;
                        if(middle + 1 < upper)
                            r0 = array[middle+1].position.X;
                        else
                            r0 = item.position.X + item.Width;

                        // Past this item's end, so the search continues in the upper half.
                        if(r0 < pt.X)
                            lower = middle + 1;
                        else
                            return middle;
                    }
                }
                else
                {
                    if (item.position.Y > pt.Y)
                        upper = middle;
                    else 
                    {
                        double r0;
                        if(middle + 1 < upper)
                            r0 = array[middle+1].position.Y;
                        else
                            r0 = item.position.Y + item.TotalHeight;

                        if(r0 < pt.Y)
                            lower = middle + 1;
                        else
                            return middle;
                    }                    
                }
            }
            return -1;
        }
        #endregion

        #region PointToLeafItem
        /// <summary>
        /// Converts a point to content coordinates by subtracting the hierarchy's origin and adding
        /// the scroll offset. For example, X 100 with origin 30 and viewport X 50 becomes 120.
        /// Returns the visible leaf under that point and reports its index through itemIndex.
        /// </summary>
        internal HierarchyItem PointToLeafItem(Point point, ref int itemIndex)
        {
            if (this.PreRenderRequired)
                PreRender();
            Point pt = point;
            pt.X += -this.X + viewPort.X;
            pt.Y += -this.Y + viewPort.Y;

            List<HierarchyItem> visibleItems;
            this.GetVisibleLeafLevelItems(out visibleItems);

            // Reset before searching, so a miss leaves -1 alongside the null result.
            itemIndex = -1;
            int index = BinSearchItems(visibleItems, pt);
            if (index == -1 || index < 0 || index >= visibleItems.Count)
                return null;

            itemIndex = index;
            return visibleItems[index];
        } 
        #endregion      

        #region HitTest

        public HierarchyItem HitTest(Point point)
        {
            return HitTest(point, true);
        }

        /// <summary>
        /// Stale layout is refreshed through RefreshContent here rather than PreRender. After the
        /// leaf is found, the leaf and then each ancestor in turn get item-level hit testing, and
        /// the first hit is returned.
        /// </summary>
        internal HierarchyItem HitTest(Point point, bool checkForVisibility)
        {
            if (PreRenderRequired)
                RefreshContent();

            // Rect is a struct, so this is a local copy. Its origin comes from X and Y, which read
            // as 0 on the fixed axis.
            Rect bounds = this.bounds;

            bounds.X = X;
            bounds.Y = Y;

            if (checkForVisibility)
            {
                // With checkForVisibility false, points outside the bounds, or on a hidden
                // hierarchy, are still searched.
                if (!bounds.Contains(point) || !Visible)
                    return null;
            }

            Point pt = point;
            pt.X += -this.X + viewPort.X;
            pt.Y += -this.Y + viewPort.Y;

            List<HierarchyItem> visibleItems;
            this.GetVisibleLeafLevelItems(out visibleItems);

            int index = BinSearchItems(visibleItems , pt);
            if(index == -1)
                return null;

            HierarchyItem item = visibleItems[index];
            HierarchyItem i;
            // Climbs from the leaf through its parents until one reports a hit or the root has
            // been passed.
            do
            {
                i = item.HitTest(pt);
                if (i != null)
                {
                    return i;
                }
                HierarchyItem p = item.ParentItem;
                item = p;
            }
            while (item != null);

            return null;
        }

        #endregion

        #region X

        /// <summary>
        /// For a fixed rows hierarchy the horizontal origin reads as 0 whatever is stored. The
        /// setter writes only the stored value.
        /// </summary>
        public double X
        {
            get 
            {
                if (!this.IsColumnsHierarchy && this.Fixed)
                    return 0;

                return this.bounds.X;
                
            }
            internal set 
            {
                if (bounds.X == value)
                    return;
                bounds = new Rect(value, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        #endregion

        #region Y

        /// <summary>
        /// Mirror of X: a fixed columns hierarchy reads its vertical origin as 0.
        /// </summary>
        public double Y
        {
            get
            {
                if (this.IsColumnsHierarchy && this.Fixed)
                    return 0;

                return this.bounds.Y;
            }
            internal set
            {
                if (bounds.Y == value)
                    return;
                this.bounds = new Rect(bounds.X, value, bounds.Width, bounds.Height);

            }
        }

        #endregion

        /// <summary>
        /// Finds the neighbour by hit testing one unit past the item's far edge along the axis,
        /// counting the extent of its children, and one unit inside on the other axis. Returns
        /// whatever HitTest returns for that point, which can be null.
        /// </summary>
        public HierarchyItem GetNextItem(HierarchyItem item)
        {           
            if (this is ColumnsHierarchy)
                return HitTest(new Point(item.X + (item.WidthWithChildren ) + 1, item.Y + 1));
            else
                return HitTest(new Point(item.X + 1, item.Y + (item.HeightWithChildren ) + 1));
        }

        /// <summary>
        /// Probes one unit before the item's near edge along the axis, and one unit inside on the
        /// other axis.
        /// </summary>
        public HierarchyItem GetPreviousItem(HierarchyItem item)
        {
            if (this is ColumnsHierarchy)
                return HitTest(new Point(item.X - 1, item.Y + 1));
            else
                return HitTest(new Point(item.X + 1, item.Y - 1));
            
        }

        #region TotalItemsCount
        /// <summary>
        /// Sum of each top-level and summary item's own TotalItemsCount.
        /// </summary>
        public int TotalItemsCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < this.hierarchyItems.Count; i++)
                    count += this.hierarchyItems[i].TotalItemsCount;

                for (int i = 0; i < this.hierarchySummaryItems.Count; i++)
                    count += this.hierarchySummaryItems[i].TotalItemsCount;
                return count;
            }
        }
        #endregion        

        #region ExpandAllItems()
        /// <summary>
        /// Expands all items.
        /// </summary>
        public void ExpandAllItems()
        {
            // Only items that allow expand and collapse are changed.
            foreach (HierarchyItem item in this.hierarchyItems)
            {
                if (item.ExpandCollapseEnabled)
                    item.ExpandInternal(true, false, true);
            }

            foreach (HierarchyItem item in this.hierarchySummaryItems)
            {
                if (item.ExpandCollapseEnabled)
                    item.ExpandInternal(true, false, true);
            }

            // After all items change state, the leaves are rebuilt once and layout is flagged
            // before the grid refresh. Requires an attached grid.
            UpdateVisibleLeaves();
            this.PreRenderRequired = true;
            this.gridControl.InternalRefresh();
        }
        #endregion

        #region CollapseAllItems()
        /// <summary>
        /// Collapses all items.
        /// </summary>
        public void CollapseAllItems()
        {
            // Same walk as ExpandAllItems with the first ExpandInternal argument set to false.
            foreach (HierarchyItem item in this.hierarchyItems)
            {
                if (item.ExpandCollapseEnabled)
                    item.ExpandInternal(false, false, true);
            }

            foreach (HierarchyItem item in this.hierarchySummaryItems)
            {
                if (item.ExpandCollapseEnabled)
                    item.ExpandInternal(false, false, true);
            }

            UpdateVisibleLeaves();
            this.PreRenderRequired = true;
            this.gridControl.InternalRefresh();
        }
        #endregion

        internal Canvas Graphics
        {
            get { return this.graphicsContext; }
            set
            {
                this.graphicsContext = value;
            }
        }

        #region AddColumn()

        /// <summary>
        /// Appends a column after raising the width to at least minColumnWidth and returns its
        /// index. With 3 existing columns, a width of 10 becomes 18 at index 3.
        /// </summary>
        protected int AddColumn(double width)
        {
            if (width < minColumnWidth)
                width = minColumnWidth;
            this.columnWidths.Add(width);
            return this.columnWidths.Count - 1;
        } 
        #endregion

        #endregion

        #region Public Methods

        #region Column

        #region SetColumnWidth()
        /// <summary>
        /// An index past the end first grows the list through UpdateColumnsCount, whose requested
        /// count is capped at 1024. The index test afterwards skips the write if the list is still
        /// too short. Returns true and flags layout in every case.
        /// </summary>
        public virtual bool SetColumnWidth(int columnIndex, double width)
        {            
            if (columnIndex >= columnWidths.Count)
                this.UpdateColumnsCount(columnIndex + 1);

            if (width < minColumnWidth)
                width = minColumnWidth;

            if(columnIndex < columnWidths.Count)
                columnWidths[columnIndex] = width;

            PreRenderRequired = true;
            return true;
        }

        #endregion

        #region GetColumnWidth()
        /// <summary>
        /// An index past the end returns HierarchyItem.DefaultRowWidth instead of throwing.
        /// </summary>
        public virtual double GetColumnWidth(int columnIndex)
        {
            if(columnIndex >= columnWidths.Count)
                return HierarchyItem.DefaultRowWidth;
            return columnWidths[columnIndex];
        }
        #endregion

        #endregion

        #region Delete

        /// <summary>
        /// Clears only the stored heights; the items stay. Layout is flagged so it is recomputed.
        /// </summary>
        internal void DeleteAllRows()
        {
            this.rowHeights.Clear();
            this.PreRenderRequired = true;
        }

        /// <summary>
        /// Clears only the stored widths; UpdateColumnsCount can rebuild them at default width.
        /// </summary>
        internal void DeleteAllColumns()
        {
            this.columnWidths.Clear();
            this.PreRenderRequired = true;
        }
        #endregion

        #region AutoResize()

        /// <summary>
        /// The parameterless form uses FIT_ITEM_CONTENT. The mode-specific work belongs to the
        /// subclass.
        /// </summary>
        public virtual void AutoResize()
        {
            AutoResize(AutoResizeMode.FIT_ITEM_CONTENT);
        }

        public abstract void AutoResize(AutoResizeMode autoResizeMode);

        #endregion

        #region Clear()
        /// <summary>
        /// Public route to Reset, so overrides of Reset apply to it too.
        /// </summary>
        public void Clear()
        {            
            this.Reset();
        }

        /// <summary>
        /// Clears both item collections and the per-item properties. Widths and heights survive
        /// only while SuspendWidthsReset is set.
        /// </summary>
        internal virtual void Reset()
        {
            this.hierarchyItems.Clear();
            this.hierarchySummaryItems.Clear();

            if (!this.SuspendWidthsReset)
            {
                this.columnWidths.Clear();
                this.rowHeights.Clear();
            }
            this.itemProperties.Clear();
        } 

        #endregion

        #region GetChildItemsRecursive()
        /// <summary>
        /// Pre-order flattening: each item is added before its descendants, and top-level items
        /// come before summary items. Hidden and filtered items are included.
        /// </summary>
        public List<HierarchyItem> GetChildItemsRecursive()
        {
            List<HierarchyItem> retval = new List<HierarchyItem>();
            this.GetChildItems(ref retval);
            return retval;
        }

        private void GetChildItems(ref List<HierarchyItem> list)
        {
            foreach (HierarchyItem item in this.Items)
            {
                list.Add(item);
                item.GetChildItems(ref list);
            }

            foreach (HierarchyItem item in this.SummaryItems)
            {
                list.Add(item);
                item.GetChildItems(ref list);
            }
        }
        #endregion

        #region GetVisibleLeaves()

        /// <summary>
        /// Appends the visible leaves under item in display order and returns true on every path. A
        /// hidden or filtered item contributes nothing, and an item with no rendered children or
        /// summary items is itself a leaf. In tree style the parent is added ahead of its children.
        /// </summary>
        internal bool GetVisibleLeaves(ref List<HierarchyItem> list, HierarchyItem item, bool isTreeStyle)
        {
            if (item.Hidden || item.Filtered)
                return true;
            
            if (item.RenderedItems.Count == 0 && item.RenderedSummaryItems.Count == 0) 
            {
                list.Add(item);
                return true;
            }

            if (isTreeStyle)
                list.Add(item);

            if (item.Expanded)
            {
                foreach (HierarchyItem mitem in item.RenderedItems)
                {
                    if (!mitem.Hidden && !mitem.Filtered)
                    {
                        // A child is walked into when it is expanded or shows summary items.
                        // Otherwise it stands as a leaf even if it has children.
                        if ((item.RenderedItems.Count > 0 && mitem.Expanded) || mitem.HasVisibleSummaryItems)                            
                        {
                            GetVisibleLeaves(ref list, mitem,  isTreeStyle);
                        }
                        else
                        {
                            list.Add(mitem);
                        }
                    }
                }
            }

            // Rendered summary items follow the children and are added directly, even when the
            // parent is collapsed.
            foreach (HierarchyItem item2 in item.RenderedSummaryItems)
            {
                if (!item2.Hidden && !item2.Filtered)
                    list.Add(item2);
            }
            
            return true;
        }

        //returns all visible leaves
        internal void GetVisibleLeafLevelItems(out List<HierarchyItem> pv)
        {
            // Builds lazily and hands back the cached list itself, not a copy, so the caller's
            // list changes when UpdateVisibleLeaves next runs. An empty result triggers a rebuild
            // on every call.
            if (this.visibleLeafItems.Count == 0)
                this.UpdateVisibleLeaves();
            pv = this.visibleLeafItems;
        }
        #endregion

        #region RenderedItems

        /// <summary>
        /// Rendered subset of the top-level items. UpdateVisibleLeaves walks these, not Items.
        /// </summary>
        internal List<HierarchyItem> RenderedItems
        {
            get
            {
                return hierarchyItems.ItemsRendered;
            }
        }

        #endregion

        #region RenderedSummaryItems

        internal List<HierarchyItem> RenderedSummaryItems
        {
            get
            {
                return hierarchySummaryItems.ItemsRendered;
            }
        }

        #endregion

        #region IsLeafHierarchyItem()

        internal bool IsLeafHierarchyItem(HierarchyItem item)
        {
            return this.hashLeafItems.ContainsKey(item);
        }

        #endregion

        #region UpdateVisibleLeaves()

        /// <summary>
        /// Rebuilds the leaf list and lookup set from scratch, top-level rendered items first and
        /// summary items after. With nothing rendered it returns right after clearing, so the
        /// column indexes are not refreshed.
        /// </summary>
        internal void UpdateVisibleLeaves()
        {            
            this.visibleLeafItems.Clear();
            this.hashLeafItems.Clear();
            if (RenderedItems.Count + RenderedSummaryItems.Count == 0)
                return;

            // Tree-style collection applies only to a rows hierarchy with compact rendering
            // enabled.
            bool isTreeStyle = !this.IsColumnsHierarchy &&
                                     ((RowsHierarchy)this).CompactStyleRenderingEnabled;

            foreach (HierarchyItem itemm in RenderedItems)
            {
                if (!itemm.Hidden  && !itemm.Filtered)
                {
                    if (itemm.Expanded || itemm.HasVisibleSummaryItems)
                    {
                        GetVisibleLeaves(ref visibleLeafItems, itemm,  isTreeStyle);
                    }
                    else
                    {
                        visibleLeafItems.Add(itemm);
                    }
                }
            }

            foreach (HierarchyItem itemm in RenderedSummaryItems)
            {
                if (!itemm.Hidden && !itemm.Filtered)
                {
                    if (itemm.Expanded || itemm.HasVisibleSummaryItems)
                    {
                        GetVisibleLeaves(ref visibleLeafItems, itemm,  isTreeStyle);
                    }
                    else
                    {
                        visibleLeafItems.Add(itemm);
                    }
                }
            }

            foreach (var item in this.visibleLeafItems)
            {
                // Each leaf may appear only once, since Dictionary.Add rejects a key that is
                // already present.
                this.hashLeafItems.Add(item, 0);
            }

            // Reassigns levels across the whole tree, including hidden and filtered items.
            this.UpdateColumnsIndexes();
        }

        /// <summary>
        /// Writes depth into both column and itemLevel and recurses with depth + 1, so a root's
        /// child gets 1 and its grandchild 2.
        /// </summary>
        internal void SetItemLevelAndColumn(HierarchyItem item, int depth)
        {
            item.column = depth;
            item.itemLevel = depth;
            foreach (HierarchyItem ritem in item.Items)
            {
                this.SetItemLevelAndColumn(ritem,  depth + 1);
            }
            foreach (HierarchyItem ritem in item.SummaryItems)
            {
                this.SetItemLevelAndColumn(ritem,  depth + 1);
            }
        }

        /// <summary>
        /// The base version numbers every item by tree depth, starting at 0 for both top-level and
        /// summary roots. Subclasses can override it.
        /// </summary>
        internal virtual void UpdateColumnsIndexes()
        {
            foreach (HierarchyItem item in this.Items)
            {
                SetItemLevelAndColumn(item, 0);
            }

            foreach (HierarchyItem item in this.SummaryItems)
            {
                SetItemLevelAndColumn(item, 0);
            }
            
        }
        #endregion

        #region UpdateColumnsCount (Method)        
        internal void UpdateColumnsCount()
        {
            UpdateColumnsCount(0);
        }

        /// <summary>
        /// Only grows. It appends default-width columns until the count reaches the larger of
        /// desiredCount and the item total (columns hierarchy) or tree depth (rows hierarchy). For
        /// example, a rows hierarchy with 2 columns, depth 3 and desiredCount 0 gains one column.
        /// Existing widths are kept.
        /// </summary>
        internal void UpdateColumnsCount(int desiredCount)
        {
            int count = this.ColumnsCount;
            int itemsCount = TotalItemsCount;
            // Caps the caller's request at 1024. The item total or depth can still lift the count
            // above that.
            if (desiredCount > 1024)
                desiredCount = 1024;
            if (IsColumnsHierarchy)
            {
                itemsCount = Math.Max(desiredCount, TotalItemsCount);
            }
            else
            {
                itemsCount = Math.Max(desiredCount, HierarchyDepth);
            }

            for (int i = count; i < itemsCount; i++)
                this.AddColumn(HierarchyItem.DefaultColumnWidth);
            ColumnsCountRequresUpdate = false;
         }
        #endregion

        #endregion      

        #region GridControl (Property)

        /// <summary>
        /// Null until the hierarchy is attached to a grid. Selection, expand and collapse, sorting
        /// and GetVisibleItems need it set.
        /// </summary>
        public DataGrid GridControl
        {
            get 
            { 
                if(this.gridControl == null)
                    return null;
                return this.gridControl;            
            }
        }      
        
        #endregion

        #region HiddenItems (Property)
        /// <summary>
        /// A new array each read, gathered through each item's GetHiddenItems, top-level items
        /// before summary items.
        /// </summary>
        public HierarchyItem[] HiddenItems
        {
            get
            {   
                List<HierarchyItem> list = new List<HierarchyItem>();
                foreach (HierarchyItem item in this.Items)
                {
                    item.GetHiddenItems(ref list);
                }

                foreach (HierarchyItem item in this.SummaryItems)
                {
                    item.GetHiddenItems(ref list);
                }
                return list.ToArray();
            }
        }

        #endregion             

        #region ColumnsCount

        internal int ColumnsCount
        {
            get
            {
                return this.columnWidths.Count;
            }
        }

        #endregion

        #region ShowHiddenItems()

        /// <summary>
        /// Unhides items from a snapshot taken before any change, then flags layout once at the
        /// end.
        /// </summary>
        public void ShowHiddenItems()
        {
            HierarchyItem[] items = HiddenItems;
            for ( int i = 0; i < items.Length; i++)
            {
                items[i].SetHidden(false, false);
            }
            this.PreRenderRequired = true;
        }
        #endregion       

        #region IsSummaryItem()

        /// <summary>
        /// Compares by reference against the top-level summary items only, so a nested summary item
        /// returns false.
        /// </summary>
        public bool IsSummaryItem(HierarchyItem item)
        {
            foreach (HierarchyItem item2 in this.hierarchySummaryItems)
            {
                if (item == item2)
                    return true;
            }
            return false;
        }
        #endregion

        #region PreRenderSuppressed

        internal bool PreRenderSuppressed { get; set; }
        #endregion                

        #region HierarchyItemDataTemplate

        /// <summary>
        /// Registered with no metadata, so there is no default value and no change callback. Only
        /// the CLR setter raises PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HierarchyItemDataTemplateProperty = DependencyProperty.Register("HierarchyItemDataTemplate", typeof(DataTemplate), typeof(Hierarchy), null);


        public DataTemplate HierarchyItemDataTemplate
        {
            get
            {
                return GetValue(HierarchyItemDataTemplateProperty) as DataTemplate;
            }
            set
            {
                SetValue(HierarchyItemDataTemplateProperty, value);
                OnPropertyChanged("HierarchyItemDataTemplate");
            }
        }

        #endregion

        #region HierarchyItemDataContext

        /// <summary>
        /// Registered like the template property: no metadata, with notification only from the CLR
        /// setter.
        /// </summary>
        public static readonly DependencyProperty HierarchyItemDataContextProperty = DependencyProperty.Register("HierarchyItemDataContext", typeof(object), typeof(Hierarchy), null);

        public object HierarchyItemDataContext
        {
            get
            {
                return GetValue(HierarchyItemDataContextProperty);
            }
            set
            {
                SetValue(HierarchyItemDataContextProperty, value);
                OnPropertyChanged("HierarchyItemDataContext");
            }
        }

        #endregion        

        #region HierarchyItemDefaultStyle

        public static readonly DependencyProperty HierarchyItemDefaultStyleProperty = DependencyProperty.Register("HierarchyItemDefaultStyle", typeof(Style), typeof(Hierarchy), null);

        /// <summary>
        /// Its setter also flags layout, through the check in OnPropertyChanged.
        /// </summary>
        public Style HierarchyItemDefaultStyle
        {
            get
            {
                return GetValue(HierarchyItemDefaultStyleProperty) as Style;
            }
            set
            {
                SetValue(HierarchyItemDefaultStyleProperty, value);
                OnPropertyChanged("HierarchyItemDefaultStyle");
            }
        }

        #endregion       

        #region AllowResize
        /// <summary>
        /// Virtual so subclasses can change the rule. The base setter raises the event on every
        /// assignment.
        /// </summary>
        public virtual bool AllowResize
        {
            get
            {
                return this.allowResize;
            }
            set
            {
                this.allowResize = value;
                OnPropertyChanged("AllowResize");
            }
        }
        #endregion

        /// <summary>
        /// Takes the scroll position and along-axis extent from the cells area viewport, and the
        /// extent across the axis from this hierarchy's own viewport. Then it returns the rendering
        /// manager's items from the start index to the end index inclusive.
        /// </summary>
        public HierarchyItem[] GetVisibleItems()
        {
            List<HierarchyItem> res = new List<HierarchyItem>();
            Rect bounds = this.GridControl.CellsArea.ViewPort;
            
            if (this is RowsHierarchy)
                bounds = new Rect(bounds.X, bounds.Y, bounds.Width, this.ViewPort.Height);
            else
                bounds = new Rect(bounds.X, bounds.Y, this.ViewPort.Width, bounds.Height);

            int startIndex = this.RenderingManager.GetStartIndex(bounds);
            int endIndex = this.RenderingManager.GetEndIndex(bounds);
            for (int i = startIndex; i <= endIndex; i++)
            {
                HierarchyItem item = this.RenderingManager.Items[i];
                res.Add(item);
            }
            return res.ToArray();
            
        }

        #region Pivot

        /// <summary>
        /// Removes total items at every level. The index steps back after a removal so the item
        /// that shifted into position i is not skipped. Children of a removed total are not
        /// visited.
        /// </summary>
        private void ClearTotals(HierarchyItemsCollection collection)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].IsTotal)
                {
                    collection.RemoveAt(i);
                    i--;
                }
                else
                {
                    ClearTotals(collection[i].Items);
                }
            }
        }

        /// <summary>
        /// Rebuilds totals bottom-up: old totals are cleared, each child collection gets its totals
        /// first, then one total is appended here. Nested collections get the localized subtotal
        /// text, and the top level gets the grand-total text. An empty collection gets no total.
        /// </summary>
        internal void AddTotals(HierarchyItemsCollection collection, 
                                    Dictionary<HierarchyItem, List<HierarchyItem>> hashTotals,
                                    PivotTotalsMode totalsMode)
        {
            this.ClearTotals(collection);

            if (collection.Count == 0)
                return;

            List<HierarchyItem> items = new List<HierarchyItem>();
            foreach (HierarchyItem item in collection)
            {
                if (item.Items.Count > 0)
                {
                    AddTotals(item.Items, hashTotals, totalsMode);
                }
                items.Add(item);
            }
            
            {
                HierarchyItem totalItem = collection.Add(GridControl.Localization.GetString(
                    collection.ownerItem != null?(LocalizationNames.PivotTableSubTotalText) :
                                                  (LocalizationNames.PivotTableGrandTotalText)));
                 
                // Maps the total to the items it sums. That list was filled before the total was
                // added, so it never contains the total itself.
                hashTotals.Add(totalItem, items);
                totalItem.IsTotal = true;
                
            }            
        }
        #endregion


        #region Drag & Drop

        #region AllowDragDrop

        public bool AllowDragDrop
        {
            get 
            { 
                return allowDragDrop; 
            }
            set 
            { 
                allowDragDrop = value;
                OnPropertyChanged("AllowDragDrop");
            }
        }

        #endregion

        #endregion



        #region Properties management

        /// <summary>
        /// Per-item property storage, cleared by Reset.
        /// </summary>
        PropertyBagWithDirtyFlags<HierarchyItem> itemProperties = new PropertyBagWithDirtyFlags<HierarchyItem>();
        internal PropertyBagWithDirtyFlags<HierarchyItem> ItemProperties
        {
            get { return itemProperties; }
        }

        #endregion

        #region IsRenderRequired

        /// <summary>
        /// Set on every assignment of PreRenderRequired.
        /// </summary>
        internal bool IsRenderRequired
        {
            get;
            set;
        } 
        #endregion


        #region Sort

        #region SortByLabel()
        /// <summary>
        /// Defaults to descending order, includes summary items, and compares by Text.
        /// </summary>
        public void SortByLabel()
        {
            SortByLabel(true);
        }

        public void SortByLabel(bool sortInDescendingOrder)
        {
            SortByLabel(sortInDescendingOrder, true);
        }

        public void SortByLabel(bool sortInDescendingOrder, bool applySortToSummaryItems)
        {
            SortByLabel(sortInDescendingOrder, applySortToSummaryItems, null);
        }

        /// <summary>
        /// Removes any existing grid sort on this hierarchy first, then sorts the top-level items
        /// and, when asked, the summary items. Each sorted collection is marked sorted and in sync.
        /// Layout is flagged before the grid refresh, which requires an attached grid.
        /// </summary>
        public void SortByLabel(bool sortInDescendingOrder, bool applySortToSummaryItems, IComparer<HierarchyItem> Comparer)
        {
            if (this.gridControl != null)
                this.gridControl.RemoveSort(this);
            if(Comparer == null)
                Comparer = new ItemLabelComparer();
            if (this.Items.Count > 0)
            {
                SortByLabelInternal(this.Items, sortInDescendingOrder, applySortToSummaryItems, Comparer);
                this.Items.isSorted = true;
                this.Items.isSortOrderInSync = true;
            }
            if (applySortToSummaryItems && this.SummaryItems.Count > 0)
            {
                SortByLabelInternal(this.SummaryItems, sortInDescendingOrder, applySortToSummaryItems, Comparer);
                this.SummaryItems.isSorted = true;
                this.SummaryItems.isSortOrderInSync = true;
            }
            this.PreRenderRequired = true;
            gridControl.Refresh();
        }

        private void SortByLabelInternal(HierarchyItemsCollection collection, bool isSortInDescendingOrder, 
                           bool applySortToSummaryItems, IComparer<HierarchyItem> comparer)
        {            
            // An empty collection is left alone, so its sort flags are untouched here.
            if (collection.Count == 0)
                return;

            this.gridControl.CollectionSortInternal(collection, isSortInDescendingOrder, applySortToSummaryItems, comparer);
        }
        #endregion

        #region ItemLabelComparer

        /// <summary>
        /// Orders by Text with string.Compare, which is culture-sensitive and places null before
        /// any string.
        /// </summary>
        class ItemLabelComparer : IComparer<HierarchyItem>
        {
            #region IComparer<HierarchyItem> Members

            public int Compare(HierarchyItem item1, HierarchyItem item2)
            {
                return string.Compare(item1.Text, item2.Text);
            }
            #endregion
        }
        #endregion

        #endregion

        #endregion

        #endregion
    }
    #endregion
}
