/*
 * Implements a ribbon group control that shows a header and content and can switch between its
 * normal layout and a collapsed layout hosted inside a drop-down button. OnApplyTemplate looks up
 * the named template parts and attaches a Loaded handler. Setting RibbonGroupMode calls
 * ApplyRibbonGroupMode, which moves the inner layout grid between the root grid and the drop-down
 * button and switches Width between CollapsedStateWidth and a restored width. IsSeparator toggles
 * part visibility so that the group draws only a separator border. Recursive visual tree walks
 * look for RibbonButtonGroup and RibbonGallery descendants, and a gallery that is found sets the
 * drop-down's maximum width when the button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleLio.Silverlight.Utilities;
using System.Windows.Media.Animation;
using RalleLio.Silverlight;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Template parts are looked up by name in OnApplyTemplate, and any of them may be absent, so
    /// code that uses them checks for null first. A template without the drop-down button cannot
    /// collapse. Besides the parts listed in these attributes, SubRootItem, RibbonGroupOuterBorder
    /// and RibbonGroupSeparatorBorder1 are also fetched.
    /// </summary>
    [TemplatePart(Name = RibbonGroupBackgroundName, Type = typeof(Border))]
    [Description("Represents a RibbonGroup control that is used as part of the RibbonBar.")]
    [TemplatePart(Name = RibbonGroupBorderName, Type = typeof(Border))]
    [TemplatePart(Name = DropDownButtonName, Type = typeof(DropDownButton))]
    [TemplatePart(Name = ContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = RibbonGroupHeaderName, Type = typeof(Button))]
    [TemplatePart(Name = RibbonGroupLayoutName, Type = typeof(Grid))]
    public class RibbonGroup: HeaderedContentControl, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the Text dependency property
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RibbonGroup), new PropertyMetadata(null, new PropertyChangedCallback(OnTextPropertyChanged)));

        /// <summary>
        /// Identifies the HorizontalHeaderAlignment dependency property
        /// </summary>
        public static readonly DependencyProperty HorizontalHeaderAlignmentProperty =
            DependencyProperty.Register("HorizontalHeaderAlignment", typeof(HorizontalAlignment), typeof(RibbonGroup), new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Identifies the VerticalHeaderAlignment dependency property
        /// </summary>
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty =
            DependencyProperty.Register("VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(RibbonGroup), new PropertyMetadata(VerticalAlignment.Stretch));

        /// <summary>
        /// Identifies the ForegroundDisabled dependency property
        /// </summary>
        public static readonly DependencyProperty ForegroundDisabledProperty =
            DependencyProperty.Register("ForegroundDisabled", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(new PropertyChangedCallback(OnForegroundPropertyChanged)));

        /// <summary>
        /// Identifies the ForegroundSelected dependency property
        /// </summary>
        public static readonly DependencyProperty ForegroundSelectedProperty =
            DependencyProperty.Register("ForegroundSelected", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(new PropertyChangedCallback(OnForegroundPropertyChanged)));

        /// <summary>
        /// Identifies the ForegroundHighlight dependency property
        /// </summary>
        public static readonly DependencyProperty ForegroundHighlightProperty =
            DependencyProperty.Register("ForegroundHighlight", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(new PropertyChangedCallback(OnForegroundPropertyChanged)));

        /// <summary>
        /// Identifies the ForegroundNormal dependency property
        /// </summary>
        public static readonly DependencyProperty ForegroundNormalProperty =
            DependencyProperty.Register("ForegroundNormal", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(new PropertyChangedCallback(OnForegroundPropertyChanged)));

        /// <summary>
        /// Identifies the HeaderBackground dependency property
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(null, new PropertyChangedCallback(HeaderBackgroundPropertyChanged)));

        /// <summary>
        /// Identifies the HeaderHeight dependency property
        /// </summary>
        public static readonly DependencyProperty HeaderHeightProperty =
            DependencyProperty.Register("HeaderHeight", typeof(double), typeof(RibbonGroup), new PropertyMetadata(16.0, new PropertyChangedCallback(HeaderHeightPropertyChanged)));

        /// <summary>
        /// Identifies the HeaderBorderBrush dependency property
        /// </summary>
        public static readonly DependencyProperty HeaderBorderBrushProperty =
            DependencyProperty.Register("HeaderBorderBrush", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(null, new PropertyChangedCallback(HeaderBorderBrushPropertyChanged)));

        /// <summary>
        /// Identifies the ContentBorderBrush dependency property
        /// </summary>
        public static readonly DependencyProperty ContentBorderBrushProperty =
            DependencyProperty.Register("ContentBorderBrush", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(null, new PropertyChangedCallback(ContentBorderBrushPropertyChanged)));

        /// <summary>
        /// Identifies the ContentBorderThickness dependency property
        /// </summary>
        public static readonly DependencyProperty ContentBorderThicknessProperty =
            DependencyProperty.Register("ContentBorderThickness", typeof(Thickness), typeof(RibbonGroup), new PropertyMetadata(new Thickness(0), new PropertyChangedCallback(ContentBorderThicknessPropertyChanged)));

        /// <summary>
        /// Identifies the HeaderBorderThickness dependency property
        /// </summary>
        public static readonly DependencyProperty HeaderBorderThicknessProperty =
            DependencyProperty.Register("HeaderBorderThickness", typeof(Thickness), typeof(RibbonGroup), new PropertyMetadata(new Thickness(0), new PropertyChangedCallback(HeaderBorderThicknessPropertyChanged)));

        /// <summary>
        /// Identifies the DefaultStateWidth dependency property
        /// </summary>
        public static readonly DependencyProperty DefaultStateWidthProperty =
            DependencyProperty.Register("DefaultStateWidth", typeof(double), typeof(RibbonGroup), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the CollapsedStateWidth dependency property
        /// </summary>
        public static readonly DependencyProperty CollapsedStateWidthProperty =
            DependencyProperty.Register("CollapsedStateWidth", typeof(double), typeof(RibbonGroup), new PropertyMetadata(45.0));

        /// <summary>
        /// Identifies the CornerRadius dependency property
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(RibbonGroup), new PropertyMetadata(new CornerRadius(3)));

        /// <summary>
        /// Identifies the RibbonGroupMode dependency property
        /// </summary>
        public static readonly DependencyProperty RibbonGroupModeProperty =
            DependencyProperty.Register("RibbonGroupMode", typeof(RibbonGroupMode), typeof(RibbonGroup), new PropertyMetadata(RibbonGroupMode.Default, new PropertyChangedCallback(RibbonGroupModePropertyChanged)));

        /// <summary>
        /// Identifies the IsFixedMode dependency property
        /// </summary>
        public static readonly DependencyProperty IsFixedModeProperty =
            DependencyProperty.Register("IsFixedMode", typeof(bool), typeof(RibbonGroup), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the CollapsedStateButtonArrowBrush dependency property
        /// </summary>
        public static readonly DependencyProperty CollapsedStateButtonArrowBrushProperty =
            DependencyProperty.Register("CollapsedStateButtonArrowBrush", typeof(Brush), typeof(RibbonGroup), new PropertyMetadata(new SolidColorBrush(Colors.White),
                new PropertyChangedCallback(ArrowBrushPropertyChanged)));

        /// <summary>
        /// Identifies the CollapsedStateButtonPosition dependency property
        /// </summary>
        public static readonly DependencyProperty CollapsedStateButtonPositionProperty =
            DependencyProperty.Register("CollapsedStateButtonPosition", typeof(Position), typeof(RibbonGroup), new PropertyMetadata(Position.Bottom,
                new PropertyChangedCallback(OnButtonPositionPropertyChanged)));

        /// <summary>
        /// Identifies the CollapsedStateContentTemplate dependency property
        /// </summary>
        public static readonly DependencyProperty CollapsedStateContentTemplateProperty =
            DependencyProperty.Register("CollapsedStateContentTemplate", typeof(DataTemplate), typeof(RibbonGroup), new PropertyMetadata(null, new PropertyChangedCallback(OnCollapsedStateContentTemplatePropertyChanged)));

        /// <summary>
        /// Identifies the CollapsedStateContent dependency property
        /// </summary>
        public static readonly DependencyProperty CollapsedStateContentProperty =
            DependencyProperty.Register("CollapsedStateContent", typeof(Object), typeof(RibbonGroup), new PropertyMetadata(null, new PropertyChangedCallback(OnCollapsedStateContentPropertyChanged)));

        /// <summary>
        /// Identifies the IsSeparator dependency property
        /// </summary>
        public static readonly DependencyProperty IsSeparatorProperty = 
            DependencyProperty.Register("IsSeparator", typeof(bool), typeof(RibbonGroup), new PropertyMetadata(false, new PropertyChangedCallback(OnIsSeparatorPropertyChanged)));

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the RibbonGroupMode property is changed.
        /// </summary>
        [Description("Occurs when the RibbonGroupMode property is changed.")]
        [Category("Action")]
        public event EventHandler<RibbonGroupEventArgs> RibbonGroupModeChanged;

        /// <summary>
        /// Raises the RibbonGroupModeChanged event.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnRibbonGroupModeChanged(RibbonGroupEventArgs args)
        {
            // The null check skips raising the event when no handler is subscribed. The event is
            // raised from ApplyRibbonGroupMode, including before load, when no layout work is
            // done.
            if (RibbonGroupModeChanged != null)
            {
                RibbonGroupModeChanged(this, args);
            }
        }

        #endregion

        /// <summary>
        /// Stays null until the first read after IsLoaded becomes true. From then on the stored
        /// answer is returned without walking the visual tree again.
        /// </summary>
        bool? hasMiddleSizeState = null;
        /// <summary>
        /// Gets whether the group has a "Middle" button placement
        /// </summary>
        public bool HasMiddleSizeState
        {
            get
            {
                // Before loading, the visual tree may not hold the template's elements yet, so
                // each read walks the tree again and nothing is cached.
                if (IsLoaded)
                {
                    if (hasMiddleSizeState != null)
                        return (bool)hasMiddleSizeState;

                    hasMiddleSizeState = HasMiddleButtonState(this);

                    return (bool)hasMiddleSizeState;
                }
                else
                {
                    bool res = HasMiddleButtonState(this);
                    return res;
                }
            }
        }
        /// <summary>
        /// Depth-first search of the visual tree below element that returns true at the first
        /// RibbonButtonGroup found. The children of a matched RibbonButtonGroup are not searched. A
        /// child that is not a UIElement is skipped together with its subtree. An element with no
        /// children gives a count of zero and returns false.
        /// </summary>
        private bool HasMiddleButtonState(UIElement element)
        {
            bool result = false;

            // GetChildrenCount counts only visual children, so content that is not in the visual
            // tree yet, such as before the template is applied, is not found.
            int count = VisualTreeHelper.GetChildrenCount(element);

            for (int i = 0; i < count; i++)
            {
                UIElement child = VisualTreeHelper.GetChild(element, i) as UIElement;

                if (child != null)
                {
                    if (child is RibbonButtonGroup)
                    {
                        return true;
                    }
                    else
                    {
                        // The loop stops as soon as any subtree reports a match. Otherwise result
                        // stays false and the next sibling is searched.
                        result = HasMiddleButtonState(child);

                        if (result)
                        {
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Holds the first RibbonGallery found by HasRibbonGallery. Once it is set, later calls
        /// return true without searching, and nothing here clears it.
        /// </summary>
        RibbonGallery gallery;
        /// <summary>
        /// Uses the same depth-first walk as HasMiddleButtonState but looks for a RibbonGallery,
        /// and it stores the match in gallery as a side effect. It is called once from the Loaded
        /// handler and again on each drop-down button click, so a gallery that was missed earlier
        /// is searched for again on the next click.
        /// </summary>
        private bool HasRibbonGallery(UIElement element)
        {
            if (gallery != null)
            {
                return true;
            }

            bool result = false;
            int count = VisualTreeHelper.GetChildrenCount(element);

            for (int i = 0; i < count; i++)
            {
                UIElement child = VisualTreeHelper.GetChild(element, i) as UIElement;

                if (child != null)
                {
                    if (child is RibbonGallery)
                    {
                        gallery = child as RibbonGallery;
                        return true;
                    }
                    else
                    {
                        result = HasRibbonGallery(child);

                        if (result)
                        {
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies Text into the inherited Header, so setting Text replaces whatever Header held.
        /// Setting Header directly does not update Text. Licensing.LICheck is called with the
        /// control before the copy.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ctrl = d as RibbonGroup;
            if (ctrl != null)
            {
                Licensing.LICheck(ctrl);
                ctrl.Header = ctrl.Text;
            }
        }

        /// <summary>
        /// Gets or sets the item's text.
        /// </summary>
        [Category("Behavior")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// A plain dependency property with no change callback; its registered default is
        /// HorizontalAlignment.Left.
        /// </summary>
        [Category("Appearance")]
        public HorizontalAlignment HorizontalHeaderAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty); }
            set { SetValue(HorizontalHeaderAlignmentProperty, value); }
        }

        /// <summary>
        /// A plain dependency property with no change callback; its registered default is
        /// VerticalAlignment.Stretch.
        /// </summary>
        [Category("Appearance")]
        public VerticalAlignment VerticalHeaderAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty); }
            set { SetValue(VerticalHeaderAlignmentProperty, value); }
        }

        private static void OnForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = (RibbonGroup)d;
         
        }

        /// <summary>
        /// Gets or sets the brush which is used when the item is selected.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the brush which is used when the item is selected.")]
        public Brush ForegroundSelected
        {
            get { return (Brush)GetValue(ForegroundSelectedProperty); }
            set { SetValue(ForegroundSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush which is used when the item is disabled.
        /// </summary>
        [Description("Gets or sets the brush which is used when the item is disabled.")]
        [Category("Appearance")]
        public Brush ForegroundDisabled
        {
            get { return (Brush)GetValue(ForegroundDisabledProperty); }
            set { SetValue(ForegroundDisabledProperty, value); }
        }


        /// <summary>
        /// Gets or sets the brush which is used when the item is highlighted.
        /// </summary>
        [Description("Gets or sets the brush which is used when the item is highlighted.")]
        [Category("Appearance")]
        public Brush ForegroundHighlight
        {
            get { return (Brush)GetValue(ForegroundHighlightProperty); }
            set { SetValue(ForegroundHighlightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush which is used when the item is in the default state.
        /// </summary>
        [Description("Gets or sets the brush which is used when the item is in the default state.")]
        [Category("Appearance")]
        public Brush ForegroundNormal
        {
            get { return (Brush)GetValue(ForegroundNormalProperty); }
            set { SetValue(ForegroundNormalProperty, value); }
        }

        private static void HeaderBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

        }

        /// <summary>
        /// Gets or sets the header background.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the header background.")]
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        private static void HeaderHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

        }

        /// <summary>
        /// Gets or sets the header Height.
        /// </summary>
        [Description("Gets or sets the header Height.")]
        [Category("Appearance")]
        public double HeaderHeight
        {
            // The registered default is 16.0.
            get { return (double)GetValue(HeaderHeightProperty); }
            set { SetValue(HeaderHeightProperty, value); }
        }

        private static void HeaderBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

        }

        /// <summary>
        /// Gets or sets the header border brush.
        /// </summary>
        [Description("Gets or sets the header border brush.")]
        [Category("Appearance")]
        public Brush HeaderBorderBrush
        {
            get { return (Brush)GetValue(HeaderBorderBrushProperty); }
            set { SetValue(HeaderBorderBrushProperty, value); }
        }
        
        private static void ContentBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

        }

        /// <summary>
        /// Gets or sets the Content border brush.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the Content border brush.")]
        public Brush ContentBorderBrush
        {
            get { return (Brush)GetValue(ContentBorderBrushProperty); }
            set { SetValue(ContentBorderBrushProperty, value); }
        }
        
        private static void ContentBorderThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

        }

        /// <summary>
        /// Gets or sets the Content border thickness.
        /// </summary>
        [Description("Gets or sets the Content border thickness.")]
        [Category("Appearance")]
        public Thickness ContentBorderThickness
        {
            get { return (Thickness)GetValue(ContentBorderThicknessProperty); }
            set { SetValue(ContentBorderThicknessProperty, value); }
        }
        
        private static void HeaderBorderThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

        }

        /// <summary>
        /// Gets or sets the header border thickness.
        /// </summary>
        [Description("Gets or sets the header border thickness.")]
        [Category("Appearance")]
        public Thickness HeaderBorderThickness
        {
            get { return (Thickness)GetValue(HeaderBorderThicknessProperty); }
            set { SetValue(HeaderBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Group's width when it is in the default state.	
        /// This property is used to set the RibbonGroup's Width when it is restored from the CollapsedState.
        /// </summary>
        [Category("Layout")]
        [Description("Gets or sets the Group's width when it is in the default state. This property is used to set the RibbonGroup's Width when it is restored from the CollapsedState.")]
        public double DefaultStateWidth
        {
            // Defaults to NaN. While it stays NaN, restoring from Collapsed uses the width saved
            // when the group collapsed. When that saved width is NaN or 0, Width is set to NaN,
            // which lets layout size the group.
            get { return (double)GetValue(DefaultStateWidthProperty); }
            set { SetValue(DefaultStateWidthProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the Group's width when it is collapsed.
        /// </summary>
        [Description("Gets or sets the Group's width when it is collapsed.")]
        [Category("Layout")]
        public double CollapsedStateWidth
        {
            // Defaults to 45.0. ApplyRibbonGroupMode assigns this value to Width each time the
            // group collapses, overwriting any Width that was set earlier.
            get { return (double)GetValue(CollapsedStateWidthProperty); }
            set { SetValue(CollapsedStateWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        [Description("Gets or sets the corner radius.")]
        [Category("Behavior")]
        public CornerRadius CornerRadius
        {
            // The registered default is a uniform radius of 3.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Position CollapsedStateButtonPosition
        {
            get { return (Position)GetValue(CollapsedStateButtonPositionProperty); }
            set { SetValue(CollapsedStateButtonPositionProperty, value); }
        }

        public Brush CollapsedStateButtonArrowBrush
        {
            get { return (Brush)GetValue(CollapsedStateButtonArrowBrushProperty); }
            set { SetValue(CollapsedStateButtonArrowBrushProperty, value); }
        }
        /// <summary>
        /// Holds the last size computed by MeasureOverride. It is internal, so other types in the
        /// assembly can read it, and it stays at its default of (0,0) until the first measure pass.
        /// </summary>
        internal Size measuredSize;
        protected override Size MeasureOverride(Size availableSize)
        {
            // The base measurement is returned unchanged; the override only records it.
            Size measured = base.MeasureOverride(availableSize);
            measuredSize = measured;
            return measured;
        }

        #region Public Properties

        /// <summary>
        /// Passes the previous mode because ApplyRibbonGroupMode decides what to do from the pair
        /// of old and current modes: entering Collapsed, leaving Collapsed, or neither.
        /// </summary>
        private static void RibbonGroupModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;

            if (ribbonGroup != null)
            {
                RibbonGroupMode oldValue = (RibbonGroupMode)e.OldValue;
                ribbonGroup.ApplyRibbonGroupMode(oldValue);
            }
        }
        /// <summary>
        /// Compares oldMode with the current RibbonGroupMode and handles three cases: becoming
        /// Collapsed, leaving Collapsed, or any other change, which touches no layout. It runs only
        /// when IsFixedMode is false or when the Loaded handler has set ByPassFixedMode. When it
        /// does not run, the property value still changes, but neither the layout change nor the
        /// event follows.
        /// </summary>
        private void ApplyRibbonGroupMode(RibbonGroupMode oldMode)
        {
            RibbonGroup ctrl = this;
            if (!ctrl.IsFixedMode || ByPassFixedMode)
            {
                // Before loading, the template parts may not be connected, so no layout is
                // changed. The event below is still raised.
                if (ctrl.IsLoaded)
                {
                    if (ctrl.RibbonGroupMode == RibbonGroupMode.Collapsed)
                    {
                        if (ctrl.dropDownButton != null)
                        {
                            // Only a change coming from Default records the width to restore.
                            // Example: Width unset (NaN) and ActualWidth 120 give a savedWidth of
                            // 120. The group then shrinks to CollapsedStateWidth, which is 45 by
                            // default.
                            if (oldMode == RibbonGroupMode.Default)
                            {
                                // An explicit Width is preferred over the rendered ActualWidth, so
                                // a fixed width comes back exactly on restore.
                                if (!double.IsNaN(Width))
                                {
                                    savedWidth = Width;
                                }
                                else if (IsLoaded)
                                {
                                    savedWidth = ActualWidth;
                                }
                                else
                                {
                                    savedWidth = double.NaN;
                                }
                            }
                            // The collapsed group shows the drop-down button, which is about to
                            // host the inner layout.
                            ctrl.dropDownButton.Visibility = Visibility.Visible;

                            // subRootLayout must leave rootLayout's Children before it becomes the
                            // button's Content, because a Silverlight element can have only one
                            // visual parent.
                            if (ctrl.rootLayout != null && ctrl.subRootLayout != null)
                            {
                                ctrl.rootLayout.Children.Remove(ctrl.subRootLayout);
                            }

                            // The group's inner layout now lives inside the drop-down button, so
                            // its content appears in the drop-down instead of in place.
                            ctrl.dropDownButton.Content = ctrl.subRootLayout;
                            ctrl.Width = ctrl.CollapsedStateWidth;
                        }
                    }
                    else if (oldMode == RibbonGroupMode.Collapsed)
                    {
                        // Leaving Collapsed: the drop-down is closed, hidden and emptied first.
                        // Clearing Content releases subRootLayout from the button so that it can
                        // be put back into rootLayout.
                        if (ctrl.dropDownButton != null)
                        {
                           
                            ctrl.dropDownButton.IsDropDownOpen = false;
                            ctrl.dropDownButton.Visibility = Visibility.Collapsed;
                            ctrl.dropDownButton.Content = null;

                            if (ctrl.rootLayout != null && ctrl.subRootLayout != null)
                            {
                                if (!ctrl.rootLayout.Children.Contains(ctrl.subRootLayout))
                                {
                                    // Inserted at index 0 so that it returns to the start of
                                    // rootLayout's children. The Contains check stops it from
                                    // being added twice.
                                    ctrl.rootLayout.Children.Insert(0, ctrl.subRootLayout);
                                }
                            }

                            // On restore, DefaultStateWidth is used when it is set. Otherwise
                            // savedWidth is used, unless it is NaN or 0. Example:
                            // DefaultStateWidth NaN and savedWidth 120 give Width 120.
                            // DefaultStateWidth NaN and savedWidth 0, the field's initial value
                            // when the group never collapsed from Default, give Width NaN, which
                            // means automatic sizing.
                            if (!double.IsNaN(ctrl.DefaultStateWidth))
                            {
                                ctrl.Width = ctrl.DefaultStateWidth;
                            }
                            else if (double.IsNaN(savedWidth) || savedWidth ==0)
                            {
                                // DefaultStateWidth is NaN on this branch, so this assignment
                                // clears any fixed width.
                                ctrl.Width = ctrl.DefaultStateWidth;
                            }
                            else
                            {
                                ctrl.Width = savedWidth;
                            }
                        }
                    }
                }
                // Raised for every mode change that passes the fixed-mode check, whether or not
                // the group is loaded and whether or not any layout changed.
                ctrl.OnRibbonGroupModeChanged(new RibbonGroupEventArgs(ctrl));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the RibbonGroupMode property takes effect.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether the RibbonGroupMode property takes effect.")]
        public virtual bool IsFixedMode
        {
            // When true, ApplyRibbonGroupMode ignores RibbonGroupMode changes, except for the call
            // made from the Loaded handler, which sets ByPassFixedMode around it.
            get { return (bool)GetValue(IsFixedModeProperty); }
            set { SetValue(IsFixedModeProperty, value); }
        }

        [Category("Behavior")]
        public RibbonGroupMode RibbonGroupMode
        {
            // Defaults to Default. Every change goes through RibbonGroupModePropertyChanged,
            // including changes made before the control is loaded.
            get { return (RibbonGroupMode)GetValue(RibbonGroupModeProperty); }
            set { SetValue(RibbonGroupModeProperty, value); }
        }

        #region CollapsedState

        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void OnButtonPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void OnCollapsedStateContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;
        }

        public virtual DataTemplate CollapsedStateContentTemplate
        {
            get { return (DataTemplate)GetValue(CollapsedStateContentTemplateProperty); }
            set { SetValue(CollapsedStateContentTemplateProperty, value); }
        }

        private static void OnCollapsedStateContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGroup ribbonGroup = d as RibbonGroup;
        }

        public virtual Object CollapsedStateContent
        {
            get { return (Object)GetValue(CollapsedStateContentProperty); }
            set { SetValue(CollapsedStateContentProperty, value); }
        }

        #endregion

        /// <summary>
        /// Gets the parent RibbonBar.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets the parent RibbonBar.")]
        [Browsable(false)]
        public RibbonBar RibbonBar
        {
            // Reaches the RibbonBar through ParentItemsControl. Returns null when the parent is
            // not a RibbonTabItem; otherwise returns that tab item's RibbonBar, which may itself
            // be null.
            get
            {
                RibbonGroup ctrl = this;
                RibbonTabItem parentTabItem = ctrl.ParentItemsControl as RibbonTabItem;
                if (parentTabItem == null)
                {
                    return null;
                }
                RibbonBar ribbonBar = parentTabItem.RibbonBar;
                if (ribbonBar != null)
                {
                    return ribbonBar;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the parent item.
        /// </summary>
        [Description("Gets the parent item.")]
        [Category("Behavior")]
        [Browsable(false)]
        public RibbonTabItem RibbonTabItem
        {
            // Returns ParentItemsControl cast to RibbonTabItem, or null when it is unset or is
            // another kind of ItemsControl.
            get
            {
                RibbonGroup ctrl = this;
                RibbonTabItem ribbonTabItem = ctrl.ParentItemsControl as RibbonTabItem;
                if (ribbonTabItem != null)
                {
                    return ribbonTabItem;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets or sets the parent items control.
        /// </summary>
        internal ItemsControl ParentItemsControl
        {
            get { return parentItemsControl; }
            // Storing the value is the setter's only effect; the equality check just skips a
            // redundant write.
            set
            {
                if (parentItemsControl == value)
                {
                    return;
                }
                parentItemsControl = value;
            }
        }

        #endregion

        private static void OnIsSeparatorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both values lead to ApplySeparatorMode, which reads IsSeparator itself to choose
            // which parts to show.
            RibbonGroup ctrl = (RibbonGroup)d;
            bool isSeparator = (bool)e.NewValue;

            if (isSeparator)
            {
                ctrl.ApplySeparatorMode();
            }
            else
            {
                ctrl.ApplySeparatorMode();
            }
        }

        #region IsSeparator
        /// <summary>
        /// Gets or sets a value indicating whether this instance is separator.
        /// </summary>
        [Description("Gets or sets a value indicating whether this instance is separator.")]
        [Category("Behavior")]
        public bool IsSeparator
        {
            get { return (bool)GetValue(IsSeparatorProperty); }
            set { SetValue(IsSeparatorProperty, value); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonGroup "/> class.
        /// </summary>
        public RibbonGroup()
        {
            // DefaultStyleKey makes the platform look up the default style and template for
            // RibbonGroup. OnApplyTemplate depends on that template for its named parts.
            this.DefaultStyleKey = typeof(RibbonGroup);
        }

        /// <summary>
        /// The Loaded handler sets this to true once. ApplyRibbonGroupMode and HasMiddleSizeState
        /// behave differently before that point. The setter is internal, so other types in the
        /// assembly can also change it.
        /// </summary>
        public bool IsLoaded { get; internal set; }
        /// <summary>
        /// True only while the Loaded handler applies the initial mode, so a group with IsFixedMode
        /// set can still start collapsed.
        /// </summary>
        bool ByPassFixedMode = false;

        /// <summary>
        /// Called when template is applied to the control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each lookup uses as, so a part that is missing or of a different type leaves the
            // field null instead of throwing.
            background = GetTemplateChild(RibbonGroupBackgroundName) as Border;
            border = GetTemplateChild(RibbonGroupBorderName) as Border;
            contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;

            dropDownButton = GetTemplateChild(DropDownButtonName) as DropDownButton;

            if (dropDownButton != null)
            {
                // Clicking the drop-down button sizes its drop-down from a contained gallery.
                // Dispose detaches this handler.
                dropDownButton.ButtonClick += new EventHandler(dropDownButton_ButtonClick);
            }

            header = GetTemplateChild(RibbonGroupHeaderName) as Button;
            rootLayout = GetTemplateChild(RibbonGroupLayoutName) as Grid;
            subRootLayout = GetTemplateChild(RibbonGroupSubLayoutName) as Grid;
            outerBorder = GetTemplateChild(RibbonGroupOuterBorderName) as Border;
            separatorBorder = GetTemplateChild(RibbonGroupSeparatorBorderName) as Border;

            // When IsSeparator was set before the template was applied, the property callback ran
            // while the part fields were still null, so the separator layout has to be applied
            // now.
            if (IsSeparator)
            {
                ApplySeparatorMode();
            }

            // The handler is attached each time the template is applied; the IsLoaded check makes
            // its body run only once per instance.
            Loaded += (sender, args) =>
                {
                    if (!IsLoaded)
                    {
                        IsLoaded = true;
                        ByPassFixedMode = true;
                        // Searched once at load so that the gallery field is filled before any
                        // drop-down click.
                        HasRibbonGallery(this);
                        // Records that the group started in a non-Default mode. This class only
                        // sets the flag, which is internal.
                        if (RibbonGroupMode != RibbonGroupMode.Default)
                        {
                            isDefaultRibbonGroupModeSet = true;
                        }
                        // A group declared Collapsed got its mode before loading, when no layout
                        // change was possible. The collapse is therefore applied now as if coming
                        // from Default, which also saves the width to restore later.
                        if (RibbonGroupMode == RibbonGroupMode.Collapsed)
                        {
                            ApplyRibbonGroupMode(RibbonGroupMode.Default);
                        }
                        // Reset so that later mode changes respect IsFixedMode again.
                        ByPassFixedMode = false;
                    }
                };
        }



        /// <summary>
        /// Switches the group between its full appearance and a separator purely by visibility. In
        /// separator mode the inner layout, header, outer border and border are collapsed and only
        /// the separator border is shown; otherwise the reverse applies. Parts missing from the
        /// template are skipped. Neither RibbonGroupMode nor the drop-down button is touched. It is
        /// called from OnApplyTemplate and from the IsSeparator callback.
        /// </summary>
        protected virtual void ApplySeparatorMode()
        {
            if (IsSeparator)
            {
                if (subRootLayout != null)
                {
                    subRootLayout.Visibility = Visibility.Collapsed;
                }
                if (header != null)
                {
                    header.Visibility = Visibility.Collapsed;
                }

                if (outerBorder != null)
                {
                    outerBorder.Visibility = Visibility.Collapsed;
                }
                if (border != null)
                {
                    border.Visibility = Visibility.Collapsed;
                }
                if (separatorBorder != null)
                {
                    separatorBorder.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (subRootLayout != null)
                {
                    subRootLayout.Visibility = Visibility.Visible;
                }
                if (header != null)
                {
                    header.Visibility = Visibility.Visible;
                }

                if (outerBorder != null)
                {
                    outerBorder.Visibility = Visibility.Visible;
                }
                if (border != null)
                {
                    border.Visibility = Visibility.Visible;
                }
                if (separatorBorder != null)
                {
                    separatorBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Caps the drop-down width using the gallery's RibbonGroupPopupWidth when it is a number,
        /// and 200 otherwise. Without a gallery, MaxDropDownWidth is left as it was.
        /// </summary>
        void dropDownButton_ButtonClick(object sender, EventArgs e)
        {
            if (HasRibbonGallery(this))
            {
                // Example: a RibbonGroupPopupWidth of 350 gives a cap of 350, and NaN gives 200.
                if (!double.IsNaN(gallery.RibbonGroupPopupWidth))
                {
                    dropDownButton.MaxDropDownWidth = gallery.RibbonGroupPopupWidth;
                }
                else
                {
                    dropDownButton.MaxDropDownWidth = 200;
                }
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Removes only the ButtonClick subscription. A new delegate for the same method and target
        /// compares equal, so -= detaches the handler added in OnApplyTemplate. The Loaded handler
        /// and the cached parts are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (dropDownButton != null)
            {
                dropDownButton.ButtonClick -= new EventHandler(dropDownButton_ButtonClick);
            }
        }
        /// <summary>
        /// The Loaded handler sets this when the group loads in a non-Default mode; nothing here
        /// clears it.
        /// </summary>
        internal bool isDefaultRibbonGroupModeSet = false;

        #endregion
    
        /// <summary>
        /// Names of the template parts that OnApplyTemplate looks up. A template must use these
        /// exact names, or the matching field stays null and its behavior is skipped.
        /// </summary>
        private const string RibbonGroupBackgroundName = "RibbonGroupBackground";
        private const string ContentPresenterName = "ContentPresenter";
        private const string DropDownButtonName = "DropDownButton";
        private const string RibbonGroupHeaderName = "Header";
        private const string RibbonGroupLayoutName = "RootItem";
        private const string RibbonGroupSubLayoutName = "SubRootItem";
        private const string RibbonGroupOuterBorderName = "RibbonGroupOuterBorder";
        private const string RibbonGroupSeparatorBorderName = "RibbonGroupSeparatorBorder1";
        private const string RibbonGroupBorderName = "RibbonGroupBorder";

        /// <summary>
        /// Template parts cached by OnApplyTemplate; any of them may be null when the template
        /// lacks that part.
        /// </summary>
        private Border background, border;
        private ContentPresenter contentPresenter;
        private DropDownButton dropDownButton;
        private Button header;
        private Grid rootLayout, subRootLayout;
        private Border outerBorder, separatorBorder;
        /// <summary>
        /// The width recorded when collapsing from Default and reused when restoring. It starts at
        /// 0, which the restore step treats the same as NaN.
        /// </summary>
        double savedWidth;

        /// <summary>
        /// Backing field for ParentItemsControl; the RibbonBar and RibbonTabItem properties are
        /// derived from it.
        /// </summary>
        private ItemsControl parentItemsControl;
    }
}
