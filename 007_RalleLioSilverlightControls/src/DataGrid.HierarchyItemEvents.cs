namespace RalleLio.Silverlight.Controls
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Browser;
    using System.Windows.Markup;

    #endregion
    #region Imports

    using RalleLio.Utilities;

    #endregion

    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs when mouse button is doubleclicked on hierarchy item
        /// </summary>
        public event HierarchyItemMouseButtonEventHandler HierarchyItemMouseDoubleClick
        {
            // Each public event stores its handlers in a private delegate field. The matching
            // On... method below raises that field.
            add { this.ba += value; }
            remove { this.ba -= value; }
        }

        /// <summary>
        /// Occurs when mouse is moving over hierarchy item
        /// </summary>
        public event HierarchyItemEventHandler HierarchyItemMouseMove
        {
            add { this.bb += value; }
            remove { this.bb -= value; }
        }

        /// <summary>
        /// Occurs when hierarchy item is succesfully collapsed
        /// </summary>
        public event HierarchyItemEventHandler HierarchyItemCollapsed
        {
            add { this.bc += value; }
            remove { this.bc -= value; }
        }

        /// <summary>
        /// Occurs when hierarchy item is being expanded
        /// </summary>
        public event HierarchyItemCancelEventHandler HierarchyItemExpanding
        {
            add { this.bd += value; }
            remove { this.bd -= value; }
        }

        /// <summary>
        /// Occurs when hierarchy item is being collapsed
        /// </summary>
        public event HierarchyItemCancelEventHandler HierarchyItemCollapsing
        {
            add { this.be += value; }
            remove { this.be -= value; }
        }

        /// <summary>
        /// Occurs when drag action is successfully started
        /// </summary>
        public event HierarchyItemDragEventHandler HierarchyItemDragStarted
        {
            add { this.bg += value; }
            remove { this.bg -= value; }
        }

        /// <summary>
        /// Occurs when drag action is finished
        /// </summary>
        public event HierarchyItemDragEventHandler HierarchyItemDragEnded
        {
            add { this.bh += value; }
            remove { this.bh -= value; }
        }

        /// <summary>
        /// Occurs when drag action is starting
        /// </summary>
        public event HierarchyItemDragCancelEventHandler HierarchyItemDragStarting
        {
            add { this.bi += value; }
            remove { this.bi -= value; }
        }

        /// <summary>
        /// Occurs before drag action is finished 
        /// </summary>
        public event HierarchyItemDragCancelEventHandler HierarchyItemDragEnding
        {
            add { this.bj += value; }
            remove { this.bj -= value; }
        }

        /// <summary>
        /// Occurs when hierarchy item is selected
        /// </summary>
        public event HierarchyItemEventHandler HierarchyItemSelectionChanged
        {
            add { this.bk += value; }
            remove { this.bk -= value; }
        }

        /// <summary>
        /// Reports when a property value on a HierarchyItem changes
        /// </summary>
        public event PropertyChangedEventHandler HierarchyItemPropertyChanged
        {
            add { this.bl += value; }
            remove { this.bl -= value; }
        }

        #endregion

        #region Event handlers

        #region HierarchyItemEventHandler

        /// <summary>
        /// Raises the mouse move event of a hierarchy item
        /// </summary>
        /// <param name="args">Arguments : Hierarchy Item</param>
        protected internal virtual void OnHierarchyItemMouseMove(HierarchyItemEventArgs args)
        {
            // The null check means nothing is raised while no handler is attached.
            if (this.bb != null)
            {
                this.bb(this, args);
            }
        }

        #endregion

        #region HierarchyItemDragEventHandler

        /// <summary>
        /// Occurs when drag action is succesfully finished
        /// </summary>
        /// <param name="args">Arguments: Drag Hierarchy Item , Target Hierarchy Item</param>
        protected internal virtual void OnHierarchyItemDragEnded(
            HierarchyItemDragEventArgs args)
        {
            if (this.bh != null)
            {
                this.bh(this, args);
            }
        }

        /// <summary>
        /// Occurs when drag action is successfully started
        /// </summary>
        /// <param name="args">Arguments: Drag Hierarchy Item , Target Hierarchy Item</param>
        protected internal virtual void OnHierarchyItemDragStarted(
            HierarchyItemDragEventArgs args)
        {
            if (this.bg != null)
            {
                this.bg(this, args);
            }
        }

        #endregion

        #region HierarchyItemDragCancelEventHandler

        /// <summary>
        /// Occurs when drag action is started
        /// </summary>
        /// <param name="args">Arguments : Cancel , Drag Hierarchy Item and Target Hierarchy Item</param>
        protected internal virtual void OnHierarchyItemDragStarting(
            HierarchyItemDragCancelEventArgs args)
        {
            // The caller keeps the args object. It can read Cancel after this returns to decide
            // whether to start the drag.
            if (this.bi != null)
            {
                this.bi(this, args);
            }
        }
        
        /// <summary>
        /// Occurs when drag action is finished
        /// </summary>
        /// <param name="args">Arguments : Cancel , Drag Hierarchy Item and Target Hierarchy Item</param>
        protected internal virtual void OnHierarchyItemDragEnding(
            HierarchyItemDragCancelEventArgs args)
        {
            // As with DragStarting, the caller reads Cancel on the same args after all handlers
            // have run.
            if (this.bj != null)
            {
                this.bj(this, args);
            }
        }

        #endregion

        #region HierarchyItemCancelEventHandler

        /// <summary>
        /// Raises the expanding event of the hierarchy item
        /// </summary>
        /// <param name="item">HierarchyItem that will be expanded</param>
        /// <returns>False if the expanding was cancelled; otherwise true</returns>
        protected internal virtual Boolean OnHierarchyItemExpanding(HierarchyItem item)
        {
            // With no handler attached, this returns true, so the item expands.
            if (this.bd != null)
            {
                // All handlers share one args object. Cancel is read only after every handler has
                // run, so a later handler can clear a Cancel set by an earlier one.
                HierarchyItemCancelEventArgs cea = new HierarchyItemCancelEventArgs(item);
                this.bd(this, cea);
                if (cea.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Raises the collapsing event of the hierarchy item
        /// </summary>
        /// <param name="item">HierarchyItem that will be collapsed</param>
        /// <returns>False if the collapsing was cancelled; otherwise true</returns>
        protected internal virtual Boolean OnHierarchyItemCollapsing(HierarchyItem item)
        {
            // With no handler attached, this returns true, so the item collapses.
            if (this.be != null)
            {
                HierarchyItemCancelEventArgs cea = new HierarchyItemCancelEventArgs(item);
                // Cancel is checked only after the whole invocation list has run. The last value
                // written to it decides the result.
                this.be(this, cea);
                if (cea.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region HierarchyItemEventArgs

        /// <summary>
        /// Raises the hierarchy expanded event
        /// </summary>
        /// <param name="item">Expanded HierarchyItem.</param>
        protected internal virtual void OnHierarchyItemExpanded(HierarchyItem item)
        {
            // The grid refreshes after the handlers, whether or not any are attached. Handlers
            // therefore run before the layout reflects the expansion.
            if (this.aw != null)
            {
                HierarchyItemEventArgs args = new HierarchyItemEventArgs(item);
                this.aw(this, args);
            }
            this.InternalRefresh();
        }

        /// <summary>
        /// Raises the hierarchy collapsed event
        /// </summary>
        /// <param name="item">Collapsed HierarchyItem.</param>
        protected internal virtual void OnHierarchyItemCollapsed(HierarchyItem item)
        {
            // The handlers run first and the refresh follows, so handlers see the layout from
            // before the collapse.
            if (this.bc != null)
            {
                HierarchyItemEventArgs args = new HierarchyItemEventArgs(item);
                this.bc(this, args);
            }
            this.InternalRefresh();
        }

        /// <summary>
        /// Raises the selection changed event
        /// </summary>
        /// <param name="item">Selected Hierarchy Item</param>
        protected internal virtual void OnHierarchyItemSelectionChanged(HierarchyItem item)
        {
            if (this.bk != null)
            {
                this.bk(this, new HierarchyItemEventArgs(item));
            }
        }

        #endregion

        #region HierarchyItemMouseButtonEventHandler

        /// <summary>
        /// Triggers when mouse button is pressed down on hierarchy item
        /// </summary>
        /// <param name="hierarchyItem">Hierarchy item</param>
        /// <param name="e">The mouse button event data associated with the event.</param>
        /// <param name="changedButton">Value that specifies the mouse button that changes to the pressed or released state, or none if there are no changes in state.</param>
        protected virtual void OnHierarchyItemMouseDown(HierarchyItem hierarchyItem,
            MouseButtonEventArgs e, MouseButton changedButton)
        {
            if (this.ay != null)
            {
                this.ay(this,
                    new HierarchyItemMouseButtonEventArgs(hierarchyItem, e, changedButton));
            }
        }

        /// <summary>
        /// Triggers when mouse button is released over hierarchy item
        /// </summary>
        /// <param name="hierarchyItem">Hierarchy item</param>
        /// <param name="e">he mouse button event data associated with the event.</param>
        /// <param name="changedButton">Value that specifies the mouse button that changes to the pressed or released state, or none if there are no changes in state.</param>
        protected virtual void OnHierarchyItemMouseUp(HierarchyItem hierarchyItem,
            MouseButtonEventArgs e, MouseButton changedButton)
        {
            if (this.az != null)
            {
                this.az(this,
                    new HierarchyItemMouseButtonEventArgs(hierarchyItem, e, changedButton));
            }
        }

        /// <summary>
        /// Triggers when mouse button is pressed and released over hierarchy item
        /// </summary>
        /// <param name="hierarchyItem">Hierarchy item</param>
        /// <param name="e">The mouse button event data associated with the event.</param>
        /// <param name="changedButton">Value that specifies the mouse button that
        /// changes to the pressed or released state, or none if there are no changes in state.</param>
        protected virtual void OnHierarchyItemMouseClick(HierarchyItem hierarchyItem,
            MouseButtonEventArgs e, MouseButton changedButton)
        {

            if (this.ax != null)
            {
                this.ax(this,
                    new HierarchyItemMouseButtonEventArgs(hierarchyItem, e, changedButton));
            }
        }


        /// <summary>
        /// Triggers when mouse button is doubleclicked on hierarchy item
        /// </summary>
        /// <param name="hierarchyItem">Hierarchy item</param>
        /// <param name="e">The mouse button event data associated with the event.</param>
        /// <param name="changedButton">Value that specifies the mouse button that
        /// changes to the pressed or released state, or none if there are no changes in state.</param>
        protected virtual void OnHierarchyItemMouseDoubleClick(HierarchyItem hierarchyItem,
            MouseButtonEventArgs e, MouseButton changedButton)
        {
            if (this.ba != null)
            {
                this.ba(this, new HierarchyItemMouseButtonEventArgs(hierarchyItem, e, changedButton));
            }
        }

        #endregion

        #region PropertyChangedEventHandler

        /// <summary>
        /// HierarchyItem property has changed
        /// </summary>
        /// <param name="sender">Hierarchy item</param>
        /// <param name="propertyName">Changed property name</param>
        protected internal virtual void OnHierarchyItemPropertyChanged(HierarchyItem sender, string propertyName)
        {
            if (this.bl != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                // The hierarchy item is passed as the sender, not the grid, so handlers can tell
                // which item changed.
                this.bl(sender, args);
            }
        }

        #endregion

        #endregion

        #region InitializeComponents()

        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/RalleLio.Silverlight.DataGrid;component/dataGrid.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.gridCanvas = ((System.Windows.Controls.Canvas)(this.FindName("gridCanvas")));
            this.dragElement = ((HierarchyItemElement)(this.FindName("dragElement")));
            this.dragIndicator = ((System.Windows.Shapes.Rectangle)(this.FindName("dragIndicator")));
            this.ResizeLine = ((System.Windows.Shapes.Line)(this.FindName("ResizeLine")));
            this.gridToolTip = ((System.Windows.Controls.ToolTip)(this.FindName("gridToolTip")));
            this.resizeTooltip = ((System.Windows.Controls.ToolTip)(this.FindName("resizeTooltip")));
            this.vScrollBar = ((System.Windows.Controls.Primitives.ScrollBar)(this.FindName("vScrollBar")));
            this.hScrollBar = ((System.Windows.Controls.Primitives.ScrollBar)(this.FindName("hScrollBar")));
            this.measureItem = ((HierarchyItemElement)(this.FindName("measureItem")));
            this.measureGridCell = ((GridCellElement)(this.FindName("measureGridCell")));
            this.contextMenu = ((ContextMenu)(this.FindName("contextMenu")));
            this.filteringWindow = ((Window)(this.FindName("filteringWindow")));
            this.textBlockFilterBy = ((System.Windows.Controls.TextBlock)(this.FindName("textBlockFilterBy")));
            this.buttonCustomFilter = ((ToggleButton)(this.FindName("buttonCustomFilter")));
            this.simpleFilter = ((System.Windows.Controls.StackPanel)(this.FindName("simpleFilter")));
            this.filterCheckedListBox = ((CheckedListBox)(this.FindName("filterCheckedListBox")));
            this.customFilter = ((System.Windows.Controls.StackPanel)(this.FindName("customFilter")));
            this.comboBoxFilters1 = ((ComboBox)(this.FindName("comboBoxFilters1")));
            this.textBoxValue1 = ((TextBox)(this.FindName("textBoxValue1")));
            this.dateTimeEditorValue1 = ((DateTimeEditor)(this.FindName("dateTimeEditorValue1")));
            this.radioButtonFilterAND = ((RadioButton)(this.FindName("radioButtonFilterAND")));
            this.radioButtonFilterOR = ((RadioButton)(this.FindName("radioButtonFilterOR")));
            this.comboBoxFilters2 = ((ComboBox)(this.FindName("comboBoxFilters2")));
            this.textBoxValue2 = ((TextBox)(this.FindName("textBoxValue2")));
            this.dateTimeEditorValue2 = ((DateTimeEditor)(this.FindName("dateTimeEditorValue2")));
            this.btnFilterWindowOk = ((Button)(this.FindName("btnFilterWindowOk")));
            this.btnFilterWindowCancel = ((Button)(this.FindName("btnFilterWindowCancel")));
            this.leftBorder = ((System.Windows.Shapes.Line)(this.FindName("leftBorder")));
            this.rightBorder = ((System.Windows.Shapes.Line)(this.FindName("rightBorder")));
            this.topBorder = ((System.Windows.Shapes.Line)(this.FindName("topBorder")));
            this.bottomBorder = ((System.Windows.Shapes.Line)(this.FindName("bottomBorder")));
            this.disabledRect = ((System.Windows.Shapes.Rectangle)(this.FindName("disabledRect")));
        }

        #endregion

        private static void OnHorizontalScrollPositionChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // d is expected to be a DataGrid; the code does not check for anything else.
            DataGrid dg = d as DataGrid;
            var change = dg.ScrollOffset;
            // The comparison uses the integer part of the position. For example, going from 12.2
            // to 12.9 casts to 12 both times, so ScrollOffset is not reassigned. Going to 13.1
            // moves it to 13.
            if (change.X == (int)dg.HorizontalScroll)
            {
                return;
            }
            // Only X changes here; the current Y is kept. The cast truncates toward zero.
            dg.ScrollOffset = new Point((int)dg.HorizontalScroll, dg.ScrollOffset.Y);
        }

        private static void OnVerticalScrollPositionChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            DataGrid dg = d as DataGrid;
            var change = dg.ScrollOffset;
            // Same rule as horizontal: only a change in the integer part of VerticalScroll updates
            // ScrollOffset.Y.
            if (change.Y == (int)dg.VerticalScroll)
            {
                return;
            }
            // The current X is kept, so a vertical scroll never moves the horizontal offset.
            dg.ScrollOffset = new Point(dg.ScrollOffset.X, (int)dg.VerticalScroll);
        }


        /// <summary>
        /// Gets or sets the horizontal scroll position
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double HorizontalScroll
        {
            get
            {
                // The property is read back through an unboxing cast, so its stored value must be
                // a double.
                return (double)this.GetValue(DataGrid.HorizontalScrollPositionProperty);
            }
            set
            {
                this.SetValue(DataGrid.HorizontalScrollPositionProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets the vertical scroll position
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double VerticalScroll
        {
            get
            {
                return (double)this.GetValue(DataGrid.VerticalScrollPositionProperty);
            }
            set
            {
                this.SetValue(DataGrid.VerticalScrollPositionProperty, value);
            }
        }


        [Category("Scrolling"), Description("Determines whether the Horizontal and Vertical ScrollBars will be displayed.")]
        public bool ScrollBarsEnabled
        {
            get { return scrollBarsEnabled; }
            set
            {
                // Setting the same value returns early, so PropertyChanged fires only on a real
                // change.
                if (value == scrollBarsEnabled)
                    return;
                scrollBarsEnabled = value;
                this.OnPropertyChanged("ScrollBarsEnabled");
            }
        }

        #region Scrollbar Styles

        /// <summary>
        /// Both scroll bar style properties share this callback.
        /// </summary>
        private static void OnScrollBarStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dg = d as DataGrid;
            Style value = e.NewValue as Style;
            // A null new style is ignored, so clearing either property leaves both bars as they
            // are.
            if (value != null && dg != null)
            {
                // Both bars are restyled from their properties whenever either property changes.
                // The bar whose property did not change takes whatever that property currently
                // holds.
                dg.vScrollBar.Style = dg.VerticalScrollBarStyle;
                dg.hScrollBar.Style = dg.HorizontalScrollBarStyle;
            }
        }   

        /// <summary>
        /// Gets or sets the Style of the Vertical ScrollBar control.
        /// </summary>
        [Description("Gets or sets the Style of the Vertical ScrollBar control."), Category("Appearance.ScrollBars")]
        public Style VerticalScrollBarStyle
        {
            get { return (Style)GetValue(VerticalScrollBarStyleProperty); }
            // PropertyChanged is raised on every set through this setter, even when the value is
            // unchanged. A value set directly through SetValue, such as from XAML, does not pass
            // through here.
            set
            {
                this.SetValue(VerticalScrollBarStyleProperty, value);
                this.OnPropertyChanged("VerticalScrollBarStyle");
            }
        }

        /// <summary>
        /// Gets or sets the Style of the Horizontal ScrollBar control.
        /// </summary>
        [Description("Gets or sets the Style of the Horizontal ScrollBar control."), Category("Appearance.ScrollBars")]
        public Style HorizontalScrollBarStyle
        {
            get { return (Style)GetValue(HorizontalScrollBarStyleProperty); }
            // As with the vertical style, this raises PropertyChanged on every set through the
            // wrapper. The scroll bar itself is restyled by the dependency property callback.
            set
            {
                this.SetValue(HorizontalScrollBarStyleProperty, value);
                this.OnPropertyChanged("HorizontalScrollBarStyle");
            }
        }

        #endregion
    }
}
