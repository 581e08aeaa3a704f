using System;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Mouse event args of the items of a ListBox.
    /// </summary>
    public class ListBoxMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the ListBoxMouseEventArgs class.
        /// </summary>
        /// <param name="item">The item under the mouse.</param>
        /// <param name="args">The original mouse event args.</param>
        /// <param name="changedButton">The mouse button that changed.</param>
        public ListBoxMouseEventArgs(ListBoxItem item, MouseButtonEventArgs args, MouseButton changedButton)
        {
            this.HitItem = item;
            this.MouseArgs = args;
            this.ChangedButton = changedButton;
        }

        /// <summary>
        /// Gets the original mouse event args.
        /// </summary>
        public MouseButtonEventArgs MouseArgs { get; internal set; }

        /// <summary>
        /// Gets the mouse button that changed.
        /// </summary>
        public MouseButton ChangedButton { get; protected set; }

        /// <summary>
        /// Gets the item under the mouse.
        /// </summary>
        public ListBoxItem HitItem { get; internal set; }
    }
}
