/*
 * Manages the cells region of a DataGrid. It stores per-cell settings (value, data source, style,
 * alignment, templates, format string, editor flags, lock and data context) in one property bag
 * keyed by a hash of the column and row items. When a cell has no setting of its own, the lookup
 * falls back to the column item, then the row item, then a grid-wide default. Cell values come
 * from an unbound store, a value-needed event or the host's data source, and bound results are
 * cached. Spans declared with SetCellSpan are expanded into a per-cell merge map before rendering.
 * Render lays out the canvases, draws the visible rows and cells with recycled elements, hides and
 * recycles the rest, and then draws the selection border. Selection changes are grouped between
 * BeginSelectionUpdate and EndSelectionUpdate, which raises one change event per cell whose state
 * flipped.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using RalleLio.Utilities;
using System.Collections.Generic;

using System.Windows.Shapes;
using System.Collections;
using System.Windows.Media;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Browser;
using System.Windows.Input;
using System.Windows.Threading;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the Cells Area of the Grid View
    /// </summary>
    public class CellsArea : INotifyPropertyChanged
    {
        #region Declaration
        /// <summary>
        /// Attaches this area's canvas to the host grid's canvas and prepares the opacity timer
        /// that fades elements in after a scroll. With a 10 ms interval and the 0.1 step used in
        /// UpdateVisibleElementsOpacity, an element revealed at 0.2 opacity reaches full opacity in
        /// about eight ticks.
        /// </summary>
        public CellsArea(DataGrid gridView)
        {
            this.gridHost = gridView;

            // Silverlight lets an element sit in only one Children collection, so the canvas is
            // added only when it is not already there.
            if (!gridHost.gridCanvas.Children.Contains(this.cellsAreaCanvas))
            { 
                this.gridHost.gridCanvas.Children.Add(cellsAreaCanvas);
            }
            timerOpacity.Interval = TimeSpan.FromMilliseconds(10);
            timerOpacity.Tick += new EventHandler(timerOpacity_Tick);

        }

        /// <summary>
        /// Owning grid. It is set once in the constructor and supplies the hierarchies, binding
        /// state, selection mode, active editor and value events used throughout.
        /// </summary>
        DataGrid gridHost = null;
        /// <summary>
        /// Runs only while some element in elementsCanvas has opacity below 1. Render and
        /// ScrollToOffset start it, and the tick handler stops it.
        /// </summary>
        DispatcherTimer timerOpacity = new DispatcherTimer();

        /// <summary>
        /// Outer canvas, placed at Bounds and clipped by Layout. It holds elementsCanvas, which is
        /// shifted by the negative scroll offset so that scroll-space coordinates land inside this
        /// clip.
        /// </summary>
        Canvas cellsAreaCanvas = new Canvas();
        /// <summary>
        /// Holds only spans larger than 1x1, keyed by the hash of the span's top-left (anchor)
        /// cell. SetCellSpan removes the entry when a span is set back to 1x1.
        /// </summary>
        Dictionary<long, object> hashCellSpan = new Dictionary<long, object>(); // holds the CellsSpan info
        /// <summary>
        /// Derived map rebuilt by UpdateMergedCellsInfo. Every cell covered by a span, the anchor
        /// included, maps to a CellMergeInfo that names the anchor's row and column items.
        /// </summary>
        Dictionary<long, object> hashCellInSpan = new Dictionary<long, object>(); // holds the cells in span info
        Dictionary<long, object> hashCellAutoSize = new Dictionary<long, object>(); // holds the BestFit Autosize per cell info

        /// <summary>
        /// One store for many named per-cell properties, each keyed by the cell hash. RenderCell
        /// also reads and clears the dirty flag kept per hash.
        /// </summary>
        PropertyBagWithDirtyFlags<long> cellProperties = new PropertyBagWithDirtyFlags<long>();

        bool isDataBoundPivotCellsEditable = false;
        bool allowCellMerge = true;
        Rect bounds = new Rect();
        Rect viewPort = new Rect();
        /// <summary>
        /// Detached cell elements grouped by the hash code of the template they last hosted, with 0
        /// meaning no template. RenderCell dequeues by the same key, so an element is reused only
        /// for a cell with a matching template. Each group is capped at 1000 in GCCellElements.
        /// </summary>
        MultiQueue<int, GridCellElement> queueRecycleCells = new MultiQueue<int, GridCellElement>();
        /// <summary>
        /// Detached row group headers waiting for reuse. GCCellElements stops enqueuing once 1000
        /// are waiting.
        /// </summary>
        Queue<RowGroupHeaderElement> queueRecycleRowGroupHeaders = new Queue<RowGroupHeaderElement>();
        /// <summary>
        /// The header element currently drawn for each group row. GCCellElements removes an entry
        /// when its header scrolls out of view.
        /// </summary>
        Dictionary<HierarchyItem, RowGroupHeaderElement> rowGroupHeaderElements = new Dictionary<HierarchyItem, RowGroupHeaderElement>();
        /// <summary>
        /// Details elements are created once per row and kept here. They are only collapsed when
        /// off-screen, never recycled, and are dropped only by ClearElementsAndCellsCache.
        /// </summary>
        Dictionary<HierarchyItem, FrameworkElement> rowDetailsElements = new Dictionary<HierarchyItem, FrameworkElement>();
        /// <summary>
        /// Holds every cell, header, details element, the selection border and the highlight.
        /// ScrollToOffset sets its Left and Top to the negative scroll offset.
        /// </summary>
        Canvas elementsCanvas = new Canvas();
        /// <summary>
        /// A value of -1 means no cell is pending. RenderCell resets the field when the cell with
        /// this hash is redrawn with content.
        /// </summary>
        internal long lastEditCellHash = -1;

        Point lastScrollOffset = new Point(0, 0);

        /// <summary>
        /// Elements that UpdateVisible collapsed during the current pass. GCCellElements detaches
        /// them and then empties the list.
        /// </summary>
        List<UIElement> gcElements = new List<UIElement>();
        /// <summary>
        /// Elements produced by the current render pass. UpdateVisible keeps an element visible
        /// only if it appears here and intersects the viewport.
        /// </summary>
        Dictionary<UIElement, bool> refreshedElements = new Dictionary<UIElement, bool>();
        /// <summary>
        /// Live cell elements keyed by the hash of the anchor cell they draw, so every cell covered
        /// by one merged span shares a single element.
        /// </summary>
        Dictionary<long, GridCellElement> cellElements = new Dictionary<long, GridCellElement>();
        /// <summary>
        /// One rectangle reused for the selection border and repositioned by RenderSelectionBorder
        /// on every pass.
        /// </summary>
        Rectangle borderRectangle = new Rectangle();
        #endregion

        #region Cells Area Handling

        internal Canvas CellsAreaCanvas
        {
            get
            {
                return cellsAreaCanvas;
            }
        }
        /// <summary>
        /// Gets the cells area controls.
        /// </summary>
        public DataGrid GridControl
        {
            get
            {
                return gridHost;
            }
        }

        /// <summary>
        /// Clears all content from the cells area.
        /// Clears cells data,cells span , selecetd cells , editting cell
        /// </summary>
        public void Clear()
        {
            this.Reset();
        }

        /// <summary>
        /// Clears per-cell properties, selection and span data first, then every element and cache.
        /// After a reset, each cell falls back to column, row and grid defaults.
        /// </summary>
        internal void Reset()
        {
            cellProperties.Clear();
            selectedCells.Clear();
            this.hashCellAutoSize.Clear();
            this.hashCellInSpan.Clear();
            this.hashCellSpan.Clear();
            ClearElementsAndCellsCache();
        }

        /// <summary>
        /// Drops cached bound values, live elements and the recycle queues, so the next render
        /// builds every element afresh. Per-cell settings, spans and selection are kept.
        /// </summary>
        internal void ClearElementsAndCellsCache()
        {
            this.ClearCellsCache();
            queueRecycleCells.Clear();
            queueRecycleRowGroupHeaders.Clear();
            gcElements.Clear();
            cellElements.Clear();
            this.rowDetailsElements.Clear();
            this.rowGroupHeaderElements.Clear();
            // This also detaches the selection border and the highlight. Both are re-added later
            // through their Contains checks before use.
            elementsCanvas.Children.Clear();
        }
        #endregion

        #region CellValue
        /// <summary>
        /// Indicates whether the Bound Pivot cells can be editable. 
        /// </summary>
        public bool IsDataBoundPivotCellsEditable
        {
            get
            {
                return isDataBoundPivotCellsEditable;
            }
            set
            {
                isDataBoundPivotCellsEditable = value;
                // OnPropertyChanged raises nothing when there are no subscribers.
                OnPropertyChanged("IsDataBoundPivotCellsEditable");
            }
        }

        /// <summary>
        /// Sets a value for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="value"></param>
        public void SetCellValue(HierarchyItem rowItem, HierarchyItem columnItem, object value)
        {

            // A missing item makes this a silent no-op: no event is raised and nothing is stored.
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            GridCellDataSource cellDataSource =
                GetCellDataSource(rowItem, columnItem);

            // A cell counts as bound only when both its row and its column map to a bound field
            // index; -1 on either side means not bound.
            bool isDataBoundCell =
                rowItem.BoundFieldIndex != -1 && columnItem.BoundFieldIndex != -1;

            bool cancel = false;
            // There are three outcomes. A DataBound cell with bound fields writes to the source. A
            // DataBoundPivot cell either throws or returns. Every other case, including a
            // DataBound cell without bound fields, falls through to the unbound store below.
            if (cellDataSource == GridCellDataSource.DataBound)
            {
                if (isDataBoundCell)
                {
                    // DataBound cells

                    //  Call OnCellValueChanging
                    cancel = gridHost.OnCellValueChanging(
                       rowItem, columnItem, value);

                    // A handler that cancels leaves both the source and the cache untouched, and
                    // no changed event is raised.
                    if (cancel)
                        return;

                    // A failed write to the source is swallowed. The cached value and the changed
                    // event are skipped too, so the grid keeps showing the old value.
                    try
                    {
                        gridHost.SetCellValueFromDataSourceNonPivot(
                            rowItem, columnItem, value);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // clear cach
                    cellProperties.SetPropertyValue("CellValue", hash, null);

                    // Raised after the cached value was replaced by null. GetCellValue treats that
                    // null as a miss and reads the cell from the source again.
                    GridControl.OnCellValueChanged(rowItem, columnItem);
                    return;
                }
            }
            else if (cellDataSource == GridCellDataSource.DataBoundPivot)
            {
                // Aggregated pivot cells are read-only unless IsDataBoundPivotCellsEditable is
                // set. When it is set, the method returns here without storing the value.
                if (!IsDataBoundPivotCellsEditable)
                {
                    throw new Exception(
                        "The cell's value is derived from the data source and aggregated." +
                        " It is not editable in this mode. " +
                        "Use the SetCellDataSource method to change the cell's data source first");

                }
                return;
            }

            // default cells unbound cells
            //  Call OnCellValueChanging
            cancel = gridHost.OnCellValueChanging(
            rowItem, columnItem, value);

            // As on the bound path, a cancelling handler stops the change before anything is
            // stored.
            if (cancel)
                return;

            // Pinning the cell to Static makes GetCellValue take its default branch and read
            // UnboundCellValue, whatever the grid's binding state. The exception is a total row or
            // column, which is always forced to Virtual.
            SetCellDataSource(rowItem, columnItem, GridCellDataSource.Static);

            // Unbound values live under their own property name, so ClearCellsCache, which clears
            // only "CellValue", never erases them.
            cellProperties.SetPropertyValue("UnboundCellValue", hash, value);
            // The "CellValue" notification is raised only for unbound writes. The bound path
            // reports the change only through OnCellValueChanged.
            OnPropertyChanged("CellValue");
            GridControl.OnCellValueChanged(rowItem, columnItem);



        }

        /// <summary>
        /// Forgets every cached bound value, so each bound cell is fetched from its source again on
        /// the next read.
        /// </summary>
        internal void ClearCellsCache()
        {
            cellProperties.Clear("CellValue");
        }

        /// <summary>
        /// Forgets the cached bound value of one cell so that only this cell is fetched from the
        /// source again.
        /// </summary>
        internal void ClearCachedCell(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            if (cellProperties.ContainsPropertyValue("CellValue", hash))
            {
                cellProperties.RemovePropertyValue("CellValue", hash);
            }
        }



        /// <summary>
        /// Returns cells value
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public object GetCellValue(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // no content to display for this cell if its column is grouping column
            if (gridHost.ColumnsHierarchy.IsGroupingColumn(columnItem))
                return null;

            // The value is resolved through the cell's data source. Virtual cells ask the host's
            // value-needed event. Pivot and bound cells use the cache first and then the source.
            // Every other kind reads the unbound store, so a cell with nothing stored returns
            // null.
            object value = null;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            GridCellDataSource cellDataSource =
                   GetCellDataSource(rowItem, columnItem);

            // Totals are always computed through the virtual path, whatever data source is set on
            // the cell, column or row.
            if(rowItem.IsTotal || columnItem.IsTotal)
                cellDataSource = GridCellDataSource.Virtual;

            switch (cellDataSource)
            {
                // Virtual cells are marked dirty each time they are read. RenderCell sees the flag
                // on its next pass, so a virtual cell is redrawn on every render.
                case GridCellDataSource.Virtual:

                    // unbound cell event : OnCellValueNeeded
                    gridHost.OnCellValueNeeded(
                        rowItem, columnItem, out value);

                    hash = DataGrid.ComputeHash(
                        columnItem, rowItem);

                    this.cellProperties.SetDirty(hash);
                    
                    // Under pivot binding, a total that the value-needed handler leaves as null
                    // falls back to the aggregate from the data source.
                    if (value == null && gridHost.BindingState == GridBindingState.BoundPivot)
                    {
                        if (rowItem.IsTotal || columnItem.IsTotal)
                        {
                            value = gridHost.GetCellValueFromDataSource(rowItem, columnItem);
                        }
                    }
                    
                    break;
                // Pivot cells are read from cache first. A cached null cannot be told apart from a
                // miss, so a null source value is fetched again on every read.
                case GridCellDataSource.DataBoundPivot:

                    // data bound cells indirected
                    value = cellProperties.GetPropertyValue(
                        "CellValue", hash);

                    if (value == null)
                    {
                        value = gridHost.GetCellValueFromDataSource(
                            
                            rowItem,
                            columnItem);

                        // The cache is capped at 4,000,000 entries. Once the count reaches that,
                        // new values are still returned but no longer stored.
                        if (cellProperties.GetPropertyCount("CellValue") < 4000000)
                           cellProperties.SetPropertyValue(
                            "CellValue",hash,value);
                    }

                    break;
                // Direct bound cells use the same cache-then-source order. A failed read returns
                // null instead of throwing.
                case GridCellDataSource.DataBound:

                    // data bound cells direct
                    value = cellProperties.GetPropertyValue(
                        "CellValue", hash);
                    if (value == null)
                    {
                        try
                        {
                            value = gridHost.GetCellValueFromDataSourceNonPivot(
                                rowItem, columnItem);
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                        // fill value
                       if (cellProperties.GetPropertyCount("CellValue") < 4000000)
                           cellProperties.SetPropertyValue("CellValue", hash, value);
                    }
                    break;
                // The default branch covers NotSet and Static. Both read the unbound store and
                // yield null when nothing was stored for the cell.
                case GridCellDataSource.NotSet:
                default:
                    value = cellProperties.GetPropertyValue("UnboundCellValue", hash);
                    break;
            }
            return value;
        }
        #endregion

        #region Cell Span
        /// <summary>
        /// Walks the item's siblings in ItemsRendered, starting at the item's ItemIndex, and counts
        /// items until a hidden one stops the walk. The span is valid once the count reaches it.
        /// Example: siblings at 2, 3 and 4 are shown and 5 is hidden; a span of 3 from index 2 is
        /// valid and a span of 4 is not. A span of 0 or less never matches, and a hidden first item
        /// fails every span.
        /// </summary>
        bool IsSpanValid(HierarchyItem item, int span)
        {
            int index = item.ItemIndex;

            // Top-level items take their siblings from the hierarchy's root items; every other
            // item uses its parent's children.
            HierarchyItemsCollection items =
                item.ParentItem == null ? item.Hierarchy.Items : item.parentItem.Items;

            int count = 0;
            for (int i = index; i < items.ItemsRendered.Count ; i++)
            {
                if (items.ItemsRendered[i].Hidden)
                    break;
                count++;
                if (count == span)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts how many of the first span siblings are Fixed. The span is valid when none are
        /// fixed or all are. Example: for a span of 3 over fixed, fixed, non-fixed, the fixed count
        /// is 2, which differs from 3, so the span is rejected. Running out of siblings also
        /// rejects it.
        /// </summary>
        bool IsSpanValidWithFixedItems(HierarchyItem item, int span)
        {
            int index = item.ItemIndex;

            HierarchyItemsCollection items =
                item.ParentItem == null ? item.Hierarchy.Items : item.parentItem.Items;


            int fixedItemsCount = 0;
            int count = 0;
            for (int i = index; i < items.ItemsRendered.Count; i++)
            {
                
                if (items.ItemsRendered[i].Fixed)
                {
                    fixedItemsCount++;
                }

                count++;
                if (count == span)
                {
                    return  
                        fixedItemsCount <= 0 ||
                        count == fixedItemsCount ;
                }

            }
            return false;
        }

        /// <summary>
        /// Sets the span for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="rowspan"></param>
        /// <param name="colspan"></param>
        public void SetCellSpan(HierarchyItem rowItem, HierarchyItem columnItem, int rowsCount, int columnsCount)
        {
            // Missing items are ignored silently.
            if ((rowItem == null) || (columnItem == null))
                return;


            // This checks the host grid's AllowCellMerge, not this class's own flag of the same
            // name.
            if (!gridHost.AllowCellMerge)
                return ;

            // All four checks run before any state changes, so a rejected span leaves existing
            // spans as they were. Because IsSpanValid rejects counts below 1, passing 0 throws.
            if (!this.IsSpanValid(rowItem, rowsCount))
                throw new Exception("The RowItem which you specified does not have enough syblings to apply the request vertical span");

            if (!this.IsSpanValidWithFixedItems(rowItem, rowsCount))
                throw new Exception("Invalid operation. The span cannot covers both Fixed and Non-Fixed Row items");

            if (!this.IsSpanValid(columnItem, columnsCount))
                throw new Exception("The ColumnItem which you specified does not have enough syblings to apply the request horizontal span");

            if (!this.IsSpanValidWithFixedItems(columnItem, columnsCount))
                throw new Exception("Invalid operation. The span cannot covers both Fixed and Non-Fixed Column items");
           
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            // Setting 1x1 removes any span anchored here; this is how a merge is undone.
            if (columnsCount <= 1 && rowsCount <=1)
            {
                if (this.hashCellSpan.ContainsKey(hash))
                    this.hashCellSpan.Remove(hash);
            }
            else
            {
                // Overwrites any earlier span at the same anchor. The merge map is not rebuilt
                // here; that happens on the next RefreshContent(true).
                this.hashCellSpan[hash] = new CellSpan(rowItem, columnItem, rowsCount, columnsCount);
            }

            OnPropertyChanged("CellSpan");

        }

        /// <summary>
        /// Checks whether the cell with specified RowItem and ColItem is merged.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public bool IsCellMerged(HierarchyItem rowItem,HierarchyItem columnItem)
        {
            // Reads the merge map, so the answer reflects the last UpdateMergedCellsInfo call. It
            // is true for the anchor cell as well as for every cell the span covers.
            if (!GridControl.AllowCellMerge)
                return false;


            CellMergeInfo info = GetCellMergeInfo(rowItem, columnItem);
            return (info != null);
        }

        /// <summary>
        /// Gets the cell's span  for the cell with specified RowItem and ColItem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        public CellSpan GetCellSpan(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Resolves any covered cell to its anchor's span. Example: a 2x3 span anchored at
            // (r1,c1) queried at (r2,c3) returns the span whose RowItem is r1. A cell that is not
            // covered gets a new 1x1 span for itself.
            CellMergeInfo info = GetCellMergeInfo(rowItem, columnItem);

            if(info == null)
                return new CellSpan(rowItem,columnItem,1,1);

            long hash = DataGrid.ComputeHash(info.ColItem, info.RowItem);

            object storedSpan;
            // If the span was removed after the merge map was built, this falls back to 1x1
            // instead of failing.
            if (!hashCellSpan.TryGetValue(hash, out storedSpan))
                return new CellSpan(rowItem, columnItem, 1, 1);

            return (CellSpan)storedSpan;
        }

        /// <summary>
        /// Returns a quantity indicating the number of cell span groups.
        /// </summary>
        public int CellSpanGroupsCount
        {
            get
            {
                // Counts anchors of spans larger than 1x1 only, because 1x1 spans are never
                // stored.
                return hashCellSpan.Count;
            }
        }

        /// <summary>
        /// Returns a list of the cell spans currently applied.
        /// </summary>
        /// <returns></returns>
        public List<CellSpan> GetCellSpansList()
        {
            // Returns a new list each call, so changing the list does not change the spans. The
            // order follows dictionary enumeration.
            List<CellSpan> list =
                new List<CellSpan>();

            IDictionaryEnumerator enumerator =
                this.hashCellSpan.GetEnumerator();

            while (enumerator.MoveNext())
            {
                CellSpan cs = (CellSpan)enumerator.Value;
                list.Add(cs);
            }

            return list;
        }

        /// <summary>
        /// Gets the group spans that are related to the specified item
        /// </summary>
        /// <param name="item">The HierarchyItem of interest.</param>
        /// <returns></returns>
        internal List<CellSpan> GetItemSpans(HierarchyItem item)
        {
            // Returns null, not an empty list, when no span touches the item.
            List<CellSpan> list = null;

            IDictionaryEnumerator enumerator =
                this.hashCellSpan.GetEnumerator();

            while (enumerator.MoveNext())
            {
                CellSpan span = (CellSpan)enumerator.Value;

                HierarchyItem baseItem = item.IsColumnsHierarchyItem ?
                    span.ColumnItem : span.RowItem;

                int spansCount = item.IsColumnsHierarchyItem ?
                    span.ColumnsCount : span.RowsCount;

                // A span touches the item when its anchor in the same direction shares the item's
                // parent and the item's index lies in [anchor index, anchor index + count).
                // Example: anchor index 4 with count 3 touches items 4, 5 and 6.
                if (item.ParentItem == baseItem.ParentItem)
                {
                    if (item.ItemIndex >= baseItem.ItemIndex &&
                        item.ItemIndex < baseItem.ItemIndex + spansCount)
                    {
                        if (list == null)
                            list = new List<CellSpan>();
                        list.Add(span);
                    }
                }

            }

            return list;
        }

        /// <summary>
        /// A cell that is not merged gets its own column X, row Y and size. A merged cell gets the
        /// rectangle of the whole span, starting at the anchor's top-left corner.
        /// </summary>
        internal Rect GetSpannedCellRect(HierarchyItem rowItem, HierarchyItem colItem)
        {
            if (!IsCellMerged(rowItem, colItem))
            {
                return new Rect(colItem.X, rowItem.Y, colItem.Width, rowItem.Height);
            }
            CellSpan span = GetCellSpan(rowItem, colItem);
            Size s = GetSpannedCellSize(span.RowItem, span.ColumnItem);
            Rect newRect = new Rect(
                span.ColumnItem.X,
                span.RowItem.Y,
                s.Width,
                s.Height
                );
            return newRect;
        }


        /// <summary>
        /// Sums the heights of the span's rows and the widths of its columns, walking the visible
        /// leaf lists from the anchor's absolute index. Those indices must line up with the lists,
        /// and the span must fit inside them. Example: three covered rows of heights 20, 25 and 30
        /// give a height of 75.
        /// </summary>
        Size GetSpannedCellSize(HierarchyItem rowItem, HierarchyItem colItem)
        {
            List<HierarchyItem> rowLeafLevelItems = null;
            gridHost.RowsHierarchy.GetVisibleLeafLevelItems(out rowLeafLevelItems);

            List<HierarchyItem> columnLeafLevelItems = null;
            gridHost.ColumnsHierarchy.GetVisibleLeafLevelItems(out columnLeafLevelItems);

            int rowIndex = rowItem.GetAbsoluteIndex();
            int columnIndex = colItem.GetAbsoluteIndex();

            int columnsCount = GetCellSpan(rowItem, colItem).ColumnsCount;
            int rowsCount = GetCellSpan(rowItem, colItem).RowsCount;

            double totalWidth = 0;
            double totalHeight = 0;

            for (int i = 0; i < rowsCount; i++)
            {
                HierarchyItem tmpRowItem = rowLeafLevelItems[i + rowIndex];
                CellMergeInfo cellInfo = GetCellMergeInfo(tmpRowItem, colItem);
                // The first row is always counted. Later rows count only if the merge map has
                // them, which holds for every visible covered cell after a rebuild.
                if (cellInfo != null || i == 0)
                {
                    totalHeight += tmpRowItem.Height;
                }
            }

            for (int i = 0; i < columnsCount; i++)
            {
                HierarchyItem tmpItem = columnLeafLevelItems[i + columnIndex];
                CellMergeInfo cellInfo = GetCellMergeInfo(rowItem, tmpItem);
                if (cellInfo != null || i == 0)
                {
                    totalWidth += tmpItem.Width;
                }
            }

            Size size = new Size(totalWidth, totalHeight);
            return size;
        }

        void UpdateMergedCellsInfo()
        {
            // The map is cleared before the merge check, so turning merging off leaves it empty
            // and IsCellMerged reports false everywhere.
            hashCellInSpan.Clear();

            if (!GridControl.AllowCellMerge)
                return;

            List<HierarchyItem> columnLeafLevelItems = null;
            gridHost.ColumnsHierarchy.GetVisibleLeafLevelItems(out columnLeafLevelItems);

            List<HierarchyItem> rowLeafLevelItems = null;
            gridHost.RowsHierarchy.GetVisibleLeafLevelItems(out rowLeafLevelItems);

            IDictionaryEnumerator enumerator =
                this.hashCellSpan.GetEnumerator();

            while (enumerator.MoveNext())
            {
                CellSpan span =(CellSpan)enumerator.Value;

                // An anchor that is not a visible leaf, for example one under a collapsed parent,
                // is skipped, and its span covers nothing until it becomes visible again.
                int rowStart = rowLeafLevelItems.IndexOf(span.RowItem);
                if (rowStart == -1)
                {
                    continue;
                }

                int colStart = columnLeafLevelItems.IndexOf(span.ColumnItem);
                if (colStart == -1)
                {
                    continue;
                }

                // Coverage is counted in positions of the visible leaf list. A 3-row span starting
                // at visible index 10 covers indices 10, 11 and 12 even if hidden rows lie between
                // them in the hierarchy. Positions past the end of the list are dropped.
                for (int row = 0; row < span.RowsCount; row++)
                {
                    int ri = row + rowStart;
                    if (ri < 0 || ri >= rowLeafLevelItems.Count)
                        continue;
                    for (int col = 0; col < span.ColumnsCount; col++)
                    {
                        int ci = col + colStart;
                        if (ci < 0 || ci >= columnLeafLevelItems.Count)
                            continue;
                        // Every covered cell, including the anchor, points to the anchor. When
                        // spans overlap, the one enumerated later overwrites the earlier mapping.
                        SetCellMergeInfo(rowLeafLevelItems[ri], columnLeafLevelItems[ci],
                                         new CellMergeInfo(span.RowItem, span.ColumnItem));
                    }
                }
            }
        }

        void SetCellMergeInfo(HierarchyItem rowItem, HierarchyItem columnItem, CellMergeInfo key)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            hashCellInSpan[hash] = key;
        }

        /// <summary>
        /// Null means no mapped span covers this cell.
        /// </summary>
        CellMergeInfo GetCellMergeInfo(HierarchyItem rowItem,HierarchyItem colItem)
        {
            long hash = DataGrid.ComputeHash(colItem, rowItem);


            if (hashCellInSpan.ContainsKey(hash))
            {
                CellMergeInfo info  = (CellMergeInfo)hashCellInSpan[hash];

               

                return info;
            }
            return null;
        }


        #endregion

        #region CellDataSource

        /// <summary>
        /// Sets a well-defined cell data source for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="cellDataSource"></param>
        public void SetCellDataSource(HierarchyItem rowItem, HierarchyItem columnItem, GridCellDataSource cellDataSource)
        {
            // A stored value overrides both the column and the row setting in GetCellDataSource.
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellDataSource", hash, cellDataSource);
        }

        /// <summary>
        /// Returns cell data source for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public GridCellDataSource GetCellDataSource(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Precedence is the cell's own value, then the column's, then the row's. After that
            // come the grid defaults: Virtual when virtual cells are the default, DataBound for
            // Bound, DataBoundPivot for BoundPivot, and otherwise NotSet.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            object value =
                    cellProperties.GetPropertyValue("CellDataSource", hash);

            // The column is consulted only when the cell has no stored value; a stored NotSet
            // skips the column and goes straight to the row.
            if (value == null)
                value = columnItem.CellDataSource;

            if (value == null || (GridCellDataSource)value == GridCellDataSource.NotSet)
                value = rowItem.CellDataSource;



            if (value != null && (GridCellDataSource)value != GridCellDataSource.NotSet)
                return (GridCellDataSource)value;

            else if (gridHost.useVirtualCellsByDefault)
                return GridCellDataSource.Virtual;

            else if (gridHost.BindingState == GridBindingState.Bound)
                return GridCellDataSource.DataBound;

            else if (gridHost.BindingState == GridBindingState.BoundPivot)
                return GridCellDataSource.DataBoundPivot;

            return GridCellDataSource.NotSet;
        }
        #endregion

        #region Cell Editor Activation Flags



        /// <summary>
        /// Sets cell activation flags for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="colItem"></param>
        /// <param name="flag"></param>
        public void SetCellEditorActivationFlags(HierarchyItem rowItem, HierarchyItem columnItem, EditorActivationFlags flags)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellEditorActivationFlags", hash, flags);
        }


        /// <summary>
        /// Gets the cell activation flags for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="colItem"></param>
        /// <param name="flag"></param>
        public EditorActivationFlags GetCellEditorActivationFlags(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // A per-cell value is returned exactly as stored. A value inherited from the column or
            // row has PROGRAMMATIC added. Example: a column with MOUSE_MOVE yields MOUSE_MOVE |
            // PROGRAMMATIC.
            object value = null;

            if (columnItem != null && rowItem != null)
            {
                long hash = DataGrid.ComputeHash(columnItem, rowItem);
                value = cellProperties.GetPropertyValue("CellEditorActivationFlags", hash);
                if (value != null)
                    return (EditorActivationFlags)value;
            }

            if(value == null)
                value = columnItem.CellEditorActivationFlags;

            // A column value of exactly PROGRAMMATIC counts as unset, so the row's flags are used
            // instead.
            if (value == null || (EditorActivationFlags)value == EditorActivationFlags.PROGRAMMATIC)
                value = rowItem.CellEditorActivationFlags;

            if(value != null)
                return (EditorActivationFlags)value | EditorActivationFlags.PROGRAMMATIC;

            // With nothing set at any level, only programmatic activation applies.
            return EditorActivationFlags.PROGRAMMATIC ;
        }

        /// <summary>
        /// Sets cell deactivation flags for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="flag"></param>
        public void SetCellEditorDeActivationFlags(HierarchyItem rowItem, HierarchyItem columnItem, EditorActivationFlags flags)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellEditorDeActivationFlags", hash, flags);
        }

        /// <summary>
        /// Gets the cell activation flags for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="colItem"></param>
        /// <param name="flag"></param>
        public EditorActivationFlags GetCellEditorDeActivationFlags(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Same resolution as GetCellEditorActivationFlags: per-cell flags are returned as
            // stored, inherited flags have PROGRAMMATIC added, and a column value of exactly
            // PROGRAMMATIC defers to the row.
            object value = null;
            if (columnItem != null && rowItem != null)
            {
                long hash = DataGrid.ComputeHash(columnItem, rowItem);
                value = cellProperties.GetPropertyValue("CellEditorDeActivationFlags", hash);
                if (value != null)
                    return (EditorActivationFlags)value;
            }

            if (value == null)
                value = columnItem.CellEditorDeActivationFlags;

            if (value == null || (EditorActivationFlags)value == EditorActivationFlags.PROGRAMMATIC)
                value = rowItem.CellEditorDeActivationFlags;

            if (value != null)
                return (EditorActivationFlags)value | EditorActivationFlags.PROGRAMMATIC;

            return EditorActivationFlags.PROGRAMMATIC;
        }
        #endregion

        #region Cell Style
        /// <summary>
        /// Sets cell's style for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="colItem"></param>
        /// <param name="style"></param>
        public void SetCellStyle(HierarchyItem rowItem, HierarchyItem columnItem, Style style)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellStyle", hash, style);
        }

        /// <summary>
        /// Gets cell's style for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public Style GetCellStyle(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Precedence is cell, column, row, then DefaultCellStyle. Null is returned when none
            // is set.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            object value = cellProperties.GetPropertyValue(
                "CellStyle", hash);

            if (value == null)
                value = columnItem.CellStyle;

            if (value == null)
                value = rowItem.CellStyle;

            if (value == null)
                value = DefaultCellStyle;

            if(value != null)
                return (Style)value;

            return null;
        }
        /// <summary>
        /// Gets cell's horiftzontal alignment for the specified cell.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        public HorizontalAlignment? GetCellHorizontalContentAlignment(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            
            // Null means no level sets an alignment; RenderCell then leaves the element's current
            // alignment as it is.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            object value = cellProperties.GetPropertyValue(
                "CellHorizontalContentAlignment", hash);

            if (value == null)
                value = columnItem.CellHorizontalContentAlignment;

            if (value == null)
                value = rowItem.CellHorizontalContentAlignment;

            if (value != null)
                return (HorizontalAlignment)value;

            return null;
        }

        /// <summary>
        /// Gets cell's horiftzontal alignment for the specified cell.
        /// </summary>
        public void SetCellHorizontalContentAlignment(HierarchyItem rowItem, HierarchyItem columnItem, HorizontalAlignment? horizontalContentAlignment)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            // Storing null makes the cell fall back to the column and row values again.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellHorizontalContentAlignment", hash, horizontalContentAlignment);
        }


        /// <summary>
        /// Gets cell's vertical alignment for the specified cell.
        /// </summary>
        public VerticalAlignment? GetCellVerticalContentAlignment(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Same cell, column, row chain as the horizontal alignment, with null meaning unset.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            object value = cellProperties.GetPropertyValue(
                "CellVerticalContentAlignment", hash);

            if (value == null)
                value = columnItem.CellVerticalContentAlignment;

            if (value == null)
                value = rowItem.CellVerticalContentAlignment;

            if (value != null)
                return (VerticalAlignment)value;

            return null;
        }

        /// <summary>
        /// Gets cell's vertical alignment for the specified cell.
        /// </summary>
        public void SetCellVerticalContentAlignment(HierarchyItem rowItem, HierarchyItem columnItem, VerticalAlignment? VerticalContentAlignment)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellVerticalContentAlignment", hash, VerticalContentAlignment);
        }

        /// <summary>
        /// Gets cell's textblock style for the specified cell.
        /// </summary>
        public Style GetCellTextBlockStyle(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Cell, column, then row; there is no grid-wide default text block style.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            object value = cellProperties.GetPropertyValue(
                "CellTextBlockStyle", hash);

            if (value == null)
                value = columnItem.CellTextBlockStyle;

            if (value == null)
                value = rowItem.CellTextBlockStyle;

            if (value != null)
                return (Style)value;

            return null;
        }

        /// <summary>
        /// Sets cell's textblock style for the specified cell.
        /// </summary>
        public void SetCellTextBlockStyle(HierarchyItem rowItem, HierarchyItem columnItem, Style style)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellTextBlockStyle", hash, style);
        }



        /// <summary>
        /// Specifies a default cell style for the Grid.
        /// </summary>
        public Style DefaultCellStyle { get; set; }

        #endregion

        #region CellDataContext


        /// <summary>
        /// Sets a data context for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="dataContext"></param>
        public void SetCellDataContext(HierarchyItem rowItem, HierarchyItem columnItem, object dataContext)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            // Storing null makes the cell fall back to the column, the row, or the bound record.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellDataContext", hash, dataContext);
        }

        /// <summary>
        /// Gets data context for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public object GetCellDataContext(HierarchyItem rowItem, HierarchyItem columnItem)
        {

            // Precedence is cell, column, row. For DataBound cells, the record at the row's bound
            // field index is used last. RenderCell binds templates to this result, and a change in
            // it forces a redraw.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            object value = cellProperties.GetPropertyValue(
                  "CellDataContext", hash);


            if (value == null)
                value = columnItem.CellDataContext;

            if (value == null)
                value = rowItem.CellDataContext;

            if (value == null)
            {
                GridCellDataSource cellDataSource =
                    GetCellDataSource(rowItem, columnItem);

                if (cellDataSource == GridCellDataSource.DataBound)
                {
                    // A bound row supplies its record. A row without a bound field leaves the
                    // context null.
                    if (rowItem.BoundFieldIndex != -1)
                    {
                        value = gridHost.DataConnection.GetDataItem(rowItem.BoundFieldIndex);
                    }
                }
            }

            if (value != null)
                return value;

            return null;
        }


        #endregion

        #region Cell DataTemplate

        

        /// <summary>
        /// Sets a data template for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="dataTemplate"></param>
        public void SetCellDataTemplate(HierarchyItem rowItem, HierarchyItem columnItem, DataTemplate dataTemplate)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            // The template object is also the key RenderCell uses to match recycled elements.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellDataTemplate", hash, dataTemplate);
        }

        /// <summary>
        /// Gets data template for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public DataTemplate GetCellDataTemplate(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Precedence is cell, column, row, then DefaultCellDataTemplate. With a default
            // template set, every cell resolves to some template.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            DataTemplate value = (DataTemplate)cellProperties.GetPropertyValue(
                  "CellDataTemplate", hash);

            if (value == null)
                value = columnItem.CellDataTemplate;

            if (value == null)
                value = rowItem.CellDataTemplate;

            if (value == null)
                value = DefaultCellDataTemplate;


            return value;
        }

        /// <summary>
        /// Specifies the default datatemplate for the cells.
        /// </summary>
        public DataTemplate DefaultCellDataTemplate
        {
            get;
            set;
        }

        #endregion

        #region Cell EditTemplate

        

        /// <summary>
        /// Sets a data template for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="dataTemplate"></param>
        public void SetCellEditTemplate(HierarchyItem rowItem, HierarchyItem columnItem, DataTemplate editTemplate)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            // Stored apart from the display template and resolved through the same cell, column,
            // row, default chain.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            cellProperties.SetPropertyValue("CellEditTemplate", hash, editTemplate);
        }

        /// <summary>
        /// Gets data template for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public DataTemplate GetCellEditTemplate(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Cell, column, row, then DefaultCellEditTemplate; null when none is set.
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            DataTemplate value = (DataTemplate)cellProperties.GetPropertyValue(
                  "CellEditTemplate", hash);

            if (value == null)
                value = columnItem.CellEditTemplate;

            if (value == null)
                value = rowItem.CellEditTemplate;

            if (value == null)
                value = DefaultCellEditTemplate;


            return value;
        }

        /// <summary>
        /// Gets or sets the dafult edit template for the Grid.
        /// </summary>
        public DataTemplate DefaultCellEditTemplate
        {
            get;
            set;
        }

         
        #endregion

        #region Cell TextFormatString

        /// <summary>
        /// Sets a text format for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <param name="format"></param>
        public void SetCellTextFormatString(HierarchyItem rowItem, HierarchyItem columnItem, string formatString)
        {
            if ((rowItem == null) || (columnItem == null))
                return;

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            // RenderCell passes this string to string.Format with the cell value as argument 0, so
            // it must be a composite format such as "{0:N2}".
            cellProperties.SetPropertyValue("CellTextFormatString", hash, formatString);
        }

        /// <summary>
        /// Gets text format for the cell with specified rowitem and colitem.
        /// </summary>
        /// <param name="rowItem"></param>
        /// <param name="columnItem"></param>
        /// <returns></returns>
        public string GetCellTextFormatString(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            object value = cellProperties.GetPropertyValue(
                  "CellTextFormatString", hash);

            // An empty string counts as unset at every level, so storing "" on a cell does not
            // hide the column's format. The result can be null if the row has none.
            string text = value == null ? "" : (string)value;

            if (string.IsNullOrEmpty(text))
                text = columnItem.CellTextFormatString;

            if (string.IsNullOrEmpty(text))
                text = rowItem.CellTextFormatString;

            return text;
        }

        #endregion

        #region CellMerge

        /// <summary>
        /// Indicates whether the cells can be merged.
        /// </summary>
        public bool AllowCellMerge
        {
            get
            {
                // Only stores the flag. The merge checks in this class read the host grid's
                // AllowCellMerge instead.
                return allowCellMerge;
            }
            set
            {
                allowCellMerge = value;
            }
        }

        #endregion
        #region CellEdit
        /// <summary>
        /// Returns the cell currently being edit
        /// </summary>
        public GridCell EditCell
        {
            get
            {
                // Non-null only while the active editor holds an editor element.
                if (gridHost.activeEditor != null &&
                     gridHost.activeEditor.Editor != null )
                    return gridHost.activeEditor.Cell;
                return null;
            }
        }
        #endregion

        #region Cells Retrieving
        /// <summary>
        /// Returns all non empty cells.
        /// </summary>
        public GridCell[] NonEmptyCells
        {
            get
            {
                // Calls GetCellValue for every row and column pair, which can raise value-needed
                // events and read the data source, so the cost grows with rows times columns.
                List<GridCell> cellsList = new List<GridCell>();
                this.GetCells(ref cellsList, false);
                return cellsList.ToArray();
            }
        }

        /// <summary>
        /// Gets all cells.
        /// </summary>
        public GridCell[] Cells
        {
            get
            {
                List<GridCell> cellsList = new List<GridCell>();
                GetCells(ref cellsList, true);

                return cellsList.ToArray();
            }
        }

        

        /// <summary>
        /// Pairs a column item with every row item, or a row item with every column item. A cell
        /// counts as non-empty when it has a value or a template; with a default template set,
        /// every cell counts.
        /// </summary>
        internal void GetCells(ref List<GridCell> cellsList, HierarchyItem item, bool retrieveEmpty)
        {
            List<HierarchyItem> test = item.IsColumnsHierarchyItem ?
                  gridHost.RowsHierarchy.GetChildItemsRecursive() :
                  gridHost.ColumnsHierarchy.GetChildItemsRecursive();

            foreach (HierarchyItem t in test)
            {

                HierarchyItem rowItem = null;
                HierarchyItem columnItem = null;

                if(item.IsColumnsHierarchyItem)
                {
                    rowItem = t;
                    columnItem = item;
                }
                else 
                {
                    rowItem = item;
                    columnItem = t;
                }

                object value = GetCellValue(rowItem, columnItem);
                DataTemplate dt = GetCellDataTemplate(rowItem, columnItem);

                if (value != null || dt != null || retrieveEmpty)
                {
                    cellsList.Add(new GridCell(rowItem, columnItem, this));
                }
            }
        }


        /// <summary>
        /// Builds cells in column-major order: every row for the first column, then every row for
        /// the next.
        /// </summary>
        void GetCells(ref List<GridCell> cellsList, bool retrieveEmpty)
        {
            List<HierarchyItem> rowItemsList =
                gridHost.RowsHierarchy.GetChildItemsRecursive();

            List<HierarchyItem> colItemsList =
                gridHost.ColumnsHierarchy.GetChildItemsRecursive();

            foreach (HierarchyItem c in colItemsList)
            {
                foreach (HierarchyItem r in rowItemsList)
                {
                    object value = GetCellValue(r, c);
                    DataTemplate dt = GetCellDataTemplate(r, c);

                    if (value != null || dt != null || retrieveEmpty)
                    {
                        cellsList.Add(new GridCell(r, c, this));
                    }
                }
            }
        }
        #endregion

        #region CellsRetrieval
        /// <summary>
        /// Returns the key of the first dictionary entry, or -1 when there is none. During a
        /// selection batch that entry may already be flagged unselected.
        /// </summary>
        internal long GetFirstSeletedCellHashKey()
        {
            if (SelectedCellsCount == 0)
            {
                return -1;
            }

            IDictionaryEnumerator enumerator = this.selectedCells.GetEnumerator();
            enumerator.MoveNext();

            return (long)enumerator.Key;
        }
        #endregion

        #region General size

        /// <summary>
        /// Position of the cells area inside the grid canvas. Layout uses it as the canvas offset,
        /// and PointToParent adds it.
        /// </summary>
        internal Rect Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }
        /// <summary>
        /// Gets the visible bounds of the cells area.
        /// </summary>
        public Rect ViewPort
        {
            // A rectangle in scroll space whose origin is the current scroll offset.
            // ScrollToOffset moves its origin and keeps its size.
            get
            {
                return viewPort;
            }
            internal set
            {
                viewPort = value;
            }
        }

        #endregion


        /// <summary>
        /// Creates the details element for a row once, then reuses it, placing it under the row
        /// across the full columns width. Null is returned when details are collapsed, when no
        /// template is set, or when loading the template fails or yields nothing; the load is tried
        /// again on the next pass.
        /// </summary>
        UIElement RenderRowDetails(HierarchyItem rowitem, double X, double Y)
        {
            FrameworkElement element = null;

            rowDetailsElements.TryGetValue(rowitem, out element);
            if (rowitem.RowDetailsVisiblity == Visibility.Collapsed)
            {
                if (element != null)
                    element.Visibility = Visibility.Collapsed;
                return null;
            }

            if (element == null)
            {
                DataTemplate rowDetailsDataTemplate =
                    rowitem.RowDetailsDataTemplate;


                // element is null here, so the row simply gets no details element.
                if (rowDetailsDataTemplate == null)
                    return element;

                // Exceptions from LoadContent or from the cast to FrameworkElement are swallowed,
                // and the row renders without details.
                try
                {
                    element =
                        (FrameworkElement)((DataTemplate)rowDetailsDataTemplate).LoadContent();

                    if (element != null)
                    {
                        element.DataContext = rowitem.RowDetailsDataContext;
                    }
                    else
                        return element;
                }
                catch (Exception)
                {
                    return element;
                }

                if (!rowDetailsElements.ContainsKey(rowitem))
                    rowDetailsElements.Add(rowitem, element);

                // Raised only when the element is created, so handlers see each row's details
                // element once.
                gridHost.OnLoadRowDetails(new RowDetailsEventArgs(rowitem, element));

            }

            Rect rect = new Rect(X, Y,
                  gridHost.ColumnsHierarchy.Width,
                rowitem.RowDetailsHeight);

            // The element is one unit wider than the columns and starts one unit below the row, to
            // sit inside the gridlines.
            element.Width = rect.Width + 1;
            element.Height = rect.Height;
            element.SetValue(Canvas.LeftProperty, rect.X);
            element.SetValue(Canvas.TopProperty, rect.Y + 1);

            // A newly added element starts collapsed. UpdateVisible reveals it only if it is part
            // of this pass and intersects the viewport, and fades it in during scrolling.
            if (!elementsCanvas.Children.Contains(element))
            {
                element.Visibility = Visibility.Collapsed;
                elementsCanvas.Children.Add(element);
            }
            else
            {
                element.Visibility = Visibility.Visible;
            }


            return element;

        }
        /// <summary>
        /// Reuses the header already drawn for this row, or a recycled one, or creates a new one.
        /// It then sizes the header to the full columns width and row height, offset by one unit,
        /// and rebuilds its data context with the group name and child count.
        /// </summary>
        UIElement RenderRowGroupHeaders(HierarchyItem rowitem, string groupName, double X, double Y)
        {
            RowGroupHeaderElement element = null;

            if (rowGroupHeaderElements.ContainsKey(rowitem))
            {
               element= rowGroupHeaderElements[rowitem];
            }
            if (element == null)
            {

                if (queueRecycleRowGroupHeaders.Count > 0)
                {
                    element = queueRecycleRowGroupHeaders.Dequeue();
                    // A recycled header was subscribed when it was registered. Unsubscribing here
                    // and subscribing again below keeps exactly one pair of handlers, so a click
                    // toggles the row once.
                    UnsubscribeControlEvents(element);
                }
                else
                {
                    element = new RowGroupHeaderElement();
                }
            }
            Rect rect = new Rect(X, Y, gridHost.ColumnsHierarchy.Width, rowitem.Height);


            element.Width = rect.Width;
            element.SetValue(Canvas.LeftProperty, rect.X + 1);

            element.Height = rect.Height;
            element.SetValue(Canvas.TopProperty, rect.Y + 1);

            if (!elementsCanvas.Children.Contains(element))
            {
                elementsCanvas.Children.Add(element);
            }

            // Shown as selected when the row itself is selected or holds selected cells.
            element.IsSelected =
                rowitem.IsItemCellSelected || rowitem.Selected;

            element.IsHover =
                GridControl.gridCellMouseOver != null &&
                GridControl.gridCellMouseOver.RowItem == rowitem;

            RowGroupDataContext dc = new RowGroupDataContext();
            dc.GroupName = groupName;
            dc.RowItem = rowitem;
            dc.DetailsText = rowitem.NonHiddenNonFilteredItemsCount.ToString();
            element.DataContext = dc;

            // The indent grows with the row's level. Example: level 2 with an indent of 16 gives a
            // left padding of 32.
            element.Padding = new Thickness(rowitem.itemLevel * gridHost.RowsHierarchy.CompactStyleRenderingItemsIndent,
                0, 0, 0);

            element.IsExpanded = rowitem.Expanded;
            element.ExpandButtonVerticalAlignment = VerticalAlignment.Center;
            element.OwnerRow = rowitem;

            // Registration happens once per header lifetime. The header starts collapsed so that
            // UpdateVisible decides whether it is shown.
            if (!rowGroupHeaderElements.ContainsKey(rowitem))
            {
                rowGroupHeaderElements[rowitem] = element;
                SubscribeControlEvents(element);
                element.Visibility = Visibility.Collapsed;
            }

            return element;
        }

        #region Render Cells

        /// <summary>
        /// Places the outer canvas at Bounds and sizes it to the hierarchy extents, capped by the
        /// grid's size. Example: columns 1200 wide in an 800-wide grid give a width of 800. It then
        /// inserts elementsCanvas once and clips everything to that size.
        /// </summary>
        internal void Layout()
        {
            double X = bounds.X;
            double Y = bounds.Y;
            // A new white brush is assigned on every layout pass.
            cellsAreaCanvas.Background = new SolidColorBrush(Colors.White);
            cellsAreaCanvas.SetValue(Canvas.LeftProperty, X);
            cellsAreaCanvas.SetValue(Canvas.TopProperty, Y);
            double width = gridHost.ColumnsHierarchy.Width;
            double height = gridHost.RowsHierarchy.Height;

            if (height > gridHost.GetHeight())
            {
                height = gridHost.GetHeight();
            }
            if (width > gridHost.GetWidth())
            {
                width = gridHost.GetWidth();
            }

            

            cellsAreaCanvas.Width = width;
            cellsAreaCanvas.Height = height;

            
            if (elementsCanvas.Width != width)
            {
                elementsCanvas.Width = width;
            }
            if (elementsCanvas.Height != height)
            {
                elementsCanvas.Height = height;
            }
            

            if (!cellsAreaCanvas.Children.Contains(elementsCanvas))
            {
                cellsAreaCanvas.Children.Add(elementsCanvas);
            }

            // The clip is one unit larger in each direction, so the gridline along the right and
            // bottom edges stays visible.
            RectangleGeometry geometry = new RectangleGeometry();
            geometry.Rect = new Rect(0, 0, width + 1, height + 1);
            cellsAreaCanvas.Clip = geometry;
        }

        /// <summary>
        /// Moves the viewport origin and keeps its size. It renders without rebuilding the merge
        /// map, then shifts elementsCanvas so that scroll-space coordinates land in view. Example:
        /// an offset of (0,300) sets Top to -300, and a row at Y 300 appears at the top.
        /// </summary>
        internal void ScrollToOffset(double x, double y)
        {

           
            Rect rect = new Rect(
                      x,
                      y,
                      this.ViewPort.Width,
                      this.ViewPort.Height);


            viewPort = rect;

            // UpdateVisible reads this flag during the render to give newly revealed elements a
            // starting opacity of 0.2. It is reset as soon as the render returns.
            ScrollOnlyMode = true;
            RefreshContent(false);
            ScrollOnlyMode = false;

            elementsCanvas.SetValue(Canvas.LeftProperty, -x);
            elementsCanvas.SetValue(Canvas.TopProperty, -y);

            if (GridControl.ScrollOpacityAnimationEnabled)
                timerOpacity.Start();
       
        }

        /// <summary>
        /// Stops the timer on the first tick where every element is already fully opaque.
        /// </summary>
        void timerOpacity_Tick(object sender, EventArgs e)
        {
            if (!this.UpdateVisibleElementsOpacity())
            {
                this.timerOpacity.Stop();
            }
        }

        /// <summary>
        /// Raises each element's opacity by at most 0.1 per call and reports whether any element
        /// was below 1 at the start. Example: 0.95 becomes 1.0, and 0.2 becomes 0.3. Collapsed
        /// elements are stepped too.
        /// </summary>
        private bool UpdateVisibleElementsOpacity()
        {
            bool flag1 = false;

            foreach (UIElement element in this.elementsCanvas.Children)
            {
                if (element.Opacity != 1.0)
                {
                    flag1 = true;
                    double num = 1.0 - element.Opacity;

                    if (num > 0.1)
                        num = 0.1;

                    element.Opacity += num;
                }
            }
            return flag1;
        }


        /// <summary>
        /// An element stays or becomes visible only if it was produced in this pass and overlaps
        /// the rectangle. Everything else is collapsed, including the selection border and the
        /// highlight; Render redraws the border right afterwards. Collapsed cells and headers are
        /// queued for recycling, while details elements are only hidden.
        /// </summary>
        private void UpdateVisible(Rect rect)
        {
            for (int i = 0; i < elementsCanvas.Children.Count; i++)
            {
                UIElement ele = elementsCanvas.Children[i];
                double left = (double)ele.GetValue(Canvas.LeftProperty);
                double top = (double)ele.GetValue(Canvas.TopProperty);
                double width = (double)ele.GetValue(FrameworkElement.WidthProperty);
                double height = (double)ele.GetValue(FrameworkElement.HeightProperty);
                Rect boundsRect = rect;
                // Rect.Intersect yields Rect.Empty when the two do not overlap; this is the
                // off-screen test.
                boundsRect.Intersect(new Rect(left, top, width, height));


                if (!boundsRect.IsEmpty &&
                    refreshedElements.ContainsKey(ele))
                {
                    if (ele.Visibility == Visibility.Collapsed)
                    {
                        ele.Visibility = Visibility.Visible;

                        // Only elements revealed during a scroll start faded. Elements revealed by
                        // a normal refresh appear at full opacity.
                        if (ScrollOnlyMode && GridControl.ScrollOpacityAnimationEnabled)
                        {
                            ele.Opacity = 0.2;
                        }

                    }
                }
                else
                {
                    ele.Visibility = Visibility.Collapsed;

                    if (ele is GridCellElement || ele is RowGroupHeaderElement)
                    {
                        if (ele.Visibility == Visibility.Collapsed)
                            gcElements.Add(ele);

                    }
                }
            }
            GCCellElements();
        }

        /// <summary>
        /// Detaches each collected element, queues it for reuse up to 1000 per group, and drops it
        /// from its live map. The next RenderCell for that hash then pulls from the queue instead.
        /// With both lower bounds at zero, recycling happens whenever the live map is non-empty.
        /// </summary>
        void GCCellElements()
        {
            int cellsLowBound = 0;
            int rowGroupsLowBound = 0;

            foreach (UIElement element1 in gcElements)
            {
                elementsCanvas.Children.Remove(element1);

                if (element1 is GridCellElement)
                {
                    if (cellElements.Count > cellsLowBound)
                    {
                        GridCellElement cell = (GridCellElement)element1;
                        // The key must match the one RenderCell uses when it dequeues: 0 for no
                        // template, otherwise the template's hash code.
                        int templateKeyHash = (cell.TemplateKey == null) ? 0 : cell.TemplateKey.GetHashCode();
                        if (queueRecycleCells.Count(templateKeyHash) < 1000)
                        {
                            queueRecycleCells.Enqueue(templateKeyHash, cell);
                        }
                        // Without this removal, RenderCell would find the detached element in
                        // cellElements and add it to the canvas again while it sits in the queue.
                        long cellID = ((GridCellElement)element1).CellID;
                        if (cellElements.ContainsKey(cellID))
                        {
                            cellElements.Remove(cellID);
                        }
                    }
                }
                else if (element1 is RowGroupHeaderElement)
                {

                    if (rowGroupHeaderElements.Count > rowGroupsLowBound)
                    {
                        if (queueRecycleRowGroupHeaders.Count < 1000)
                        {
                            queueRecycleRowGroupHeaders.Enqueue((RowGroupHeaderElement)element1);
                        }
                        HierarchyItem row = ((RowGroupHeaderElement)element1).OwnerRow;
                        if (rowGroupHeaderElements.ContainsKey(row))
                        {
                            rowGroupHeaderElements.Remove(row);
                        }
                    }
                }
            }
            gcElements.Clear();
        }
        /// <summary>
        /// True only while ScrollToOffset runs its render.
        /// </summary>
        bool ScrollOnlyMode { get; set; }

        /// <summary>
        /// Rebuilds the merge map only when rendering is required, because scrolling does not
        /// change spans. It then renders the current viewport and always returns true.
        /// </summary>
        internal bool RefreshContent(bool isRenderingRequired)
        {
            if (isRenderingRequired)
                UpdateMergedCellsInfo();

            Rect rect;
            refreshedElements.Clear();

            var vp = this.ViewPort;
            rect = new Rect(vp.X, this.ViewPort.Y, this.ViewPort.Width, this.ViewPort.Height);
            this.Render(rect);

            return true;
        }
        /// <summary>
        /// Updates only the selection state of cell elements that already exist, plus the border.
        /// No elements are created, hidden or recycled, and it always returns true.
        /// </summary>
        internal bool RefreshSelectionContent()
        {
            Rect rect;
            refreshedElements.Clear();

            var vp = this.ViewPort;
            rect = new Rect(vp.X, this.ViewPort.Y, this.ViewPort.Width, this.ViewPort.Height);
            this.RenderSelection(rect);

            return true;
        }
        /// <summary>
        /// The order matters. Layout sizes the canvases, the visible rows are drawn and fill
        /// refreshedElements, UpdateVisible hides and recycles everything else, and only then is
        /// the border drawn. The start and end indices are inclusive.
        /// </summary>
        void Render(Rect rect)
        {
            Layout();
            int rowStart = gridHost.RowsHierarchy.RenderingManager.GetStartIndex(rect);
            int rowEnd = gridHost.RowsHierarchy.RenderingManager.GetEndIndex(rect);
            int columnStart = gridHost.ColumnsHierarchy.RenderingManager.GetStartIndex(rect);
            int columnEnd = gridHost.ColumnsHierarchy.RenderingManager.GetEndIndex(rect);


            for (int i = rowStart; i <= rowEnd; i++)
            {
                HierarchyItem item = gridHost.RowsHierarchy.RenderingManager.Items[i];
                this.RenderRow(item, rect, columnStart, columnEnd);
            }
            this.UpdateVisible(rect);
            // The border scan starts one row and one column before the visible range and runs
            // through the end index. Example: visible rows 5 to 12 are scanned from 4 to 12.
            int startCol = columnStart > 0 ? columnStart - 1 : columnStart;
            int startRow = rowStart > 0 ? rowStart - 1 : rowStart;

            this.RenderSelectionBorder(startRow, rowEnd + 1, startCol, columnEnd + 1);

            if (GridControl.ScrollOpacityAnimationEnabled)
                timerOpacity.Start();
        }
        void RenderSelection(Rect rect)
        {
            Layout();

            int rowStart = gridHost.RowsHierarchy.RenderingManager.GetStartIndex(rect);
            int rowEnd = gridHost.RowsHierarchy.RenderingManager.GetEndIndex(rect);
            int columnStart = gridHost.ColumnsHierarchy.RenderingManager.GetStartIndex(rect);
            int columnEnd = gridHost.ColumnsHierarchy.RenderingManager.GetEndIndex(rect);

            for (int i = rowStart; i <= rowEnd; i++)
            {
                HierarchyItem item = gridHost.RowsHierarchy.RenderingManager.Items[i];
                this.RenderRowSelection(item, rect, columnStart, columnEnd);
            }

            int startCol = columnStart > 0 ? columnStart - 1 : columnStart;
            int startRow = rowStart > 0 ? rowStart - 1 : rowStart;
            
            this.RenderSelectionBorder(startRow, rowEnd + 1, startCol, columnEnd + 1);
        }
       
        void RenderRowSelection(HierarchyItem rowItem, Rect rect, int columnStart, int columnEnd)
        {
            for (int i = columnStart; i <= columnEnd; i++)
            {
                HierarchyItem colItem = gridHost.ColumnsHierarchy.RenderingManager.Items[i];
                RenderCellSelection(colItem, rowItem);
            }
        }
        /// <summary>
        /// In a grouped grid, a group row with visible children draws only its header, labelled by
        /// the grouping column at that level, and no cells. Any other row draws its details element
        /// below the row and then one cell per visible column.
        /// </summary>
        void RenderRow(HierarchyItem rowItem, Rect rect, int columnStart, int columnEnd)
        {
            UIElement element = null;
            bool isGrouped = gridHost.GroupingEnabled && gridHost.GroupingColumns.Count > 0;
            if (isGrouped)
            {
                if (rowItem.NonHiddenNonFilteredItemsCount > 0)
                {
                    if (rowItem.ItemsCount > 0)
                    {
                        string str = gridHost.GroupingColumns[rowItem.itemLevel].Text;
                        element = RenderRowGroupHeaders(rowItem, str, 0, rowItem.Y);
                        if (element != null)
                        {
                            // Add is used for headers and details because each row yields its own
                            // element once per pass.
                            refreshedElements.Add(element, true);
                        }
                        return;
                    }
                }

            }

            element = RenderRowDetails(
               rowItem, 0, rowItem.Y + rowItem.Height);
            if (element != null)
            {
                refreshedElements.Add(element, true);
            }



            for (int i = columnStart; i <= columnEnd; i++)
            {
                HierarchyItem colItem = gridHost.ColumnsHierarchy.RenderingManager.Items[i];

                long hash = DataGrid.ComputeHash(colItem, rowItem);

                if (gridHost.AllowCellMerge && IsCellMerged(rowItem, colItem))
                {
                    CellSpan cs =
                        GetCellSpan(rowItem, colItem);

                    long tmp = DataGrid.ComputeHash(cs.ColumnItem, cs.RowItem);

                }
                

                // A merged cell returns its anchor's element for every column it covers. That is
                // why the indexer is used below instead of Add, which would throw on the repeat.
                element = RenderCell(colItem, rowItem);
                if (element != null)
                {
                    refreshedElements[element] = true;
                }
            }
        }

        /// <summary>
        /// Renders outside a pass, so the element is not registered in refreshedElements. A newly
        /// created element stays collapsed until the next Render.
        /// </summary>
        internal void RefreshCell(HierarchyItem columnItem, HierarchyItem rowItem)
        {
            RenderCell(columnItem, rowItem);
        }

        /// <summary>
        /// Draws one leaf cell. A covered cell is redirected to its anchor with the spanned size.
        /// The element is looked up, recycled or created, then repositioned. A dirty check decides
        /// whether borders and content are rebuilt, while style, alignment and selection are always
        /// brought up to date. The cell being edited hosts the editor instead of content.
        /// </summary>
        UIElement RenderCell(HierarchyItem columnItem, HierarchyItem rowItem)
        {
            if (!rowItem.Hierarchy.IsLeafHierarchyItem(rowItem))
                return null;

            if (!columnItem.Hierarchy.IsLeafHierarchyItem(columnItem))
                return null;


            Size cellSize = new Size(columnItem.Width, rowItem.Height);


            // Example: with a 2x2 span anchored at (r1,c1), rendering (r2,c2) switches to (r1,c1),
            // so all four positions return the same element with the spanned size.
            if (IsCellMerged(rowItem, columnItem))
            {
                var cellInfo = GetCellMergeInfo(rowItem,
                    columnItem);

                if (cellInfo.ColItem != columnItem ||
                    cellInfo.RowItem != rowItem)
                {
                    rowItem = cellInfo.RowItem;
                    columnItem = cellInfo.ColItem;
                }

                cellSize = GetSpannedCellSize(rowItem, columnItem);
            }

            bool dirty = false;
            GridCellElement element = null;
            long hash = DataGrid.ComputeHash(columnItem,
                    rowItem);


            DataTemplate dataTemplate =
                    GetCellDataTemplate(rowItem, columnItem);
            // This key selects which recycle group may supply an element, so reused elements
            // already hold compatible content.
            int key = dataTemplate == null ? 0 : dataTemplate.GetHashCode();


            // An element found here keeps its content. Only a dirty result below rebuilds it.
            if (!cellElements.TryGetValue(hash,
                out element))
            {

                dirty = true;

                if (queueRecycleCells.Count(key) > 0)
                {
                    element = queueRecycleCells.Dequeue(key);

                }

                if (element == null)
                {
                    element = new GridCellElement();
                }
                
                // A newly obtained element starts hidden. UpdateVisible shows it only if it lies
                // in the viewport.
                element.Visibility = Visibility.Collapsed;

                elementsCanvas.Children.Add(element);
                cellElements.Add(hash, element);
            }
            else
            {
                if (!elementsCanvas.Children.Contains(element))
                {
                    elementsCanvas.Children.Add(element);
                }
                element.Visibility = Visibility.Visible;
            }

            // The element is one unit larger than the cell in each direction, so it overlaps its
            // right and lower neighbours by one unit.
            Rect rect = new Rect(
                columnItem.X,
                rowItem.Y,
                cellSize.Width + 1,
                cellSize.Height + 1);


            // Any geometry change marks the element dirty. So does a change of identity: a
            // recycled element still carries the CellID of the cell it drew before.
            if (element.Width != rect.Width ||
                element.Height != rect.Height ||
                (double)element.GetValue(Canvas.LeftProperty) != rect.X ||
                (double)element.GetValue(Canvas.TopProperty) != rect.Y ||
                element.CellID != hash)
            {
                element.Width = rect.Width;
                element.Height = rect.Height;

                element.SetValue(Canvas.LeftProperty, rect.X);
                element.SetValue(Canvas.TopProperty, rect.Y);


                dirty = true;
            }

            element.CellID = hash;

            object dataContext =
                GetCellDataContext(rowItem, columnItem);

            // element.DataContext is assigned only on the template path, so a template-less cell
            // with a non-null context is marked dirty on every pass.
            if (element.DataContext != dataContext)
            {
                dirty = true;
            }

            // Alternate shading applies only when the host disables merging. Example: a row at
            // absolute index 3 is shaded and one at index 4 is not.
            element.IsAlternate =
                gridHost.AlternateRowColorsEnabled &&
                rowItem.GetAbsoluteIndex() % 2 == 1 &&
                !gridHost.AllowCellMerge;






            // Dirty flags are read before rendering and cleared before the value is read, so a
            // virtual cell that GetCellValue marks dirty again is redrawn on the next pass too.
            bool rowItemDirty = rowItem.IsDirty;
            bool colItemDirty = columnItem.IsDirty;
            bool cellDirty = cellProperties.IsDirty(hash);

            if (rowItemDirty || colItemDirty || cellDirty)
            {
                dirty = true;

            }

            // Redraws whenever the element's row-line visibility disagrees with the current
            // display mode, for example after GridLinesDisplayMode changes.
            if (element.HorizontalCellBordersVisibility == Visibility.Visible !=
                (gridHost.GridLinesDisplayMode ==
                GridLinesDisplayMode.DISPLAY_ROW_LINES
                || gridHost.GridLinesDisplayMode == GridLinesDisplayMode.DISPLAY_ALL))
            {
                dirty = true;
            }

            if (element.VerticalCellBordersVisibility == Visibility.Visible !=
                (gridHost.GridLinesDisplayMode ==
                GridLinesDisplayMode.DISPLAY_COLUMN_LINES
                || gridHost.GridLinesDisplayMode == GridLinesDisplayMode.DISPLAY_ALL))
            {
                dirty = true;
            }

            if (dirty == true)
            {
                // Grouping columns never show vertical lines, even in DISPLAY_ALL mode.
                bool isGroupingColumn =
                    gridHost.ColumnsHierarchy.IsGroupingColumn(columnItem);

                if (gridHost.VerticalGridlinesBrush != null)
                {
                    element.VerticalCellBordersBrush = gridHost.VerticalGridlinesBrush;
                }


                if (gridHost.HorizontalGridlinesBrush != null)
                {
                    element.HorizontalCellBordersBrush =
                        gridHost.HorizontalGridlinesBrush;

                }

                if (!isGroupingColumn)
                {
                    if (gridHost.GridLinesDisplayMode ==
                        GridLinesDisplayMode.DISPLAY_COLUMN_LINES
                        || gridHost.GridLinesDisplayMode ==
                        GridLinesDisplayMode.DISPLAY_ALL)
                    {
                        element.VerticalCellBordersVisibility = Visibility.Visible;
                    }
                    else
                        element.VerticalCellBordersVisibility = Visibility.Collapsed;
                }
                else
                {
                    element.VerticalCellBordersVisibility = Visibility.Collapsed;
                }

                if (gridHost.GridLinesDisplayMode ==
                    GridLinesDisplayMode.DISPLAY_ROW_LINES
                    || gridHost.GridLinesDisplayMode ==
                    GridLinesDisplayMode.DISPLAY_ALL)
                {
                    element.HorizontalCellBordersVisibility = Visibility.Visible;
                }
                else
                    element.HorizontalCellBordersVisibility = Visibility.Collapsed;
            }

            // Style and text style are compared on every pass, dirty or not. A change also
            // refreshes the background colours that depend on them.
            Style style = GetCellStyle(rowItem, columnItem);

            if (element.Style != style)
            {
                element.Style = style;
                element.UpdateBackgroundColors();
            }


            Style textBlockStyle = GetCellTextBlockStyle(rowItem, columnItem);

            if (element.TextBlockStyle != textBlockStyle)
            {
                element.TextBlockStyle = textBlockStyle;
                element.UpdateBackgroundColors();
            }


            HorizontalAlignment? horizontalAlignment =
                GetCellHorizontalContentAlignment(rowItem, columnItem);

            // A null alignment leaves whatever the element already has, which may come from a
            // previous cell when the element was recycled.
            if (horizontalAlignment.HasValue)
            {
                if (element.HorizontalContentAlignment != horizontalAlignment.Value)
                {
                    element.HorizontalContentAlignment =
                        horizontalAlignment.Value;
                }
            }

            VerticalAlignment? verticalAlignment =
                GetCellVerticalContentAlignment(rowItem, columnItem);

            if (verticalAlignment.HasValue)
            {
                if (element.VerticalContentAlignment != verticalAlignment.Value)
                    element.VerticalContentAlignment = verticalAlignment.Value;
            }

            // Compared against the possibly redirected anchor items, so editing any part of a
            // merged cell matches its anchor.
            bool isEditCell = gridHost.activeEditor.Editor != null
                && gridHost.activeEditor.ColumnItem != null
                && gridHost.activeEditor.RowItem != null
                && gridHost.activeEditor.RowItem == rowItem
                && gridHost.activeEditor.ColumnItem == columnItem;

            // The cell being edited keeps its dirty flags, so it is redrawn with normal content on
            // the first pass after editing ends.
            if (!isEditCell && (rowItemDirty || colItemDirty || cellDirty))
            {
                cellProperties.ClearDirty(hash);
            }

            // Read on every pass, even when the content stays as it is, so a virtual cell raises
            // its value-needed event on each render.
            object value = GetCellValue(rowItem, columnItem);

            if (isEditCell)
            {
                // The editor is inserted only once. Later passes just return the element, so its
                // bounds are not updated again until the content changes.
                if (element.Content != gridHost.activeEditor.Editor)
                {

                    element.UseCustomContentTemplate = Visibility.Visible;
                    element.UseDefaultContentTemplate = Visibility.Collapsed;
                    try
                    {
                        element.Content =
                            gridHost.activeEditor.Editor;
                        // A null TemplateKey sends this element to the no-template recycle group
                        // once it leaves the view.
                        element.TemplateKey = null;
                    }
                    catch (Exception)
                    {
                    }
                    this.UpdateEditorBounds(gridHost.activeEditor.Editor,
                        rect);
                }
                
                // Returns before the selection flag is set, so the edited cell keeps the selection
                // state it had.
                return element;

            }
            else if (dirty == true)
            {

                if (lastEditCellHash != -1 && hash == lastEditCellHash)
                {
                    lastEditCellHash = -1;
                }

                if (dataTemplate != null)
                {
                    element.UseCustomContentTemplate = Visibility.Visible;
                    element.UseDefaultContentTemplate = Visibility.Collapsed;

                    // A templated cell with no data context binds its template to the cell value
                    // itself.
                    if (dataContext == null)
                        dataContext = value;

                    FrameworkElement content = null;
                    if (dataContext != null)
                    {
                        try
                        {
                            // The loaded content is reused while the element still hosts the same
                            // template, so only a template change loads new content.
                            if (element.Content == null || element.TemplateKey != dataTemplate)
                            {
                                content = (FrameworkElement)dataTemplate.LoadContent();
                                if (content != null)
                                {
                                    element.Content = content;
                                    element.TemplateKey = dataTemplate;
                                }
                            }
                            else
                            {
                                content = (FrameworkElement)element.Content;
                            }

                            element.DataContext = dataContext;
                            content.DataContext = dataContext;
                        }
                        catch (Exception)
                        {
                            // Any exception in this block, including from the cast, leaves the raw
                            // value as the element's content.
                            element.Content = value;
                        }
                    }
                    else
                    {
                        // With neither a context nor a value, the templated cell is left empty.
                        element.Content = null;
                    }
                }
                else
                {
                    element.UseCustomContentTemplate = Visibility.Collapsed;
                    element.UseDefaultContentTemplate = Visibility.Visible;

                    string text = "";
                    if (value != null)
                    {
                        string formatString = GetCellTextFormatString(rowItem, columnItem);
                        if (!string.IsNullOrEmpty(formatString))
                        {
                            try
                            {
                                // Uses the current culture. Example: "{0:N2}" with 1234.5 gives
                                // "1,234.50" under en-US. A malformed format falls back to
                                // ToString.
                                text = string.Format(CultureInfo.CurrentCulture, formatString, value);
                            }
                            catch (Exception)
                            {
                                text = value.ToString();
                            }
                        }
                        else
                        {
                            text = value.ToString();
                        }
                    }
                    element.Text = text;
                }
            }


            // Selection is updated on every pass, whatever the dirty state, so selection changes
            // need no content redraw.
            element.IsSelected = DisplayCellSelected(rowItem, columnItem);

            return element;

        }


        
        /// <summary>
        /// A lighter version of RenderCell. It applies the same leaf check and anchor redirect, but
        /// touches only elements that already exist: it updates their alternate and selection flags
        /// and clears the cell's dirty flags.
        /// </summary>
        void RenderCellSelection(HierarchyItem columnItem, HierarchyItem rowItem)
        {
            if (!rowItem.Hierarchy.IsLeafHierarchyItem(rowItem))
                return;

            if (!columnItem.Hierarchy.IsLeafHierarchyItem(columnItem))
                return;


            Size cellSize = new Size(columnItem.Width, rowItem.Height);


            if (IsCellMerged(rowItem, columnItem))
            {
                var cellInfo = GetCellMergeInfo(rowItem,
                    columnItem);

                if (cellInfo.ColItem != columnItem ||
                    cellInfo.RowItem != rowItem)
                {
                    rowItem = cellInfo.RowItem;
                    columnItem = cellInfo.ColItem;
                }

                cellSize = GetSpannedCellSize(rowItem, columnItem);
            }

           
            GridCellElement element = null;
            long hash = DataGrid.ComputeHash(columnItem,rowItem);


            if (!cellElements.TryGetValue(hash, out element))
            {
                return;
            }

            element.CellID = hash;

            element.IsAlternate =
                gridHost.AlternateRowColorsEnabled &&
                rowItem.GetAbsoluteIndex() % 2 == 1 &&
                !gridHost.AllowCellMerge;


            bool rowItemDirty = rowItem.IsDirty;
            bool colItemDirty = columnItem.IsDirty;
            bool cellDirty = cellProperties.IsDirty(hash);

            element.IsSelected = DisplayCellSelected(rowItem, columnItem);

            // Clears the same dirty flags that RenderCell checks, without refreshing any content.
            if (rowItemDirty || colItemDirty || cellDirty)
            {
                cellProperties.ClearDirty(hash);
            }

            return;

        }

       
        /// <summary>
        /// A selected row or column selects all its cells. Otherwise only an entry for the cell's
        /// hash is needed; its IsSelected flag is not checked, and EndSelectionUpdate removes
        /// entries flagged unselected.
        /// </summary>
        bool DisplayCellSelected(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            if (columnItem.Selected)
                return true;

            if (rowItem.Selected)
                return true;

            long hash = DataGrid.ComputeHash(columnItem,rowItem);

            return selectedCells.ContainsKey(hash);
        }
        /// <summary>
        /// Strict comparisons mean rectangles that only touch do not intersect. Example:
        /// (0,0,10,10) and (10,0,5,5) give false.
        /// </summary>
        public bool IntersectsWith(Rect rect, Rect rect2)
        {
            return
                rect.X < rect2.X + rect2.Width && rect2.X < rect.X + rect.Width &&
                   rect.Y < rect2.Y + rect2.Height && rect2.Y < rect.Y + rect.Height;
        }
        /// <summary>
        /// Computes the bounding box of the selected cells in the scanned index range and shows one
        /// border around it. It hides the border in three cases: the selected cells do not fill the
        /// box, the box spans several rows while details or grouping are shown, or an editor is
        /// open that MOUSE_MOVE does not activate.
        /// </summary>
        void RenderSelectionBorder(int rowStart, int rowEnd, int columnStart, int columnEnd)
        {
            if (!GridControl.SelectionBorderEnabled)
                return;

            if (GridControl.SelectionMode == DataGrid.SELECTION_MODE.CELL_SELECT)
            {
                // In cell mode, the border is suppressed only when both hierarchies have selected
                // items and no selected cell intersects the viewport.
                bool allSelected = GridControl.RowsHierarchy.SelectedItems.Length == 0 ||
                           GridControl.ColumnsHierarchy.SelectedItems.Length == 0;
                foreach (GridCell cell in SelectedCells)
                {
                    // SelectedCells has one slot per dictionary entry but fills only the selected
                    // ones, so the remaining slots are null.
                    if (cell == null) continue;
                    Rect cellBounds = cell.Bounds;
                    Rect vpRect = this.ViewPort;
                    if (IntersectsWith(cellBounds, vpRect))
                    {
                        allSelected = true;
                        break;
                    }

                }
                if (!allSelected)
                {
                    borderRectangle.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            List<HierarchyItem> columnLeafLevelItems = null;
            gridHost.ColumnsHierarchy.GetVisibleLeafLevelItems(out columnLeafLevelItems);

            List<HierarchyItem> rowLeafLevelItems = null;
            gridHost.RowsHierarchy.GetVisibleLeafLevelItems(out rowLeafLevelItems);

            if (rowLeafLevelItems.Count == 0)
                return;

            if (columnLeafLevelItems.Count == 0)
                return;

            // rowCount and colCount start at the item counts and drop to the smallest selected
            // index found. Example: selected rows at 7 and 9 leave rowCount at 7 and
            // lastSelectedRowIndex at 9.
            int rowCount = GridControl.RowsHierarchy.RenderingManager.Items.Count;
            int colCount = GridControl.ColumnsHierarchy.RenderingManager.Items.Count;

            int lastSelectedRowIndex = 0;
            int lastSelectedColIndex = 0;

            // The origin starts at double.MaxValue so that the first cell's Min sets it, and the
            // zero size lets that cell's width and height be added.
            Rect rect = new Rect(
                double.MaxValue, double.MaxValue, 0, 0);

            for (int i = rowStart; i < rowEnd; i++)
            {
                HierarchyItem rowItem =
                    GridControl.RowsHierarchy.RenderingManager.Items[i];

                if (!rowLeafLevelItems.Contains(rowItem))
                    continue;

                for (int j = columnStart; j < columnEnd; j++)
                {
                    HierarchyItem colItem =
                        GridControl.ColumnsHierarchy.RenderingManager.Items[j];

                    if (!columnLeafLevelItems.Contains(colItem))
                        continue;

                    if (!DisplayCellSelected(rowItem, colItem))
                        continue;


                    if (i < rowCount)
                    {
                        rowCount = i;
                    }

                    if (i > lastSelectedRowIndex)
                    {
                        lastSelectedRowIndex = i;
                    }

                    if (j < colCount)
                    {
                        colCount = j;
                    }

                    if (j > lastSelectedColIndex)
                    {
                        lastSelectedColIndex = j;
                    }

                    Size cellSize = new Size(colItem.DisplayWidth, rowItem.DisplayHeight);

                    if (IsCellMerged(rowItem, colItem))
                    {
                        CellSpan span = this.GetCellSpan(rowItem, colItem);
                        // Covered cells are skipped so that only the anchor adds its spanned size
                        // to the box.
                        if (span.RowItem != rowItem ||
                            span.ColumnItem != colItem)
                            continue;

                        cellSize = this.GetSpannedCellSize(rowItem,colItem);
                    }

                    Rect cellRect = new Rect(
                        colItem.X,
                        rowItem.Y,
                        cellSize.Width,
                        cellSize.Height
                        );

                    rect = new Rect(
                        Math.Min(cellRect.X, rect.X),
                        Math.Min(cellRect.Y, rect.Y),
                        (rect).Width,
                        (rect).Height);

                    // The box grows by a cell's full size whenever the cell reaches past its
                    // current edge; rounding keeps sub-pixel differences from growing it. Example:
                    // cells at X 0 (width 50) and X 50 (width 60) in one row give a width of 110,
                    // and a second row below adds only height.
                    if (Math.Round(cellRect.Right) > Math.Round(rect.Right))
                        rect.Width += cellRect.Width;

                    if (Math.Round(cellRect.Bottom) > Math.Round(rect.Bottom))
                        rect.Height += cellRect.Height;

                }
            }

            // The border is hidden first and shown again only if every check below passes.
            borderRectangle.Visibility = Visibility.Collapsed;

            if (EditCell != null)
            {
                EditorActivationFlags dAct = GetCellEditorActivationFlags(
                    EditCell.RowItem, EditCell.ColumnItem);

                if ((dAct & EditorActivationFlags.MOUSE_MOVE)
                    != EditorActivationFlags.MOUSE_MOVE)
                {
                    return;
                }
            }

            bool showParent = true;

            HierarchyItem parentItem = null;
            // Checks every leaf cell inside the bounding indices. Example: if only (r1,c1) and
            // (r2,c2) are selected, the box includes the unselected (r1,c2), and no border is
            // drawn.
            for (int i = rowCount; i <= lastSelectedRowIndex && showParent != false; i++)
            {
                for (int j = colCount; j <= lastSelectedColIndex && showParent != false; j++)
                {
                    HierarchyItem rowItem =
                        GridControl.RowsHierarchy.RenderingManager.Items[i];

                    HierarchyItem colItem =
                        GridControl.ColumnsHierarchy.RenderingManager.Items[j];

                    if (
                        !columnLeafLevelItems.Contains(colItem) ||
                        !rowLeafLevelItems.Contains(rowItem)
                        )
                        continue;


                    if (rowItem.RowDetailsVisiblity == Visibility.Visible ||
                        (gridHost.GroupingColumns.Count > 0 && gridHost.GroupingEnabled))
                    {
                        if (parentItem == null)
                        {
                            parentItem = rowItem;
                        }
                        else if (parentItem != rowItem)
                        {
                            showParent = false;
                        }
                    }

                    if (!gridHost.RowsHierarchy.IsItemSelected(rowItem) &&
                        !gridHost.ColumnsHierarchy.IsItemSelected(colItem) &&
                        !IsCellSelected(rowItem, colItem))
                    {
                        showParent = false;
                    }
                    
                }
            }

            if (showParent && rect.Width != 0 && rect.Height != 0)
            {
                Geometry clip =  cellsAreaCanvas.Clip;

                int borderWidth = gridHost.SelectionBorderWidth;

                Rect borderRect = rect;

                // An edge at 0 is moved inward by one unit so the stroke is not clipped. Any other
                // edge is widened by one unit to cover the shared gridline.
                if (borderRect.X == 0)
                    borderRect.X += 1;
                else
                    borderRect.Width += 1;

                if (borderRect.Y == 0)
                    borderRect.Y += 1;
                else
                    borderRect.Height += 1;

                if (!elementsCanvas.Children.Contains(borderRectangle))
                    elementsCanvas.Children.Add(borderRectangle);

                borderRectangle.Stroke = gridHost.SelectionBorderBrush;
                borderRectangle.StrokeThickness = borderWidth;
                borderRectangle.Width = borderRect.Width;
                borderRectangle.Height = borderRect.Height;

                borderRectangle.SetValue(Canvas.LeftProperty, borderRect.X);
                borderRectangle.SetValue(Canvas.TopProperty, borderRect.Y);

                borderRectangle.Visibility = Visibility.Visible;
                // The border is drawn above cells and above the highlight, whose ZIndex is 1000.
                borderRectangle.SetValue(Canvas.ZIndexProperty, 10000);
                cellsAreaCanvas.Clip = clip;
            }
        }

        #endregion

        #region Cell Editor
        /// <summary>
        /// Insets the editor by one unit on each side of the cell rectangle and writes only values
        /// that changed. Example: rect (100,40,81,21) places a 79x19 editor at (101,41).
        /// </summary>
        void UpdateEditorBounds(FrameworkElement element, Rect rect)
        {
            if (element == null)
                return;

            if (element.Width != rect.Width - 2)
            {
                element.Width = rect.Width - 2;
            }
            if (element.Height != rect.Height - 2)
            {
                element.Height = rect.Height - 2;
            }

            if ((double)element.GetValue(Canvas.LeftProperty) != rect.X + 1)
            {
                element.SetValue(Canvas.LeftProperty, rect.X + 1);
            }
            if ((double)element.GetValue(Canvas.TopProperty) != rect.Y + 1)
            {
                element.SetValue(Canvas.TopProperty, rect.Y + 1);
            }
        }
        #endregion

        #region events handling
        void UnsubscribeControlEvents(RowGroupHeaderElement control)
        {
            control.Expanding -= new EventHandler(control_Toggle);
            control.Collapsing -= new EventHandler(control_Toggle);
        }

        void SubscribeControlEvents(RowGroupHeaderElement control)
        {
            control.Expanding += new EventHandler(control_Toggle);
            control.Collapsing += new EventHandler(control_Toggle);

        }

        /// <summary>
        /// Expanding and Collapsing both just flip the owner row's Expanded state.
        /// </summary>
        void control_Toggle(object sender, EventArgs e)
        {
            RowGroupHeaderElement element =
                (RowGroupHeaderElement)sender;

            if (element != null && element.OwnerRow != null)
            {
                HierarchyItem row = element.OwnerRow;
                row.Expanded = !row.Expanded;
            }
        }

        #endregion
        #region HitTesting
        /// <summary>
        /// Gets the GridCell at the specified coordinates
        /// </summary>
        /// <param name="point">The point in the Grid's coordinate system where the hit test resides.</param>
        /// <returns></returns>
        public GridCell HitTest(Point point)
        {
            // Returns null when the point misses a leaf row or column, or when it falls on a
            // grouping column.
            HierarchyItem colItem = null;
            HierarchyItem rowItem = null;
            int col = -1;
            int row = -1;

            if (!HitTest(point,
                ref colItem, ref rowItem,
                ref col, ref row))
                return null;

            GridCell cell =
                new GridCell(rowItem, colItem, this);

            return cell;
        }

        /// <summary>
        /// Maps the point to leaf items through each hierarchy. The reported indices are ItemIndex
        /// values, which are positions among siblings. On a grouping column, the method returns
        /// false before the index outputs are written.
        /// </summary>
        internal bool HitTest(Point point,
            ref HierarchyItem colHierarchyItem,
            ref HierarchyItem rowHierarchyItem,
            ref int refHitRow,
            ref int refHitCol)

        {
            int col = -1;
            int row = -1;

            colHierarchyItem =
                gridHost.ColumnsHierarchy.PointToLeafItem(point, ref col);

            rowHierarchyItem =
                gridHost.RowsHierarchy.PointToLeafItem(point, ref row);

            if (gridHost.ColumnsHierarchy.IsGroupingColumn(colHierarchyItem))
            {
                return false;
            }

            if (colHierarchyItem != null)
            {
                refHitCol = colHierarchyItem.ItemIndex;
            }
            else
            {
                refHitCol = -1;
            }

            if (rowHierarchyItem != null)
            {
                refHitRow = rowHierarchyItem.ItemIndex;
            }
            else
            {
                refHitRow = -1;
            }

            return colHierarchyItem != null && rowHierarchyItem != null;
        }


        #endregion

        #region Edit Handling
        /// <summary>
        ///Removes all edit-locked cells from this instance.
        /// </summary>
        public void UnlockAllCells()
        {
            // Removes every lock at once. Other per-cell settings are kept.
            this.cellProperties.Clear("CellLock");
        }


        /// <summary>
        /// Lock the the cell with specified rowitem and colitem
        /// </summary>
        public void LockCell(
            HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Unlike the setters above, this does not check for null items.
            long hash =
                DataGrid.ComputeHash(columnItem, rowItem);

            this.cellProperties.SetPropertyValue(
                "CellLock", hash, true);
        }

        /// <summary>
        /// Removes the edit-lock of the  cell with specified rowitem and colitem
        /// </summary>
        public void UnlockCell(
           HierarchyItem rowItem, HierarchyItem columnItem)
        {
            long hash =
                DataGrid.ComputeHash(columnItem, rowItem);

            // Storing null makes IsLockedCell return false for this cell.
            this.cellProperties.SetPropertyValue(
                "CellLock", hash, null);
        }

        /// <summary>
        /// Whether the the cell with specified rowitem and colitem is edit-locked.
        /// </summary>
        public bool IsLockedCell(
           HierarchyItem rowItem, HierarchyItem columnItem)
        {
            long hash =
                DataGrid.ComputeHash(columnItem, rowItem);

            object prop =
                this.cellProperties.GetPropertyValue(
                "CellLock", hash);

            // A cell that was never locked has no entry and reads as unlocked.
            if (prop == null)
                return false;

            return (bool)prop;

        }

        #endregion

        #region Autofit

        /// <summary>
        /// Measures the cell's best fit size for the cell identified by the specified items
        /// </summary>
        /// <param name="rowitem">The HierarchyItem specifying the cell's row </param>
        /// <param name="colitem">The HierarchyItem specifying the cell's column</param>
        /// <returns></returns>
        internal Size MeasureBestFitSize(HierarchyItem rowitem, HierarchyItem colitem)
        {

            // Loads the cell's style, data context and content into the host's single measuring
            // element and measures it with unlimited space. The element is shared, so each call
            // overwrites the previous cell's content. A failed Measure is swallowed and the
            // element's last DesiredSize is returned.
            GridCellElement cellElement = gridHost.MeasureGridCellElement;
            object value = GetCellValue(rowitem, colitem);

            Style style = GetCellStyle(rowitem, colitem);
            if (cellElement.Style != style)
            {
                cellElement.Style = style;
            }
            object dataContext = GetCellDataContext(rowitem, colitem);
            if (cellElement.DataContext != dataContext)
            {
                cellElement.DataContext = dataContext;
            }

            DataTemplate dt = GetCellDataTemplate(rowitem, colitem);
            if (dt != null)
            {
                try
                {
                    FrameworkElement ele = (FrameworkElement)dt.LoadContent();
                    if (ele != null)
                    {
                        // Template content is given the measuring element's own width and height
                        // before the element is measured.
                        ele.Width = cellElement.Width;
                        ele.Height = cellElement.Height;
                        cellElement.Content = ele;
                    }
                }
                catch (Exception)
                {
                    cellElement.Content = value;
                }
                // Template content binds to the measuring element's data context, or to the raw
                // value when there is none.
                dataContext = cellElement.DataContext == null ? value : cellElement.DataContext;
                FrameworkElement contentElement = cellElement.Content as FrameworkElement;
                if (contentElement != null)
                    contentElement.DataContext = dataContext;
            }
            else
            {
                cellElement.Content = value;
            }

            gridHost.MeasureGridCellElement.InvalidateMeasure();
            try
            {
                gridHost.MeasureGridCellElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            catch (Exception)
            {
            }
            Size measureSize = gridHost.MeasureGridCellElement.DesiredSize;

            return measureSize;

        }
      

        #endregion

        #region GroupAutoCalc
        /// <summary>
        /// Scans the non-empty cells along the item, skipping group aggregate rows. It returns
        /// false as soon as a value is null or of another type, or if anything throws. For DateTime
        /// it tracks the minimum and maximum; example: values a &lt; b &lt; c give min a and max c.
        /// </summary>
        internal bool GetCellsMinMaxDate(
        HierarchyItem item, Type type, ref DateTime minValue, ref DateTime maxValue)
        {
            List<GridCell> cellsList = null;

            object cellValue = null;
            try
            {
                cellsList = new List<GridCell>();
                GetCells(ref cellsList, item, false);

                if (type == typeof(DateTime))
                {
                    // With no qualifying cells, the method returns true with min left at
                    // DateTime.MaxValue and max at DateTime.MinValue.
                    minValue = DateTime.MaxValue;
                    maxValue = DateTime.MinValue;
                }

                foreach (GridCell cell in cellsList)
                {
                    // skip contained aggregate rows
                    if (gridHost.GroupingEnabled &&
                        cell.RowItem.Depth < gridHost.GroupingColumns.Count)
                        continue;

                    cellValue =
                        GetCellValue(cell.RowItem, cell.ColumnItem);

                    // A cell included only because it has a template, but holding no value, makes
                    // the whole calculation fail.
                    if (cellValue == null ||
                        cellValue.GetType() != type)
                    {
                        return false;
                    }

                    if (type == typeof(DateTime))
                    {
                        if ((DateTime)cellValue > maxValue)
                            maxValue = (DateTime)cellValue;

                        if ((DateTime)cellValue < minValue)
                            minValue = (DateTime)cellValue;

                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region CELL HIGHLIGHT
        Border highlightRect = new Border();
        Storyboard storyBoard = new Storyboard();
        /// <summary>
        /// Reuses a single border as the highlight. It is hidden while an editor is open and left
        /// alone if already showing the same rectangle, so the fade does not restart. Otherwise the
        /// border is moved and fades from 0.2 to 1 over 300 ms; animation errors are swallowed.
        /// </summary>
        internal void DisplayCellsHighlight(Rect rect)
        {

            // Added before the editor check, so the border is always in the canvas that
            // HideHighlight acts on.
            if (!elementsCanvas.Children.Contains(highlightRect))
            {
                elementsCanvas.Children.Add(highlightRect);
            }

            if (gridHost.activeEditor.Editor != null)
            {
                HideHighlight();
                return;
            }


            if (highlightRect.Visibility == Visibility.Visible &&
                highlightRect.Width == rect.Width &&
                highlightRect.Height == rect.Height &&
                (double)highlightRect.GetValue(Canvas.LeftProperty) == rect.X &&
                (double)highlightRect.GetValue(Canvas.TopProperty) == rect.Y)
                return;

            try
            {
                storyBoard.Stop();
                storyBoard.Children.Clear();

                highlightRect.Opacity = 0.2;
                highlightRect.Visibility = Visibility.Visible;

                highlightRect.Width = rect.Width;
                highlightRect.Height = rect.Height;

                highlightRect.SetValue(Canvas.LeftProperty, rect.X);
                highlightRect.SetValue(Canvas.TopProperty, rect.Y);
                highlightRect.SetValue(Canvas.ZIndexProperty, 1000);



                highlightRect.BorderThickness = new Thickness(0);
                highlightRect.Background = GridControl.CellsHighlightBrush;

                DoubleAnimation fade = new DoubleAnimation();

                fade.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                fade.From = 0.2;
                fade.To = 1;

                storyBoard.Children.Add(fade);

                Storyboard.SetTarget(storyBoard, highlightRect);
                Storyboard.SetTargetProperty(storyBoard,
                    new PropertyPath("Opacity"));

                storyBoard.Begin();
            }
            catch (System.Exception)
            {
            }
        }
        internal void HideHighlight()
        {
            highlightRect.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region CELL FULL SELECTION 

        #region Cell Selection


        #region Cell Selection Handling
        /// <summary>
        /// Copies each entry's IsSelected into OldIsSelected; EndSelectionUpdate compares the two.
        /// </summary>
        internal void BeginSelectionUpdate()
        {
            foreach (var v in selectedCells)
            {
                var key = v.Key;
                selectedCells[key].OldIsSelected = selectedCells[key].IsSelected;
            }
        }
        /// <summary>
        /// Raises a change event for every entry whose state differs from its snapshot. An entry
        /// added during the batch has a default OldIsSelected of false, so a new selection reports
        /// a change. Entries flagged unselected are then removed.
        /// </summary>
        internal void EndSelectionUpdate()
        {
            List<long> removed = new List<long>();
            

            foreach (var v in selectedCells)
            {
                CellSelection selectionRecord = v.Value;
                long selectedCellKey = v.Key;
                if (!selectionRecord.IsSelected)
                {
                    removed.Add(v.Key);
                }
                if (selectionRecord.IsSelected != selectionRecord.OldIsSelected)
                {
                    HierarchyItem rowItem = selectedCells[selectedCellKey].RowItem;
                    HierarchyItem colItem = selectedCells[selectedCellKey].ColumnItem;
                    GridControl.OnCellSelectionChanged(rowItem, colItem);
                }
            }

            // Removal happens after enumeration because changing a Dictionary inside foreach
            // throws.
            foreach (long l in removed)
            {
                selectedCells.Remove(l);
               
            }

            // Only removals mark the cache dirty here; additions are marked in InternalSelectCell.
            if (removed.Count > 0)
            {
                isCellsSelectionHighlightedItemsDirty = true;
            }
        }
        /// <summary>
        /// Row and column items that hold selected cells, rebuilt lazily when marked dirty.
        /// </summary>
        List<HierarchyItem> cellsSelectionHighlightedItems = new List<HierarchyItem>();
        bool isCellsSelectionHighlightedItemsDirty = true;

        internal bool HierarchyItemHasSelectedCells(HierarchyItem item)
        {
            // The rebuild checks list membership for each entry, so its cost grows with entries
            // times distinct items; later calls reuse the list.
            if (isCellsSelectionHighlightedItemsDirty)
            {
                cellsSelectionHighlightedItems.Clear();

                foreach (var v in this.selectedCells)
                {
                    if (v.Value.IsSelected)
                    {
                        if (!cellsSelectionHighlightedItems.Contains(v.Value.ColumnItem))
                        {
                            cellsSelectionHighlightedItems.Add(v.Value.ColumnItem);
                        }
                        if (!cellsSelectionHighlightedItems.Contains(v.Value.RowItem))
                        {
                            cellsSelectionHighlightedItems.Add(v.Value.RowItem);
                        }
                    }
                }
                isCellsSelectionHighlightedItemsDirty = false;
            }

            return cellsSelectionHighlightedItems.Contains(item);

        }
        /// <summary>
        /// Flags every entry as unselected without removing it. It must run inside a Begin/End
        /// pair, as ClearSelection does, so the entries are removed and change events are raised.
        /// </summary>
        internal void InternalClearSelection()
        {
            this.cellsSelectionHighlightedItems.Clear();

            foreach (var v in selectedCells)
            {
                long key = v.Key;
                selectedCells[key].IsSelected = false;
            }
            isCellsSelectionHighlightedItemsDirty = true;
        }

        /// <summary>
        /// Unselects all selected cells.
        /// </summary>
        public void ClearSelection()
        {
            this.BeginSelectionUpdate();
            this.InternalClearSelection();
            this.EndSelectionUpdate();
            // A full refresh follows because clearing can touch cells all over the grid.
            RefreshContent(true);
        }

       
        /// <summary>
        /// Selects the specified cell
        /// </summary>
        /// <param name="cell">The GridCell to select.</param>
        public void SelectCell(GridCell cell)
        {
            SelectCell(cell.RowItem, cell.ColumnItem);
        }
        /// <summary>
        /// Selects the specified cell
        /// </summary>
        /// <param name="rowItem">The ROW item.</param>
        /// <param name="columnItem">The COLUMN item.</param>
        public void SelectCell(HierarchyItem rowItem, HierarchyItem columnItem)
        {

            // Selecting a cell also sets both keyboard range anchors to the given items, before
            // any redirect to a merged anchor. The grid is not redrawn here.
            this.BeginSelectionUpdate();
            this.InternalSelectCell(rowItem, columnItem);

            GridCell cell = new GridCell(rowItem, columnItem, this);
            gridHost.cellKBRangeSelectionStart = cell;
            gridHost.cellKBRangeSelectionEnd = cell;

            this.EndSelectionUpdate();
        }
        /// <summary>
        /// Grouping columns are ignored. The first selection after NO_SELECT sets the internal mode
        /// from SelectionMode. A merged cell is stored under its anchor, and a new entry is added
        /// or an existing one is flagged selected.
        /// </summary>
        internal void InternalSelectCell(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            if (columnItem != null)
            {
                if (gridHost.ColumnsHierarchy.IsGroupingColumn(columnItem))
                    return;
            }

            /*--------------------------------
             * Select the full row/col/cell LOGIC
             */
            if (gridHost.internalSelectMode == DataGrid.INTERNAL_SELECT_MODE.NO_SELECT)
            {
                switch (gridHost.SelectionMode)
                {
                    case DataGrid.SELECTION_MODE.CELL_SELECT:
                        gridHost.internalSelectMode = DataGrid.INTERNAL_SELECT_MODE.CELLS_SELECT;
                        break;

                    case DataGrid.SELECTION_MODE.FULL_COLUMN_SELECT:
                        gridHost.internalSelectMode = DataGrid.INTERNAL_SELECT_MODE.COL_SELECT;
                        break;

                    case DataGrid.SELECTION_MODE.FULL_ROW_SELECT:
                        gridHost.internalSelectMode = DataGrid.INTERNAL_SELECT_MODE.ROW_SELECT;
                        break;
                }
            }

            //--------------------------------
            //check merges
            if (IsCellMerged(rowItem, columnItem))
            {
                // Every cell of a merged span shares one entry, so selecting any of them selects
                // the whole span.
                CellSpan span =
                    GetCellSpan(rowItem, columnItem);

                rowItem = span.RowItem;
                columnItem = span.ColumnItem;
            }

            //--------------------------------

            // select cell
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            GridCell cell = new GridCell(rowItem, columnItem, this);

            // update
            isCellsSelectionHighlightedItemsDirty = true;

            if (!this.selectedCells.ContainsKey(hash))
            {
                this.selectedCells.Add(hash, new CellSelection(cell.RowItem, cell.ColumnItem, true));
            }
            else
            {
                selectedCells[hash].IsSelected = true;
            }
        }

        

        /// <summary>
        /// Unselects the specified cell
        /// </summary>
        /// <param name="cell">The GridCell to unselect.</param>
        public void UnSelectCell(GridCell cell)
        {
            UnSelectCell(cell.RowItem, cell.ColumnItem);
        }

        /// <summary>
        /// Unselects the specified cell
        /// </summary>
        /// <param name="rowItem">The ROW item.</param>
        /// <param name="columnItem">The COLUMN item.</param>
        public void UnSelectCell(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            // Wrapped in Begin/End so that unselecting raises a change event and removes the
            // entry.
            this.BeginSelectionUpdate();
            this.InternalUnSelectCell(rowItem, columnItem);
            this.EndSelectionUpdate();
        }

        /// <summary>
        /// Uses the same anchor redirect as selection. The entry stays, flagged unselected, until
        /// EndSelectionUpdate removes it.
        /// </summary>
        internal void InternalUnSelectCell(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            //--------------------------------
            //check merges
            if (IsCellMerged(rowItem, columnItem))
            {
                CellSpan span =
                    GetCellSpan(rowItem, columnItem);

                rowItem = span.RowItem;
                columnItem = span.ColumnItem;
            }
            //--------------------------------

            long hash = DataGrid.ComputeHash(columnItem, rowItem);

            GridCell cell = new GridCell(rowItem, columnItem, this);
            if (this.selectedCells.ContainsKey(hash))
            {
                selectedCells[hash].IsSelected = false;
            }

            isCellsSelectionHighlightedItemsDirty = true;
        }
        /// <summary>
        /// Determines whether the specified cell is selected
        /// </summary>
        /// <param name="rowItem">The row item.</param>
        /// <param name="columnItem">The column item.</param>
        /// <returns></returns>
        public bool IsCellSelected(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            //--------------------------------
            //check merges
            if (IsCellMerged(rowItem,columnItem))
            {
                // A covered cell reports the selection state of its anchor.
                CellSpan span =
                    GetCellSpan(rowItem, columnItem);

                rowItem = span.RowItem;
                columnItem = span.ColumnItem;
            }
            //--------------------------------
            long hash = DataGrid.ComputeHash(columnItem, rowItem);
            // Unlike DisplayCellSelected, this also requires the IsSelected flag.
            return this.selectedCells.ContainsKey(hash) && selectedCells[hash].IsSelected;
        }
        #region SelectedCells Collection
        /// <summary>
        /// Gets the number of selected cells.
        /// </summary>
        public int SelectedCellsCount
        {
            get
            {
                // Counts entries, so within a batch it includes cells already flagged unselected.
                return this.selectedCells.Count;
            }
        }
        /// <summary>
        /// Gets an array containing the selected cells.
        /// </summary>
        public GridCell[] SelectedCells
        {
            get
            {
                // The array length equals the entry count, but only selected entries are written,
                // leaving trailing null slots while a batch is open.
                GridCell[] cells = new GridCell[selectedCells.Count];
                var enumerator = selectedCells.GetEnumerator();
                int i = 0;
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.Value.IsSelected)
                    {
                        cells[i++] = new GridCell(enumerator.Current.Value.RowItem,
                                           enumerator.Current.Value.ColumnItem,this);
                    }
                }
                return cells;
            }
        }

        /// <summary>
        /// Keyed by the anchor hash, so a merged span has at most one entry.
        /// </summary>
        Dictionary<long, CellSelection> selectedCells =
                        new Dictionary<long, CellSelection>();

        /// <summary>
        /// One selection entry. OldIsSelected holds the snapshot taken by BeginSelectionUpdate.
        /// </summary>
        internal class CellSelection
        {
            public CellSelection(HierarchyItem RowItem, HierarchyItem ColumnItem, bool IsSelected)
            {
                this.RowItem = RowItem;
                this.ColumnItem = ColumnItem;
                this.IsSelected = IsSelected;
            }
            public HierarchyItem RowItem { get; set; }

            public HierarchyItem ColumnItem { get; set; }

            public bool IsSelected { get; set; }

            public bool OldIsSelected { get; set; }
        }        
        
        #endregion
        
        #endregion
        #endregion
        #endregion

        #region INotifyPropertyChanged Members
        ///<summary>
        /// Occurs when a Cell property has changed.
        ///</summary>
        [Category("Action"),
        Description("Occurs when a Cell property has changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> that contains the event data.</param>
        protected virtual void OnNotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            // Raises the event only when a handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                OnNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion



        #region CellKeyboardNavigation
        /// <summary>
        /// Converts a point inside the cells area into grid coordinates by adding the area's
        /// offset.
        /// </summary>
        Point PointToParent(Point p)
        {
            return new Point(p.X + bounds.X, p.Y + bounds.Y);
        }
        /// <summary>
        /// Subtracts the viewport origin, turning a scroll-space point into one relative to the
        /// visible area.
        /// </summary>
        Point PointViewPortToAbsolute(Point p)
        {
            return new Point(p.X - viewPort.X, p.Y - viewPort.Y);
        }
        /// <summary>
        /// Offsets from the top-left of the cell's spanned rectangle, converts to grid coordinates
        /// and hit-tests. Example: rect (100,40), distance (0,25), viewport origin (0,30) and
        /// bounds (50,25) give the grid point (150,60).
        /// </summary>
        internal GridCell GetCellAtDistance(GridCell cell, Point distance)
        {
            Rect cellRect = this.GetSpannedCellRect(cell.RowItem, cell.ColumnItem);
            Point p = PointToParent(PointViewPortToAbsolute(
                new Point(cellRect.X + distance.X, cellRect.Y + distance.Y)));
            GridCell hitCell = this.HitTest(p);

            return hitCell;
        }
        public GridCell GetCellAbove(GridCell cell)
        {


            // Probes one unit above the span's top edge and one unit in from its left edge. Using
            // the spanned rectangle means a merged cell moves past its whole span; a probe that
            // hits no leaf pair returns null.
            Rect cellRect = this.GetSpannedCellRect(cell.RowItem, cell.ColumnItem);
            Point p = PointToParent(PointViewPortToAbsolute(
                new Point(cellRect.X + 1, cellRect.Y - 1)));
            GridCell hitCell = this.HitTest(p);

            return hitCell;
        }
        public GridCell GetCellBelow(GridCell cell)
        {
            // Probes one unit below the span's bottom edge, so the move skips all rows the span
            // covers.
            Rect cellRect = this.GetSpannedCellRect(cell.RowItem, cell.ColumnItem);
            Point p = PointToParent(PointViewPortToAbsolute(
                new Point(cellRect.X + 1, cellRect.Bottom + 1)));
            GridCell hitCell = this.HitTest(p);

            return hitCell;
        }
        public GridCell GetCellLeft(GridCell cell)
        {
            // Probes one unit left of the span's left edge and one unit below its top edge.
            Rect cellRect = this.GetSpannedCellRect(cell.RowItem, cell.ColumnItem);
            Point p = PointToParent(PointViewPortToAbsolute(
                new Point(cellRect.X - 1, cellRect.Y + 1)));
            GridCell hitCell = this.HitTest(p);
            return hitCell;
        }
        public GridCell GetCellRight(GridCell cell)
        {
            // Probes one unit right of the span's right edge, so the move skips all columns the
            // span covers.
            Rect cellRect = this.GetSpannedCellRect(cell.RowItem, cell.ColumnItem);
            Point p = PointToParent(PointViewPortToAbsolute(
                new Point(cellRect.Right + 1, cellRect.Y + 1)));
            GridCell hitCell = this.HitTest(p);
            return hitCell;
        }
        #endregion
    }
}
