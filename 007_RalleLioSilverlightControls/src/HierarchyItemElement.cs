using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item element used to render the hierarchy items
    /// </summary>
	[TemplatePart(Name = "Content", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "ExpandButton", Type = typeof(ToggleButton))]
	[TemplatePart(Name = "SortButton", Type = typeof(ToggleButton))]
	[TemplatePart(Name = "FilterButton", Type = typeof(ToggleButton))]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Hover")]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "ExpandStates", Name = "Expanded")]
    [TemplateVisualState(GroupName = "ExpandStates", Name = "Collapsed")]
    [TemplateVisualState(GroupName = "ViewStates", Name = "SelectedHover")]
    public class HierarchyItemElement : ContentControl
    {
        /// <summary>
        /// Represents the content element used for layout
        /// </summary>
        private FrameworkElement contentElement;

        /// <summary>
        /// Represents the expand button used for layout
        /// </summary>
        private ToggleButton expandButtonElement;

        /// <summary>
        /// Represents the sort button used for layout
        /// </summary>
        private ToggleButton sortButtonElement;

        /// <summary>
        /// Represents the filter button used for layout
        /// </summary>
        private ToggleButton filterButtonElement;

        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> dependency property
        /// </summary>
        public static DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="IsHover"/> dependency property
        /// </summary>
		public static DependencyProperty IsHoverProperty = DependencyProperty.Register("IsHover", typeof(bool), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property
        /// </summary>
		public static DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ToggleButtonVisibility"/> dependency property
        /// </summary>
		public static DependencyProperty ToggleButtonVisibilityProperty = DependencyProperty.Register("ToggleButtonVisibility", typeof(Visibility), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ExpandButtonHorizontalAlignment"/> dependency property
        /// </summary>
		public static DependencyProperty ExpandButtonHorizontalAlignmentProperty = DependencyProperty.Register("ExpandButtonHorizontalAlignment", typeof(HorizontalAlignment), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ExpandButtonVerticalAlignment"/> dependency property
        /// </summary>
		public static DependencyProperty ExpandButtonVerticalAlignmentProperty = DependencyProperty.Register("ExpandButtonVerticalAlignment", typeof(VerticalAlignment), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ContentPadding"/> dependency property
        /// </summary>
		public static DependencyProperty ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="SortButtonVisibility"/> dependency property
        /// </summary>
		public static DependencyProperty SortButtonVisibilityProperty = DependencyProperty.Register("SortButtonVisibility", typeof(Visibility), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="FilterButtonVisibility"/> dependency property
        /// </summary>
		public static DependencyProperty FilterButtonVisibilityProperty = DependencyProperty.Register("FilterButtonVisibility", typeof(Visibility), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="IsSortOrderAscending"/> dependency property
        /// </summary>
		public static DependencyProperty IsSortOrderAscendingProperty = DependencyProperty.Register("IsSortOrderAscending", typeof(bool), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="UseDefaultContentTemplate"/> dependency property
        /// </summary>
		public static DependencyProperty UseDefaultContentTemplateProperty = DependencyProperty.Register("UseDefaultContentTemplate", typeof(Visibility), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="UseCustomContentTemplate"/> dependency property
        /// </summary>
		public static DependencyProperty UseCustomContentTemplateProperty = DependencyProperty.Register("UseCustomContentTemplate", typeof(Visibility), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property
        /// </summary>
		public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="TextBlockStyle"/> dependency property
        /// </summary>
        public static DependencyProperty TextBlockStyleProperty = DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ImageSource"/> dependency property
        /// </summary>
		public static DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="BackgroundHover"/> dependency property
        /// </summary>
		public static DependencyProperty BackgroundHoverProperty = DependencyProperty.Register("BackgroundHover", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="BackgroundSelected"/> dependency property
        /// </summary>
		public static DependencyProperty BackgroundSelectedProperty = DependencyProperty.Register("BackgroundSelected", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="BackgroundSelectedHover"/> dependency property
        /// </summary>
		public static DependencyProperty BackgroundSelectedHoverProperty = DependencyProperty.Register("BackgroundSelectedHover", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="BackgroundDisabled"/> dependency property
        /// </summary>
		public static DependencyProperty BackgroundDisabledProperty = DependencyProperty.Register("BackgroundDisabled", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ForegroundHover"/> dependency property
        /// </summary>
		public static DependencyProperty ForegroundHoverProperty = DependencyProperty.Register("ForegroundHover", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ForegroundSelected"/> dependency property
        /// </summary>
		public static DependencyProperty ForegroundSelectedProperty = DependencyProperty.Register("ForegroundSelected", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ForegroundSelectedHover"/> dependency property
        /// </summary>
		public static DependencyProperty ForegroundSelectedHoverProperty = DependencyProperty.Register("ForegroundSelectedHover", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Identifies the <see cref="ForegroundDisabled"/> dependency property
        /// </summary>
		public static DependencyProperty ForegroundDisabledProperty = DependencyProperty.Register("ForegroundDisabled", typeof(Brush), typeof(HierarchyItemElement), null);

        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchyItemElement"/> class
        /// </summary>
        public HierarchyItemElement()
        {
            // Makes the control take its default template from the theme style keyed on this type.
            base.DefaultStyleKey = typeof(HierarchyItemElement);
            // Must be set before IsHover on the next lines: the IsHover setter ignores writes
            // while this is false, and an auto property starts out false.
            IsHoverEffectEnabled = true;
			// Starts hidden. UpdateStates recalculates it on every state change after this.
			FilterButtonVisibility = Visibility.Collapsed;
            // Also runs UpdateStates. No template is loaded yet, so the expand button is still
            // null and only the visual state calls run.
            IsHover = false;
            this.IsTabStop = true;
            // Mouse enter and leave are the only things in this class that drive IsHover, and so
            // the hover looks.
            this.MouseEnter += new MouseEventHandler(HierarchyItemElement_MouseEnter);
            this.MouseLeave += new MouseEventHandler(HierarchyItemElement_MouseLeave);
            // Re-applies the states so that enabling or disabling the control switches the
            // Disabled look on or off.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(HierarchyItemElement_IsEnabledChanged);
        }

        void HierarchyItemElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateStates(true);
        }

        ~HierarchyItemElement()
        {

        }
       
        /// <summary>
        /// Has no effect while IsHoverEffectEnabled is false, because the IsHover setter drops the
        /// write.
        /// </summary>
        void HierarchyItemElement_MouseLeave(object sender, MouseEventArgs e)
        {
            IsHover = false;
        }

        void HierarchyItemElement_MouseEnter(object sender, MouseEventArgs e)
        {
            IsHover = true;
        }

        /// <summary>
        /// Changes the current state bassed on the given input
        /// </summary>
        /// <param name="useTransitions">if set to <c>true</c> use transitions while going to the states</param>
        private void UpdateStates(bool useTransitions)
        {
            // The expand button is null before the template is applied, or when the template has
            // no "ExpandButton" part.
            if (expandButtonElement != null)
            {
                // IsChecked is a nullable bool. This keeps the button's checked state equal to
                // IsExpanded, and writes it only when the two differ.
                if (expandButtonElement.IsChecked != IsExpanded || expandButtonElement.IsChecked == null)
                    expandButtonElement.IsChecked = IsExpanded;
            }
            // Sets the ExpandStates group, which is separate from the ViewStates group set below.
            if (IsExpanded)
            {
                VisualStateManager.GoToState(this, "Expanded", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Collapsed", useTransitions);
            }
            // Hover and selection together map to one of four ViewStates: Normal, Hover, Selected
            // or SelectedHover.
            if (IsHover)
            {
                VisualStateManager.GoToState(this, IsSelected ? "SelectedHover" : "Hover", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, IsSelected ? "Selected" : "Normal", useTransitions);
            }
            // Disabled is in the same ViewStates group, so this must come after the hover and
            // selection call. Going to Disabled replaces whichever state that call picked; run
            // earlier, it would be overwritten.
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            // While hovered, the filter button shows whenever it is enabled. Otherwise it shows
            // only when the item is filtered and the button is enabled. Setting IsFiltered or
            // IsFilterButtonEnabled does not call this method, so the change appears on the next
            // state update.
            if (IsHover)
                FilterButtonVisibility = isFilterButtonEnabled ? Visibility.Visible : Visibility.Collapsed;
            else
                FilterButtonVisibility = (isFiltered && isFilterButtonEnabled) ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Render Methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Assigned through the properties rather than the fields, so that Click handlers are
            // attached to each button the template supplies.
            this.ExpandButtonElement = this.GetTemplateChild("ExpandButton") as ToggleButton;
            this.SortButtonElement = this.GetTemplateChild("SortButton") as ToggleButton;
            this.FilterButtonElement = this.GetTemplateChild("FilterButton") as ToggleButton;
            // Set straight into the field. The content part gets no event handlers.
            contentElement = this.GetTemplateChild("Content") as FrameworkElement;
            // Brings the new template up to date with the current property values, including the
            // expand button's checked state.
            UpdateStates(true);
        }

        /// <summary>
        /// Gets the content element.
        /// </summary>
        private FrameworkElement ContentElement
        {
            get { return contentElement; }
            set { contentElement = value; }
        }

        /// <summary>
        /// Gets the expand button element.
        /// </summary>
        private ToggleButton ExpandButtonElement
        {
            get { return expandButtonElement; }
            // Any non-null button assigned here gets a Click subscription.
            set { 
                expandButtonElement = value;
                if (expandButtonElement != null)
                {
                    expandButtonElement.Click += new RoutedEventHandler(expandButtonElement_Click);
                    
                }
            }
        }

        private ToggleButton SortButtonElement
        {
            get { return sortButtonElement; }
            set
            {
                // Same pattern as the expand button: a non-null button is hooked to raise
                // SortButtonClicked.
                sortButtonElement = value;
                if (sortButtonElement != null)
                {
                    sortButtonElement.Click += new RoutedEventHandler(sortButtonElement_Click);
                }
            }
        }

        void sortButtonElement_Click(object sender, RoutedEventArgs e)
        {
            OnSortButtonClicked(e);
        }

        private ToggleButton FilterButtonElement
        {
            get { return filterButtonElement; }
            set
            {
                // Same pattern: a non-null button is hooked to raise FilterButtonClicked.
                filterButtonElement = value;
                if (filterButtonElement != null)
                {
                    filterButtonElement.Click += new RoutedEventHandler(filterButtonElement_Click);
                }
            }
        }

        void filterButtonElement_Click(object sender, RoutedEventArgs e)
        {
            OnFilterButtonClicked(e);
        }

        /// <summary>
        /// The ToggleButton has already flipped its own IsChecked by the time Click fires. This
        /// method raises Collapsing or Expanding according to the current IsExpanded, and never
        /// changes IsExpanded itself.
        /// </summary>
        void expandButtonElement_Click(object sender, RoutedEventArgs e)
        {
            EventArgs args = new RoutedEventArgs();
            if (IsExpanded)
                OnCollapsing(args);
            else
                OnExpanding(args);
            // Puts the button back in step with IsExpanded after the handlers run. If no handler
            // changed IsExpanded, the click leaves the button as it was. If one did, the setter
            // has already synced it and this write matches.
            expandButtonElement.IsChecked = IsExpanded;
        }
        #endregion

        /// <summary>
        /// Gets or sets the text block style.
        /// </summary>
        /// <value>The text block style.</value>
        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            // Setters that call UpdateStates do so only when the value is written through this CLR
            // property. A binding or style setter writes the dependency property directly and
            // skips the call.
            set { SetValue(TextBlockStyleProperty, value); UpdateStates(true); }
        }
        
        /// <summary>
        /// Gets or sets the expand button horizontal alignment.
        /// </summary>
        /// <value>The expand button horizontal alignment.</value>
        public HorizontalAlignment ExpandButtonHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(ExpandButtonHorizontalAlignmentProperty); }
            set { SetValue(ExpandButtonHorizontalAlignmentProperty, value); UpdateStates(true); }
        }

        /// <summary>
        /// Gets or sets the expand button vertical alignment.
        /// </summary>
        /// <value>The expand button vertical alignment.</value>
        public VerticalAlignment ExpandButtonVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(ExpandButtonVerticalAlignmentProperty); }
            set { SetValue(ExpandButtonVerticalAlignmentProperty, value); UpdateStates(true); }
        }

        /// <summary>
        /// Gets or sets the content padding.
        /// </summary>
        /// <value>The content padding.</value>
        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            // Unlike most setters here, this one does not re-run UpdateStates.
            set { SetValue(ContentPaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hover.
        /// </summary>
        /// <value><c>true</c> if this instance is hover; otherwise, <c>false</c>.</value>
        public bool IsHover
        {
            get
            {
                return (bool)GetValue(IsHoverProperty);
            }
            // Internal, so outside code cannot set hover. The mouse handlers set it from inside
            // this class.
            internal set
            {
                // While the hover effect is off, both the value and the visual states are left as
                // they were. Turning the effect off while IsHover is true therefore leaves it
                // true.
                if (IsHoverEffectEnabled)
                {
                    SetValue(IsHoverProperty, value);
                    UpdateStates(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is hover effect enabled].
        /// </summary>
        /// <value><c>true</c> if [is hover effect enabled]; otherwise, <c>false</c>.</value>
        public bool IsHoverEffectEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                // Selection changes whether hover shows as Hover or SelectedHover, and whether the
                // resting state is Normal or Selected.
                SetValue(IsSelectedProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get
            {
                return (bool)GetValue(IsExpandedProperty);
            }
            set
            {
                // Besides the Expanded or Collapsed state, UpdateStates also sets the expand
                // button's IsChecked to this value.
                SetValue(IsExpandedProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Occurs when [sort button clicked].
        /// </summary>
        public event EventHandler SortButtonClicked;

        /// <summary>
        /// Called when [sort button clicked].
        /// </summary>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnSortButtonClicked(EventArgs args)
        {
            // Handlers get this element as sender and EventArgs.Empty as arguments.
            if (SortButtonClicked != null)
                SortButtonClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when [filter button clicked].
        /// </summary>
        public event EventHandler FilterButtonClicked;

        /// <summary>
        /// Called when [filter button clicked].
        /// </summary>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnFilterButtonClicked(EventArgs args)
        {
            // Handlers get this element as sender and EventArgs.Empty as arguments.
            if (FilterButtonClicked != null)
                FilterButtonClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when [expanding].
        /// </summary>
        public event EventHandler Expanding;

        /// <summary>
        /// Called when [expanding].
        /// </summary>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnExpanding(EventArgs args)
        {
            // Raised before anything changes. Expanding only happens if a subscriber sets
            // IsExpanded to true.
            if (Expanding != null)
                Expanding(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when [collapsing].
        /// </summary>
        public event EventHandler Collapsing;

        /// <summary>
        /// Called when [collapsing].
        /// </summary>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnCollapsing(EventArgs args)
        {
            // Raised before anything changes. Collapsing only happens if a subscriber sets
            // IsExpanded to false.
            if (Collapsing != null)
                Collapsing(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the toggle button visibility.
        /// </summary>
        /// <value>The toggle button visibility.</value>
        public Visibility ToggleButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(ToggleButtonVisibilityProperty);
            }
            set
            {
                SetValue(ToggleButtonVisibilityProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets the sort button visibility.
        /// </summary>
        /// <value>The sort button visibility.</value>
        public Visibility SortButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(SortButtonVisibilityProperty);
            }
            set
            {
                SetValue(SortButtonVisibilityProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Defaults to true, so the filter button appears on hover unless this is turned off.
        /// </summary>
        private bool isFilterButtonEnabled = true;

        public bool IsFilterButtonEnabled
        {
            get { return isFilterButtonEnabled; }
            set { isFilterButtonEnabled = value; }
        }

        /// <summary>
        /// Defaults to false, so a resting, unhovered item hides its filter button until this is
        /// set.
        /// </summary>
        private bool isFiltered;

        public bool IsFiltered
        {
            get { return isFiltered; }
            set { isFiltered = value; }
        }

        /// <summary>
        /// Gets or sets the filter button visibility.
        /// </summary>
        /// <value>The filter button visibility.</value>
        public Visibility FilterButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(FilterButtonVisibilityProperty);
            }
            // Private, so only the constructor and UpdateStates decide this value, based on hover,
            // IsFiltered and IsFilterButtonEnabled.
            private set
            {
                SetValue(FilterButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sort order ascending.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is sort order ascending; otherwise, <c>false</c>.
        /// </value>
        public bool IsSortOrderAscending
        {
            get
            {
                return (bool)GetValue(IsSortOrderAscendingProperty);
            }
            set
            {
                SetValue(IsSortOrderAscendingProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the custom content template.
        /// </summary>
        /// <value>The visibility of the custom content template.</value>
        public Visibility UseCustomContentTemplate
        {
            // Holds a Visibility rather than a bool.
            get
            {
                return (Visibility)GetValue(UseCustomContentTemplateProperty);
            }
            set
            {
                SetValue(UseCustomContentTemplateProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the default content template.
        /// </summary>
        /// <value>The visibility of the default content template.</value>
        public Visibility UseDefaultContentTemplate
        {
            get
            {
                return (Visibility)GetValue(UseDefaultContentTemplateProperty);
            }
            // Holds a Visibility rather than a bool.
            set
            {
                SetValue(UseDefaultContentTemplateProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>The image source.</value>
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
                UpdateStates(true);
            }
        }

        /// <summary>
        /// Gets or sets the background hover.
        /// </summary>
        /// <value>The background hover.</value>
        public Brush BackgroundHover
        {
            get { return (Brush)GetValue(BackgroundHoverProperty); }
            set { SetValue(BackgroundHoverProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background selected.
        /// </summary>
        /// <value>The background selected.</value>
        public Brush BackgroundSelected
        {
            get { return (Brush)GetValue(BackgroundSelectedProperty); }
            set { SetValue(BackgroundSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background selected hover.
        /// </summary>
        /// <value>The background selected hover.</value>
        public Brush BackgroundSelectedHover
        {
            get { return (Brush)GetValue(BackgroundSelectedHoverProperty); }
            set { SetValue(BackgroundSelectedHoverProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background disabled.
        /// </summary>
        /// <value>The background disabled.</value>
        public Brush BackgroundDisabled
        {
            get { return (Brush)GetValue(BackgroundDisabledProperty); }
            set { SetValue(BackgroundDisabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground hover.
        /// </summary>
        /// <value>The foreground hover.</value>
        public Brush ForegroundHover
        {
            get { return (Brush)GetValue(ForegroundHoverProperty); }
            set { SetValue(ForegroundHoverProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground selected.
        /// </summary>
        /// <value>The foreground selected.</value>
        public Brush ForegroundSelected
        {
            get { return (Brush)GetValue(ForegroundSelectedProperty); }
            set { SetValue(ForegroundSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground selected hover.
        /// </summary>
        /// <value>The foreground selected hover.</value>
        public Brush ForegroundSelectedHover
        {
            get { return (Brush)GetValue(ForegroundSelectedHoverProperty); }
            set { SetValue(ForegroundSelectedHoverProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground disabled.
        /// </summary>
        /// <value>The foreground disabled.</value>
        public Brush ForegroundDisabled
        {
            get { return (Brush)GetValue(ForegroundDisabledProperty); }
            set { SetValue(ForegroundDisabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the hierarchy item.
        /// </summary>
        /// <value>The hierarchy item.</value>
        public HierarchyItem HierarchyItem { get; set; }

    }
}
