/*
 * Shows a tab header and switches its two optional template parts between a highlight look and a
 * pressed look. Mouse events keep two flags, isMouseOver and isPressed, and after each change
 * UpdateVisualState sets the parts' visibility from them. A left button press that starts on an
 * enabled header captures the mouse, and the release then calls OnClick, which subclasses override
 * to act on the click. Subclasses can also widen ShowsPressed, as TabItem does so that a selected
 * tab keeps the pressed look.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The header of a tab: its text or header object, and the brushes it shows under the mouse
    /// and while pressed.
    /// </summary>
    [TemplatePart(Name = TabItemBase.HighlightElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = TabItemBase.PressedElementName, Type = typeof(FrameworkElement))]
    public class TabItemBase : ContentControl
    {
        #region Constants

        /// <summary>
        /// If the template has no part with one of these names, the matching field stays null and
        /// UpdateVisualState skips that part.
        /// </summary>
        internal const string HighlightElementName = "HighlightElement";
        internal const string PressedElementName = "PressedElement";

        #endregion

        #region Dependency Properties

        /// <summary>
        /// None of these properties is registered with a change callback, so setting a text, header
        /// or brush never runs code in this class.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TabItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(TabItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            "HeaderTemplate", typeof(DataTemplate), typeof(TabItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty BackgroundHighlightProperty = DependencyProperty.Register(
            "BackgroundHighlight", typeof(Brush), typeof(TabItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderBrushHighlightProperty = DependencyProperty.Register(
            "BorderBrushHighlight", typeof(Brush), typeof(TabItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty BackgroundPressedProperty = DependencyProperty.Register(
            "BackgroundPressed", typeof(Brush), typeof(TabItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderBrushPressedProperty = DependencyProperty.Register(
            "BorderBrushPressed", typeof(Brush), typeof(TabItemBase), new PropertyMetadata(null));

        #endregion

        #region Fields

        /// <summary>
        /// Filled in OnApplyTemplate and null until then; the `as` casts also leave them null when
        /// a part is not a FrameworkElement.
        /// </summary>
        private FrameworkElement highlightElement;
        private FrameworkElement pressedElement;
        /// <summary>
        /// Together with ShowsPressed, these two flags are the only state UpdateVisualState reads.
        /// </summary>
        private bool isMouseOver;
        private bool isPressed;

        #endregion

        #region Properties

        [Category("Common Properties")]
        [Description("Gets or sets the text shown in the tab's header.")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        [Category("Common Properties")]
        [Description("Gets or sets the object shown in the tab's header.")]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        [Category("Common Properties")]
        [Description("Gets or sets the template of the header object.")]
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        [Category("Brushes")]
        [Description("Gets or sets the background under the mouse.")]
        public Brush BackgroundHighlight
        {
            get { return (Brush)GetValue(BackgroundHighlightProperty); }
            set { SetValue(BackgroundHighlightProperty, value); }
        }

        [Category("Brushes")]
        [Description("Gets or sets the border brush under the mouse.")]
        public Brush BorderBrushHighlight
        {
            get { return (Brush)GetValue(BorderBrushHighlightProperty); }
            set { SetValue(BorderBrushHighlightProperty, value); }
        }

        [Category("Brushes")]
        [Description("Gets or sets the background while pressed or selected.")]
        public Brush BackgroundPressed
        {
            get { return (Brush)GetValue(BackgroundPressedProperty); }
            set { SetValue(BackgroundPressedProperty, value); }
        }

        [Category("Brushes")]
        [Description("Gets or sets the border brush while pressed or selected.")]
        public Brush BorderBrushPressed
        {
            get { return (Brush)GetValue(BorderBrushPressedProperty); }
            set { SetValue(BorderBrushPressedProperty, value); }
        }

        /// <summary>
        /// True while the header shows its pressed brushes.
        /// </summary>
        internal virtual bool ShowsPressed
        {
            // In the base class this is true only between a press on this header and its release.
            get { return isPressed; }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The parts are looked up again on each template application, and UpdateVisualState
            // then brings the new parts in line with the current flags.
            highlightElement = GetTemplateChild(HighlightElementName) as FrameworkElement;
            pressedElement = GetTemplateChild(PressedElementName) as FrameworkElement;
            UpdateVisualState();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            isMouseOver = true;
            UpdateVisualState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
            UpdateVisualState();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A press that another handler already handled, or that hits a disabled header,
            // changes nothing, so no click follows it.
            if (e.Handled || !IsEnabled)
            {
                return;
            }
            // Marking the event handled keeps the press from reaching other handlers, and the
            // capture sends the button release to this header even after the pointer leaves it.
            e.Handled = true;
            isPressed = true;
            CaptureMouse();
            UpdateVisualState();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // The flag is saved before it is cleared, so OnClick runs only when the press began on
            // this header; a release with no press here, or a second release, raises no click.
            bool wasPressed = isPressed;
            isPressed = false;
            // With the capture in place, a release made after the pointer has moved off the header
            // still arrives here and still counts as a click.
            ReleaseMouseCapture();
            UpdateVisualState();
            // IsEnabled is checked again because the header may have been disabled while the
            // button was held down.
            if (wasPressed && IsEnabled)
            {
                e.Handled = true;
                OnClick();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs when the header was pressed and released.
        /// </summary>
        protected virtual void OnClick()
        {
        }

        /// <summary>
        /// Shows the highlight under the mouse and the pressed look while pressed.
        /// </summary>
        internal void UpdateVisualState()
        {
            // Read once so both parts use the same value. The highlight is hidden while pressed,
            // so the two parts never show together: for a selected TabItem under the mouse,
            // pressed is true, the pressed part is Visible and the highlight is Collapsed.
            bool pressed = ShowsPressed;
            if (pressedElement != null)
            {
                pressedElement.Visibility = pressed ? Visibility.Visible : Visibility.Collapsed;
            }
            if (highlightElement != null)
            {
                highlightElement.Visibility = isMouseOver && !pressed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}
