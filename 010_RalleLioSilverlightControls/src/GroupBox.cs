/*
 * Implements a templated Silverlight group box that shows content between a primary and a
 * secondary header and can collapse down to its headers. OnApplyTemplate looks up the named
 * template parts and attaches mouse and click handlers. The collapse button toggles IsCollapsed,
 * whose change callback calls DoCollapse or DoExpand. Those methods measure the primary dock panel
 * and choose whether height or width changes from the header position. They then either set the
 * size at once or give a target to a DispatcherTimer whose ticks interpolate Width or Height.
 * Header position, visibility and hover state reach the parts through property callbacks, the
 * border thickness and rotation helpers, and the visual state manager.
 */
using System;
using System.Linq;
using RalleLio.Silverlight.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.ComponentModel;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a content control with header and footer controls.
    /// </summary>
    [TemplatePart(Name = "ContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "SecondaryHeaderLayout", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PrimaryHeader", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = GroupBox.ControlBorderName, Type = typeof(Border))]
    [TemplatePart(Name = GroupBox.RootName, Type = typeof(Grid))]
    [TemplatePart(Name = GroupBox.CollapseButtonName, Type = typeof(Button))]
    [TemplatePart(Name = "ContentLayout", Type = typeof(Grid))]
    [Description("Represents a content control with header and footer controls.")]
    [ContentProperty("Content")]
    public class GroupBox : Control
    {
        //private constants
        private const string HeaderPrimaryName = "PrimaryHeader";
        /// <summary>
        /// Each constant is the x:Name of a template part looked up in OnApplyTemplate; a template
        /// that lacks one of these names leaves the matching field null.
        /// </summary>
        private const string HeaderSecondaryName = "SecondaryHeader";
        private const string CollapseButtonName = "CollapseButton";
        private const string ContentName = "ContentPresenter";
        private const string RootName = "Root";
        private const string HeaderPrimaryLayoutName = "PrimaryHeaderLayout";
        private const string HeaderSecondaryLayoutName = "SecondaryHeaderLayout";
        private const string ContentLayoutName = "ContentLayout";
        private const string ControlBorderName = "ControlBorder";
        private const string HeaderPrimaryBackgroundName = "PrimaryHeaderBackground";
        private const string HeaderPrimaryHighlightBackgroundName = "PrimaryHeaderHighlightBackground";
        private const string HeaderSecondaryBackgroundName = "SecondaryHeaderBackground";
        private const string HeaderSecondaryHighlightBackgroundName = "SecondaryHeaderHighlightBackground";
        private const string DockPanelPrimaryName = "DockPanelPrimary";
        private const string DockPanelSecondaryName = "DockPanelSecondary";
        private const string RotationElementPrimaryName = "TransformerPrimary";
        private const string RotationElementSecondaryName = "TransformerSecondary";

        //private instances
        private RotationElement transformerPrimary;
        /// <summary>
        /// The RotationElement parts whose LayoutTransform ApplyTransformation replaces; when
        /// either is null, no header rotation is applied at all.
        /// </summary>
        private RotationElement transformerSecondary;
        private ContentPresenter primaryHeader;
        private ContentPresenter secondaryHeader;
        /// <summary>
        /// The content presenter; CollapseToSecondaryHeader and CollapseToBothHeaders hide it,
        /// CollapseToPrimaryHeader leaves it alone, and DoExpand always shows it again.
        /// </summary>
        private ContentPresenter content;
        /// <summary>
        /// Clicking it toggles IsCollapsed; its content may be a StackPanel holding the two arrow
        /// glyphs that OnIsCollapsedProprertyChanged swaps.
        /// </summary>
        private Button collapseButton;
        private Border controlBorder;
        private Grid root;
        private Grid primaryHeaderLayout;
        private Grid secondaryHeaderLayout;
        private Grid contentLayout;
        /// <summary>
        /// Header backgrounds and their highlight overlays; ApplyBordersThickness sets their
        /// BorderThickness from the header positions and returns early unless all four are present.
        /// </summary>
        private Border headerPrimaryBorder;
        private Border headerPrimaryHighlightBorder;
        private Border headerSecondaryBorder;
        private Border headerSecondaryHighlightBorder;
        /// <summary>
        /// Dock panels holding the header strips; every collapse mode reads dockPanelPrimary's
        /// DesiredSize as the collapsed size, and both panels have layout animations switched off
        /// while a resize runs.
        /// </summary>
        private DockPanel dockPanelPrimary;
        private DockPanel dockPanelSecondary;
        /// <summary>
        /// Drives the expand/collapse animation; created once in the constructor and started only
        /// by DoCollapse or DoExpand, so it is reused by every run.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Tells timer_Tick which direction to animate: set to true by DoExpand and to false by
        /// DoCollapse before any timer start.
        /// </summary>
        private bool isExpanding = false;
        /// <summary>
        /// Backing value for IsLayoutAnimationEnabled; it is copied to both dock panels in
        /// OnApplyTemplate and again whenever a resize finishes.
        /// </summary>
        private bool isLayoutAnimationEnabled = true;
        /// <summary>
        /// Hover flags read by UpdateVisualState; the primary flag takes precedence when both are
        /// true, and the collapse button shares the primary flag.
        /// </summary>
        private bool isMouseOverPrimaryHeader = false;
        private bool isMouseOverSecondaryHeader = false;
        /// <summary>
        /// Backing value for UseDefaultSize; true means expanding returns to DefaultWidth and
        /// DefaultHeight, and collapsing animates down from them.
        /// </summary>
        private bool useDefaultSizes = true;

        /// <summary>
        /// When false, DoCollapse and DoExpand write the final size immediately instead of starting
        /// the timer; the constructor turns it on.
        /// </summary>
        public bool IsExpandCollapseAnimationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is layout animation enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is layout animation enabled; otherwise, <c>false</c>.
        /// </value>
        [Description("Gets or sets a value indicating whether this instance is layout animation enabled.")]
        [Category("Behavior")]
        public bool IsLayoutAnimationEnabled
        {
            // Changing this only stores the flag; the dock panels receive the new value at the
            // next OnApplyTemplate or when a collapse or expand finishes.
            get { return isLayoutAnimationEnabled; }
            set { isLayoutAnimationEnabled = value; }
        }

        /// <summary>
        /// Occurs when the IsCollapsed property is changed.
        /// </summary>
        [Category("Action")]
        [Description("Occurs when the IsCollapsed property is changed.")]
        public event EventHandler IsCollapsedChanged;

        /// <summary>
        /// Called when the IsCollapsedProperty is changed.
        /// </summary>
        protected virtual void OnIsCollapsedChanged()
        {
            // Raised from the IsCollapsed change callback after DoCollapse or DoExpand has
            // returned, so with animation enabled a handler can still see the old size while the
            // timer runs.
            if (IsCollapsedChanged != null)
            {
                IsCollapsedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both default to true in the constructor. IsAutoTranformationEnabled gates the header
        /// rotation in ApplyTransformation; IsHighlightStateEnabled gates the hover visual states
        /// in UpdateVisualState.
        /// </summary>
        public bool IsAutoTranformationEnabled { get; set; }
        public bool IsHighlightStateEnabled { get; set; }

        /// <summary>
        /// Gets or sets secondary header's corner radius
        /// </summary>
        /// <value>
        /// CornerRadius type value indicating the corner radius. Defaults to CornerRadius(0.0).
        /// </value>
        [Category("Appearance")]
        [Description("Gets or sets secondary header's corner radius")]
        public CornerRadius CornerRadiusSecondaryHeader
        {
            get { return (CornerRadius)GetValue(CornerRadiusSecondaryHeaderProperty); }
            set { SetValue(CornerRadiusSecondaryHeaderProperty, value); }
        }
        /// <summary>
        /// Registered without a change callback, and no code in this class reads it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusSecondaryHeaderProperty = DependencyProperty.Register("CornerRadiusSecondaryHeader", typeof(CornerRadius), typeof(GroupBox), new PropertyMetadata(new CornerRadius(0)));


        /// <summary>
        /// Gets or sets primary header's corner radius
        /// </summary>
        /// <value>
        /// CornerRadius type value indicating the corner radius. Defaults to CornerRadius(0.0).
        /// </value>
        [Category("Appearance")]
        [Description("Gets or sets primary header's corner radius")]
        public CornerRadius CornerRadiusPrimaryHeader
        {
            get { return (CornerRadius)GetValue(CornerRadiusPrimaryHeaderProperty); }
            set { SetValue(CornerRadiusPrimaryHeaderProperty, value); }
        }
        public static readonly DependencyProperty CornerRadiusPrimaryHeaderProperty = DependencyProperty.Register("CornerRadiusPrimaryHeader", typeof(CornerRadius), typeof(GroupBox), new PropertyMetadata(new CornerRadius(0)));


        /// <summary>
        /// Gets or sets corner radius.
        /// </summary>
        /// <value>
        /// CornerRadius type value indicating the corner radius. Defaults to CornerRadius(3.0).
        /// </value>
        [Description("Gets or sets corner radius.")]
        [Category("Appearance")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        /// <summary>
        /// Defaults to 3, unlike the two header radii, which default to 0; like them it has no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(GroupBox), new PropertyMetadata(new CornerRadius(3)));


        private static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the GroupBox's Content data template
        /// </summary>
        /// <value>
        /// DataTemplate type value indicating the Content data template.
        /// </value>
        [Description("Gets or sets the GroupBox's Content data template.")]
        [Category("Behavior")]
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnContentTemplatePropertyChanged)));

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the GroupBox's content.
        /// </summary>
        /// <value>
        /// Object value indicating the GroupBox's content.
        /// </value>
        [Description("Gets or sets the GroupBox's content.")]
        [Category("Behavior")]
        public object Content
        {
            // The class-level ContentProperty attribute names this property, so child elements
            // written inside a GroupBox in XAML are assigned here.
            get { return (object)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnContentPropertyChanged)));

        private static void OnCollapseButtonTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the data template of the expand/collapse button.
        /// </summary>
        /// <value>
        /// DataTemplate value indicating the arrow button's data template.
        /// </value>
        [Description("Gets or sets the data template of the expand/collapse button.")]
        [Category("Appearance")]
        public DataTemplate CollapseButtonTemplate
        {
            get { return (DataTemplate)GetValue(CollapseButtonTemplateProperty); }
            set { SetValue(CollapseButtonTemplateProperty, value); }
        }
        public static readonly DependencyProperty CollapseButtonTemplateProperty = DependencyProperty.Register("CollapseButtonTemplate", typeof(DataTemplate), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnCollapseButtonTemplatePropertyChanged)));

        private static void OnCollapseButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
                // Before the template is applied, collapseButton is null and nothing happens here;
                // OnApplyTemplate copies CollapseButtonStyle onto the button later, so a style set
                // early still takes effect.
                if (groupBox.collapseButton != null)
                {
                    groupBox.collapseButton.Style = groupBox.CollapseButtonStyle;
                }
            }
        }

        /// <summary>
        /// Gets or sets the style of the CollapseButton control which is shown when the popup is opened.
        /// </summary>
        /// <value>
        /// Style value representing the popup's arrow button style.
        /// </value>
        [Category("Appearance")]
        [Description("Gets or sets the style of the CollapseButton control which is shown when the popup is opened.")]
        public Style CollapseButtonStyle
        {
            get { return (Style)GetValue(CollapseButtonStyleProperty); }
            set { SetValue(CollapseButtonStyleProperty, value); }
        }
        /// <summary>
        /// Defaults to null; a change made after the template is applied is pushed to the button by
        /// OnCollapseButtonStylePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CollapseButtonStyleProperty = DependencyProperty.Register("CollapseButtonStyle", typeof(Style), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnCollapseButtonStylePropertyChanged)));

        private static void OnPrimaryHeaderContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Get or sets the data template of the primary header.
        /// </summary>
        [Description("Gets or sets the data template of the primary header.")]
        [Category("Behavior")]
        public DataTemplate PrimaryHeaderContentTemplate
        {
            get { return (DataTemplate)GetValue(PrimaryHeaderContentTemplateProperty); }
            set { SetValue(PrimaryHeaderContentTemplateProperty, value); }
        }
        public static readonly DependencyProperty PrimaryHeaderContentTemplateProperty = DependencyProperty.Register("PrimaryHeaderContentTemplate", typeof(DataTemplate), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnPrimaryHeaderContentTemplatePropertyChanged)));

        private static void OnSecondaryHeaderContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the data template of the secondary header shown when the group box is collapsed.
        /// </summary>
        public DataTemplate SecondaryHeaderContentTemplate
        {
            get { return (DataTemplate)GetValue(SecondaryHeaderContentTemplateProperty); }
            set { SetValue(SecondaryHeaderContentTemplateProperty, value); }
        }
        public static readonly DependencyProperty SecondaryHeaderContentTemplateProperty = DependencyProperty.Register("SecondaryHeaderContentTemplate", typeof(DataTemplate), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSecondaryHeaderContentTemplatePropertyChanged)));

        private static void OnSecondaryHeaderContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the content of the secondary header shown when the group box is collapsed.
        /// </summary>
        public object SecondaryHeaderContent
        {
            get { return (object)GetValue(SecondaryHeaderContentProperty); }
            set { SetValue(SecondaryHeaderContentProperty, value); }
        }
        /// <summary>
        /// Shown in the secondary header. DoCollapse forces ShowSecondaryHeader on in
        /// CollapseToSecondaryHeader and CollapseToBothHeaders, so this content stays visible while
        /// collapsed in those modes.
        /// </summary>
        public static readonly DependencyProperty SecondaryHeaderContentProperty = DependencyProperty.Register("SecondaryHeaderContent", typeof(object), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSecondaryHeaderContentPropertyChanged)));

        private static void OnPrimaryHeaderContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the content of the primary header.
        /// </summary>
        public object PrimaryHeaderContent
        {
            get { return (object)GetValue(PrimaryHeaderContentProperty); }
            set { SetValue(PrimaryHeaderContentProperty, value); }
        }
        /// <summary>
        /// Shown in the primary header. CollapseToPrimaryHeader and CollapseToBothHeaders force
        /// ShowPrimaryHeader on, so this content remains visible while collapsed in those modes.
        /// </summary>
        public static readonly DependencyProperty PrimaryHeaderContentProperty = DependencyProperty.Register("PrimaryHeaderContent", typeof(object), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(OnPrimaryHeaderContentPropertyChanged)));

        /// <summary>
        /// Runs on each actual change of IsCollapsed, including changes made from code such as the
        /// header-position callbacks. It starts the resize, swaps the arrow glyphs and then raises
        /// IsCollapsedChanged.
        /// </summary>
        private static void OnIsCollapsedProprertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
                // When the collapse button's content is a StackPanel, its child 0 is treated as
                // the expanded glyph and child 1 as the collapsed glyph, so such a panel needs at
                // least two children.
                StackPanel stackPanel = groupBox.collapseButton != null ? groupBox.collapseButton.Content as StackPanel : null;
                if (groupBox.IsCollapsed)
                {
                    groupBox.DoCollapse();
                    if (stackPanel != null)
                    {
                        // Collapsed: child 1 is shown and child 0 is hidden; the else branch does
                        // the reverse.
                        stackPanel.Children[1].Visibility = Visibility.Visible;
                        stackPanel.Children[0].Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    groupBox.DoExpand();
                    if (stackPanel != null)
                    {
                        stackPanel.Children[1].Visibility = Visibility.Collapsed;
                        stackPanel.Children[0].Visibility = Visibility.Visible;
                    }
                }
                // Raised once the resize has begun, whether the size was written at once or handed
                // to the timer.
                groupBox.OnIsCollapsedChanged();
            }
        }

        /// <summary>
        /// Sizes restored on expand when UseDefaultSize is true, and the start size of a collapse
        /// animation in that case; the constructor sets both to 200.
        /// </summary>
        public double DefaultWidth { get; set; }
        public double DefaultHeight { get; set; }

        /// <summary>
        /// Shrinks the control to its header strip and does nothing until all five collapse parts
        /// exist. It records the current actual and explicit sizes for a later expand and lets
        /// CollapseMode decide which parts stay visible. It measures the primary dock panel after
        /// forced layout passes, using height when the governing header is Top or Bottom and width
        /// when it is Left or Right. The new size is then written at once or becomes the timer's
        /// target.
        /// </summary>
        protected virtual void DoCollapse()
        {
            if (!HasCollapseParts())
            {
                return;
            }
            // Layout animations stay off while the size changes; they are switched back to
            // IsLayoutAnimationEnabled only when the resize is done, either below or on the final
            // timer tick.
            this.dockPanelSecondary.EnableLayoutAnimations = false;
            this.dockPanelPrimary.EnableLayoutAnimations = false;
            this.dockPanelSecondary.ClearCaches();
            this.dockPanelPrimary.ClearCaches();
            // Both axis flags and progress are reset so that an axis left over from an earlier run
            // cannot animate alongside the new one.
            this.doHeightAnimation = false;
            this.doWidthAnimation = false;
            this.progress = 0;

            double newHeight = 0;
            double newWidth = 0;
            // ActualWidth and ActualHeight are the rendered size a non-default expand animates
            // back to. Width and Height may be NaN for an auto-sized control, and restoring NaN
            // later returns the control to auto sizing.
            savedWidth = this.ActualWidth;
            savedHeight = this.ActualHeight;
            this.savedDefaultHeight = this.Height;
            this.savedDefaultWidth = this.Width;

            // Example: in CollapseToPrimaryHeader with HeaderPositionPrimary Top and a primary
            // dock panel that measures 24 high, only doHeightAnimation is set and newHeight
            // becomes 24, while newWidth stays 0 and is not used.
            switch (CollapseMode)
            {
                case GroupBoxCollapseMode.CollapseToPrimaryHeader:
                    // The secondary dock panel is hidden, and a layout pass is forced so that
                    // dockPanelPrimary.DesiredSize reflects the remaining parts before it is read.
                    this.dockPanelSecondary.Visibility = Visibility.Collapsed;
                    this.dockPanelPrimary.UpdateLayout();
                    // Forcing ShowPrimaryHeader on runs its callback, which makes the primary
                    // header layout visible. The flag stays on after a later expand.
                    ShowPrimaryHeader = true;
                    switch (this.HeaderPositionPrimary)
                    {
                        case Position.Top:
                        case Position.Bottom:
                            this.doHeightAnimation = true;
                            // The primary dock panel's desired height becomes the collapsed
                            // height; for Left and Right headers its desired width is used
                            // instead.
                            newHeight = this.dockPanelPrimary.DesiredSize.Height;
                            break;
                        case Position.Left:
                        case Position.Right:
                            this.doWidthAnimation = true;
                            newWidth = this.dockPanelPrimary.DesiredSize.Width;
                            break;
                    }
                    break;
                // Hides the primary header layout and the content, measures dockPanelPrimary, and
                // takes the axis from HeaderPositionSecondary.
                case GroupBoxCollapseMode.CollapseToSecondaryHeader:
                    this.ShowSecondaryHeader = true;
                    this.primaryHeaderLayout.Visibility = Visibility.Collapsed;
                    this.content.Visibility = Visibility.Collapsed;
                    // All three UpdateLayout calls run before DesiredSize is read, so that the
                    // visibility changes just made are included in the measurement.
                    this.dockPanelPrimary.UpdateLayout();
                    this.dockPanelSecondary.UpdateLayout();
                    this.secondaryHeaderLayout.UpdateLayout();
                    switch (this.HeaderPositionSecondary)
                    {
                        case Position.Top:
                        case Position.Bottom:
                            this.doHeightAnimation = true;
                            newHeight = this.dockPanelPrimary.DesiredSize.Height;
                            break;
                        case Position.Left:
                        case Position.Right:
                            this.doWidthAnimation = true;
                            newWidth = this.dockPanelPrimary.DesiredSize.Width;
                            break;
                    }
                    break;
                // Keeps both headers and hides only the content; the axis follows
                // HeaderPositionPrimary. ApplyBordersThickness, called at the end, then drops the
                // doubled border line between the two headers.
                case GroupBoxCollapseMode.CollapseToBothHeaders:
                    this.ShowPrimaryHeader = true;
                    this.ShowSecondaryHeader = true;
                    this.content.Visibility = Visibility.Collapsed;
                    this.dockPanelPrimary.UpdateLayout();
                    this.dockPanelSecondary.UpdateLayout();
                    this.secondaryHeaderLayout.UpdateLayout();

                    switch (this.HeaderPositionPrimary)
                    {
                        case Position.Top:
                        case Position.Bottom:
                            this.doHeightAnimation = true;
                            newHeight = this.dockPanelPrimary.DesiredSize.Height;
                            break;
                        case Position.Left:
                        case Position.Right:
                            this.doWidthAnimation = true;
                            newWidth = this.dockPanelPrimary.DesiredSize.Width;
                            break;
                    }
                    break;
            }

            // Sets the direction for timer_Tick before the timer can be started below.
            isExpanding = false;
            if (IsExpandCollapseAnimationEnabled == false)
            {
                //if we dont use animation just set the new height/width
                if (this.doHeightAnimation)
                {
                    // Only the chosen axis is written; the other keeps its current value.
                    this.Height = newHeight;
                }
                else if (this.doWidthAnimation)
                {
                    this.Width = newWidth;
                }
                // Without animation the resize is already complete, so layout animations are
                // restored immediately.
                this.dockPanelSecondary.EnableLayoutAnimations = this.IsLayoutAnimationEnabled;
                this.dockPanelPrimary.EnableLayoutAnimations = this.IsLayoutAnimationEnabled;
            }
            else
            {
                // Stopping first makes a collapse that interrupts a running expand restart from
                // progress 0 in the new direction, instead of mixing with the old ticks.
                this.timer.Stop();
                if (this.doHeightAnimation)
                {
                    this.targetHeight = newHeight;
                    // The timer starts only when an axis was chosen; if neither flag is set, the
                    // size is left unchanged.
                    this.timer.Start();
                }
                else if (this.doWidthAnimation)
                {
                    this.targetWidth = newWidth;
                    this.timer.Start();
                }
            }

            // Border lines depend on IsCollapsed and CollapseMode, so they are recomputed after
            // every collapse.
            this.ApplyBordersThickness();
        }

        /// <summary>
        /// Maps the shared progress to a size between from and to, using ExponentialInterpolation
        /// through GetCalculatedPoint. Only the Y coordinate carries the value; X stays 0. Example:
        /// from 200 to 30 with an interpolated alpha of 0.5 gives 200 + 0.5 × (30 − 200) = 115.
        /// </summary>
        private double DoAnimation(double from, double to)
        {
            Point point = GetCalculatedPoint(new ExponentialInterpolation(),
                new Point(0, from),
                new Point(0, to), progress);
            return point.Y;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the DefaultWidth and DefaultHeight properties.
        /// </summary>
        [Description("Gets or sets a value indicating whether to use the DefaultWidth and DefaultHeight properties.")]
        public bool UseDefaultSize
        {
            // When false, an expand restores the Width and Height recorded by the last collapse
            // instead of DefaultWidth and DefaultHeight.
            get { return useDefaultSizes; }
            set { useDefaultSizes = value; }
        }

        /// <summary>
        /// Advances progress by 0.04 per tick, so a run takes about 25 ticks. Intermediate ticks
        /// set the single animated axis from DoAnimation. The last tick clamps progress to 1,
        /// writes the exact final size and re-enables the dock panels' layout animations.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.progress += 0.04;
            if (this.progress >= 1)
            {
                this.timer.Stop();
                // Because progress is left at 1, the next run must reset it; DoCollapse and
                // DoExpand both set it to 0 before starting the timer.
                this.progress = 1;
                //animation is done
                if (this.isExpanding)
                {
                    //animated expand animation ended - set width/height according 
                    //to UseDefaultSize
                    if (UseDefaultSize)
                    {
                        // Both Width and Height are written on expand, so the axis that was not
                        // animated also returns to its default or saved value.
                        this.Width = this.DefaultWidth;
                        this.Height = this.DefaultHeight;
                    }
                    else
                    {
                        this.Width = this.savedDefaultWidth;
                        this.Height = this.savedDefaultHeight;
                    }
                }
                else
                {
                    // End of a collapse: the target of the animated axis is written directly
                    // rather than through DoAnimation.
                    if (this.doWidthAnimation)
                    {
                        this.Width = this.targetWidth;
                    }
                    if (this.doHeightAnimation)
                    {
                        this.Height = this.targetHeight;
                    }
                }
                this.dockPanelSecondary.EnableLayoutAnimations = this.IsLayoutAnimationEnabled;
                this.dockPanelPrimary.EnableLayoutAnimations = this.IsLayoutAnimationEnabled;
            }
            else
            {
                //we are in the middle of the animation
                if (this.isExpanding == false)
                {
                    // Collapse animates from the start size toward the measured header size. The
                    // start size is DefaultHeight or DefaultWidth with UseDefaultSize; otherwise
                    // it is the actual size saved in DoCollapse.
                    if (this.doHeightAnimation)
                    {
                        // Example: DefaultHeight 200 and targetHeight 30 make the height move from
                        // 200 toward 30, reaching exactly 30 when the final tick writes
                        // targetHeight.
                        if (UseDefaultSize)
                        {
                            double height = DoAnimation(this.DefaultHeight, this.targetHeight);
                            this.Height = height;
                        }
                        else
                        {
                            double height = DoAnimation(this.savedHeight, this.targetHeight);
                            this.Height = height;
                        }
                    }
                    else if (this.doWidthAnimation)
                    {
                        if (UseDefaultSize)
                        {
                            double width = DoAnimation(this.DefaultWidth, this.targetWidth);
                            this.Width = width;
                        }
                        else
                        {
                            double width = DoAnimation(this.savedWidth, this.targetWidth);
                            this.Width = width;
                        }
                    }
                }
                else
                {
                    // Expand runs the same curve in reverse, from the collapsed size stored in
                    // targetHeight or targetWidth back to the default or saved size.
                    if (this.doHeightAnimation)
                    {
                        if (UseDefaultSize)
                        {
                            double height = DoAnimation(this.targetHeight, this.DefaultHeight);
                            this.Height = height;
                        }
                        else
                        {
                            double height = DoAnimation(this.targetHeight, this.savedHeight);
                            this.Height = height;
                        }
                    }
                    else if (this.doWidthAnimation)
                    {
                        if (UseDefaultSize)
                        {
                            double width = DoAnimation(this.targetWidth, this.DefaultWidth);
                            this.Width = width;
                        }
                        else
                        {
                            double width = DoAnimation(this.targetWidth, this.savedWidth);
                            this.Width = width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blends linearly between two points using the alpha that the interpolation object derives
        /// from progress; alpha 0 returns from and alpha 1 returns to.
        /// </summary>
        Point GetCalculatedPoint(Interpolation interpolation, Point from, Point to, double progress)
        {
            Point value = new Point();
            double alpha = interpolation.GetAlpha(progress);

            value.X = from.X + alpha * (to.X - from.X);
            value.Y = from.Y + alpha * (to.Y - from.Y);
            return value;
        }

        double savedWidth; /* saved width of the control - when expand is completed the control's width should be the saved one */
        double savedHeight;/* saved height of the control - when expand is completed the control's height should be the saved one */
        double savedDefaultWidth; /* if UseDefaultSize is not set - when expand ended the control's width should be the same as the width before collapse*/
        double savedDefaultHeight; /* if UseDefaultSize is not set - when expand ended the control's height should be the same as the height before collapse*/
        /// <summary>
        /// Which axis the current run resizes. DoCollapse sets at most one of them, DoExpand reuses
        /// whatever the last collapse chose, and the header-position callbacks clear both.
        /// </summary>
        private bool doHeightAnimation;
        private bool doWidthAnimation;
        /// <summary>
        /// The collapsed size: the goal of a collapse and, for an expand, the size the animation
        /// starts from.
        /// </summary>
        private double targetWidth;
        private double targetHeight;
        /// <summary>
        /// Shared animation position from 0 to 1, stepped by timer_Tick and reset by DoCollapse and
        /// DoExpand.
        /// </summary>
        private double progress;


        /// <summary>
        /// Restores the parts DoCollapse hid and grows the control back, again doing nothing unless
        /// all collapse parts exist. Without animation it writes the default or saved size at once.
        /// With animation it records the current actual size as the start and restarts the timer,
        /// which resizes along the axis chosen by the last collapse.
        /// </summary>
        protected virtual void DoExpand()
        {
            if (!HasCollapseParts())
            {
                return;
            }
            this.dockPanelSecondary.EnableLayoutAnimations = false;
            this.dockPanelPrimary.EnableLayoutAnimations = false;
            this.dockPanelSecondary.ClearCaches();
            this.dockPanelPrimary.ClearCaches();

            isExpanding = true;

            // The secondary dock panel is always shown again, while the secondary header layout
            // itself follows ShowSecondaryHeader.
            this.dockPanelSecondary.Visibility = Visibility.Visible;
            if (this.ShowSecondaryHeader)
            {
                this.secondaryHeaderLayout.Visibility = Visibility.Visible;
            }
            else
            {
                this.secondaryHeaderLayout.Visibility = Visibility.Collapsed;
            }
            // This only makes the primary header visible. When ShowPrimaryHeader is false, the
            // layout keeps whatever visibility it already had.
            if (this.ShowPrimaryHeader)
            {
                this.primaryHeaderLayout.Visibility = Visibility.Visible;
            }
            this.content.Visibility = Visibility.Visible;
            if (IsExpandCollapseAnimationEnabled == false)
            {
                //if we dont use animation just set the new width/height
                if (UseDefaultSize)
                {
                    // Height and Width are both written, replacing the single axis set by the
                    // collapse.
                    this.Height = this.DefaultHeight;
                    this.Width = this.DefaultWidth;
                }
                else
                {
                    // Restores Width and Height as recorded in DoCollapse, including NaN for a
                    // control that was auto-sized.
                    this.Width = this.savedDefaultWidth;
                    this.Height = this.savedDefaultHeight;
                }
                this.dockPanelSecondary.EnableLayoutAnimations = this.IsLayoutAnimationEnabled;
                this.dockPanelPrimary.EnableLayoutAnimations = this.IsLayoutAnimationEnabled;
            }
            else
            {
                //if animation is eanbled stop the timer, and start it again
                this.timer.Stop();
                // Progress restarts at 0 so that an expand interrupting a collapse begins a full
                // run from the current size.
                this.progress = 0;
                //target width/height should be the cuttent width as animation started from the current size
                this.targetHeight = this.ActualHeight;
                this.targetWidth = this.ActualWidth;
                this.timer.Start();
            }

            // Recomputed because the doubled-line rule in ApplyBordersThickness applies only while
            // IsCollapsed is true, and the property already holds its new value here.
            this.ApplyBordersThickness();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the group box is collapsed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is collapsed; otherwise, <c>false</c>.
        /// </value>
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }
        /// <summary>
        /// Defaults to false, and its callback performs the resize, so setting the property from
        /// code behaves like clicking the collapse button. Assigning the current value again
        /// triggers no callback.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(GroupBox), new PropertyMetadata(false, new PropertyChangedCallback(OnIsCollapsedProprertyChanged)));

        /// <summary>
        /// Acts only once the template has supplied secondaryHeaderLayout. It sets that layout's
        /// visibility from the flag and then calls ResetLayout on the secondary dock panel when
        /// that panel exists.
        /// </summary>
        private static void OnShowSecondaryHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
                if (groupBox.secondaryHeaderLayout != null)
                {
                    if (groupBox.ShowSecondaryHeader)
                    {
                        groupBox.secondaryHeaderLayout.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        groupBox.secondaryHeaderLayout.Visibility = Visibility.Collapsed;
                    }

                    if (groupBox.dockPanelSecondary != null)
                    {
                        groupBox.dockPanelSecondary.ResetLayout();
                    }
                }
            }
        }

        /// <summary>
        /// GetsGets or sets a value indicating whether to show or hide the secondary header.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show secondary header]; otherwise, <c>false</c>.
        /// </value>
        [Description("GetsGets or sets a value indicating whether to show or hide the secondary header.")]
        [Category("Behavior")]
        public bool ShowSecondaryHeader
        {
            get { return (bool)GetValue(ShowSecondaryHeaderProperty); }
            set { SetValue(ShowSecondaryHeaderProperty, value); }
        }
        /// <summary>
        /// Defaults to true. DoCollapse sets it to true in the two modes that keep the secondary
        /// header, and DoExpand reads it to decide that header's visibility.
        /// </summary>
        public static readonly DependencyProperty ShowSecondaryHeaderProperty = DependencyProperty.Register("ShowSecondaryHeader", typeof(bool), typeof(GroupBox), new PropertyMetadata(true, new PropertyChangedCallback(OnShowSecondaryHeaderPropertyChanged)));

        /// <summary>
        /// Acts only once the template has supplied primaryHeaderLayout. It also runs when
        /// DoCollapse forces ShowPrimaryHeader on, which is how the collapsed box makes that header
        /// visible.
        /// </summary>
        private static void OnShowPrimaryHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
                if (groupBox.primaryHeaderLayout != null)
                {
                    if (groupBox.ShowPrimaryHeader)
                    {
                        groupBox.primaryHeaderLayout.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        groupBox.primaryHeaderLayout.Visibility = Visibility.Collapsed;
                    }
                    if (groupBox.dockPanelPrimary != null)
                    {
                        groupBox.dockPanelPrimary.ResetLayout();
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show or hide the primary header.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show primary header]; otherwise, <c>false</c>.
        /// </value>
        [Description("Gets or sets a value indicating whether to show or hide the primary header.")]
        [Category("Behavior")]
        public bool ShowPrimaryHeader
        {
            get { return (bool)GetValue(ShowPrimaryHeaderProperty); }
            set { SetValue(ShowPrimaryHeaderProperty, value); }
        }
        /// <summary>
        /// Defaults to true; DoCollapse sets it to true in CollapseToPrimaryHeader and
        /// CollapseToBothHeaders.
        /// </summary>
        public static readonly DependencyProperty ShowPrimaryHeaderProperty = DependencyProperty.Register("ShowPrimaryHeader", typeof(bool), typeof(GroupBox), new PropertyMetadata(true, new PropertyChangedCallback(OnShowPrimaryHeaderPropertyChanged)));

        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets the GroupBox's arrow brush
        /// </summary>
        /// <value>
        /// Brush value indicating the arrow color
        /// </value>
        [Category("Appearance")]
        [Description("Gets or sets the GroupBox's arrow brush.")]
        public Brush ArrowBrush
        {
            get { return (Brush)GetValue(ArrowBrushProperty); }
            set { SetValue(ArrowBrushProperty, value); }
        }
        public static readonly DependencyProperty ArrowBrushProperty = DependencyProperty.Register("ArrowBrush", typeof(Brush), typeof(GroupBox), new PropertyMetadata(null, new PropertyChangedCallback(ArrowBrushPropertyChanged)));

        private static void OnShowCollapseArrowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
                ApplyCollapseArrowVisibility(groupBox);
            }
        }

        /// <summary>
        /// Shared by the ShowCollapseArrow callback and OnApplyTemplate, so a value set before the
        /// template exists is applied once the parts are found. It needs both the button and the
        /// primary header presenter; the 16-unit right margin leaves room beside the header content
        /// for the visible button.
        /// </summary>
        private static void ApplyCollapseArrowVisibility(GroupBox box)
        {
            if (box.collapseButton != null &&
                box.primaryHeader != null)
            {
                if (box.ShowCollapseArrow)
                {
                    box.collapseButton.Visibility = Visibility.Visible;
                    box.primaryHeader.Margin = new Thickness(0, 0, 16, 0);
                }
                else
                {
                    box.collapseButton.Visibility = Visibility.Collapsed;
                    box.primaryHeader.Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the arrow button
        /// </summary>
        /// <value>
        /// 	<c>true</c> if shoving the arrow button; otherwise, <c>false</c>.
        /// </value>
        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether to show the arrow button.")]
        public bool ShowCollapseArrow
        {
            get { return (bool)GetValue(ShowCollapseArrowProperty); }
            set { SetValue(ShowCollapseArrowProperty, value); }
        }
        /// <summary>
        /// Defaults to true, so by default the button is visible and the 16-unit margin is applied.
        /// </summary>
        public static readonly DependencyProperty ShowCollapseArrowProperty = DependencyProperty.Register("ShowCollapseArrow", typeof(bool), typeof(GroupBox), new PropertyMetadata(true, new PropertyChangedCallback(OnShowCollapseArrowPropertyChanged)));

        private static void OnCollapseModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            if (groupBox != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the collapse mode
        /// </summary>
        /// <value>
        /// <c>GroupBoxCollapseMode</c> value indicating the collapse mode of the group box
        /// </value>
        [Description("Gets or sets the collapse mode.")]
        [Category("Behavior")]
        public GroupBoxCollapseMode CollapseMode
        {
            get { return (GroupBoxCollapseMode)GetValue(CollapseModeProperty); }
            set { SetValue(CollapseModeProperty, value); }
        }
        /// <summary>
        /// Defaults to CollapseToPrimaryHeader. The value is read only when DoCollapse or
        /// ApplyBordersThickness runs, so a change made while collapsed affects the next collapse
        /// and the next border refresh.
        /// </summary>
        public static readonly DependencyProperty CollapseModeProperty = DependencyProperty.Register("CollapseMode", typeof(GroupBoxCollapseMode), typeof(GroupBox), new PropertyMetadata(GroupBoxCollapseMode.CollapseToPrimaryHeader, new PropertyChangedCallback(OnCollapseModePropertyChanged)));

        /// <summary>
        /// Acts only once the template has supplied primaryHeaderLayout. It first expands the box,
        /// then docks the header grid on the matching DockPanel side and refreshes borders and
        /// rotation.
        /// </summary>
        private static void OnHeaderPositionPrimaryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            //when the group box is collapsed the header might not be on top
            //in order to prevent this we are collapsing/expanding the controlso that the headers are on top
            if (groupBox != null)
            {
                if (groupBox.primaryHeaderLayout != null)
                {
                    // If the box was collapsed, this starts DoExpand and possibly its timer.
                    // Clearing both axis flags afterwards means that expand's intermediate ticks
                    // change no size, and only its final tick writes Width and Height.
                    groupBox.IsCollapsed = false;
                    switch (groupBox.HeaderPositionPrimary)
                    {
                        case Position.Top:
                            groupBox.primaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Top);
                            break;
                        case Position.Left:
                            groupBox.primaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Left);
                            break;
                        case Position.Right:
                            groupBox.primaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Right);
                            break;
                        case Position.Bottom:
                            groupBox.primaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Bottom);
                            break;
                    }
                    // Borders and rotation both depend on the new position, so they are refreshed
                    // here; each helper returns early if its parts are missing.
                    groupBox.ApplyBordersThickness();
                    groupBox.ApplyTransformation();
                    groupBox.doHeightAnimation = false;
                    groupBox.doWidthAnimation = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the group box's primary header position
        /// </summary>
        /// <value>
        /// <c>Position</c> value indicating the primar header postion
        /// Valid values are : Left, Right, Top, Buttom
        /// </value>
        [Category("Behavior")]
        [Description("Gets or sets the group box's primary header position.")]
        public Position HeaderPositionPrimary
        {
            get { return (Position)GetValue(HeaderPositionPrimaryProperty); }
            set { SetValue(HeaderPositionPrimaryProperty, value); }
        }
        /// <summary>
        /// Defaults to Top, while the secondary header defaults to Bottom.
        /// </summary>
        public static readonly DependencyProperty HeaderPositionPrimaryProperty = DependencyProperty.Register("HeaderPositionPrimary", typeof(Position), typeof(GroupBox), new PropertyMetadata(Position.Top, new PropertyChangedCallback(OnHeaderPositionPrimaryPropertyChanged)));

        private static void OnHeaderPositionSecondaryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = d as GroupBox;
            //when the group box is collapsed the header might not be on top
            //in order to prevent this we are collapsing/expanding the controlso that the headers are on top
            if (groupBox != null)
            {
                if (groupBox.secondaryHeaderLayout != null)
                {
                    // Same expand-first sequence as for the primary header, with the same effect
                    // on a running expand animation.
                    groupBox.IsCollapsed = false;
                    switch (groupBox.HeaderPositionSecondary)
                    {
                        case Position.Top:
                            groupBox.secondaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Top);
                            break;
                        case Position.Left:
                            groupBox.secondaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Left);
                            break;
                        case Position.Right:
                            groupBox.secondaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Right);
                            break;
                        case Position.Bottom:
                            groupBox.secondaryHeaderLayout.SetValue(DockPanel.DockProperty, Dock.Bottom);
                            break;
                    }
                    groupBox.ApplyBordersThickness();
                    groupBox.ApplyTransformation();
                    groupBox.doHeightAnimation = false;
                    groupBox.doWidthAnimation = false;
                }
            }
        }

        /// <summary>
        /// /// Gets or sets the group box's secondary header position
        /// </summary>
        /// <value>
        /// <c>Position</c> value indicating the secondary header postion
        /// Valid values are : Left, Right, Top, Buttom
        /// </value>
        [Description("Gets or sets the group box's secondary header position.")]
        [Category("Behavior")]
        public Position HeaderPositionSecondary
        {
            get { return (Position)GetValue(HeaderPositionSecondaryProperty); }
            set { SetValue(HeaderPositionSecondaryProperty, value); }
        }
        public static readonly DependencyProperty HeaderPositionSecondaryProperty = DependencyProperty.Register("HeaderPositionSecondary", typeof(Position), typeof(GroupBox), new PropertyMetadata(Position.Bottom, new PropertyChangedCallback(OnHeaderPositionSecondaryPropertyChanged)));

        /// <summary>
        /// DefaultStyleKey makes the control pick up its default style by type, and the
        /// LayoutUpdated handler keeps the clip matched to the current size. The timer is created
        /// once here and reused for every collapse and expand.
        /// </summary>
        public GroupBox()
        {
            this.DefaultHeight = 200;
            this.DefaultWidth = 200;
            DefaultStyleKey = typeof(GroupBox);
            LayoutUpdated += new EventHandler(GroupBox_LayoutUpdated);
            IsAutoTranformationEnabled = true;
            IsExpandCollapseAnimationEnabled = true;
            IsHighlightStateEnabled = true;
            this.timer = new DispatcherTimer();
            // With a zero interval, ticks follow each other as fast as the dispatcher processes
            // them, so the length of an animation depends on how quickly ticks arrive rather than
            // on a fixed time.
            timer.Interval = TimeSpan.FromMilliseconds(0);
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Clips rendering to the control's own rectangle after every layout pass, so content does
        /// not paint outside while Width or Height shrinks during a collapse. If the width or
        /// height is zero, the previous clip is kept.
        /// </summary>
        private void GroupBox_LayoutUpdated(object sender, EventArgs e)
        {
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
            if (rectangleGeometry.Bounds.Height > 0)
            {
                if (rectangleGeometry.Bounds.Width > 0)
                {
                    this.Clip = rectangleGeometry;
                }
            }
        }

        /// <summary>
        /// Applies the transformation to the headers
        /// </summary>
        protected virtual void ApplyTransformation()
        {
            // Skipped in the designer, when IsAutoTranformationEnabled is false, or when either
            // RotationElement part is missing. Otherwise each header gets a new RotateTransform as
            // its LayoutTransform, angled by ApplyTransformAngle.
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                return;
            }
            if (!IsAutoTranformationEnabled)
            {
                return;
            }
            if (this.transformerPrimary == null)
            {
                return;
            }
            if (this.transformerSecondary == null)
            {
                return;
            }

            RotateTransform transformPrimary = new RotateTransform();
            RotateTransform transformSecondary = new RotateTransform();

            ApplyTransformAngle(transformPrimary, HeaderPositionPrimary);
            ApplyTransformAngle(transformSecondary, HeaderPositionSecondary);
            if (this.transformerPrimary != null)
            {
                this.transformerPrimary.LayoutTransform = transformPrimary;
            }
            if (this.transformerSecondary != null)
            {
                this.transformerSecondary.LayoutTransform = transformSecondary;
            }
        }

        /// <summary>
        /// Left headers are turned -90 degrees and right headers 90 degrees; Top and Bottom stay at
        /// 0. Like its caller, it does nothing in the designer.
        /// </summary>
        private void ApplyTransformAngle(RotateTransform transform, Position position)
        {
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                return;
            }
            switch (position)
            {
                case Position.Top:
                    transform.Angle = 0;
                    break;
                case Position.Bottom:
                    transform.Angle = 0;
                    break;
                case Position.Left:
                    transform.Angle = -90;
                    break;
                case Position.Right:
                    transform.Angle = 90;
                    break;
            }
        }

        /// <summary>
        /// Applies the borders thickness.
        /// </summary>
        protected virtual void ApplyBordersThickness()
        {
            // Gives each header a one-unit border line only on the side facing the content: Top
            // draws its bottom edge, Bottom its top edge, Left its right edge and Right its left
            // edge. All four border parts must exist.
            if (this.headerPrimaryBorder == null)
            {
                return;
            }
            if (this.headerPrimaryHighlightBorder == null)
            {
                return;
            }
            if (this.headerSecondaryBorder == null)
            {
                return;
            }
            if (this.headerSecondaryHighlightBorder == null)
            {
                return;
            }
            // A position outside the four listed cases leaves a zero thickness.
            Thickness thicknessPrimary = new Thickness();
            Thickness thicknessSecondary = new Thickness();

            switch (this.HeaderPositionPrimary)
            {
                case Position.Top:
                    thicknessPrimary = new Thickness(0, 0, 0, 1);
                    break;
                case Position.Bottom:
                    thicknessPrimary = new Thickness(0, 1, 0, 0);
                    break;
                case Position.Left:
                    thicknessPrimary = new Thickness(0, 0, 1, 0);
                    break;
                case Position.Right:
                    thicknessPrimary = new Thickness(1, 0, 0, 0);
                    break;
            }
            switch (this.HeaderPositionSecondary)
            {
                case Position.Top:
                    thicknessSecondary = new Thickness(0, 0, 0, 1);
                    break;
                case Position.Bottom:
                    thicknessSecondary = new Thickness(0, 1, 0, 0);
                    break;
                case Position.Left:
                    thicknessSecondary = new Thickness(0, 0, 1, 0);
                    break;
                case Position.Right:
                    thicknessSecondary = new Thickness(1, 0, 0, 0);
                    break;
            }

            //in collapse to both headers mode hide the two side by side borders
            if (this.IsCollapsed && this.CollapseMode == GroupBoxCollapseMode.CollapseToBothHeaders && this.ShowPrimaryHeader && this.ShowSecondaryHeader)
            {
                // Each check adds the secondary's line on one side to the primary's line on the
                // opposite side; a sum of 2 means both lines would lie on the same seam. Example:
                // primary Top gives Bottom 1 and secondary Bottom gives Top 1, so the sum is 2 and
                // the secondary line is dropped. With both headers Top, each sum is at most 1, so
                // both lines stay.
                if (thicknessSecondary.Left + thicknessPrimary.Right > 1)
                {
                    thicknessSecondary = new Thickness(0, 0, 0, 0);
                }
                else if (thicknessSecondary.Right + thicknessPrimary.Left > 1)
                {
                    thicknessSecondary = new Thickness(0, 0, 0, 0);
                }
                else if (thicknessSecondary.Top + thicknessPrimary.Bottom > 1)
                {
                    thicknessSecondary = new Thickness(0, 0, 0, 0);
                }
                else if (thicknessSecondary.Bottom + thicknessPrimary.Top > 1)
                {
                    thicknessSecondary = new Thickness(0, 0, 0, 0);
                }
            }

            // The highlight borders always receive the same thickness as their normal
            // counterparts.
            this.headerPrimaryHighlightBorder.BorderThickness = thicknessPrimary;
            this.headerPrimaryBorder.BorderThickness = thicknessPrimary;
            this.headerSecondaryBorder.BorderThickness = thicknessSecondary;
            this.headerSecondaryHighlightBorder.BorderThickness = thicknessSecondary;
        }

        /// <summary>
        /// True only when every part that DoCollapse and DoExpand touch is present. Those methods
        /// return without effect otherwise, so IsCollapsed can change before the template is
        /// applied without resizing anything.
        /// </summary>
        private bool HasCollapseParts()
        {
            return this.dockPanelPrimary != null &&
                this.dockPanelSecondary != null &&
                this.primaryHeaderLayout != null &&
                this.secondaryHeaderLayout != null &&
                this.content != null;
        }

        /// <summary>
        /// Determines whether this instance has null child.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has null child; otherwise, <c>false</c>.
        /// </returns>
        private bool HasNullChild()
        {
            // Checks a different set of parts than HasCollapseParts: the root, both header
            // layouts, the content layout and the outer border.
            if (root == null)
            {
                return true;
            }
            if (primaryHeaderLayout == null)
            {
                return true;
            }
            if (secondaryHeaderLayout == null)
            {
                return true;
            }
            if (contentLayout == null)
            {
                return true;
            }
            if (controlBorder == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each part is looked up by name with an as-cast, so a missing or wrongly typed part
        /// becomes null instead of throwing. Handlers are attached only to parts that exist. State
        /// set earlier through properties (button style, arrow visibility, layout animation flag,
        /// borders and rotation) is then pushed onto the new parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Layout grids and the outer border, the set that HasNullChild checks.
            this.root = this.GetTemplateChild(RootName) as Grid;
            this.primaryHeaderLayout = this.GetTemplateChild(HeaderPrimaryLayoutName) as Grid;
            this.secondaryHeaderLayout = this.GetTemplateChild(HeaderSecondaryLayoutName) as Grid;
            this.contentLayout = this.GetTemplateChild(ContentLayoutName) as Grid;
            this.controlBorder = this.GetTemplateChild(ControlBorderName) as Border;

            this.primaryHeader = this.GetTemplateChild(HeaderPrimaryName) as ContentPresenter;
            this.secondaryHeader = this.GetTemplateChild(HeaderSecondaryName) as ContentPresenter;
            this.content = this.GetTemplateChild(ContentName) as ContentPresenter;
            this.headerPrimaryBorder = this.GetTemplateChild(HeaderPrimaryBackgroundName) as Border;
            this.headerPrimaryHighlightBorder = this.GetTemplateChild(HeaderPrimaryHighlightBackgroundName) as Border;
            this.headerSecondaryBorder = this.GetTemplateChild(HeaderSecondaryBackgroundName) as Border;
            this.headerSecondaryHighlightBorder = this.GetTemplateChild(HeaderSecondaryHighlightBackgroundName) as Border;
            // The dock panels used by HasCollapseParts, by the collapse measurement and by the
            // layout-animation flag.
            this.dockPanelPrimary = this.GetTemplateChild(DockPanelPrimaryName) as DockPanel;
            this.dockPanelSecondary = this.GetTemplateChild(DockPanelSecondaryName) as DockPanel;


            // Clicking the button toggles IsCollapsed, and entering it counts as hovering the
            // primary header.
            this.collapseButton = this.GetTemplateChild(CollapseButtonName) as Button;

            this.transformerPrimary = this.GetTemplateChild(RotationElementPrimaryName) as RotationElement;
            this.transformerSecondary = this.GetTemplateChild(RotationElementSecondaryName) as RotationElement;

            if (collapseButton != null)
            {
                this.collapseButton.Click += new RoutedEventHandler(collapseButton_Click);
                this.collapseButton.MouseEnter += new MouseEventHandler(collapseButton_MouseEnter);
                this.collapseButton.Style = this.CollapseButtonStyle;
            }
            if (primaryHeaderLayout != null)
            {
                this.primaryHeaderLayout.MouseEnter += new MouseEventHandler(primaryHeaderLayout_MouseEnter);
                this.primaryHeaderLayout.MouseLeave += new MouseEventHandler(primaryHeaderLayout_MouseLeave);
                this.primaryHeaderLayout.MouseMove += new MouseEventHandler(primaryHeaderLayout_MouseMove);
            }
            if (this.secondaryHeaderLayout != null)
            {
                this.secondaryHeaderLayout.MouseEnter += new MouseEventHandler(secondaryHeaderLayout_MouseEnter);
                this.secondaryHeaderLayout.MouseLeave += new MouseEventHandler(secondaryHeaderLayout_MouseLeave);
                this.secondaryHeaderLayout.MouseMove += new MouseEventHandler(secondaryHeaderLayout_MouseMove);
            }

            // Both dock panels must be present before the flag is copied; if only one exists,
            // neither receives it.
            if (this.dockPanelPrimary != null &&
                this.dockPanelSecondary != null)
            {
                this.dockPanelSecondary.EnableLayoutAnimations = IsLayoutAnimationEnabled;
                this.dockPanelPrimary.EnableLayoutAnimations = IsLayoutAnimationEnabled;
            }
            // These three run last because each depends on the parts and property values resolved
            // above.
            ApplyCollapseArrowVisibility(this);
            ApplyBordersThickness();
            ApplyTransformation();
        }

        /// <summary>
        /// Sets the flag when the pointer moves over the header while the flag is false.
        /// UpdateVisualState is called only on that change, so ordinary movement does not keep
        /// requesting the state.
        /// </summary>
        private void primaryHeaderLayout_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseOverPrimaryHeader == false)
            {
                isMouseOverPrimaryHeader = true;
                UpdateVisualState(true);
            }
        }

        /// <summary>
        /// Same one-time update as for the primary header, using the secondary flag.
        /// </summary>
        private void secondaryHeaderLayout_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseOverSecondaryHeader == false)
            {
                isMouseOverSecondaryHeader = true;
                UpdateVisualState(true);
            }
        }

        void collapseButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOverPrimaryHeader = false;
            UpdateVisualState(true);
        }

        /// <summary>
        /// The collapse button shares the primary header's hover flag, so hovering it shows the
        /// MouseOver state.
        /// </summary>
        void collapseButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOverPrimaryHeader = true;
            UpdateVisualState(true);
        }

        void secondaryHeaderLayout_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOverSecondaryHeader = false;
            UpdateVisualState(true);
        }

        void secondaryHeaderLayout_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOverSecondaryHeader = true;
            UpdateVisualState(true);
        }

        /// <summary>
        /// Leaving clears the flag, so UpdateVisualState falls back to SecondaryMouseOver or
        /// Normal.
        /// </summary>
        void primaryHeaderLayout_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOverPrimaryHeader = false;
            UpdateVisualState(true);
        }

        void primaryHeaderLayout_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOverPrimaryHeader = true;
            UpdateVisualState(true);
        }

        /// <summary>
        /// Passes the press to the base class first, then calls Licensing.LICheck with this control
        /// on every left-button press inside it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
           base.OnMouseLeftButtonDown(e);
            Licensing.LICheck(this);
        }
        /// <summary>
        /// Moves to Disabled when IsEnabled is false. Then, if IsHighlightStateEnabled, it requests
        /// exactly one of MouseOver, SecondaryMouseOver or Normal, with primary hover taking
        /// precedence. The requested state must exist in the template for GoToState to change
        /// anything.
        /// </summary>
        private void UpdateVisualState(bool useTransition)
        {
            // Handle the Common states
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransition);
            }

            if (IsHighlightStateEnabled)
            {
                if (isMouseOverPrimaryHeader)
                {
                    VisualStateManager.GoToState(this, "MouseOver", useTransition);
                }
                else if (isMouseOverSecondaryHeader)
                {
                    VisualStateManager.GoToState(this, "SecondaryMouseOver", useTransition);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Normal", useTransition);
                }
            }
        }

        /// <summary>
        /// Toggling the property, rather than calling DoCollapse or DoExpand directly, routes the
        /// click through the change callback, which also swaps the arrow glyphs and raises
        /// IsCollapsedChanged.
        /// </summary>
        private void collapseButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsCollapsed = !this.IsCollapsed;
        }

        /// <summary>
        /// Gets or sets the  primary header horizontal alignment.
        /// </summary>
        /// <value>
        /// HorizontalAlignment type value indicating the horizontal alignment of the primary header.
        /// </value>
        [Description("Gets or sets the primary header horizontal alignment.")]
        [Category("Appearance")]
        public HorizontalAlignment HeaderPrimaryHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HeaderPrimaryHorizontalAlignmentProperty); }
            set { SetValue(HeaderPrimaryHorizontalAlignmentProperty, value); }
        }
        /// <summary>
        /// The four header alignment properties have no change callback, and their defaults centre
        /// both headers on both axes.
        /// </summary>
        public static readonly DependencyProperty HeaderPrimaryHorizontalAlignmentProperty = DependencyProperty.Register("HeaderPrimaryHorizontalAlignment", typeof(HorizontalAlignment), typeof(GroupBox), new PropertyMetadata(HorizontalAlignment.Center));


        /// <summary>
        /// Gets or sets the  primary header vertical alignment.
        /// </summary>
        /// <value>
        /// VerticalAlignment type value indicating the vertical alignment of the primary header.
        /// </value>
        [Category("Appearance")]
        [Description("Gets or sets the primary header vertical alignment.")]
        public VerticalAlignment HeaderPrimaryVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(HeaderPrimaryVerticalAlignmentProperty); }
            set { SetValue(HeaderPrimaryVerticalAlignmentProperty, value); }
        }
        public static readonly DependencyProperty HeaderPrimaryVerticalAlignmentProperty = DependencyProperty.Register("HeaderPrimaryVerticalAlignment", typeof(VerticalAlignment), typeof(GroupBox), new PropertyMetadata(VerticalAlignment.Center));


        /// <summary>
        /// Gets or sets the  secondary header horizontal alignment.
        /// </summary>
        /// <value>
        /// HorizontalAlignment type value indicating the horizontal alignment of the secondary header.
        /// </value>
        [Description("Gets or sets the secondary header horizontal alignment.")]
        [Category("Appearance")]
        public HorizontalAlignment HeaderSecondaryHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HeaderSecondaryHorizontalAlignmentProperty); }
            set { SetValue(HeaderSecondaryHorizontalAlignmentProperty, value); }
        }
        public static readonly DependencyProperty HeaderSecondaryHorizontalAlignmentProperty = DependencyProperty.Register("HeaderSecondaryHorizontalAlignment", typeof(HorizontalAlignment), typeof(GroupBox), new PropertyMetadata(HorizontalAlignment.Center));


        /// <summary>
        /// Gets or sets the  secondary header vertical alignment.
        /// </summary>
        /// <value>
        /// VerticalAlignment type value indicating the vertical alignment of the secondary header.
        /// </value>
        [Description("Gets or sets the secondary header vertical alignment.")]
        [Category("Appearance")]
        public VerticalAlignment HeaderSecondaryVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(HeaderSecondaryVerticalAlignmentProperty); }
            set { SetValue(HeaderSecondaryVerticalAlignmentProperty, value); }
        }
        public static readonly DependencyProperty HeaderSecondaryVerticalAlignmentProperty = DependencyProperty.Register("HeaderSecondaryVerticalAlignment", typeof(VerticalAlignment), typeof(GroupBox), new PropertyMetadata(VerticalAlignment.Center));

    }
}
