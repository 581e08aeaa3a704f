using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The DataGrid's data binding: the bound field collections and pivot settings, and DataBind,
    /// which builds the rows, columns and totals from ItemsSource; with it the handler lists behind
    /// its events and its property change notification; the cells' keys, the alternate row shading
    /// and the resize tooltip; Export, which writes the grid through an IExportWriter; and sorting
    /// the items of one hierarchy by the cells of an item of the other, with the sort indicator on
    /// that item's header.
    /// </summary>
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Event handler lists
        private BindFieldHandler q; // BindField
        private EventHandler r; // BindingComplete
        private EventHandler s; // BindingStart
        private EventHandler<RowDetailsEventArgs> t; // LoadRowDetails
        private EventHandler<FilterValuesLoadedEventArgs> u; // FilterValuesLoaded
        private CellValueNeededEventHandler ar; // CellValueNeeded
        private CellValueChangingEventHandler at; // CellValueChanging
        private CellEventHandler au; // CellValueChanged
        private CellEventHandler av; // CellSelectionChanged
        private CellKeyEventHandler ab; // CellKeyUp
        private CellEditorActivateEventHandler ac; // CellEditorActivate
        private CellEventHandler ad; // CellEditorActivated
        private CellEditorActivateEventHandler ae; // CellEditorDeActivate
        private CellEventHandler af; // CellEditorDeActivated
        private CellCancelEventHandler ag; // CellValidating
        private CellEventHandler ah; // CellValidated
        private CellCancelEventHandler ai; // CellEndEdit
        private CellCancelEventHandler aj; // CellBeginEdit
        private CellMouseButtonEventHandler ak; // CellMouseDown
        private CellMouseButtonEventHandler al; // CellMouseUp
        private CellMouseButtonEventHandler am; // CellMouseClick
        private CellMouseButtonEventHandler an; // CellMouseDoubleClick
        private CellMouseEventHandler ao; // CellMouseMove
        private CellEventHandler ap; // CellMouseEnter
        private CellEventHandler aq; // CellMouseLeave
        private HierarchyItemEventHandler aw; // HierarchyItemExpanded
        private HierarchyItemMouseButtonEventHandler ax; // HierarchyItemMouseClick
        private HierarchyItemMouseButtonEventHandler ay; // HierarchyItemMouseDown
        private HierarchyItemMouseButtonEventHandler az; // HierarchyItemMouseUp
        private HierarchyItemMouseButtonEventHandler ba; // HierarchyItemMouseDoubleClick
        private HierarchyItemEventHandler bb; // HierarchyItemMouseMove
        private HierarchyItemEventHandler bc; // HierarchyItemCollapsed
        private HierarchyItemCancelEventHandler bd; // HierarchyItemExpanding
        private HierarchyItemCancelEventHandler be; // HierarchyItemCollapsing
        private HierarchyItemDragEventHandler bg; // HierarchyItemDragStarted
        private HierarchyItemDragEventHandler bh; // HierarchyItemDragEnded
        private HierarchyItemDragCancelEventHandler bi; // HierarchyItemDragStarting
        private HierarchyItemDragCancelEventHandler bj; // HierarchyItemDragEnding
        private HierarchyItemEventHandler bk; // HierarchyItemSelectionChanged
        private PropertyChangedEventHandler bl; // HierarchyItemPropertyChanged
        private DataGrid.CellKeyEventHandler aa; // CellKeyDown
        private DataGrid.CellDataExportFormatEventHandler z; // CellDataExportFormat
        private EventHandler<CellDataAggregationEventArgs> w; // CellDataAggregation
        private EventHandler bm; // ScrollPositionChanged
        private KeyEventHandler bn; // NavigationKeyDown
        #endregion

        #region Property change notification
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Cells
        /// <summary>
        /// The key of a cell in the cells area's stores: the column item's and the row item's
        /// identities side by side.
        /// </summary>
        internal static long ComputeHash(HierarchyItem columnItem, HierarchyItem rowItem)
        {
            long column = columnItem == null ? 0 : (uint)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(columnItem);
            long row = rowItem == null ? 0 : (uint)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(rowItem);
            return (column << 32) | row;
        }

        private static object GetCellValue(CellsArea cellsArea, HierarchyItem rowItem, HierarchyItem columnItem)
        {
            return cellsArea.GetCellValue(rowItem, columnItem);
        }

        /// <summary>
        /// Gets or sets whether every second row is drawn with the alternate background.
        /// </summary>
        public bool AlternateRowColorsEnabled
        {
            get { return isAlternateRowColorsEnabled; }
            set
            {
                isAlternateRowColorsEnabled = value;
                OnPropertyChanged("AlternateRowColorsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the tooltip with the new size shows while an item is resized.
        /// </summary>
        public bool ResizeTooltipEnabled
        {
            get { return enableResizeTooltip; }
            set
            {
                enableResizeTooltip = value;
                OnPropertyChanged("ResizeTooltipEnabled");
            }
        }

        internal ToolTip ResizeTooltip
        {
            get { return resizeTooltip; }
        }

        /// <summary>
        /// Lays both hierarchies out again.
        /// </summary>
        internal void PositionsRecompute()
        {
            rowsHierarchy.PreRenderRequired = true;
            columnsHierarchy.PreRenderRequired = true;
        }
        #endregion

        #region Bound fields
        internal GridDataConnection DataConnection { get; private set; }

        public GridBindingState BindingState
        {
            get { return bindingState; }
        }

        /// <summary>
        /// Gets or sets the data source. Setting it binds the grid.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid grid = (DataGrid)d;
            grid.DataBind();
            grid.InternalRefresh();
        }

        /// <summary>
        /// The columns of a plain (not pivot) bound grid.
        /// </summary>
        public BoundItemsCollection<BoundField> BoundFields
        {
            get { return boundFields; }
        }

        public BoundItemsCollection<BoundFieldFilter> BoundFieldsFilters
        {
            get { return boundFieldFilters; }
        }

        public BoundItemsCollection<BoundField> BoundPivotRows
        {
            get { return pivotRows; }
        }

        public BoundItemsCollection<BoundField> BoundPivotColumns
        {
            get { return pivotColumns; }
        }

        public BoundItemsCollection<BoundValueField> BoundPivotValues
        {
            get { return pivotValueFields; }
        }

        public BoundItemsCollection<BoundField> GroupingColumns
        {
            get { return groupingColumns; }
        }

        public bool GroupingEnabled
        {
            get { return isGroupingEnabled; }
            set
            {
                isGroupingEnabled = value;
                OnPropertyChanged("GroupingEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the pivot's value fields stand in the rows rather than the columns.
        /// </summary>
        public bool PivotValuesOnRows
        {
            get { return _pivotValuesOnRows; }
            set
            {
                _pivotValuesOnRows = value;
                OnPropertyChanged("PivotValuesOnRows");
            }
        }

        public PivotTotalsMode PivotRowsTotalsMode
        {
            get { return pivotRowsTotalsMode; }
            set { pivotRowsTotalsMode = value; OnPropertyChanged("PivotRowsTotalsMode"); }
        }

        public PivotTotalsMode PivotColumnsTotalsMode
        {
            get { return pivotColumnsTotalsMode; }
            set { pivotColumnsTotalsMode = value; OnPropertyChanged("PivotColumnsTotalsMode"); }
        }

        public bool PivotRowsTotalsEnabled
        {
            get { return pivotRowsTotalsEnabled; }
            set { pivotRowsTotalsEnabled = value; OnPropertyChanged("PivotRowsTotalsEnabled"); }
        }

        public bool PivotColumnsTotalsEnabled
        {
            get { return pivotColumnsTotalsEnabled; }
            set { pivotColumnsTotalsEnabled = value; OnPropertyChanged("PivotColumnsTotalsEnabled"); }
        }

        /// <summary>
        /// Builds the grid from ItemsSource: a pivot table when pivot rows, columns or values are
        /// bound (items from the distinct values, cells aggregating the records they share), else
        /// one column per bound field (per property when none is given and AutoGenerateColumns is
        /// set) and one row per record, under a group row per value of each grouping column while
        /// grouping is enabled. Records that a bound field filter rejects are left out.
        /// </summary>
        public void DataBind()
        {
            if (s != null)
                s(this, EventArgs.Empty);
            bindingInProgress = true;
            try
            {
                hashPivotItemsToTableRows = new Dictionary<HierarchyItem, List<int>>();
                hashRefItems.Clear();
                rowsHierarchy.Clear();
                columnsHierarchy.Clear();
                sortColumnItem = sortRowItem = null;
                cellsArea.ClearCellsCache();
                DataConnection.Load(ItemsSource);
                if (ItemsSource == null)
                {
                    bindingState = GridBindingState.Unbound;
                    return;
                }
                PropertyInfo[] properties = DataConnection.DataProperties;
                bool pivot = pivotRows.Count > 0 || pivotColumns.Count > 0 || pivotValueFields.Count > 0;
                bool grouped = !pivot && isGroupingEnabled && groupingColumns.Count > 0;
                if (grouped)
                {
                    // the leading columns stand for the grouping levels, each with its field
                    foreach (BoundField field in groupingColumns)
                        columnsHierarchy.Items.Add(field.Text).BoundField = field;
                }
                if (!pivot)
                {
                    if (boundFields.Count == 0 && AutoGenerateColumns)
                        foreach (PropertyInfo property in properties)
                            boundFields.Add(new BoundField(property.Name, property.Name));
                    foreach (BoundField field in boundFields)
                        CreateBoundColumns(field);
                }
                Dictionary<string, HierarchyItem> rowPrefixes = new Dictionary<string, HierarchyItem>();
                Dictionary<string, HierarchyItem> columnPrefixes = new Dictionary<string, HierarchyItem>();
                for (int i = 0; i < DataConnection.Count; i++)
                {
                    object record = DataConnection.GetDataItem(i);
                    if (IsRecordFiltered(record, properties))
                        continue;
                    if (pivot)
                    {
                        AppendPivotHierarchy(i, record, rowPrefixes, rowsHierarchy, properties, pivotRows, PivotValuesOnRows ? pivotValueFields : null);
                        AppendPivotHierarchy(i, record, columnPrefixes, columnsHierarchy, properties, pivotColumns, PivotValuesOnRows ? null : pivotValueFields);
                    }
                    else
                    {
                        HierarchyItemsCollection rowItems = rowsHierarchy.Items;
                        if (grouped)
                        {
                            // one group item per grouping level and value, the records below
                            string prefix = "";
                            foreach (BoundField field in groupingColumns)
                            {
                                object value = GetBoundFieldValue(record, properties, field);
                                prefix += "\n" + value;
                                HierarchyItem group;
                                if (!rowPrefixes.TryGetValue(prefix, out group))
                                {
                                    group = rowItems.Add(value == null ? "" : value.ToString());
                                    rowPrefixes.Add(prefix, group);
                                }
                                rowItems = group.Items;
                            }
                        }
                        HierarchyItem row = rowItems.Add((i + 1).ToString());
                        row.BoundFieldIndex = i;
                    }
                }
                if (pivot)
                {
                    if (pivotRowsTotalsEnabled)
                        rowsHierarchy.AddTotals(rowsHierarchy.Items, hashRefItems, pivotRowsTotalsMode);
                    if (pivotColumnsTotalsEnabled)
                        columnsHierarchy.AddTotals(columnsHierarchy.Items, hashRefItems, pivotColumnsTotalsMode);
                    AddValueFieldsToTotals(PivotValuesOnRows ? rowsHierarchy.Items : columnsHierarchy.Items);
                }
                bindingState = pivot ? GridBindingState.BoundPivot : GridBindingState.Bound;
            }
            finally
            {
                bindingInProgress = false;
                PositionsRecompute();
            }
            if (r != null)
                r(this, EventArgs.Empty);
        }

        // under each total of the axis that carries the values: an item per value field, which
        // totals that field's items under the items the total sums up
        private void AddValueFieldsToTotals(HierarchyItemsCollection collection)
        {
            foreach (HierarchyItem item in collection)
            {
                if (!item.IsTotal)
                {
                    AddValueFieldsToTotals(item.Items);
                    continue;
                }
                foreach (BoundValueField field in pivotValueFields)
                {
                    HierarchyItem valueItem = item.SummaryItems.Add(field.Text);
                    valueItem.boundField = field;
                    valueItem.IsTotal = true;
                    List<HierarchyItem> totalled = new List<HierarchyItem>();
                    foreach (HierarchyItem summed in hashRefItems[item])
                        foreach (HierarchyItem summary in summed.SummaryItems)
                            if (summary.boundField == field)
                                totalled.Add(summary);
                    hashRefItems.Add(valueItem, totalled);
                }
            }
        }

        // true when a bound field filter rejects the record
        private bool IsRecordFiltered(object record, PropertyInfo[] properties)
        {
            foreach (BoundFieldFilter filter in boundFieldFilters)
            {
                int index = GetPropertyIndex(properties, filter.DataField);
                if (index >= 0 && IsRowSkipped(record, properties[index], filter.Filters))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The distinct values of a bound field over the records (each mapped to true), and their
        /// type. False when the field names no property of the records.
        /// </summary>
        internal bool GetUniqueRowValues(BoundField boundField, out Dictionary<object, bool> values, out Type type)
        {
            values = new Dictionary<object, bool>();
            type = typeof(string);
            PropertyInfo[] properties = DataConnection.DataProperties;
            int index = GetPropertyIndex(properties, boundField.DataField);
            if (index < 0)
                return false;
            type = properties[index].PropertyType;
            bool hasNull = false;
            for (int i = 0; i < DataConnection.Count; i++)
            {
                object value = properties[index].GetValue(DataConnection.GetDataItem(i), null);
                if (value == null)
                    hasNull = true;
                else
                    values[value] = true;
            }
            if (hasNull)
                values[DBNull.Value] = true;
            return true;
        }
        #endregion

        #region Export
        /// <summary>
        /// Writes the grid through the writer into the stream: a row of the visible leaf columns'
        /// texts, then a row per visible leaf row, its text and then its cells, each cell's value
        /// passed through CellDataExportFormat first.
        /// </summary>
        public void Export(IExportWriter writer, System.IO.Stream stream)
        {
            if (!writer.Create(stream))
                return;
            List<HierarchyItem> rows, columns;
            rowsHierarchy.GetVisibleLeafLevelItems(out rows);
            columnsHierarchy.GetVisibleLeafLevelItems(out columns);
            writer.BeginRow();
            writer.AddColumn("");
            foreach (HierarchyItem column in columns)
                writer.AddColumn(column.Text);
            writer.EndRow();
            foreach (HierarchyItem row in rows)
            {
                writer.BeginRow();
                writer.AddColumn(row.Text);
                foreach (HierarchyItem column in columns)
                {
                    CellDataExportEventArgs args = new CellDataExportEventArgs(new GridCell(row, column, cellsArea), cellsArea.GetCellValue(row, column));
                    OnCellDataExportFormat(args);
                    writer.AddColumn(args.Value);
                }
                writer.EndRow();
            }
            writer.Close();
        }
        #endregion

        #region Sorting by value
        /// <summary>
        /// Gets the column item whose cells order the rows, or null.
        /// </summary>
        public HierarchyItem SortColumnItem
        {
            get { return sortColumnItem; }
        }

        /// <summary>
        /// Gets the row item whose cells order the columns, or null.
        /// </summary>
        public HierarchyItem SortRowItem
        {
            get { return sortRowItem; }
        }

        public bool IsRowsSortOrderDESC
        {
            get { return rowsSortingByValIsDESC; }
        }

        public bool IsColumnsSortOrderDESC
        {
            get { return columnsSortingByValIsDESC; }
        }

        /// <summary>
        /// Orders the items of the other hierarchy by their cells in the given item's row or
        /// column, and refreshes the grid.
        /// </summary>
        public void SortBy(HierarchyItem item, bool sortDescending)
        {
            SortByValueInternal(item, sortDescending);
            InternalRefresh();
        }

        internal void SortByValueInternal(HierarchyItem item, bool sortDescending)
        {
            Hierarchy sorted;
            if (item.IsColumnsHierarchyItem)
            {
                sortColumnItem = item;
                rowsSortingByValIsDESC = sortDescending;
                sorted = rowsHierarchy;
            }
            else
            {
                sortRowItem = item;
                columnsSortingByValIsDESC = sortDescending;
                sorted = columnsHierarchy;
            }
            CollectionSortInternal(sorted.Items, sortDescending, true, new DefaultValueComparer());
            CollectionSortInternal(sorted.SummaryItems, sortDescending, true, new DefaultValueComparer());
            // the item's header shows its sort indicator
            item.Hierarchy.IsRenderRequired = true;
        }

        /// <summary>
        /// Takes the sort by the item's values off and puts the other hierarchy back in its own
        /// order.
        /// </summary>
        public void RemoveValueSort(HierarchyItem item)
        {
            if (item == null)
                return;
            if (item.IsColumnsHierarchyItem && sortColumnItem == item)
                RemoveSort(rowsHierarchy);
            else if (item.IsRowsHierarchyItem && sortRowItem == item)
                RemoveSort(columnsHierarchy);
            InternalRefresh();
        }

        /// <summary>
        /// Puts the hierarchy's items back in the order they were added.
        /// </summary>
        internal void RemoveSort(Hierarchy hierarchy)
        {
            if (hierarchy == rowsHierarchy)
            {
                sortColumnItem = null;
                rowsSortingByValIsDESC = false;
            }
            else
            {
                sortRowItem = null;
                columnsSortingByValIsDESC = false;
            }
            RestoreOrder(hierarchy.Items);
            RestoreOrder(hierarchy.SummaryItems);
            hierarchy.PreRenderRequired = true;
            // the sorted header hides its sort indicator
            (hierarchy == rowsHierarchy ? (Hierarchy)columnsHierarchy : rowsHierarchy).IsRenderRequired = true;
        }

        private void RestoreOrder(HierarchyItemsCollection collection)
        {
            collection.ItemsRendered.Clear();
            collection.ItemsRendered.AddRange(collection);
            collection.RePopulateRenderedItemsBasedOnFixedState();
            collection.isSorted = false;
            foreach (HierarchyItem item in collection)
            {
                RestoreOrder(item.Items);
                RestoreOrder(item.SummaryItems);
            }
        }

        /// <summary>
        /// Orders the collection's rendering (and that of every collection below it, summary items
        /// too when asked) by the comparer; totals stay last and fixed items first.
        /// </summary>
        internal void CollectionSortInternal(HierarchyItemsCollection collection, bool sortDescending, bool applySortToSummaryItems, IComparer<HierarchyItem> comparer)
        {
            if (collection.Count == 0)
                return;
            IComparer<HierarchyItem> order = comparer;
            if (sortDescending)
            {
                reverseComparer.Comparer = comparer;
                order = reverseComparer;
            }
            List<HierarchyItem> items = new List<HierarchyItem>();
            List<HierarchyItem> totals = new List<HierarchyItem>();
            foreach (HierarchyItem item in collection)
                (item.IsTotal ? totals : items).Add(item);
            // a stable sort, so that equal items keep their order
            List<HierarchyItem> sorted = new List<HierarchyItem>();
            foreach (HierarchyItem item in items)
            {
                int index = sorted.Count;
                while (index > 0 && order.Compare(sorted[index - 1], item) > 0)
                    index--;
                sorted.Insert(index, item);
            }
            sorted.AddRange(totals);
            collection.ItemsRendered.Clear();
            collection.ItemsRendered.AddRange(sorted);
            collection.RePopulateRenderedItemsBasedOnFixedState();
            collection.isSorted = true;
            collection.isSortOrderInSync = true;
            foreach (HierarchyItem item in collection)
            {
                CollectionSortInternal(item.Items, sortDescending, applySortToSummaryItems, comparer);
                if (applySortToSummaryItems)
                    CollectionSortInternal(item.SummaryItems, sortDescending, applySortToSummaryItems, comparer);
            }
        }
        #endregion
    }
}
