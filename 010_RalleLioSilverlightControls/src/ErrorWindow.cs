using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The error icon an ErrorProvider shows next to an element. Its tooltip is the error, and it
    /// blinks for the element's blink phases when an error is set.
    /// </summary>
    public class ErrorWindow : Control
    {
        /// <summary>
        /// How long the icon stays shown or hidden while it blinks.
        /// </summary>
        private static readonly TimeSpan BlinkInterval = TimeSpan.FromMilliseconds(250);

        private readonly DispatcherTimer blinkTimer = new DispatcherTimer();

        /// <summary>
        /// Creates a new instance of the ErrorWindow class.
        /// </summary>
        public ErrorWindow()
        {
            this.DefaultStyleKey = typeof(ErrorWindow);
            this.blinkTimer.Interval = BlinkInterval;
            this.blinkTimer.Tick += new EventHandler(blinkTimer_Tick);
        }

        /// <summary>
        /// Gets or sets the element whose error the window shows.
        /// </summary>
        public ErrorProviderUIElement ProviderUIElement { get; set; }

        /// <summary>
        /// Starts blinking from the element's blink phase.
        /// </summary>
        public void StartBlinking()
        {
            this.Update(false);
            this.blinkTimer.Start();
        }

        /// <summary>
        /// Shows the element's error. On a blink tick the element's blink phase counts down and the
        /// icon is shown on even phases and hidden on odd ones; at phase 0 the blinking stops.
        /// </summary>
        /// <param name="blinkTick">Whether a blink tick calls.</param>
        public void Update(bool blinkTick)
        {
            ErrorProviderUIElement element = this.ProviderUIElement;
            if (element == null)
            {
                return;
            }
            ToolTipService.SetToolTip(this, element.Error);
            if (blinkTick && element.BlinkPhase > 0)
            {
                element.BlinkPhase--;
            }
            this.Visibility = element.BlinkPhase % 2 == 0 ? Visibility.Visible : Visibility.Collapsed;
            if (element.BlinkPhase == 0)
            {
                this.blinkTimer.Stop();
            }
        }

        /// <summary>
        /// Takes the element's error away: the blinking stops and the window closes.
        /// </summary>
        /// <param name="element">The element whose error is gone.</param>
        public void Remove(ErrorProviderUIElement element)
        {
            if (element != this.ProviderUIElement)
            {
                return;
            }
            this.blinkTimer.Stop();
            this.ProviderUIElement = null;
            Popup popup = this.Parent as Popup;
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }

        private void blinkTimer_Tick(object sender, EventArgs e)
        {
            this.Update(true);
        }
    }
}
