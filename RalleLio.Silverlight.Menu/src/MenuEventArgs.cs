using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the method that handles the ItemClicked event of a menu.
    /// </summary>
    /// <param name="sender">The menu.</param>
    /// <param name="args">The clicked item.</param>
    public delegate void MenuEventHandler(object sender, MenuEventArgs args);

    /// <summary>
    /// Event data of a menu's ItemClicked event.
    /// </summary>
    public class MenuEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data for the clicked item.
        /// </summary>
        /// <param name="item">The clicked item.</param>
        public MenuEventArgs(MenuItem item)
        {
            Item = item;
        }

        /// <summary>
        /// Gets the item that has been clicked.
        /// </summary>
        public MenuItem Item { get; private set; }
    }

    /// <summary>
    /// Defines event data for the event of a shortcut key that has been pressed.
    /// </summary>
    public class ShortcutKeyEventArgs : EventArgs
    {
    }
}
