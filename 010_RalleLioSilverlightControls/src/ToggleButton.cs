namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using RalleLio.Silverlight.Utilities;

    /// <summary>
    /// Represents a toggle button control.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Checked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unchecked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Indeterminate", GroupName = "CheckStates")]    
    [Description("Represents a toggle button control.")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]    
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Pressed", GroupName = "CommonStates")]
    public class ToggleButton : Button
    {
        /// <summary>
        /// Name of the css check group.
        /// </summary>
        internal const string GroupCheck = "CheckStates";

        /// <summary>
        /// Name of the checked state.
        /// </summary>
        internal const string StateChecked = "Checked";

        /// <summary>
        /// Name of the Indeterminate state.
        /// </summary>
        internal const string StateIndeterminate = "Indeterminate";

        /// <summary>
        /// Name of the unchecked state.
        /// </summary>
        internal const string StateUnchecked = "Unchecked";
        
        /// <summary>
        /// The background checked highligh element name.
        /// </summary>
        internal const string CheckedHighlightName = "BackgoundChecked_Highlight";

        /// <summary>
        /// The background checked shadow element 1 name.
        /// </summary>
        internal const string CheckedShadowName1 = "BackgroundCheckedShadow";

        /// <summary>
        /// The background checked shadow element 2 name.
        /// </summary>
        internal const string CheckedShadowName2 = "BackgroundCheckedInnerShadow";

        /// <summary>
        /// The checked shadow element.
        /// </summary>
        internal Border checkedShadow1;

        /// <summary>
        /// The checked shadow element.
        /// </summary>
        internal Border checkedShadow2;

        /// <summary>
        /// Checked highlight element.
        /// </summary>
        internal Border checkedHighlight;

        #region PublicEvents
            /// <summary>
            /// Occurs when the ToggleButton is checked.
            /// </summary>
            [Category("Action")]
            public event EventHandler Checked;

            /// <summary>
            /// Occurs when the ToggleButton is indeterminate.
            /// </summary>
            [Category("Action")]
            public event EventHandler Indeterminate;

            /// <summary>
            /// Occurs when the ToggleButton is unchecked.
            /// </summary>
            [Category("Action")]
            public event EventHandler Unchecked;
        #endregion PublicEvents
        #region PublicDependency

            /// <summary>
            /// Identifies the IsChecked dependency property.
            /// </summary>
            public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, new PropertyChangedCallback(OnIsCheckedPropertyChanged)));

            /// <summary>
            /// Identifies the IsThreeState dependency property.
            /// </summary>
            public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), null);       
        #endregion PublicDependency

        #region Private members

        /// <summary>
        /// Indicates whether the button have enabled mouse over visual state.
        /// </summary>
        private bool isEnabledMouseOverVisualState = true;

        /// <summary>
        /// Indicates whether the button have enabled checked visual state.
        /// </summary>
        private bool isEnabledCheckedVisualState = true;

        /// <summary>
        /// Indicates whether the button can call its OnToggle methods.
        /// </summary>
        private bool canExecuteOnToggle = true;       
        #endregion Private members

        #region Public constructors
            /// <summary>
            /// Initializes a new instance of the ToggleButton class.
            /// </summary>
            public ToggleButton()
            {
                this.DefaultStyleKey = typeof(ToggleButton);
            }

            /// <summary>
            /// Called when the mouse pointer leaves the control.
            /// </summary>
            /// <param name="e">
            /// The event data
            /// </param>
            protected override void OnMouseLeave(MouseEventArgs e)
            {
                base.OnMouseLeave(e);
                this.UpdateVisualState(true);
            }

            /// <summary>
            /// Gets or sets whether the button mouse over visual state is enabled.
            /// </summary>
            public bool IsEnabledMouseOverVisualState
            {
                get
                {
                    return this.isEnabledMouseOverVisualState;
                }
                set
                {
                    // Changing either visual-state switch immediately reapplies the states, so the
                    // template reflects the new setting.
                    this.isEnabledMouseOverVisualState = value;
                    this.ChangeVisualState(true);
                }
            }

            /// <summary>
            /// Gets or sets whether the button checked visual state is enabled.
            /// </summary>
            public bool IsEnabledCheckedVisualState
            {
                get
                {
                    return this.isEnabledCheckedVisualState;
                }
                set
                {
                    this.isEnabledCheckedVisualState = value;
                    this.ChangeVisualState(true);
                }
            }
            /// <summary>
            /// Raises the System.Windows.UIElement.MouseLeftButtonUp routed event.
            /// </summary>
            /// <param name="e">
            /// Event data for the event.
            /// </param>
            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
            {
                base.OnMouseLeftButtonUp(e);
                this.ChangeVisualState(true);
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
                this.ChangeVisualState(true);
            }

            /// <summary>
            /// Synchronizes the foreground according the button's state.
            /// </summary>
            protected override void SynchronizeForegrounds()
            {
                // An indeterminate IsChecked is treated as not checked here.
                if (this.IsPressed || this.IsChecked == true)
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
                else if (!this.IsEnabled)
                {
                    this.Foreground = this.ForegroundDisabled;
                }

                this.OnVisualStateChanged();
            }

            /// <summary>
            /// Changes the visual state.
            /// </summary>
            /// <param name="useTransitions">
            /// Indcators whether the change should be animated.
            /// </param>
            internal void ChangeVisualState(bool useTransitions)
            {
                bool? isChecked = this.IsChecked;
                bool isEnabled = this.IsEnabled;

                // ButtonStateChanged is raised before the states are applied, on every visual
                // update and not only on real state changes.
                this.OnButtonStateChanged();

                // Common states
                if (!isEnabled)
                {
                    VisualStateManager.GoToState(this, "Disabled", useTransitions);
                }
                else if (this.IsPressed)
                {
                    VisualStateManager.GoToState(this, "Pressed", useTransitions);
                }
                else if (this.IsMouseOver && this.IsEnabledMouseOverVisualState)
                {
                    VisualStateManager.GoToState(this, "MouseOver", useTransitions);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Normal", useTransitions);
                }
            
                // Checked states
                if (this.IsEnabledCheckedVisualState)
                {
                    if (isChecked == true)
                    {
                        VisualStateManager.GoToState(this, ToggleButton.StateChecked, useTransitions);
                    }
                    else if (isChecked == false)
                    {
                        VisualStateManager.GoToState(this, ToggleButton.StateUnchecked, useTransitions);
                    }
                    else
                    {
                        // Templates without an Indeterminate state fall back to the Unchecked
                        // state; GoToState returns false when the state is missing.
                        if (!VisualStateManager.GoToState(this, ToggleButton.StateIndeterminate, useTransitions))
                        {
                            VisualStateManager.GoToState(this, ToggleButton.StateUnchecked, useTransitions);
                        }
                    }
                }
                else
                {
                    // When checked visuals are disabled, the button always looks unchecked
                    // whatever IsChecked holds.
                    VisualStateManager.GoToState(this, ToggleButton.StateUnchecked, useTransitions);
                }
            
                if (this.IsFocused && isEnabled)
                {
                    VisualStateManager.GoToState(this, "Focused", useTransitions);
                }
                else
                {
                    // This state name matches the declared "Unfocused" state.
                    VisualStateManager.GoToState(this, "Unfocused", useTransitions);
                }
            }
            #region ISkinable Members

                #region Public events
                    /// <summary>
                    /// Called when the control button state is changed.
                    /// </summary>
                    [Category("Action")]
                    public event EventHandler ButtonStateChanged;
                #endregion Public events

                /// <summary>
                /// Raises the ButtonStateChanged event.
                /// </summary>
                protected virtual void OnButtonStateChanged()
                {
                    if (this.ButtonStateChanged != null)
                    {
                        this.ButtonStateChanged(this, EventArgs.Empty);
                    }
                }
            #endregion ISkinable Members

            /// <summary>
            /// Updates the control visual state.
            /// </summary>
            /// <param name="useTransitions">
            /// Indicates whether the change shoudl be animated.
            /// </param>
            private void UpdateVisualState(bool useTransitions)
            {   
                this.ChangeVisualState(useTransitions);                
            }

            /// <summary>
            /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
            /// </summary>
            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();

                this.checkedHighlight = this.GetTemplateChild(CheckedHighlightName) as Border;
                this.checkedShadow1 = this.GetTemplateChild(CheckedShadowName1) as Border;
                this.checkedShadow2 = this.GetTemplateChild(CheckedShadowName2) as Border;

                // The state is applied without transitions so that a freshly templated button
                // appears in its current state at once.
                this.UpdateVisualState(false);
            }

            /// <summary>
            /// Raises the Checked routed event.
            /// </summary>
            /// <param name="e">
            /// Event data for the event.
            /// </param>
            internal virtual void OnChecked(EventArgs e)
            {
                this.UpdateVisualState(true);

                this.SynchronizeForegrounds();

                if (this.Checked != null)
                {
                    this.Checked(this, e);
                }
            }

            /// <summary>
            /// Handles any mouse left button up events that occur on this control.
            /// </summary>
            protected override void OnClick()
            {
                if (!DesignerProperties.IsInDesignTool)
                {
                    Licensing.LICheck(this); 
                }
                // OnToggle runs before base.OnClick, so Click handlers already see the new
                // IsChecked value.
                this.OnToggle();
                base.OnClick();
            }

            /// <summary>
            /// Called when the Content property changes.
            /// </summary>
            /// <param name="oldContent">
            /// Old value of the Content property.
            /// </param>
            /// <param name="newContent">
            /// New value of the Content property.
            /// </param>
            protected override void OnContentChanged(object oldContent, object newContent)
            {
                base.OnContentChanged(oldContent, newContent);
                this.UpdateVisualState(false);
            }

            /// <summary>
            /// Raises the Indeterminate routed event.
            /// </summary>
            /// <param name="e">
            /// Event data for the event.
            /// </param>
            internal virtual void OnIndeterminate(EventArgs e)
            {
                this.UpdateVisualState(true);

                if (this.Indeterminate != null)
                {
                    this.Indeterminate(this, e);
                }
            }

            /// <summary>
            /// Represents the method that will handle the IsCheckedPropertyChanged event raised when the value of the System.Windows.Controls.Primitives.ToggleButton.IsChecked property changes.
            /// </summary>
            /// <param name="d">
            /// A reference to the element whose System.Windows.Controls.Primitives.ToggleButton.IsChecked method changed.
            /// </param>
            /// <param name="e">
            /// The event data reported to handlers.
            /// </param>
            private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                // The callback assumes d is a ToggleButton; any other owner would cause a null
                // reference here.
                ToggleButton toggleButton = d as ToggleButton;
                bool? isChecked = (bool?)e.NewValue;

                if (isChecked == true)
                {
                    toggleButton.OnChecked(EventArgs.Empty);
                }
                else if (isChecked == false)
                {
                    toggleButton.OnUnchecked(EventArgs.Empty);
                }
                else
                {
                    // A null value is treated as Indeterminate. SynchronizeForegrounds is not
                    // called here.
                    toggleButton.OnIndeterminate(EventArgs.Empty);
                }
            }
        #endregion Public constructors

        #region Properties
            /// <summary>
            /// Gets or sets whether to invoke the OnToggle.
            /// </summary>
            [Category("Behavior")]
            [Browsable(false)]
            public bool CanExecuteOnToggle
            {
                get
                {
                    return this.canExecuteOnToggle;
                }
                set
                {
                    this.canExecuteOnToggle = value;
                }
            }

            /// <summary>
            /// Toggles the state of the control.
            /// </summary>
            protected internal virtual void OnToggle()
            {
                // When toggling is turned off, clicks still raise Click but leave IsChecked
                // unchanged.
                if (!this.canExecuteOnToggle)
                {
                    return;
                }

                bool? isChecked = this.IsChecked;

                // Was checked
                if (isChecked == true)
                {
                    // The cycle is false to true, then true to null when three-state or to false
                    // when not, then null back to false.
                    this.IsChecked = this.IsThreeState ? (bool?)null : (bool?)false;
                }
                else
                {
                    // Was Unchecked or Indeterminate
                    this.IsChecked = isChecked.HasValue;
                }
            }

            /// <summary>
            /// Raises the Unchecked routed event.
            /// </summary>
            /// <param name="e">
            /// Event data for the event.
            /// </param>
            internal virtual void OnUnchecked(EventArgs e)
            {
                this.UpdateVisualState(true);

                this.SynchronizeForegrounds();

                if (this.Unchecked != null)
                {
                    this.Unchecked(this, e);
                }
            }

            /// <summary>
            /// Returns a System.String that represents the current object.
            /// </summary>
            /// <returns>
            /// A System.String that represents the current object.
            /// </returns>
            public override string ToString()
            {
                return "RalleLio ToggleButton for Silverlight";
            }

            /// <summary>
            /// Gets or sets the toggle button state.
            /// </summary>
            [TypeConverter(typeof(NullableBoolConverter))]
            public bool? IsChecked
            {
                get
                {
                    return this.GetValue(IsCheckedProperty) as bool?;
                }
                set
                {
                    this.SetValue(IsCheckedProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets whether the toggle button supports three states.
            /// </summary>
            public bool IsThreeState
            {
                get
                {
                    return (bool)this.GetValue(IsThreeStateProperty);
                }
                set
                {
                    this.SetValue(IsThreeStateProperty, value);
                }
            }
        #endregion Properties
    }
}
