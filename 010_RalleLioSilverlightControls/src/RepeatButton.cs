using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a button control that repeatedly fires the Click event 
    /// while it is pressed.
    /// </summary>
    [Description("Represents a button control that repeatedly fires Click events when pressed.")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Pressed", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    public sealed class RepeatButton : Button
    {
        #region dependency properties

        /// <summary>
        /// Identifies the Delay dependency property.
        /// </summary>
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(int),
            typeof(RepeatButton), new PropertyMetadata(250, OnDelayPropertyChanged));

        /// <summary>
        /// Identifies the Interval dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(int),
            typeof(RepeatButton), new PropertyMetadata(30, OnIntervalPropertyChanged));

        #endregion

        #region variables

        private bool repeatFromKeyboard;
        private bool repeatFromMouse;
        private DispatcherTimer repeatButtonTimer;

        #endregion

        #region constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public RepeatButton()
        {
            this.DefaultStyleKey = typeof(RepeatButton);
            // With Press, the first Click fires as soon as the button goes down, and the timer
            // adds the repeats after it.
            this.ClickMode = System.Windows.Controls.ClickMode.Press;
        }

        #endregion

        #region methods

        /// <summary>
        /// Changes the state of the buton.
        /// </summary>
        /// <param name="useTransitions">Use transitions to change the state</param>
        public void UpdateVisualState(bool useTransitions)
        {
            ChangeVisualState(useTransitions);
        }
        /// <summary>
        /// Changes the state of the buton.
        /// </summary>
        public void UpdateVisualState()
        {
            ChangeVisualState(false);
        }
        /// <summary>
        /// Changes the state of the buton.
        /// </summary>
        /// <param name="useTransitions">Use transitions to change the state</param>
        private void ChangeVisualState(bool useTransitions)
        {
            // Update common states.
            bool isEnabled = IsEnabled;
            // Disabled takes priority over the other looks, then Pressed, then MouseOver. Only one
            // common state is shown at a time.
            if (!isEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (IsPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
            }
            else if (IsMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }

            // Update focus states.
            if (IsFocused && isEnabled)
            {
                VisualStateManager.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfocused", useTransitions);
            }

        }
        /// <summary>
        /// Called before the System.Windows.UIElement.KeyDown event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // In Hover mode the repeat is driven by mouse enter and leave, so the space bar
                // does not start it.
                if (this.ClickMode != System.Windows.Controls.ClickMode.Hover)
                {
                    repeatFromKeyboard = true;
                    this.UpdateRepeatState();
                }
            }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Called before the System.Windows.UIElement.KeyUp event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // The base button handles the key release before repeating stops and the look is
            // refreshed.
            base.OnKeyUp(e);
            if (e.Key == Key.Space)
            {
                // This matches the KeyDown check, so in Hover mode a space release does not clear
                // a hover-driven repeat.
                if (this.ClickMode != System.Windows.Controls.ClickMode.Hover)
                {
                    repeatFromKeyboard = false;
                    this.UpdateRepeatState();
                }
            }
            this.UpdateVisualState();
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.LostFocus event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            if (this.ClickMode != System.Windows.Controls.ClickMode.Hover)
            {
                // Losing focus ends any hold from either source. Otherwise the timer would keep
                // firing with no key-up or mouse-up left to stop it.
                repeatFromKeyboard = false;
                repeatFromMouse = false;
                this.UpdateRepeatState();
            }
        }
        /// <summary>
        /// Called before the MouseEnter event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.ClickMode == System.Windows.Controls.ClickMode.Hover)
            {
                repeatFromMouse = true;
                this.UpdateRepeatState();
            }

            this.UpdateVisualState();
        }
        /// <summary>
        /// Called before the MouseLeave event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving the button ends a hover-driven repeat. In the other modes, leaving does not
            // clear the mouse hold, and OnTimeout only skips clicks while IsPressed is false.
            if (this.ClickMode == System.Windows.Controls.ClickMode.Hover)
            {
                repeatFromMouse = false;
                this.UpdateRepeatState();
            }

            this.UpdateVisualState();
        }
        /// <summary>
        /// Called before the System.Windows.UIElement.MouseLeftButtonDown event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!DesignerProperties.IsInDesignTool)
            {
                // The check is skipped inside a design tool and runs on every left press
                // otherwise.
                Licensing.LICheck(this);
            }
           


            // An event already handled elsewhere neither reaches the base button nor starts
            // repeating.
            if (!e.Handled)
            {
                base.OnMouseLeftButtonDown(e);

                if (this.ClickMode != System.Windows.Controls.ClickMode.Hover)
                {
                    repeatFromMouse = true;
                    this.UpdateRepeatState();
                }
            }
        }
        /// <summary>
        /// Occurs when the left mouse button is released.
        /// </summary>
        [Category("Action")]
        public event MouseButtonEventHandler MouseLeftButtonReleased;

        /// <summary>
        /// Raises the left mouse button release event.
        /// </summary>
        /// <param name="args">Arguments of the left mouse button event.</param>
        protected void OnMouseLeftButtonReleased(MouseButtonEventArgs args)
        {
            if (this.MouseLeftButtonReleased != null)
            {
                this.MouseLeftButtonReleased(this, args);
            }
        }
        /// <summary>
        /// Called before the System.Windows.UIElement.MouseLeftButtonUp event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A handled release is ignored entirely, so the released event is not raised and the
            // mouse hold is not cleared here.
            if (!e.Handled)
            {
                base.OnMouseLeftButtonUp(e);

                // Listeners hear of the release after the base button has processed it, and before
                // the repeat timer is stopped.
                this.OnMouseLeftButtonReleased(e);

                if (this.ClickMode != System.Windows.Controls.ClickMode.Hover)
                {
                    repeatFromMouse = false;
                    this.UpdateRepeatState();
                }

                this.UpdateVisualState();
            }
        }
        /// <summary>
        /// timeout occured.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs event arguments</param>
        private void OnTimeout(object sender, EventArgs e)
        {
            // Reset the timer interval in case it has changed
            int newInterval = this.Interval;
            // The first tick comes after Delay. Here the timer switches to Interval, so later
            // ticks take Interval, and a change to Interval while held takes effect on the next
            // tick. With Delay 250 and Interval 30, clicks fire at about 0, 250, 280 and 310 ms.
            if (this.repeatButtonTimer.Interval.Milliseconds != newInterval)
            {
                this.repeatButtonTimer.Interval = TimeSpan.FromMilliseconds(newInterval);
            }

            // The timer keeps running while the mouse is held but dragged off the button. Ticks
            // are skipped instead of stopping the timer, so repeating resumes without a new Delay
            // when IsPressed is true again.
            if (this.IsPressed)
            {
                this.OnClick();
            }
        }
        /// <summary>
        /// Start the timer
        /// </summary>
        private void StartTimer()
        {
            if (repeatButtonTimer == null)
            {
                repeatButtonTimer = new DispatcherTimer();
                // The Tick handler is attached only when the timer is created, so restarting the
                // timer never adds a second handler.
                repeatButtonTimer.Tick += new EventHandler(this.OnTimeout);
            }
            else if (repeatButtonTimer.IsEnabled)
            {
                // Key auto-repeat sends KeyDown again and again while space is held. Returning
                // here keeps the running timer, so the start delay is not restarted on each of
                // them.
                return;
            }

            // Each fresh start waits Delay before the first repeat. The click on press itself
            // comes from ClickMode.Press, not from the timer.
            repeatButtonTimer.Interval = TimeSpan.FromMilliseconds(this.Delay);
            repeatButtonTimer.Start();
        }
        /// <summary>
        /// Stop the timer
        /// </summary>
        private void StopTimer()
        {
            // The timer is created lazily, so it can still be null if repeating never started.
            if (repeatButtonTimer != null)
            {
                repeatButtonTimer.Stop();
            }
        }
        /// <summary>
        /// Update the state of repeat
        /// </summary>
        private void UpdateRepeatState()
        {
            // Mouse and keyboard are tracked apart, so the timer keeps running while either of
            // them still holds the button. It stops only when both have let go.
            if (repeatFromMouse || repeatFromKeyboard)
            {
                this.StartTimer();
            }
            else
            {
                this.StopTimer();
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the amount of time, in milliseconds, to wait before repeating begins.
        /// </summary>
        public int Delay
        {
            get { return (int)this.GetValue(DelayProperty); }
            set { this.SetValue(DelayProperty, value); }
        }
        /// <summary>
        /// Gets or sets the amount of time, in milliseconds, between repeats once repeating starts.
        /// </summary>
        public int Interval
        {
            get { return (int)this.GetValue(IntervalProperty); }
            set { this.SetValue(IntervalProperty, value); }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Called when delay property is changed
        /// </summary>
        /// <param name="d">element container</param>
        /// <param name="e">The event data</param>
        private static void OnDelayPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            int val = (int)e.NewValue;
            // Zero is allowed for Delay, so the first repeat follows at the next dispatcher tick.
            // Negative values throw.
            if (val < 0)
            {
                throw new ArgumentOutOfRangeException("Delay should be positive!");
            }
        }
        /// <summary>
        /// Called when interval property is changed.
        /// </summary>
        /// <param name="d">element container</param>
        /// <param name="e">The event data</param>
        private static void OnIntervalPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            int val = (int)e.NewValue;
            // Interval must be at least 1 ms, so zero is rejected as well as negative values.
            if (val <= 0)
            {
                throw new ArgumentOutOfRangeException("Interval should be positive!");
            }
        }
        /// <summary>
        /// Returns a string representation of this RepeatButton control.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "RalleLio RepeatButton for Silverlight";
        }
        /// <summary>
        /// Called whenever the control's template changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The visual state is set once the template parts exist, with no transitions.
            this.UpdateVisualState();
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(RepeatButton_IsEnabledChanged);
        }
        /// <summary>
        /// Occurs when the button is enabled or disabled.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Dependency property changed event handler.</param>
        private void RepeatButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Enabling or disabling the button clears both holds and stops repeating, whatever
            // input was active.
            this.repeatFromKeyboard = false;
            this.repeatFromMouse = false;
            this.UpdateRepeatState();
        }

        #endregion
    }
}
