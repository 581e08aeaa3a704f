/*
 * Tracks one framework element's error message for an ErrorProvider and decides when that element
 * joins or leaves an error window. Setting Error drives everything. A message arriving when none
 * was set asks the provider for a window, and clearing the message removes the element from it. A
 * changed or repeated message either restarts blinking or refreshes the window, depending on the
 * provider's blink style. A window is only obtained while the element is visible, has a parent and
 * carries a message.
 */
namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows;
    using System.ComponentModel;

    public class ErrorProviderUIElement
    {
        /// <summary>
        /// Value given to BlinkPhase each time blinking restarts with a window present.
        /// </summary>
        private const int startingBlinkPhase = 10;
        private int blinkPhase;
        private FrameworkElement uiElement;
        private ErrorProvider provider;
        private ErrorWindow window;
        private string error = string.Empty;

        public ErrorProviderUIElement(ErrorProvider provider, FrameworkElement frameworkElement)
        {
            uiElement = frameworkElement;
            this.provider = provider;
        }

        private void AssociateToUI()
        {
            // All four conditions must hold. A window already held is kept, so repeated calls
            // never ask the provider for a second one.
            if (window == null && uiElement.Visibility == Visibility.Visible && uiElement.Parent != null && error.Length > 0)
            {
                window = provider.InitErrorWindow(uiElement);
                window.ProviderUIElement = this;
                StartBlinking();
            }
        }

        private void OnParentVisibleChanged(object sender, EventArgs e)
        {
            BlinkPhase = 0;
            // Detaching first and then re-associating means the element gets a window again only
            // if it is still visible, has a parent and has a message.
            RemoveFromWindow();
            AssociateToUI();
        }

        private void RemoveFromWindow()
        {
            if (window != null)
            {
                window.Remove(this);
                // Clearing the field lets AssociateToUI obtain a new window later.
                window = null;
            }
        }

        private void StartBlinking()
        {
            if (window != null)
            {
                BlinkPhase = startingBlinkPhase;
                window.StartBlinking();
            }
        }

        private void UpdateWindow()
        {
            if (window != null)
            {
                window.Update(false);
            }
        }

        [Category("Behavior"), Description("Gets or sets the blink phase.")]
        public int BlinkPhase
        {
            get { return blinkPhase; }
            set { blinkPhase = value; }
        }

        [Category("Behavior"), Description("Gets or sets the error message.")]
        public string Error
        {
            get { return error; }
            set
            {
                // Null is stored as an empty string, so the Length checks below always have a
                // string to work on.
                if (value == null)
                {
                    value = "";
                }
                // Under AlwaysBlink an unchanged message still takes the full path, so setting
                // "Required" twice restarts blinking both times.
                if (!error.Equals(value) || provider.BlinkStyle == ErrorProviderBlinkStyle.AlwaysBlink)
                {
                    bool wasEmpty = error.Length == 0;
                    this.error = value;
                    if (value.Length == 0)
                    {
                        RemoveFromWindow();
                    }
                    else
                    {
                        // Only the change from empty to non-empty creates a window; a message
                        // replacing another keeps the current window.
                        if (wasEmpty)
                        {
                            AssociateToUI();
                        }
                        else
                        {
                            if (provider.BlinkStyle != ErrorProviderBlinkStyle.NeverBlink)
                            {
                                StartBlinking();
                            }
                            else
                            {
                                UpdateWindow();
                            }
                        }
                    }
                }
                else
                {
                    // Under any style other than NeverBlink, an identical message restarts
                    // blinking without updating the window.
                    if (provider.BlinkStyle != ErrorProviderBlinkStyle.NeverBlink)
                    {
                        StartBlinking();
                    }
                }
            }
        }

        [Category("Behavior"), Description("Gets the instance of the associated framework element.")]
        public FrameworkElement Element
        {
            get { return uiElement; }
        }

        [Category("Behavior"), Description("Gets the instance of the associated error provider.")]
        public ErrorProvider Provider
        {
            get { return provider;  }
        }
    }
}
