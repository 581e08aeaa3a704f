/*
 * Holds the DataGrid's settings, its construction and teardown, and its rendering throttle. The
 * constructor builds the rows and columns hierarchies, the cells area and the data connection,
 * then subscribes the grid to its own canvas, scroll bar, timer, selection and collection events;
 * Dispose clears the bound collections and detaches those handlers again. Most changes funnel into
 * InternalRefresh, which either renders at once or, for throttled calls within 50 ms of the last
 * render, defers to refreshTimer, whose tick renders unthrottled. Property setters store a field
 * or dependency property, raise PropertyChanged, and in some cases request a refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the main control of DataGrid class library.
    /// Data Grid is a .NET user control that displays database information
    /// in the form of rows and columns directly on your forms.
    /// Its interface is totally user-configurable, including color, spreadsheet-style, and
    /// various selection, sorting, and data-bindable display properties.
    /// </summary>
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Flags for the sorting and filtering entries of the context menu; both default to
        /// allowed.
        /// </summary>
        private bool allowContextMenuSorting = true;
        private bool allowContextMenuFiltering = true;

        /// <summary>
        /// Backs CanDispose and is read by Dispose: while false, Dispose returns without releasing
        /// anything, so a host can keep the grid alive across Dispose calls.
        /// </summary>
        private bool canDispose = true;
        /// <summary>
        /// Deferred-render timer. The constructor sets its interval to 100 ms and its tick calls
        /// InternalRefresh(false); InternalRefresh stops it and may start it again, so a burst of
        /// throttled requests collapses into one render about 100 ms after the last request.
        /// </summary>
        private DispatcherTimer refreshTimer = new DispatcherTimer();
        /// <summary>
        /// Time of the last completed render. Starting at DateTime.MinValue makes the gap to now
        /// huge, so the first throttled refresh renders at once instead of being deferred.
        /// </summary>
        private DateTime dtLastRefresh = DateTime.MinValue;
        /// <summary>
        /// Tooltip timers; the constructor hooks their Tick events and Dispose unhooks them.
        /// </summary>
        private DispatcherTimer timerToolTip = new DispatcherTimer();
        private DispatcherTimer timerToolTipHide = new DispatcherTimer();
        private bool allowHierarchyItemHighlightOnCellSelection = true;
        private bool allowDragDropIndication = true;
        private bool selectionBorderEnabled = true;
        /// <summary>
        /// Kept within 0..2 by the SelectionBorderWidth setter.
        /// </summary>
        private int selectionBorderWidth = 2;
        private bool enableAutoRowNumber = true;
        /// <summary>
        /// Defaults behind ToolTipShowDelay (2 s) and ToolTipDuration (5 s); both setters compare
        /// TimeSpan values, so setting an equal span does nothing.
        /// </summary>
        private TimeSpan toolTipShowDelay = TimeSpan.FromSeconds(2);
        private TimeSpan toolTipDuration = TimeSpan.FromSeconds(5);
        private SELECTION_MODE selectionMode = SELECTION_MODE.CELL_SELECT;
        private bool multipleSelectionEnabled = true;
        internal bool isSyncScrollRequired = true;

        #region Multirow

        /// <summary>
        /// Represents whether item is resized horizontaly or verticaly true means horizontaly.
        /// </summary>
        private bool isHorizontalResize = true;

        #endregion

        /// <summary>
        /// Stores the available sort keys. Needed for prefetch data.
        /// </summary>
        internal List<long> keysList = new List<long>();

        /// <summary>
        /// Stores the available sort values. Needed for prefetch data.
        /// </summary>
        internal List<object> valuesList = new List<object>();

        private DateTime timeLastUp = DateTime.Now;
        private DateTime timeLastDown = DateTime.Now;

        internal ActiveEditor activeEditor = new ActiveEditor();
        private HierarchyItem[] adjSelectedItemsSave = new HierarchyItem[4];

        private Rect mostLeftItemBounds =
            new Rect(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);

        private ReverseComparer reverseComparer = new ReverseComparer();

        private bool enableResizeTooltip = true;
        private PrefetchMode fullPrefetchMode = PrefetchMode.Disabled;

        #region Filtering properties

        private BoundItemsCollection<BoundFieldFilter> _boundFieldFilters
            = new BoundItemsCollection<BoundFieldFilter>();

        #endregion Filtering properties

        #region Filtering properties

        private BoundItemsCollection<BoundField> _boundFields
            = new BoundItemsCollection<BoundField>();

        #endregion Filtering properties

        #region Pivot Table properties

        private BoundItemsCollection<BoundField> _boundPivotRows
            = new BoundItemsCollection<BoundField>();

        /// <summary>
        /// Represents the bound pivot column fields.
        /// </summary>
        private BoundItemsCollection<BoundField> _boundPivotColumns
            = new BoundItemsCollection<BoundField>();

        /// <summary>
        /// Bound value fields collection.
        /// </summary>
        private BoundItemsCollection<BoundValueField> _boundPivotValues
            = new BoundItemsCollection<BoundValueField>();

        private PivotTotalsMode pivotRowsTotalsMode
            = PivotTotalsMode.DISPLAY_BOTH;

        private PivotTotalsMode pivotColumnsTotalsMode
            = PivotTotalsMode.DISPLAY_BOTH;

        #endregion

        #region Grouping properties

        private BoundItemsCollection<BoundField> _groupingColumns
            = new BoundItemsCollection<BoundField>();

        #endregion Grouping properties

        #region Filtering properties

        /// <summary>
        /// Represents the collection of bound fields.
        /// </summary>
        private BoundItemsCollection<BoundField> boundFields
            = new BoundItemsCollection<BoundField>();

        /// <summary>
        /// Represents an collection
        /// of bound field filter objects.
        /// </summary>
        private BoundItemsCollection<BoundFieldFilter> boundFieldFilters
            = new BoundItemsCollection<BoundFieldFilter>();

        #endregion Filtering properties

        #region Pivot Table properties

        /// <summary>
        /// Represents the pivot rows bound fields.
        /// </summary>
        private BoundItemsCollection<BoundField> pivotRows
            = new BoundItemsCollection<BoundField>();

        /// <summary>
        /// Represents the pivot columns bound fields.
        /// </summary>
        private BoundItemsCollection<BoundField> pivotColumns
            = new BoundItemsCollection<BoundField>();

        /// <summary>
        /// Represents the collection with bound value fields.
        /// </summary>
        private BoundItemsCollection<BoundValueField> pivotValueFields
            = new BoundItemsCollection<BoundValueField>();

        #endregion Pivot Table properties

        #region Grouping properties

        /// <summary>
        /// Stores the grouping bound columns.
        /// </summary>
        private BoundItemsCollection<BoundField> groupingColumns = new BoundItemsCollection<BoundField>();

        #endregion Grouping properties

        /// <summary>
        /// Needed for Group By features.
        /// </summary>
        private Dictionary<HierarchyItem, List<HierarchyItem>> hashRefItems =
            new Dictionary<HierarchyItem, List<HierarchyItem>>();

        /// <summary>
        /// Needed in pivot for the drill through feature.
        /// </summary>
        private List<int> drillThroughResults = new List<int>();

        /// <summary>
        /// In prefetch, needed for grouping
        /// </summary>
        private List<int> arrColItemTableRows = new List<int>();

        /// <summary>
        /// In prefetch, needed for grouping
        /// </summary>
        private List<int> arrRowItemTableRows = new List<int>();

        /// <summary>
        /// Field initializers run before the constructor body, which replaces this value with
        /// SINGLE_CELL | ROW | COLUMN, so SINGLE_CELL alone only holds until construction finishes.
        /// </summary>
        private CELLS_HIGHLIGHT_MODE cellsHighlightMode = CELLS_HIGHLIGHT_MODE.SINGLE_CELL;

        private bool scrollBarsEnabled = true;

        private double verticalScrollBarLargeChange = double.NaN;
        private double verticalScrollBarSmallChange = double.NaN;
        private double horizontalScrollBarLargeChange = double.NaN;
        private double horizontalScrollBarSmallChange = double.NaN;

        private DateTime tLastScroll = DateTime.Now;
        
        private System.Windows.Media.Animation.Storyboard storyBoard = new System.Windows.Media.Animation.Storyboard();

        private Point scrollOffset = new Point(0, 0);
        private Size scrollableAreaSize = new Size(0, 0);

        private DispatcherTimer scrollOnSelectionTimer = new DispatcherTimer();

        /// <summary>
        /// Key that closes an active editor without saving; Escape by default.
        /// </summary>
        private System.Windows.Input.Key closeWithoutSaveEditorKey = System.Windows.Input.Key.Escape;

        private Type filterType = typeof(string);

        #region Constructors

        /// <summary>
        /// Creates new instance of DataGrid class.
        /// </summary>
        public DataGrid()
        {
            // Must run first: it loads the markup and assigns the named elements (scroll bars,
            // gridCanvas, disabledRect, filteringWindow, buttonCustomFilter) that every following
            // line dereferences.
            InitializeComponent();

            // Both scroll bars get a fixed 0..1000 range here; the ValueChanged handlers attached
            // right after react to thumb moves.
            vScrollBar.Minimum = 0;
            vScrollBar.Maximum = 1000;
            vScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(vScrollBar_ValueChanged);
            hScrollBar.Minimum = 0;
            hScrollBar.Maximum = 1000;
            hScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(hScrollBar_ValueChanged);
            // The style comes from the control's own Resources under "SilverScrollBarStyle";
            // Dispose sets both Style properties back to null.
            hScrollBar.Style = (Style)Resources["SilverScrollBarStyle"];
            vScrollBar.Style = (Style)Resources["SilverScrollBarStyle"];
            storyBoard.Completed += new EventHandler(storyBoard_Completed);

            // Mouse, focus and size handlers on the canvas; each subscription here has a matching
            // removal in Dispose.
            gridCanvas.MouseMove += new MouseEventHandler(grid_MouseMove);
            gridCanvas.MouseEnter += new MouseEventHandler(grid_MouseEnter);
            gridCanvas.MouseLeave += new MouseEventHandler(grid_MouseLeave);
            gridCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(gridCanvas_MouseLeftButtonDown);
            gridCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(gridCanvas_MouseLeftButtonUp);
            gridCanvas.MouseRightButtonDown += new MouseButtonEventHandler(gridCanvas_MouseRightButtonDown);
            gridCanvas.MouseRightButtonUp += new MouseButtonEventHandler(gridCanvas_MouseRightButtonUp);
            GotFocus += new RoutedEventHandler(grid_GotFocus);
            LostFocus += new RoutedEventHandler(grid_LostFocus);
            gridCanvas.SizeChanged += new SizeChangedEventHandler(gridCanvas_SizeChanged);

            SelectionBorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            CellsAreaBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

            DataConnection = new GridDataConnection(this);

            

            // Puts the interaction state at rest: no item being resized, no selection in progress,
            // no column resize, arrow cursor.
            resizingItem = null;
            internalSelectMode = INTERNAL_SELECT_MODE.NO_SELECT;
            colResizeState = COL_RESIZE_STATES.NO_RESIZE;
            currentCursorType = CURSOR_TYPE.ARROW;
            // The flags are combined with bitwise OR, so a highlight covers the cell, its row and
            // its column at the same time.
            cellsHighlightMode = CELLS_HIGHLIGHT_MODE.SINGLE_CELL | CELLS_HIGHLIGHT_MODE.ROW | CELLS_HIGHLIGHT_MODE.COLUMN;
            CellsHighlightOnHierarchyItemMoveEnabled = false;

            // The hierarchies and the cells area are created before their PropertyChanged handlers
            // are attached further down; attaching earlier would dereference null fields.
            columnsHierarchy = new ColumnsHierarchy(this);
            rowsHierarchy = new RowsHierarchy(this);

            cellsArea = new CellsArea(this);

            ScrollOpacityAnimationEnabled = false;

            timerToolTip.Tick += new EventHandler(timerToolTip_Tick);
            timerToolTipHide.Tick += new EventHandler(timerToolTipHide_Tick);

            // 100 ms is the deferral InternalRefresh uses when a throttled request arrives too
            // soon after the last render.
            refreshTimer.Interval = TimeSpan.FromMilliseconds(100);
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);

            // Created here rather than at its declaration; the explicit Stop leaves it idle until
            // other code starts it, and its tick is removed again in Dispose.
            deferredScrollTimer = new DispatcherTimer();
            deferredScrollTimer.Interval = TimeSpan.FromMilliseconds(100);
            deferredScrollTimer.Stop();
            deferredScrollTimer.Tick += new EventHandler(deferredScrollTimer_Tick);
            
            // These handlers swallow mouse button and wheel input while disabledRect is visible.
            disabledRect.MouseWheel += new MouseWheelEventHandler(disabledRect_MouseWheel);
            disabledRect.MouseLeftButtonDown += new MouseButtonEventHandler(disabledRect_MouseLeftButtonDown);
            disabledRect.MouseLeftButtonUp += new MouseButtonEventHandler(disabledRect_MouseLeftButtonUp);

            filteringWindow.Close +=
                new EventHandler(filteringWindow_Close);

            buttonCustomFilter.ButtonStateChanged +=
                new EventHandler(OnSwitchFilterUI);

            hScrollBar.MouseLeftButtonUp += new MouseButtonEventHandler(hScrollBar_MouseLeftButtonUp);
            vScrollBar.MouseLeftButtonUp += new MouseButtonEventHandler(vScrollBar_MouseLeftButtonUp);

            hScrollBar.MouseEnter += new MouseEventHandler(ScrollBar_MouseEnter);
            vScrollBar.MouseEnter += new MouseEventHandler(ScrollBar_MouseEnter);

            // Selection events raised by the grid are handled by the grid itself, to re-render the
            // headers touched by the change.
            CellSelectionChanged += new CellEventHandler(DataGrid_CellSelectionChanged);
            HierarchyItemSelectionChanged += new HierarchyItemEventHandler(DataGrid_HierarchyItemSelectionChanged);

            // A property change in either hierarchy or in the cells area requests a throttled
            // refresh, so a batch of changes renders once instead of once per change.
            rowsHierarchy.PropertyChanged += new PropertyChangedEventHandler(Hierarchy_PropertyChanged);
            columnsHierarchy.PropertyChanged += new PropertyChangedEventHandler(Hierarchy_PropertyChanged);
            cellsArea.PropertyChanged += new PropertyChangedEventHandler(cellsArea_PropertyChanged);

            // The binding context of disabledRect is the grid itself, so bindings on that
            // rectangle resolve against grid properties.
            disabledRect.DataContext = this;

            // Changing the grouping columns rebinds the data through
            // GroupingColumns_CollectionChanged.
            GroupingColumns.CollectionChanged += new EventHandler(GroupingColumns_CollectionChanged);

            // Unloaded is raised whenever the control leaves the visual tree, not only when it is
            // discarded (a tab switch, a move to another panel), so it is not tied to Dispose: the
            // grid is released only when Dispose is called.
            
        }

        /// <summary>
        /// Calls Dispose when Unloaded fires. The constructor does not subscribe it; Dispose
        /// removes it from Unloaded, which is harmless when it was never attached.
        /// </summary>
        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Rebuilds the grid after the grouping columns change. While
        /// suspendGroupingColumnsCollectionChanged is set, changes are ignored, so several columns
        /// can be changed without a rebuild each. DataBind runs first so that AutoResize fits
        /// column widths to the content it produces; the refresh that follows is throttled.
        /// </summary>
        void GroupingColumns_CollectionChanged(object sender, EventArgs e)
        {
            if (suspendGroupingColumnsCollectionChanged)
                return;

            DataBind();
            this.ColumnsHierarchy.AutoResize(AutoResizeMode.FIT_ITEM_CONTENT);
            InternalRefresh(true);
        }

        /// <summary>
        /// Gets the Grid horizontal and Vertical Scrollbars.
        /// </summary>
        /// <param name="hScrollBar">Grid Horizontal Scrollbar.</param>
        /// <param name="vScrollBar">Grid Vertical Scrollbar.</param>
        public void GetScrollbars(out System.Windows.Controls.Primitives.ScrollBar hScrollBar, out System.Windows.Controls.Primitives.ScrollBar vScrollBar)
        {
            // Hands out the grid's own ScrollBar instances, not copies, so a caller changing them
            // changes the grid's scroll bars directly.
            hScrollBar = this.hScrollBar;
            vScrollBar = this.vScrollBar;
        }

        /// <summary>
        /// Any cells area property change requests a throttled refresh; repeated changes within 50
        /// ms collapse into one deferred render.
        /// </summary>
        void cellsArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InternalRefresh(true);
        }

        /// <summary>
        /// Shared by the rows and the columns hierarchy; each of their property changes requests a
        /// throttled refresh.
        /// </summary>
        void Hierarchy_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InternalRefresh(true);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public bool IsDisposed
        {
            // Set only from within the assembly; Dispose sets it as its last step.
            get;
            internal set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DataGrid"/> can dispose.
        /// </summary>
        /// <value><c>true</c> if can dispose; otherwise, <c>false</c>.</value>
        public bool CanDispose
        {
            get
            {
                return this.canDispose;
            }
            set
            {
                this.canDispose = value;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="DataGrid"/>.
        /// </summary>
        public virtual void Dispose()
        {
            // A disposed grid keeps its collections cleared and its handlers detached.
            // IsDisposed makes repeated calls a no-op.
            if (!this.CanDispose || this.IsDisposed)
                return;

            // The bound collections are emptied and the item source dropped before the hierarchies
            // and the cells area are cleared.
            BoundFields.Clear();
            GroupingColumns.Clear();
            BoundPivotColumns.Clear();
            BoundPivotRows.Clear();
            this.ItemsSource = null;

            this.columnsHierarchy.Items.Clear();
            this.rowsHierarchy.Items.Clear();
            this.cellsArea.Clear();

            // From here each handler attached by the constructor is detached. The removals build
            // new delegates for the same methods on this instance; C# delegate equality compares
            // target and method, so they match the delegates that were added.
            timerToolTip.Tick -= new EventHandler(timerToolTip_Tick);
            timerToolTipHide.Tick -= new EventHandler(timerToolTipHide_Tick);
            refreshTimer.Tick -= new EventHandler(refreshTimer_Tick);

            deferredScrollTimer.Tick -= new EventHandler(deferredScrollTimer_Tick);

            disabledRect.MouseWheel -= new MouseWheelEventHandler(disabledRect_MouseWheel);
            disabledRect.MouseLeftButtonDown -= new MouseButtonEventHandler(disabledRect_MouseLeftButtonDown);
            disabledRect.MouseLeftButtonUp -= new MouseButtonEventHandler(disabledRect_MouseLeftButtonUp);

            hScrollBar.MouseEnter -= new MouseEventHandler(ScrollBar_MouseEnter);
            vScrollBar.MouseEnter -= new MouseEventHandler(ScrollBar_MouseEnter);

            gridCanvas.MouseMove -= new MouseEventHandler(grid_MouseMove);
            gridCanvas.MouseEnter -= new MouseEventHandler(grid_MouseEnter);
            gridCanvas.MouseLeave -= new MouseEventHandler(grid_MouseLeave);
            gridCanvas.MouseLeftButtonDown -= new MouseButtonEventHandler(gridCanvas_MouseLeftButtonDown);
            gridCanvas.MouseLeftButtonUp -= new MouseButtonEventHandler(gridCanvas_MouseLeftButtonUp);
            gridCanvas.MouseRightButtonDown -= new MouseButtonEventHandler(gridCanvas_MouseRightButtonDown);
            gridCanvas.MouseRightButtonUp -= new MouseButtonEventHandler(gridCanvas_MouseRightButtonUp);
            GotFocus -= new RoutedEventHandler(grid_GotFocus);
            LostFocus -= new RoutedEventHandler(grid_LostFocus);
            gridCanvas.SizeChanged -= new SizeChangedEventHandler(gridCanvas_SizeChanged);

            // Editor and filter events are detached by helper methods before the filtering window
            // is disposed.
            UnWireEditorEvents();
            UnWireFilterEvents();
            filteringWindow.Dispose();

            this.CellSelectionChanged -= new CellEventHandler(DataGrid_CellSelectionChanged);
            this.HierarchyItemSelectionChanged -= new HierarchyItemEventHandler(DataGrid_HierarchyItemSelectionChanged);

            this.hScrollBar.MouseLeftButtonUp -= new MouseButtonEventHandler(hScrollBar_MouseLeftButtonUp);
            this.vScrollBar.MouseLeftButtonUp -= new MouseButtonEventHandler(vScrollBar_MouseLeftButtonUp);

            this.hScrollBar.MouseEnter -= new MouseEventHandler(ScrollBar_MouseEnter);
            this.vScrollBar.MouseEnter -= new MouseEventHandler(ScrollBar_MouseEnter);

            this.rowsHierarchy.PropertyChanged -= new PropertyChangedEventHandler(Hierarchy_PropertyChanged);
            this.columnsHierarchy.PropertyChanged -= new PropertyChangedEventHandler(Hierarchy_PropertyChanged);
            this.cellsArea.PropertyChanged -= new PropertyChangedEventHandler(cellsArea_PropertyChanged);

            this.GroupingColumns.CollectionChanged -= new EventHandler(GroupingColumns_CollectionChanged);
            this.Unloaded -= new RoutedEventHandler(DataGrid_Unloaded);

            this.hScrollBar.Style = null;
            this.vScrollBar.Style = null;

            // Each timer is stopped before its field is set to null, so no pending tick fires
            // after disposal.
            refreshTimer.Stop();
            refreshTimer = null;
            this.scrollOnSelectionTimer.Stop();
            this.scrollOnSelectionTimer = null;
            this.deferredScrollTimer.Stop();
            this.deferredScrollTimer = null;

            // Set last: if an earlier step throws, IsDisposed stays false and a later Dispose call
            // runs the whole sequence again.
            IsDisposed = true;
        }

        #endregion

        void storyBoard_Completed(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Re-renders only the item whose selection changed; a null item leaves nothing to redraw.
        /// </summary>
        void DataGrid_HierarchyItemSelectionChanged(object sender, HierarchyItemEventArgs args)
        {
            if (args.HierarchyItem == null)
                return;

            args.HierarchyItem.Render();
        }

        /// <summary>
        /// A cell selection change re-renders both the row item and the column item that meet at
        /// that cell, so both headers redraw with the new selection state; a null cell is skipped.
        /// </summary>
        void DataGrid_CellSelectionChanged(object sender, CellEventArgs args)
        {
             if (args.Cell == null)
                 return;
            
             args.Cell.RowItem.Render();
             args.Cell.ColumnItem.Render();
        }

        /// <summary>
        /// While disabledRect is visible, marking the event handled stops the press from reaching
        /// handlers further along its route; when the rectangle is not visible the event passes
        /// through untouched.
        /// </summary>
        void disabledRect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (disabledRect.Visibility == System.Windows.Visibility.Visible)
            {
                e.Handled = true;
            }
        }

        void disabledRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (disabledRect.Visibility == System.Windows.Visibility.Visible)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same rule for the mouse wheel: wheel input is swallowed only while disabledRect is
        /// visible.
        /// </summary>
        void disabledRect_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (disabledRect.Visibility == System.Windows.Visibility.Visible)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tick of the deferred refresh: it takes the unthrottled path, which stops this timer
        /// first, so each deferral renders exactly once.
        /// </summary>
        void refreshTimer_Tick(object sender, EventArgs e)
        {
            InternalRefresh(false);
        }

        /// <summary>
        /// Gets or sets the brush that is used to render the vertical grid lines.
        /// </summary>
        [Category("Appearance.GridLines")]
        public System.Windows.Media.Brush VerticalGridlinesBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(DataGrid.VerticalGridlinesBrushProperty);
            }
            set
            {
                // The == here compares Brush references: assigning the same instance returns
                // early, but a new brush with an identical color is stored and notified again.
                if (GetValue(DataGrid.VerticalGridlinesBrushProperty) == value)
                    return;

                SetValue(DataGrid.VerticalGridlinesBrushProperty, value);
                OnPropertyChanged("VerticalGridlinesBrush");
            }
        }

        /// <summary>
        /// Gets or sets the brush that is used to render the Horizontal gridlines.
        /// </summary>
        [Category("Appearance.GridLines")]
        public System.Windows.Media.Brush HorizontalGridlinesBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(DataGrid.HorizontalGridlinesBrushProperty);
            }
            set
            {
                if (GetValue(DataGrid.HorizontalGridlinesBrushProperty) == value)
                    return;

                SetValue(DataGrid.HorizontalGridlinesBrushProperty, value);
                OnPropertyChanged("HorizontalGridlinesBrush");
            }
        }

        /// <summary>
        /// Gets or sets the brush that is used to render the selection border.
        /// </summary>
        [Category("Appearance.SelectionBorder")]
        public System.Windows.Media.Brush SelectionBorderBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(DataGrid.SelectionBorderBrushProperty);
            }
            set
            {
                if (GetValue(DataGrid.SelectionBorderBrushProperty) == value)
                    return;

                SetValue(DataGrid.SelectionBorderBrushProperty, value);
                OnPropertyChanged("SelectionBorderBrush");
            }
        }

        [Category("Appearance.DisabledBackground")]
        public System.Windows.Media.Brush DisabledBackgroundBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(DataGrid.DisabledBackgroundBrushProperty);
            }
            set
            {
                // Unlike the other brush setters there is no equality check, so every assignment
                // raises PropertyChanged.
                SetValue(DataGrid.DisabledBackgroundBrushProperty, value);
                OnPropertyChanged("DisabledBackgroundBrush");
            }
        }

        public System.Windows.Media.Brush CellsAreaBackground
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(DataGrid.CellsAreaBackgroundProperty);
            }
            set
            {
                // Only the dependency property is set; no PropertyChanged is raised for this
                // property.
                SetValue(DataGrid.CellsAreaBackgroundProperty, value);
            }
        }

        public bool AutoGenerateColumns
        {
            get
            {
                return (bool)GetValue(DataGrid.AutoGenerateColumnsProperty);
            }
            set
            {
                SetValue(DataGrid.AutoGenerateColumnsProperty, value);
                OnPropertyChanged("AutoGenerateColumns");
            }
        }

        internal System.Windows.Controls.Canvas GridCanvas
        {
            get { return gridCanvas; }
        }

        [Category("Localization")]
        public DataGridLocalizationBase Localization
        {
            get
            {
                // A default DataGridLocalization is created on first read, so the getter never
                // returns null, even after null was assigned.
                if (localization == null)
                    localization = new DataGridLocalization();

                return localization;
            }
            set
            {
                // Reference comparison: only a different instance resets the menu items through
                // UnInitializeMenuItems and notifies listeners.
                if (value != localization)
                {
                    localization = value;
                    this.UnInitializeMenuItems();
                    OnPropertyChanged("Localization");
                }
            }
        }

        void gridCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clips the canvas to its new actual size, so content drawn past its edges is hidden.
            RectangleGeometry clipRect = new RectangleGeometry();
            clipRect.Rect = new Rect(0, 0, gridCanvas.ActualWidth, gridCanvas.ActualHeight);
            gridCanvas.Clip = clipRect;

            // With AutoStretchColumns on, column widths are recomputed for the new width before
            // the scroll bars are synchronized, so the synchronization sees the new widths.
            if (this.ColumnsHierarchy.AutoStretchColumns == true)
            {
                this.ColumnsHierarchy.ResizeColumnsToFitGridWidth(-1);
            }

            SynchronizeScrollBars();
            // The parameterless overload is throttled, so a run of resize events renders at most
            // once per deferral.
            InternalRefresh();
        }

        /// <summary>
        /// Starts suspended the internal rearrange/refreshing on resize/scroll as needed after assigning all custom properties in a batch.
        /// </summary>
        public void BeginUpdate()
        {
            // Only the flag is set here; EndUpdate clears it again and starts no render itself.
            this.isUpdating = true;
        }

        /// <summary>
        /// Ends the suspended the internal rearrange/refreshing on resize/scroll.
        /// </summary>
        public void EndUpdate()
        {
            this.isUpdating = false;
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            // Besides clearing the selection, releases the canvas mouse capture and resets the
            // left-button flag, so the grid no longer treats the button as held.
            InternalClearSelection();
            this.gridCanvas.ReleaseMouseCapture();
            this.isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// Refreshes all data in the grid.
        /// </summary>
        public void Refresh()
        {
            // The public refresh is unthrottled: it renders at once regardless of the time since
            // the last render.
            InternalRefresh(false);
        }
        
        internal void InternalRefresh()
        {
            // The internal parameterless overload defaults to the throttled path.
            InternalRefresh(true);
        }

        /// <summary>
        /// Refreshes selection in the grid.
        /// </summary>
        internal void InternalRefreshSelection()
        {
            // The clip rectangle is the visible viewport in content coordinates: its origin is the
            // scroll offset and its size comes from GetWidth and GetHeight. Scrolled to (200, 40)
            // on a 500 by 300 area, it is (200, 40, 500, 300).
            Rect clipRect = new Rect(this.ScrollOffset.X, this.ScrollOffset.Y, this.GetWidth(), this.GetHeight());
            RenderGridContent(true, true, clipRect);
        }

        internal void InternalRefresh(bool isThrottled)
        {
            // Any pending deferral is cancelled first, so each call either renders now or restarts
            // the 100 ms wait.
            this.refreshTimer.Stop();

            // Throttle example: last render at t = 0; a throttled call at t = 30 ms starts the
            // timer, and the tick near t = 130 ms calls InternalRefresh(false) and renders. A
            // throttled call at t = 80 ms renders at once; an unthrottled call always renders at
            // once.
            if ((DateTime.Now - this.dtLastRefresh).TotalMilliseconds < 50 && isThrottled)
            {
                this.refreshTimer.Start();
                return;
            }

            this.RenderGridContent();

            // The stamp is taken after rendering, so the 50 ms window counts from when the render
            // finished.
            dtLastRefresh = DateTime.Now;
        }

        private void gridToolTip_Disposed(object sender, EventArgs e)
        {
            // Writes the field directly, bypassing ToolTipsEnabled, so no PropertyChanged is
            // raised when tooltips are switched off this way.
            this.enableToolTips = false;
            
        }

        internal HierarchyItemElement MeasureHierarchyItemElement
        {
            get
            {
                return this.measureItem;
            }
        }

        internal GridCellElement MeasureGridCellElement
        {
            get
            {
                return this.measureGridCell;
            }
        }

        #region Properties

        [Category("Behavior")]
        public virtual bool VirtualModeCellDefault
        {
            get
            {
                return this.useVirtualCellsByDefault;
            }
            set
            {
                if (this.useVirtualCellsByDefault == value)
                    return;

                this.useVirtualCellsByDefault = value;
                OnPropertyChanged("UseVirtualCellsByDefault");
            }
        }

        [Category("Appearance")]
        public virtual bool AllowHierarchyItemHighlightOnCellSelection
        {
            get
            {
                return this.allowHierarchyItemHighlightOnCellSelection;
            }
            set
            {
                if (this.allowHierarchyItemHighlightOnCellSelection == value)
                    return;
                this.allowHierarchyItemHighlightOnCellSelection = value;
                OnPropertyChanged("AllowHierarchyItemHighlightOnCellSelection");
            }
        }

        [Category("Appearance")]
        public virtual bool AllowDragDropIndication
        {
            get
            {
                return this.allowDragDropIndication;
            }
            set
            {
                if (this.allowDragDropIndication == value)
                    return;
                this.allowDragDropIndication = value;
                OnPropertyChanged("AllowDragDropIndication");
            }
        }

        /// <summary>
        /// Gets or sets whether the selection border is enabled.
        /// </summary>
        [Category("Appearance.SelectionBorder")]
        public bool SelectionBorderEnabled
        {
            get
            {
                return this.selectionBorderEnabled;
            }
            set
            {
                if (this.selectionBorderEnabled == value)
                    return;

                // Requests a throttled refresh before notifying, so listeners are told of the
                // change while the redraw may still be pending.
                this.selectionBorderEnabled = value;
                InternalRefresh();
                OnPropertyChanged("SelectionBorderEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the width of the selection border, defaults to 2.
        /// </summary>
        [Category("Appearance.SelectionBorder")]
        public int SelectionBorderWidth
        {
            get
            {
                return this.selectionBorderWidth;
            }
            set
            {
                // The early return compares the raw value before clamping: setting 5 while the
                // width is already 2 passes this check, stores 2 again and still notifies and
                // refreshes.
                if (this.selectionBorderWidth == value)
                    return;

                // Clamps into 0..2: -3 stores 0, 5 stores 2, 1 stores 1.
                if (value < 0)
                    this.selectionBorderWidth = 0;
                else if (value > 2)
                    this.selectionBorderWidth = 2;
                else selectionBorderWidth = value;

                OnPropertyChanged("SelectionBorderWidth");
                InternalRefresh();
            }
        }

        /// <summary>
        /// Gets or sets the display mode of the grid lines.
        /// </summary>
        [Category("Appearance.GridLines")]
        public GridLinesDisplayMode GridLinesDisplayMode
        {
            get
            {
                return this.gridLinesDisplayMode;
            }
            set
            {
                if (gridLinesDisplayMode == value)
                    return;

                this.gridLinesDisplayMode = value;
                // Uses the unthrottled Refresh, so the new grid lines render immediately.
                Refresh();
                OnPropertyChanged("GridLinesDisplayMode");
            }
        }

        [Category("Behavior")]
        [Description("Gets or sets whether to automatically set the Row Number as a Text in the Row Headers.")]
        public virtual bool EnableAutoRowNumber
        {
            get { return this.enableAutoRowNumber; }
            set
            {
                // Only stores and notifies; this setter requests no refresh, so a redraw waits for
                // a PropertyChanged listener or a later refresh.
                if (value != this.enableAutoRowNumber)
                {
                    this.enableAutoRowNumber = value;
                    OnPropertyChanged("EnableAutoRowNumber");
                }
            }
        }
        
        [Category("Behavior")]
        public virtual bool AllowCellMerge
        {
            get { return this.allowCellMerge; }
            set
            {
                if (value != this.allowCellMerge)
                {
                    this.allowCellMerge = value;
                    OnPropertyChanged("AllowCellMerge");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the ToolTips are enabled.
        /// </summary>
        [Category("Appearance.ToolTips")]
        public virtual bool ToolTipsEnabled
        {
            get
            {
                return this.enableToolTips;
            }
            set
            {
                if (value != this.enableToolTips)
                {
                    // gridToolTip_Disposed also clears this flag, without raising the notification
                    // below.
                    this.enableToolTips = value;
                    OnPropertyChanged("ToolTipsEnabled");
                }
            }
        }

        [Category("Appearance.ToolTips")]
        public TimeSpan ToolTipShowDelay
        {
            get
            {
                return this.toolTipShowDelay;
            }
            set
            {
                if (this.toolTipShowDelay == value)
                {
                    return;
                }

                this.toolTipShowDelay = value;
                OnPropertyChanged("ToolTipShowDelay");
            }
        }

        [Category("Appearance.ToolTips")]
        public TimeSpan ToolTipDuration
        {
            get
            {
                return this.toolTipDuration;
            }
            set
            {
                if (this.toolTipDuration == value)
                {
                    return;
                }

                this.toolTipDuration = value;
                OnPropertyChanged("ToolTipDuration");
            }
        }

        public System.Windows.Controls.ToolTip ToolTip
        {
            get
            {
                // Read-only: returns the ToolTip instance the grid uses, which callers can change
                // directly.
                return this.gridToolTip;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Fires when the Tooltip is shown
        /// </summary>
        public event ToolTipEventHandler ToolTipShow;

        /// <summary>
        /// Fires when the Tooltip has been Shown
        /// </summary>
        public event ToolTipEventHandler ToolTipShown;

        #endregion
    }
}
