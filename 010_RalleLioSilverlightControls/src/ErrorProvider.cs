using System.Windows;
using System.Windows.Controls.Primitives;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Shows an error icon next to the elements it reports an error for (see ErrorProviderUIElement).
    /// </summary>
    public class ErrorProvider
    {
        /// <summary>
        /// Gets or sets when the error icon blinks.
        /// </summary>
        public ErrorProviderBlinkStyle BlinkStyle { get; set; }

        /// <summary>
        /// Opens an error window at the right edge of the element.
        /// </summary>
        /// <param name="element">The element that has an error.</param>
        internal ErrorWindow InitErrorWindow(FrameworkElement element)
        {
            ErrorWindow window = new ErrorWindow();
            Point at = element.TransformToVisual(null).Transform(new Point(element.ActualWidth, 0));
            Popup popup = new Popup();
            popup.Child = window;
            popup.HorizontalOffset = at.X + 2;
            popup.VerticalOffset = at.Y;
            popup.IsOpen = true;
            return window;
        }
    }
}
