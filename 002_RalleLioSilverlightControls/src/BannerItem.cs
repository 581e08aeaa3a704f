using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item in BannerRotator.
    /// </summary>
    [TemplatePart(Name = SecondaryContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = LayoutName, Type = typeof(Grid))]
    [TemplatePart(Name = ContentPresenterName, Type = typeof(ContentPresenter))]
    public class BannerItem : ContentControl
    {
        #region Fields (6) 

        #region Inner Fields
        private const string ContentPresenterName = "ContentPresenter";
        private const string SecondaryContentPresenterName = "SecondaryContentPresenter";
        private const string InnerLayoutRootName = "InnerLayoutRoot";
        /// <summary>
        /// This is internal so that other types in the assembly can refer to the same part name as
        /// the template contract.
        /// </summary>
        internal const string LayoutName = "LayoutRoot";

        #endregion

        // Fields
        /// <summary>
        /// Occurs when the secondary animation is completed.
        /// </summary>
        [Description("Occurs when the secondary animation is completed.")]
        [Category("Action")]
        public event EventHandler SecondaryContentAnimationCompleted;

        private ContentPresenter  contentPresenter;
        private ContentPresenter secondaryContentPresenter;
        private Grid innerLayoutRoot;
        internal bool isSelected;


        private ItemsControl parentItemsControl;
        private double progress;
        #endregion //Fields

        #region Overrides

        
        /// <summary>
        /// Called when the secondary animation is completed.
        /// </summary>
        protected virtual void OnSecondaryContentAnimationCompleted()
        {
            // The null check covers the case where there are no subscribers, in which case raising
            // the event does nothing.
            if (SecondaryContentAnimationCompleted != null)
            {
                SecondaryContentAnimationCompleted(this, EventArgs.Empty);
            }
        }

        #endregion //Overrides

        #region Public Properties (1) 

        /// <summary>
        /// Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        [Description("Gets a value indicating whether this instance is selected.")]
        [Browsable(false)]
        public bool IsSelected
        {
            // isSelected is internal and has no public setter, so only code in this assembly
            // changes it.
            get { return this.isSelected; }
        }

        #endregion //Public Properties

        #region Constructors (1) 
        /// <summary>
        /// One timer per item, created with the instance. Its Tick handler is attached once in the
        /// constructor, so repeated starts do not add handlers.
        /// </summary>
        private DispatcherTimer opacityTimer = new DispatcherTimer();
        /// <summary>
        /// This is the value the getter reports before any assignment. The timer interval is only
        /// set when the property is assigned.
        /// </summary>
        private int delay = 1;
        /// <summary>
        /// Initializes a new instance of the <see cref="BannerItem"/> class.
        /// </summary>
        public BannerItem()
        {
            // This style is defined in themes\generic.xaml
            this.DefaultStyleKey = typeof(BannerItem);
            opacityTimer.Tick += new EventHandler(opacityTimer_Tick);

        }

        #endregion //Constructors

        #region Properties (2) 

        /// <summary>
        /// Gets the <see cref="BannerRotator"/> instance that wraps this BannerItem.
        /// </summary>
        /// <value>The banner wrapper.</value>
        [Category("Behavior")]
        [Browsable(false)]
        [Description("Gets the parent Banner.")]
        public BannerRotator Banner
        {
            get
            {
                // This is null when the item has no parent or the parent is an ItemsControl other
                // than BannerRotator.
                return this.ParentItemsControl as BannerRotator;
            }
        }

        /// <summary>
        /// Gets the parent items control.
        /// </summary>
        internal ItemsControl ParentItemsControl
        {
            get { return parentItemsControl; }
            set
            {
                // Assigning the same parent again is a no-op.
                if (this.parentItemsControl == value) return;
                this.parentItemsControl = value;
            }
        }
        #endregion //Properties

        #region Private functions (8)
        /// <summary>
        /// Each tick advances progress by 0.04, so a fade from 0 to 1 takes 25 ticks. With
        /// SecondaryAnimationDelay set to 40 the tick interval is 40 ms and the fade lasts about
        /// one second.
        /// </summary>
        private void opacityTimer_Tick(object sender, EventArgs e)
        {
            // Only the secondary presenter is checked here. When the template has no such part,
            // the timer stops on its first tick and innerLayoutRoot keeps the opacity it already
            // had.
            if (secondaryContentPresenter == null)
            {
                opacityTimer.Stop();
                return;
            }
            progress += 0.04;
            // Progress is clamped to exactly 1 so that the last opacity is the interpolation's end
            // value, with no overshoot from adding 0.04 again and again.
            if (progress >= 1)
            {
                progress = 1;
                // The completion event is raised before the timer stops and before this tick's
                // opacity is applied. Handlers therefore still see the opacity from the previous
                // tick.
                this.OnSecondaryContentAnimationCompleted();
                opacityTimer.Stop();
            }
            // The fade always runs from 0 to 1. The step in progress is linear, and the
            // ExponentialInterpolation object shapes how that progress maps to opacity.
            double newOpacity = this.GetCalculatedOpacity(new ExponentialInterpolation(), 0, 1, progress);
            this.innerLayoutRoot.Opacity = newOpacity;
        }

        /// <summary>
        /// Starts the secondary animation.
        /// </summary>
        public virtual void StartSecondaryAnimation()
        {
            // Progress is reset before the enabled check, so both paths leave it at 0 and a later
            // tick always starts from the beginning of the fade.
            progress = 0;

            // With the animation disabled, the inner layout is shown at once and completion is
            // raised synchronously. Callers get the same notification either way and do not need
            // to know which path ran.
            if (!this.IsSecondaryAnimationEnabled)
            {
                // innerLayoutRoot is only assigned in OnApplyTemplate, so this method expects the
                // template to be applied and to contain InnerLayoutRoot.
                this.innerLayoutRoot.Opacity = 1;
                OnSecondaryContentAnimationCompleted();
                return;
            }
            // The timer is started without setting an interval here. The tick rate is whatever
            // SecondaryAnimationDelay last set on the timer.
            this.opacityTimer.Start();
        }

        /// <summary>
        /// Hides the inner layout root.
        /// </summary>
        public virtual void HideInnerLayoutRoot()
        {
            if (this.innerLayoutRoot != null)
            {
                this.innerLayoutRoot.Opacity = 0;
                progress = 0;
            }
        }

        /// <summary>
        /// Stops the secondary animation.
        /// </summary>
        public virtual void StopSecondaryAnimation()
        {
            progress = 1;
            this.innerLayoutRoot.Opacity = 1;
            opacityTimer.Stop();
        }

        /// <summary>
        /// Maps progress onto the range [from, to] through the alpha returned by the interpolation.
        /// For example, with from 0, to 1 and an alpha of 0.3, the result is 0 + 0.3 × (1 − 0) =
        /// 0.3.
        /// </summary>
        private double GetCalculatedOpacity(Interpolation interpolation, double from, double to, double progress)
        {
            double val = 0D;

            double alpha = interpolation.GetAlpha(progress);
            val = from + (alpha * (to - from));
            return val;
        }

        #endregion //Methods

              /// <summary>
        /// Identifies the <see cref="SecondaryContentCornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentCornerRadiusProperty = DependencyProperty.Register("SecondaryContentCornerRadius", typeof(CornerRadius), typeof(BannerItem), new PropertyMetadata(new CornerRadius(3d)));
   

        /// <summary>
        /// <para>Identifies the <see cref="SecondaryContentCornerRadius"/> dependency property.</para> 
        /// <para>Gets or sets the corner radius.</para>
        /// </summary>
		[Category("Appearance")]
        public CornerRadius SecondaryContentCornerRadius
        {
            get { return (CornerRadius)this.GetValue(SecondaryContentCornerRadiusProperty); }
            set { this.SetValue(SecondaryContentCornerRadiusProperty, value); }
        }


                /// <summary>
        /// Identifies the <see cref="SecondaryContentBorderBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentBorderBrushProperty = DependencyProperty.Register("SecondaryContentBorderBrush", typeof(Brush), typeof(BannerItem), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

           

        /// <summary>
        /// <para>Identifies the <see cref="SecondaryContentBorderBrush"/> dependency property.</para> 
        /// <para>Gets or sets the SecondaryContent border brush.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the SecondaryContent border brush.")]
        public Brush SecondaryContentBorderBrush
        {
            get { return (Brush)this.GetValue(SecondaryContentBorderBrushProperty); }
            set { this.SetValue(SecondaryContentBorderBrushProperty, value); }
        }


                /// <summary>
        /// Identifies the <see cref="SecondaryContentBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentBackgroundProperty = DependencyProperty.Register("SecondaryContentBackground", typeof(Brush), typeof(BannerItem), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(0, 0, 0, 0))));

           

        /// <summary>
        /// <para>Identifies the <see cref="SecondaryContentBackground"/> dependency property.</para> 
        /// <para>Gets or sets the Secondary Content background.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the Secondary Content margin.")]
        public Brush SecondaryContentBackground
        {
            get { return (Brush)this.GetValue(SecondaryContentBackgroundProperty); }
            set { this.SetValue(SecondaryContentBackgroundProperty, value); }
        }


                /// <summary>
        /// Identifies the <see cref="SecondaryContentMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentMarginProperty = DependencyProperty.Register("SecondaryContentMargin", typeof(Thickness), typeof(BannerItem), new PropertyMetadata(new Thickness(1d)));

           

        /// <summary>
        /// <para>Identifies the <see cref="SecondaryContentMargin"/> dependency property.</para> 
        /// <para>Gets or sets the SecondaryContent margin.</para>
        /// </summary>
		[Category("Layout")]
        [Description("Gets or sets the SecondaryContent margin.")]
        public Thickness SecondaryContentMargin
        {
            get { return (Thickness)this.GetValue(SecondaryContentMarginProperty); }
            set { this.SetValue(SecondaryContentMarginProperty, value); }
        }

                        /// <summary>
        /// Identifies the <see cref="SecondaryContentBorderThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentBorderThicknessProperty = DependencyProperty.Register("SecondaryContentBorderThickness", typeof(Thickness), typeof(BannerItem), new PropertyMetadata(new Thickness(1d)));

           

        /// <summary>
        /// <para>Identifies the <see cref="SecondaryContentBorderThickness"/> dependency property.</para> 
        /// <para>Gets or sets the secondary content border thickness.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the secondary content border thickness.")]
        public Thickness SecondaryContentBorderThickness
        {
            get { return (Thickness)this.GetValue(SecondaryContentBorderThicknessProperty); }
            set { this.SetValue(SecondaryContentBorderThicknessProperty, value); }
        }


                /// <summary>
        /// Identifies the <see cref="SecondaryContentPresenterMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentPresenterMarginProperty = DependencyProperty.Register("SecondaryContentPresenterMargin", typeof(Thickness), typeof(BannerItem), new PropertyMetadata(new Thickness(1d)));

           

        /// <summary>
        /// <para>Identifies the <see cref="SecondaryContentPresenterMargin"/> dependency property.</para> 
        /// <para>Gets or sets the SecondaryContentPresenter margin.</para>
        /// </summary>
		[Category("Layout")]
        [Description("Gets or sets the SecondaryContentPresenter margin.")]
        public Thickness SecondaryContentPresenterMargin
        {
            get { return (Thickness)this.GetValue(SecondaryContentPresenterMarginProperty); }
            set { this.SetValue(SecondaryContentPresenterMarginProperty, value); }
        }

                /// <summary>
        /// Identifies the <see cref="ContentMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(BannerItem), new PropertyMetadata(new Thickness(1d), new PropertyChangedCallback(ContentMarginPropertyChanged)));

           

        /// <summary>
        /// <para>Identifies the <see cref="ContentMargin"/> dependency property.</para> 
        /// <para>Gets or sets the content margin.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the content margin.")]
        public Thickness ContentMargin
        {
            get { return (Thickness)this.GetValue(ContentMarginProperty); }
            set { this.SetValue(ContentMarginProperty, value); }
        }

        private static void ContentMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            
        }
                /// <summary>
        /// Identifies the <see cref="SecondaryContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentTemplateProperty = DependencyProperty.Register("SecondaryContentTemplate", typeof(DataTemplate), typeof(BannerItem), new PropertyMetadata((PropertyChangedCallback)null));
        [Browsable(false)]
        public DataTemplate SecondaryContentTemplate
        {
            get { return (DataTemplate)this.GetValue(SecondaryContentTemplateProperty); }
            set { this.SetValue(SecondaryContentTemplateProperty, value); }
        }

                /// <summary>
        /// Identifies the <see cref="SecondaryContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondaryContentProperty = DependencyProperty.Register("SecondaryContent", typeof(object), typeof(BannerItem), new PropertyMetadata((PropertyChangedCallback)null));
        [Browsable(false)]
        public object SecondaryContent
        {
            get { return this.GetValue(SecondaryContentProperty); }
            set { this.SetValue(SecondaryContentProperty, value); }
        }

                /// <summary>
        /// Identifies the <see cref="HorizontalSecondaryContentAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalSecondaryContentAlignmentProperty = DependencyProperty.Register("HorizontalSecondaryContentAlignment", typeof(HorizontalAlignment), typeof(BannerItem), new PropertyMetadata(HorizontalAlignment.Stretch));

           

        /// <summary>
        /// <para>Identifies the <see cref="HorizontalSecondaryContentAlignment"/> dependency property.</para> 
        /// <para>Gets or sets the horizontal secondary content alignment.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the horizontal secondary content alignment.")]
        public HorizontalAlignment HorizontalSecondaryContentAlignment
        {
            get { return (HorizontalAlignment)this.GetValue(HorizontalSecondaryContentAlignmentProperty); }
            set { this.SetValue(HorizontalSecondaryContentAlignmentProperty, value); }
        }

                /// <summary>
        /// Identifies the <see cref="VerticalSecondaryContentAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalSecondaryContentAlignmentProperty = DependencyProperty.Register("VerticalSecondaryContentAlignment", typeof(VerticalAlignment), typeof(BannerItem), new PropertyMetadata(VerticalAlignment.Stretch));
           

        /// <summary>
        /// <para>Identifies the <see cref="VerticalSecondaryContentAlignment"/> dependency property.</para> 
        /// <para>Gets or sets the Vertical secondary content alignment.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the Vertical secondary content alignment.")]
        public VerticalAlignment VerticalSecondaryContentAlignment
        {
            get { return (VerticalAlignment)this.GetValue(VerticalSecondaryContentAlignmentProperty); }
            set { this.SetValue(VerticalSecondaryContentAlignmentProperty, value); }
        }
        /// <summary>
        /// Assigned from the LayoutRoot template part. It is null before OnApplyTemplate, or when
        /// the template has no Grid with that name.
        /// </summary>
        public Grid Layout { get; internal set; }

        #region Overrides

        /// <summary>
        /// <p>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="FrameworkElement.ApplyTemplate"></see>.</p>
        /// <p>Implement this method to write appropriate handling methods for your control-specific Parts, or to apply logic that relies on the presence of an implemented template.</p>
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Every part is looked up with "as", so a template missing a part, or with a part of
            // another type, leaves the field null rather than throwing.
            this.Layout = this.GetTemplateChild(LayoutName) as Grid; 
            this.contentPresenter = this.GetTemplateChild(ContentPresenterName) as ContentPresenter;
            this.secondaryContentPresenter = this.GetTemplateChild(SecondaryContentPresenterName) as ContentPresenter;
            this.innerLayoutRoot = this.GetTemplateChild(InnerLayoutRootName) as Grid;

            // This subscribes on every template application. Each UnwireEvents call removes one
            // subscription, so a template applied twice needs two calls before the handler is
            // fully detached.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);                                 
        }

        #endregion

   

        #region Private Functions (2)

       
        private static void IsSecondaryAnimationEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerRotator banner = d as BannerRotator;
        }

        #endregion //Event Handlers

        #region Public Properties (1) 

        /// <summary>
        /// Identifies the <see cref="IsSecondaryAnimationEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSecondaryAnimationEnabledProperty = DependencyProperty.Register("IsSecondaryAnimationEnabled", typeof(bool), typeof(BannerItem), new PropertyMetadata(false));

           

        /// <summary>
        /// <para>Identifies the <see cref="IsSecondaryAnimationEnabled"/> dependency property.</para> 
        /// <para>Gets or sets whether the secondary animation is enabled.</para>
        /// </summary>
		[Category("Behavior")]
        [Description("Gets or sets whether the transition animation is enabled.")]
        public bool IsSecondaryAnimationEnabled
        {
            get { return (bool)this.GetValue(IsSecondaryAnimationEnabledProperty); }
            set { this.SetValue(IsSecondaryAnimationEnabledProperty, value); }
        }

        /// <summary>
        /// <para>Gets or sets the SecondaryAnimationDelay.</para>
        /// </summary>
		[Category("Behavior")]
        [Description("Gets or sets the secondary animation delay.")]
        public int SecondaryAnimationDelay
        {
            get
            {
                return this.delay;
            }
            // The value is stored even when it is zero or negative, but the timer interval is only
            // changed for positive values. A non-positive delay keeps the previous interval while
            // the getter reports the new number.
            set
            {
                this.delay = value;
                if (this.opacityTimer != null && value > 0)
                {
                    // The value is read as milliseconds. For example, 20 gives a 20 ms tick, and
                    // the whole 25-tick fade lasts about 500 ms.
                    this.opacityTimer.Interval = new TimeSpan(0, 0, 0, 0, value);
                }
            }
        }
        #endregion //Properties

        #region Methods (5)
                /// <summary>
        /// Unwires the events.
        /// </summary>
        public virtual void UnwireEvents()
        {
            this.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);
        }

        private void Button_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Before the template supplies LayoutRoot, enabled changes are ignored. A state set
            // before then only shows up at the next change.
            if (this.Layout == null)
            {
                return;
            }
            if (this.IsEnabled)
            {
                this.Layout.Opacity = 1;
            }
            else
            {
                // A disabled item is shown at half opacity, and an enabled one at full opacity.
                // This acts on LayoutRoot, separately from the inner layout's fade.
                this.Layout.Opacity = 0.5;
            }
        }

                #region Brushes properties

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(BannerItem), new PropertyMetadata(new CornerRadius(3d)));

           

        /// <summary>
        /// <para>Identifies the <see cref="CornerRadius"/> dependency property.</para> 
        /// <para>Gets or sets the corner radius.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the corner radius.")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)this.GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BackgroundOpacity"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty = DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(BannerItem), new PropertyMetadata(1d));

           

        /// <summary>
        /// <para>Identifies the <see cref="BackgroundOpacity"/> dependency property.</para> 
        /// <para>Gets or sets whether the button's background opacity.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the button's background opacity.")]
        public double BackgroundOpacity
        {
            get { return (double)this.GetValue(BackgroundOpacityProperty); }
            set { this.SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ForegroundNormal"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundNormalProperty = DependencyProperty.Register("ForegroundNormal", typeof(Brush), typeof(BannerItem), new PropertyMetadata(null, ForegroundNormalPropertyChanged));
        /// <summary>
        /// All three foreground callbacks re-run the same selection, so changing any one of them
        /// updates Foreground for the current hover and enabled state at once.
        /// </summary>
        private static void ForegroundNormalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerItem button = d as BannerItem;
            if (button != null)
            {
                button.SynchronizeForegrounds();
            }
        }

        /// <summary>
        /// <para>Identifies the <see cref="ForegroundNormal"/> dependency property.</para> 
        /// <para>Gets or sets the foreground brush that is used when the button is in default state.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the foreground brush that is used when the button is in default state.")]
        public Brush ForegroundNormal
        {
            get { return (Brush)this.GetValue(ForegroundNormalProperty); }
            set { this.SetValue(ForegroundNormalProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ForegroundDisabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundDisabledProperty = DependencyProperty.Register("ForegroundDisabled", typeof(Brush), typeof(BannerItem), new PropertyMetadata(new SolidColorBrush(Colors.Gray), ForegroundDisabledPropertyChanged));
        private static void ForegroundDisabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerItem button = d as BannerItem;
            if (button != null)
            {
                button.SynchronizeForegrounds();
            }
        }

        /// <summary>
        /// <para>Identifies the <see cref="ForegroundDisabled"/> dependency property.</para> 
        /// <para>Gets or sets the foreground brush that is used when the button is in disabled state.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the foreground brush that is used when the button is in disabled state.")]
        public Brush ForegroundDisabled
        {
            get { return (Brush)this.GetValue(ForegroundDisabledProperty); }
            set { this.SetValue(ForegroundDisabledProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ForegroundHighlight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundHighlightProperty = DependencyProperty.Register("ForegroundHighlight", typeof(Brush), typeof(BannerItem), new PropertyMetadata(null, ForegroundHighlightPropertyChanged));
        private static void ForegroundHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerItem button = d as BannerItem;
            if (button != null)
            {
                button.SynchronizeForegrounds();
            }
        }

        /// <summary>
        /// <para>Identifies the <see cref="ForegroundHighlight"/> dependency property.</para> 
        /// <para>Gets or sets the foreground brush that is used when the button is hovered.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets the foreground brush that is used when the button is hovered.")]
        public Brush ForegroundHighlight
        {
            get { return (Brush)this.GetValue(ForegroundHighlightProperty); }
            set { this.SetValue(ForegroundHighlightProperty, value); }
        }

       

        /// <summary>
        /// Identifies the <see cref="BackgroundHighlight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundHighlightProperty = DependencyProperty.Register("BackgroundHighlight", typeof(Brush), typeof(BannerItem), new PropertyMetadata(null, BackgroundHighlightPropertyChanged));
        private static void BackgroundHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerItem button = d as BannerItem;
        }

        /// <summary>
        /// <para>Identifies the <see cref="BackgroundHighlight"/> dependency property.</para> 
        /// <para>Gets or sets the button's highlight background.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets whether the button's background opacity.")]
        public Brush BackgroundHighlight
        {
            get { return (Brush)this.GetValue(BackgroundHighlightProperty); }
            set { this.SetValue(BackgroundHighlightProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BorderBrushHighlight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderBrushHighlightProperty = DependencyProperty.Register("BorderBrushHighlight", typeof(Brush), typeof(BannerItem), new PropertyMetadata(null, BorderBrushHighlightPropertyChanged));
        private static void BorderBrushHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerItem button = d as BannerItem;
        }

        /// <summary>
        /// <para>Identifies the <see cref="BorderBrushHighlight"/> dependency property.</para> 
        /// <para>Gets or sets the button's highlight border brush.</para>
        /// </summary>
		[Category("Appearance")]
        [Description("Gets or sets whether the button's BorderBrush opacity.")]
        public Brush BorderBrushHighlight
        {
            get { return (Brush)this.GetValue(BorderBrushHighlightProperty); }
            set { this.SetValue(BorderBrushHighlightProperty, value); }
        }
        private bool isMouseOver;

        /// <summary>
        /// Gets a value indicatng whether mouse is over the BannerItem.
        /// </summary>
        [Browsable(false)]
        public bool IsMouseOver
        {
            get { return this.isMouseOver; }
        }

        /// <summary>
        /// Synchronizes the foregrounds.
        /// </summary>
        protected virtual void SynchronizeForegrounds()
        {
            // Hover takes priority over the enabled state, so a disabled item under the mouse
            // shows ForegroundHighlight, not ForegroundDisabled.
            if (this.IsMouseOver)
            {
                this.Foreground = this.ForegroundHighlight;
                return;
            }
            if (this.IsEnabled)
            {
                // ForegroundNormal and ForegroundHighlight default to null, so unless they are
                // set, Foreground is assigned null here.
                this.Foreground = this.ForegroundNormal;
            }
            else if (!this.IsEnabled)
            {
                this.Foreground = this.ForegroundDisabled;
            }
        }

        /// <summary>
        /// Called when the mouse enters the <see cref="BannerItem"/> instance.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.isMouseOver = true;
            this.SynchronizeForegrounds();
        }

        /// <summary>
        /// Raises the <see cref="E:MouseLeave"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving clears hover, so the foreground falls back to the normal or disabled brush.
            this.isMouseOver = false;
            this.SynchronizeForegrounds();
        }

        /// <summary>
        /// Raises the <see cref="E:MouseLeftButtonDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Button presses and releases only re-apply the current selection. They do not change
            // isMouseOver or IsEnabled themselves.
            this.SynchronizeForegrounds();
        }

        /// <summary>
        /// Called before the MouseMove event occurs.
        /// </summary>
        ///<param name="e">The event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The flag is set again on every move, so an item ends up marked as hovered even if
            // the pointer was already inside when no enter event was seen.
            this.isMouseOver = true;
            SynchronizeForegrounds();
        }

        /// <summary>
        /// Raises the <see cref="E:MouseRightButtonDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            this.SynchronizeForegrounds();
        }

        /// <summary>
        /// Raises the <see cref="E:MouseLeftButtonUp"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.SynchronizeForegrounds();
        }


        /// <summary>
        /// Raises the <see cref="E:MouseRightButtonUp"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            this.SynchronizeForegrounds();
        }
        #endregion
        #endregion //Methods
    }
}
