using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a button with a text, state brushes and a rounded, fading background.
    /// </summary>
    [TemplatePart(Name = Button.ShadowName, Type = typeof(Border))]
    [TemplatePart(Name = Button.ShadowHighlightName, Type = typeof(Border))]
    [TemplatePart(Name = Button.ShadowHighlightName2, Type = typeof(Border))]
    [TemplatePart(Name = Button.ShadowHighlightName3, Type = typeof(Border))]
    [TemplatePart(Name = Button.ShadowHighlightName4, Type = typeof(Border))]
    [TemplatePart(Name = Button.PressedShadowName1, Type = typeof(Border))]
    [TemplatePart(Name = Button.PressedShadowName2, Type = typeof(Border))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Pressed", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [Description("Represents a button control.")]
    public class Button : System.Windows.Controls.Button
    {
        #region Template part names

        internal const string ShadowName = "BackgroundShadow";
        internal const string ShadowHighlightName = "BackgroundShadowHighlight";
        internal const string ShadowHighlightName2 = "BackgroundShadowHighlight2";
        internal const string ShadowHighlightName3 = "BackgroundShadowHighlight3";
        internal const string ShadowHighlightName4 = "BackgroundShadowHighlight4";
        internal const string PressedShadowName1 = "BackgroundPressedShadow";
        internal const string PressedShadowName2 = "BackgroundPressedInnerShadow";

        #endregion Template part names

        #region Fields

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Button), null);

        /// <summary>
        /// Identifies the ForegroundNormal dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundNormalProperty = DependencyProperty.Register("ForegroundNormal", typeof(Brush), typeof(Button), null);

        /// <summary>
        /// Identifies the ForegroundHighlight dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundHighlightProperty = DependencyProperty.Register("ForegroundHighlight", typeof(Brush), typeof(Button), null);

        /// <summary>
        /// Identifies the ForegroundPressed dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundPressedProperty = DependencyProperty.Register("ForegroundPressed", typeof(Brush), typeof(Button), null);

        /// <summary>
        /// Identifies the ForegroundDisabled dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundDisabledProperty = DependencyProperty.Register("ForegroundDisabled", typeof(Brush), typeof(Button), null);

        /// <summary>
        /// Identifies the BackgroundHighlight dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundHighlightProperty = DependencyProperty.Register("BackgroundHighlight", typeof(Brush), typeof(Button), null);

        /// <summary>
        /// Identifies the BackgroundPressed dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundPressedProperty = DependencyProperty.Register("BackgroundPressed", typeof(Brush), typeof(Button), null);

        /// <summary>
        /// Identifies the BackgroundOpacity dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty = DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(Button), new PropertyMetadata(1.0));

        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Button), new PropertyMetadata(new CornerRadius(3)));

        /// <summary>
        /// The shadow and highlight parts of the template, if it has them.
        /// </summary>
        internal Border shadowBorder;
        internal Border shadowHighlightBorder;
        internal Border shadowHighlightBorder2;
        internal Border shadowHighlightBorder3;
        internal Border shadowHighlightBorder4;
        internal Border pressedShadow1;
        internal Border pressedShadow2;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the Button class.
        /// </summary>
        public Button()
        {
            this.DefaultStyleKey = typeof(Button);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(Button_IsEnabledChanged);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the text the button shows next to its content.
        /// </summary>
        [Category("Common Properties")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground of the button in its normal state.
        /// </summary>
        public Brush ForegroundNormal
        {
            get { return (Brush)GetValue(ForegroundNormalProperty); }
            set { SetValue(ForegroundNormalProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground while the mouse is over the button.
        /// </summary>
        public Brush ForegroundHighlight
        {
            get { return (Brush)GetValue(ForegroundHighlightProperty); }
            set { SetValue(ForegroundHighlightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground while the button is pressed.
        /// </summary>
        public Brush ForegroundPressed
        {
            get { return (Brush)GetValue(ForegroundPressedProperty); }
            set { SetValue(ForegroundPressedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground while the button is disabled.
        /// </summary>
        public Brush ForegroundDisabled
        {
            get { return (Brush)GetValue(ForegroundDisabledProperty); }
            set { SetValue(ForegroundDisabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background while the mouse is over the button.
        /// </summary>
        public Brush BackgroundHighlight
        {
            get { return (Brush)GetValue(BackgroundHighlightProperty); }
            set { SetValue(BackgroundHighlightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background while the button is pressed.
        /// </summary>
        public Brush BackgroundPressed
        {
            get { return (Brush)GetValue(BackgroundPressedProperty); }
            set { SetValue(BackgroundPressedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the opacity of the button's background, from 0 (none) to 1.
        /// </summary>
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the corner radius of the button's border.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets whether the button has the keyboard focus.
        /// </summary>
        public bool IsFocused
        {
            get { return FocusManager.GetFocusedElement() == this; }
        }

        #endregion Properties

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.shadowBorder = GetTemplateChild(ShadowName) as Border;
            this.shadowHighlightBorder = GetTemplateChild(ShadowHighlightName) as Border;
            this.shadowHighlightBorder2 = GetTemplateChild(ShadowHighlightName2) as Border;
            this.shadowHighlightBorder3 = GetTemplateChild(ShadowHighlightName3) as Border;
            this.shadowHighlightBorder4 = GetTemplateChild(ShadowHighlightName4) as Border;
            this.pressedShadow1 = GetTemplateChild(PressedShadowName1) as Border;
            this.pressedShadow2 = GetTemplateChild(PressedShadowName2) as Border;
            this.OnVisualStateChanged();
        }

        /// <summary>
        /// Sets the foreground that belongs to the button's state, then its visual state.
        /// </summary>
        protected virtual void SynchronizeForegrounds()
        {
            if (this.IsPressed)
            {
                this.Foreground = this.ForegroundPressed;
            }
            else if (this.IsMouseOver)
            {
                this.Foreground = this.ForegroundHighlight;
            }
            else if (this.IsEnabled)
            {
                this.Foreground = this.ForegroundNormal;
            }
            else
            {
                this.Foreground = this.ForegroundDisabled;
            }
            this.OnVisualStateChanged();
        }

        /// <summary>
        /// Goes to the common visual state that belongs to the button's state.
        /// </summary>
        protected virtual void OnVisualStateChanged()
        {
            if (!this.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", true);
            }
            else if (this.IsPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", true);
            }
            else if (this.IsMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }
        }

        private void Button_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.OnVisualStateChanged();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.OnVisualStateChanged();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.OnVisualStateChanged();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.OnVisualStateChanged();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.OnVisualStateChanged();
        }

        #endregion Methods
    }
}
