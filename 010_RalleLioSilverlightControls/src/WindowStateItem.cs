using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Defines item with window state.
    /// </summary>
    public class WindowStateItem
    {
        /// <summary>
        /// Creates a new instance of the WindowStateItem class.
        /// </summary>
        /// <param name="state">The window state.</param>
        /// <param name="windowBounds">The window bounds.</param>
        public WindowStateItem(WindowState state, Rect windowBounds)
        {
            // The setters are internal, so code outside this assembly cannot change the state or
            // bounds after construction; Rect is a struct and is stored by value.
            this.WindowState = state;
            this.Bounds = windowBounds;
        }

        /// <summary>
        /// Gets or sets the window state.
        /// </summary>
        public WindowState WindowState { get; internal set; }
         
        /// <summary>
        /// Gets or sets the window bounds.
        /// </summary>
        public Rect Bounds { get; internal set; }
    }
}
