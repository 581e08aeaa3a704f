namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Represents a ToggleButton control code for the Combobox.
    /// </summary>
    public class ComboBoxToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        /// <summary>
        /// Name of the default rectangle element.
        /// </summary>
        public const string DefaultRectangleName = "rectangleDefaultOver";

        /// <summary>
        /// Name of the default transparent rectangle element.
        /// </summary>
        public const string DefaultTransparentRectangleName = "rectangleDefaultOverTransparent";

        /// <summary>
        /// Name of the arrow drop down.
        /// </summary>
        public const string ArrowName = "BtnArrow";

        /// <summary>
        /// Name of the content presenter.
        /// </summary>
        public const string ContentPresenterName = "ContentPresenter";

        /// <summary>
        /// The content presenter.
        /// </summary>
        private ContentPresenter presenter;

        /// <summary>
        /// The arrow drop down path.
        /// </summary>
        private System.Windows.Shapes.Path arrow;

        /// <summary>
        /// The rectangle.
        /// </summary>
        private Rectangle buttonDefaultRectangle;

        /// <summary>
        /// The transparent rectangle.
        /// </summary>
        private Rectangle buttonDefaultTransparentRectangle;

        /// <summary>
        /// Identifies the ArrowBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowBrushProperty = DependencyProperty.Register("ArrowBrush", typeof(Brush), typeof(ComboBoxToggleButton), new PropertyMetadata(null, new PropertyChangedCallback(ArrowBrushPropertyChanged)));

        /// <summary>
        /// Identifies the ArrowAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowAlignmentProperty = DependencyProperty.Register("ArrowAlignment", typeof(HorizontalAlignment), typeof(ComboBoxToggleButton), new PropertyMetadata(HorizontalAlignment.Right, new PropertyChangedCallback(ArrowAlignmentPropertyChanged)));

        /// <summary>
        /// Instance of the ArrowButtonClick event
        /// </summary>
        private EventHandler arrowButtonClick;

        /// <summary>
        /// The mouse point is over the arrow.
        /// </summary>
        private bool isMouseOverArrow;

        /// <summary>
        /// Indicates whether the OnToggle can be cald.
        /// </summary>
        private bool canCallOnToggle;

        /// <summary>
        /// Occurs when the arrow button is clicked.
        /// </summary>
        public event EventHandler ArrowButtonClick
        {
            add
            {
                EventHandler oldHandler;
                EventHandler currentHandler = this.arrowButtonClick;

                // Lock-free add: the handler is combined with a snapshot, and the swap is retried
                // until no other thread has changed the field in between.
                do
                {
                    oldHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                    ref this.arrowButtonClick, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
            remove
            {
                EventHandler oldHandler;
                EventHandler currentHandler = this.arrowButtonClick;

                do
                {
                    oldHandler = currentHandler;
                    // Removal follows the same compare-and-swap loop as add; removing a handler
                    // that was never added leaves the list unchanged.
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                    ref this.arrowButtonClick, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Called when the ArrowButtonClick event occurs
        /// </summary>
        protected virtual void OnArrowButtonClick()
        {
            // When the drop-down does not open on focus, a normal click is ignored in OnToggle, so
            // the flag is raised here to let only an arrow click toggle.
            if (!OpenDropDownOnFocus)
            {
                this.canCallOnToggle = true;
                OnToggle();
                // The flag is cleared again in case OnToggle did not run to its own reset, so a
                // later ordinary click cannot toggle.
                this.canCallOnToggle = false;
            }

            // Subscribers are notified after any toggle, so they see the new IsChecked value.
            if (this.arrowButtonClick != null)
            {
                this.arrowButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Creates a new instance of ComboBoxToggleButton control.
        /// </summary>
        public ComboBoxToggleButton()  
        {
            this.DefaultStyleKey = typeof(ComboBoxToggleButton);
            // By default any click toggles; clearing this limits toggling to the arrow area.
            this.OpenDropDownOnFocus = true;
        }

        /// <summary>
        /// Represents the method that will handle the arrow brush property changed event.
        /// </summary>
        /// <param name="d">
        /// The dependency object
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }       

        /// <summary>
        /// Changes the visual state.
        /// </summary>
        /// <param name="focused">
        /// Indicates whether the text box is focused.
        /// </param>
        internal void ChangeVisualState(bool focused)
        {
            if (focused)
            {
                VisualStateManager.GoToState(this, "Focused", false);
            }
            else 
            {
                VisualStateManager.GoToState(this, "Unfocused", false);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts may be missing; each field is then null and every user checks it
            // before use.
            this.arrow = this.GetTemplateChild(ArrowName) as System.Windows.Shapes.Path;
            this.presenter = this.GetTemplateChild(ContentPresenterName) as ContentPresenter;
            this.buttonDefaultRectangle = this.GetTemplateChild(DefaultRectangleName) as Rectangle;
            this.buttonDefaultTransparentRectangle = this.GetTemplateChild(DefaultTransparentRectangleName) as Rectangle;

            if (this.ArrowAlignment != HorizontalAlignment.Right)
            {
                ArrowAlignmentPropertyChanged(this, default(DependencyPropertyChangedEventArgs));
            }
        }

        /// <summary>
        /// Gets or sets the arrow button brush.
        /// </summary>
        public Brush ArrowBrush
        {
            get { return (Brush)GetValue(ArrowBrushProperty); }
            set { SetValue(ArrowBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the drop down should be opened on focus or only on arrow button click.
        /// </summary>
        internal bool OpenDropDownOnFocus { get; set; }

        /// <summary>
        /// Raises the System.Windows.UIElement.MouseMove event.
        /// </summary>
        /// <param name="e">
        /// Event data for the event.
        /// </param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point p = e.GetPosition(this);
            // The arrow hit zone is a fixed 16-pixel strip at the aligned edge. For example, with
            // ActualWidth 120 and right alignment, X greater than 104 counts as over the arrow.
            // Center or Stretch alignment has no arrow zone.
            this.isMouseOverArrow = false;

            if (this.ArrowAlignment == HorizontalAlignment.Right)
            {
                if (p.X > this.ActualWidth - 16)
                {
                    this.isMouseOverArrow = true;
                }
            }
            else if (this.ArrowAlignment == HorizontalAlignment.Left)
            {
                if (p.X < 16)
                {
                    this.isMouseOverArrow = true;
                }
            }

            // Hover states are shown only while the button is neither pressed nor checked.
            // IsChecked.Value throws if IsChecked is null.
            if (!this.IsPressed)
            {
                if (!this.IsChecked.Value)
                {
                    // ArrowMouseOver is used only when the template supplies the default
                    // rectangle; otherwise the whole button shows MouseOver.
                    if (this.isMouseOverArrow && this.buttonDefaultRectangle != null)
                    {
                        VisualStateManager.GoToState(this, "ArrowMouseOver", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "MouseOver", true);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the System.Windows.UIElement.MouseLeftButtonDown routed event.
        /// </summary>
        /// <param name="e">
        /// Event data for the event.
        /// </param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);

            // This uses the same 16-pixel zone as OnMouseMove, and both must stay in step so the
            // hover state matches the clickable area.
            if (this.ArrowAlignment == HorizontalAlignment.Right)
            {
                if (p.X > this.ActualWidth - 16)
                {
                    this.OnArrowButtonClick();
                }
            }
            else if (this.ArrowAlignment == HorizontalAlignment.Left)
            {
                if (p.X < 16)
                {
                    this.OnArrowButtonClick();
                }
            }
        }

        /// <summary>
        /// Called when the Toggle event occurs.
        /// </summary>
        protected override void OnToggle()
        {
            // This is reached from a normal click and from OnArrowButtonClick; the flag lets only
            // arrow clicks through when OpenDropDownOnFocus is false.
            if (this.OpenDropDownOnFocus || this.canCallOnToggle)
            {
                base.OnToggle();
                this.canCallOnToggle = false;
            }
        }

        /// <summary>
        /// Represents the method that will handle the ArrowAlignment property changed event.
        /// </summary>
        /// <param name="d">
        /// The dependency object
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private static void ArrowAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ComboBoxToggleButton button = d as ComboBoxToggleButton;
            if (button != null)
            {
                // Margins are applied only after the template parts exist. An alignment set before
                // the template is applied is reapplied from OnApplyTemplate.
                if (button.arrow != null && button.presenter != null)
                {
                    if (button.ArrowAlignment == HorizontalAlignment.Left)
                    {
                        // The 15-pixel presenter margin on the arrow side keeps the content clear
                        // of the 4-pixel-offset arrow.
                        button.arrow.Margin = new Thickness(4, 0, 0, 0);
                        button.presenter.Margin = new Thickness(15, 1, 1, 1);
                    }
                    else
                    {
                        button.arrow.Margin = new Thickness(0, 0, 4, 0);
                        button.presenter.Margin = new Thickness(1, 1, 15, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the arrow alignemnt.
        /// </summary>
        public HorizontalAlignment ArrowAlignment
        {
            get { return (HorizontalAlignment)GetValue(ArrowAlignmentProperty); }
            set { SetValue(ArrowAlignmentProperty, value); }
        }
    }
}
