namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls.Primitives;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using RalleLio.Silverlight.Utilities;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// This class derived from button base and represents a column header for DataGrid
    /// </summary>
    public class DataGridGroupsHeaderItem : System.Windows.Controls.Button
    {
        /// <summary>
        /// String representing the 'Selected' state of the control.
        /// </summary>
        internal const string GroupSelect = "SelectStates";
        /// <summary>
        /// String representing the 'Selected' state of the control.
        /// </summary>
        internal const string StateSelected = "Selected";
        /// <summary>
        /// String representing the 'Unselected' state of the control.
        /// </summary>
        internal const string StateUnselected = "Unselected";
        /// <summary>
        /// Identifies the ItemContentPresenter template part name.
        /// </summary>
        internal const string ItemContentPresenterName = "ItemContentPresenter";

        /// <summary>
        /// Identifies the LayoutRoot template part name.
        /// </summary>
        internal const string LayoutRootName = "LayoutRoot";

        /// <summary>
        /// Identifies the InnerLayoutRoot template part name.
        /// </summary>
        internal const string InnerLayoutRootName = "InnerLayoutRoot";

        /// <summary>
        /// Identifies the LayoutStackPanel template part name.
        /// </summary>
        internal const string LayoutStackPanelName = "LayoutStackPanel";

        /// <summary>
        /// Identifies the CloseButton template part name
        /// </summary>
        internal const string CloseButtonName = "CloseButton";

        /// <summary>
        /// The template part fields here are filled in by OnApplyTemplate and stay null when the
        /// template lacks the named element.
        /// </summary>
        internal ToggleButton filterButton;

        /// <summary>
        /// Identifies the headerPresenter template part name.
        /// </summary>
        internal const string HeaderPresenterName = "headerPresenter";

        internal Grid line;
        internal const string LineName = "Line";

        /// <summary>
        /// HeaderPresenter template part.
        /// </summary>
        internal ContentPresenter headerPresenter;
        internal const string AscElementName = "AscElement";
        internal const string DescElementName = "DescElement";
        internal const string FilterButtonName = "FilterButton";

        /// <summary>
        /// LayoutRootName template part.
        /// </summary>
        internal Grid LayoutRoot;
        /// <summary>
        /// InnerLayoutRootName template part.
        /// </summary>
        internal Grid InnerLayoutRoot;
        /// <summary>
        /// LayoutStackPanel template part.
        /// </summary>
        internal StackPanel layoutStackPanel;
        /// <summary>
        /// CloseButton template part
        /// </summary>
        internal Button closeButton;
        /// <summary>
        /// Null until a template with a Button named "CloseButton" is applied.
        /// </summary>
        public Button CloseButton
        {
            get
            {
                return this.closeButton;
            }
        }
        internal Path ascElement, descElement;

        /// <summary>
        /// Gets or sets the visibility of the Filter button of the DataGridGroupsHeaderItem
        /// </summary>
        public static DependencyProperty FilterButtonVisibilityProperty =
            DependencyProperty.Register(
                "FilterButtonVisibility",
                typeof(Visibility),
                typeof(DataGridGroupsHeaderItem), null);

        /// <summary>
        /// Written by ChangeVisualState on hover. While the item is in a groups header with an
        /// associated item, a value set from outside is overwritten on the next state change.
        /// </summary>
        public Visibility FilterButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(FilterButtonVisibilityProperty);
            }
            set
            {
                SetValue(FilterButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the associated column.
        /// </summary>
        public BoundField Column
        {
            get;
            internal set;
        }

        public DataGridGroupsHeaderItem()
        {
            // The default key is set first, so the item still gets its theme style if the resource
            // below cannot be loaded.
            this.DefaultStyleKey = typeof(DataGridGroupsHeaderItem);

            // Any failure loading the dictionary is swallowed, and the item keeps its default
            // style.
            try
            {
                ResourceDictionary resources = new ResourceDictionary();
                resources.Source = new Uri("/RalleLio.Silverlight.DataGrid;component/Themes/DataGridGroupingHeader.xaml", UriKind.Relative);
                // A missing key or a non-Style entry leaves Style untouched. An explicitly set
                // Style outranks the default style, and a Style set later by the user replaces
                // this one.
                Style projStyle = resources["DataGridGroupsHeaderItem"] as Style;
                if (projStyle != null)
                {
                    this.Style = projStyle;
                }
            }
            catch (Exception) { }
        }

        #region ARROW BRUSH

        /// <summary>
        /// Represents the ArrowBrush Dependency Property
        /// </summary>
        public static readonly DependencyProperty ArrowBrushProperty =
            DependencyProperty.Register(
                "ArrowBrush",
                typeof(Brush),
                typeof(DataGridGroupsHeaderItem),
                new PropertyMetadata(null, new PropertyChangedCallback(ArrowBrushPropertyChanged)));

        /// <summary>
        /// Raised when the ArrowBrush property has changed.
        /// </summary>
        /// <param name="d">The dependency object on which the property is changed.</param>
        /// <param name="e">The event arguments.</param>
        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Gets or sets the ArrowBrush Property. This brush is applied for the arrow ui
        /// </summary>
        [Category("Appearance")]
        public Brush ArrowBrush
        {
            get { return (Brush)GetValue(ArrowBrushProperty); }
            set { SetValue(ArrowBrushProperty, value); }
        }

        #endregion

        #region CLOSE BUTTON STYLE

        /// <summary>
        /// Represents the CloseButtonStyle Dependency Property
        /// </summary>
        public static readonly DependencyProperty CloseButtonStyleProperty =
            DependencyProperty.Register(
                "CloseButtonStyle",
                typeof(Style),
                typeof(DataGridGroupsHeaderItem),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the CloseButtonStyle Property.
        /// </summary>
        [Browsable(false)]
        public Style CloseButtonStyle
        {
            get { return GetValue(CloseButtonStyleProperty) as Style; }
            set { SetValue(CloseButtonStyleProperty, value); }
        }

        #endregion
        public event EventHandler FilterButtonClicked;
        protected virtual void OnFilterButtonClicked(EventArgs args)
        {
            // Outside a groups header nothing is opened, but FilterButtonClicked is still raised.
            // Inside one, the grid's filter form opens before the event fires. The args parameter
            // is not forwarded.
            if (this.DataGridGroupsHeader != null)
            {
                HierarchyItem headerItem = this.DataGridGroupsHeader.GetAssociatedItem(this);
                if (headerItem != null)
                    headerItem.GridControl.ShowFilterForm(headerItem);
            }

            if (FilterButtonClicked != null)
            {
                FilterButtonClicked(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// MeasureOverride.
        /// </summary>
        /// <param name="availableSize">Available size.</param>
        /// <returns>New size</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Measuring is left to the base; the filter-button adjustment happens only in
            // ArrangeOverride.
            Size result = base.MeasureOverride(availableSize);
            return result;
        }

        /// <summary>
        /// ArrangeOverride.
        /// </summary>
        /// <param name="finalSize">Final size.</param>
        /// <returns>New size.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size result = base.ArrangeOverride(finalSize);

            // Runs only when the header, close and filter parts all exist; otherwise the base
            // arrangement stands.
            if (this.headerPresenter != null && this.closeButton != null && this.filterButton != null)
            {
                //calculate the total width of the item with respect to the widths of the children
                double desiredWidth = this.Padding.Left + this.Padding.Right
                                    + this.headerPresenter.DesiredSize.Width
                                    + this.closeButton.DesiredSize.Width;
                Size outerDesiredSize = new Size(desiredWidth, result.Height);

                //if the filter button is visible, leave room for it next to the header content
                if (this.filterButton.Visibility == Visibility.Visible)
                {
                    // Re-arranges the header content at the origin, narrowed by the filter
                    // button's width. Example: a header desired width of 120 and a filter button
                    // of 20 give a 100-wide slot, leaving room beside it.
                    headerPresenter.Arrange(new Rect(0, 0, Math.Max(0, this.headerPresenter.DesiredSize.Width - this.filterButton.DesiredSize.Width), result.Height));
                }
            }

            return result;
        }

        private void filterButtonElement_Click(object sender, RoutedEventArgs e)
        {
            OnFilterButtonClicked(e);
        }

        #region -- APPLY TEMPLATE --
        /// <summary>
        /// OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            this.headerPresenter = this.GetTemplateChild(HeaderPresenterName) as ContentPresenter;
            this.LayoutRoot = this.GetTemplateChild(LayoutRootName) as Grid;
            this.layoutStackPanel = this.GetTemplateChild(LayoutStackPanelName) as StackPanel;
            this.closeButton = this.GetTemplateChild(CloseButtonName) as Button;

            this.line = this.GetTemplateChild(LineName) as Grid;

            this.ascElement = this.GetTemplateChild(AscElementName) as Path;
            this.descElement = this.GetTemplateChild(DescElementName) as Path;

            this.filterButton = this.GetTemplateChild(FilterButtonName) as ToggleButton;

            this.InnerLayoutRoot = this.GetTemplateChild(InnerLayoutRootName) as Grid;

            // Click handlers are attached only to parts that exist in the template.
            if (this.filterButton != null)
            {
                this.filterButton.Click += new RoutedEventHandler(filterButtonElement_Click);
            }

            // Line visibility is refreshed once the item is loaded, provided its groups header can
            // be resolved.
            this.Loaded += (sender, args) =>
            {
                if (this.DataGridGroupsHeader != null)
                {
                    this.DataGridGroupsHeader.UpdateLinesVisibility();
                }
            };

            //close button part
            if (this.closeButton != null)
            {
                //ButtonBase.Click event handler
                this.closeButton.Click += new RoutedEventHandler(closeButton_Click);
            }

            // Resets CloseButtonAction to Close on every template application, replacing any
            // action assigned before. Assign a custom action after the template is applied.
            this.closeButtonAction = new Action(this.Close);

            //update visual state
            this.UpdateVisualState(false);
        }

        /// <summary>
        /// The action runs before CloseButtonClick is raised, so with the default action the item
        /// has already been removed from the header when listeners run. CloseButtonAction must not
        /// be null here, because it is invoked without a check.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            //invoke the action
            this.CloseButtonAction();

            //raise CloseButtonClick event
            this.OnCloseButtonClick();
        }

        #endregion

        #region -- PROPERTIES --

        /// <summary>
        /// Gets the parent groups header.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [Description("Gets the parent TabControl.")]
        public DataGridGroupsHeader DataGridGroupsHeader
        {
            // An explicitly assigned header wins. Otherwise ParentItemsControl is used when it is
            // a DataGridGroupsHeader, and null is returned in any other case.
            get
            {
                if (this.header != null)
                {
                    return this.header;
                }

                DataGridGroupsHeaderItem item = this;
                DataGridGroupsHeader gridControl = item.ParentItemsControl as DataGridGroupsHeader;
                if (gridControl != null)
                {
                    return gridControl;
                }
                return null;
            }
            internal set
            {
                this.header = value;
            }
        }

        internal ItemsControl ParentItemsControl
        {
            get
            {
                return this.parentItemsControl;
            }
            set
            {
                // Assigning the same control again does nothing.
                if (this.parentItemsControl == value)
                    return;

                this.parentItemsControl = value;
            }
        }

        private DataGridGroupsHeader header;
        private ItemsControl parentItemsControl = null;
        private Action closeButtonAction;

        /// <summary>
        /// Represents the OnCloseButtonVisibilityPropertyChanged method
        /// </summary>
        /// <param name="d">The dependency object fired the event.</param>
        /// <param name="e">The event arguments coing with the event.</param>
        private static void OnCloseButtonVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //get the control that fired the event
            DataGridGroupsHeaderItem tabItem = (DataGridGroupsHeaderItem)d;
        }

        /// <summary>
        /// Represents the CloseButtonVisibilityProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register(
            "CloseButtonVisibility",
            typeof(Visibility),
            typeof(DataGridGroupsHeaderItem),
            new PropertyMetadata(Visibility.Visible, OnCloseButtonVisibilityPropertyChanged));

        /// <summary>
        /// Gets or sets the close button visibility.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the close button visibility.")]
        public Visibility CloseButtonVisibility
        {
            get { return (Visibility)this.GetValue(CloseButtonVisibilityProperty); }
            set { this.SetValue(CloseButtonVisibilityProperty, value); }
        }
        /// <summary>
        /// Removes the item from the groups header and its column from the grouping columns.
        /// </summary>
        public void Close()
        {

            // Precondition: DataGridGroupsHeader must resolve to a header here. The item leaves
            // the header even when no DataGrid is attached; its column is ungrouped only if one is
            // attached.
            this.DataGridGroupsHeader.Items.Remove(this);
            if (this.DataGridGroupsHeader.DataGrid != null)
            {
                this.DataGridGroupsHeader.DataGrid.GroupingColumns.Remove(this.Column);
            }
        }
        /// <summary>
        /// Gets or sets the action that is executed on close button click.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        public Action CloseButtonAction
        {
            get { return this.closeButtonAction; }
            set { this.closeButtonAction = value; }
        }

        #endregion

        #region -- EVENTS --

        /// <summary>
        /// Events fired when Close button has been clicked.
        /// </summary>
        [Category("Action")]
        public event EventHandler CloseButtonClick;
        /// <summary>
        /// Fires the CloseButtonClick event
        /// </summary>
        protected virtual void OnCloseButtonClick()
        {
            if (CloseButtonClick != null)
            {
                CloseButtonClick(this, EventArgs.Empty);
            }
        }

        #endregion

        #region VISUAL STATE
        /// <summary>
        /// Raises the MouseLeave event
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // The base runs first so IsMouseOver is already updated when states are recomputed.
            base.OnMouseLeave(e);
            UpdateVisualState(true);
        }

        /// <summary>
        /// Raises the MouseLeftButtonUp event 
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ChangeVisualState(true);
        }

        /// <summary>
        /// Raises the MouseLeftButtonDown event
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The base call updates IsPressed before ChangeVisualState reads it.
            base.OnMouseLeftButtonDown(e);
            ChangeVisualState(true);
        }

        /// <summary>
        /// Raises the OnMouseEnter event
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateVisualState(true);
        }

        /// <summary>
        /// Updates visual states.
        /// </summary>
        /// <param name="useTransitions">States whether to apply transitions.</param>
        internal void ChangeVisualState(bool useTransitions)
        {
            // Order: the state-changed event fires first, then Disabled. Inside a groups header
            // only the filter button visibility is decided, and Pressed, MouseOver and Normal are
            // skipped. ShowButton/HideButton and Focused still apply.
            bool isEnabled = this.IsEnabled;
            //fire the DataGridGroupsHeaderItemStateChanged event
            OnDataGridGroupsHeaderItemStateChanged();

            //disabled state
            if (!isEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }

            //if the item is in a groups header
            if(this.DataGridGroupsHeader != null)
            {
                HierarchyItem headerItem = this.DataGridGroupsHeader.GetAssociatedItem(this); //get the associated item
                // With no associated item, the filter button visibility is left as it is.
                if (headerItem != null)
                {
                    if (this.IsMouseOver)
                    {
                        // The filter button shows only while hovering, and only for a column that
                        // allows filtering.
                        if (headerItem.BoundField.AllowFiltering)
                        {
                            this.FilterButtonVisibility = Visibility.Visible;

                            // Showing the button changes the size the item needs, so measure is
                            // invalidated; hiding it only needs a new arrangement. Both are
                            // skipped inside a design tool.
                            if (!DesignerProperties.IsInDesignTool)
                                this.InvalidateMeasure();
                        }
                        else
                        {
                            this.FilterButtonVisibility = Visibility.Collapsed;

                            if (!DesignerProperties.IsInDesignTool)
                                this.InvalidateArrange();
                        }

                    }
                    else
                    {
                        this.FilterButtonVisibility = Visibility.Collapsed;
                        if (!DesignerProperties.IsInDesignTool)
                            this.InvalidateArrange();
                    }
                        

                }
            }

            else if (this.IsPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
            }
            else if (this.IsMouseOver)//if is mouse over
            {

                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }

            //visibility of the controls states
            if (this.IsMouseOver || this.IsPressed)
            {
                // The buttons show while the pointer is over the item or while it is pressed.
                VisualStateManager.GoToState(this, "ShowButton", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "HideButton", useTransitions);
            }
            // Focused also requires the item to be enabled.
            if (this.IsFocused && isEnabled)
            {
                VisualStateManager.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "UnFocused", useTransitions);
            }
        }

        /// <summary>
        /// Event raised when the DataGridGroupsHeaderItem visual state has changed.
        /// </summary>
        [Category("Action")]
        public event EventHandler DataGridGroupsHeaderItemStateChanged;
        /// <summary>
        /// Fires the DataGridGroupsHeaderItemStateChanged event
        /// </summary>
        protected virtual void OnDataGridGroupsHeaderItemStateChanged()
        {
            if (DataGridGroupsHeaderItemStateChanged != null)
            {
                DataGridGroupsHeaderItemStateChanged(this, EventArgs.Empty);
            }
        }
        private void UpdateVisualState(bool useTransitions)
        {
            ChangeVisualState(useTransitions);
        }

        #endregion

        #region LICENSED
        /// <summary>
        /// Override: OnClick
        /// </summary>
        protected override void OnClick()
        {
            // The Licensing.LICheck call runs on every click outside design tools, before
            // base.OnClick raises Click.
            if (!DesignerProperties.IsInDesignTool)
                Licensing.LICheck(this);
            base.OnClick();

        }

        #endregion
    }
}
