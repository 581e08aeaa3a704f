using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Provides data for the CheckedChanged event of the CheckedListBox.
    /// </summary>
    public class CheckedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the CheckedChangedEventArgs class.
        /// </summary>
        /// <param name="item">The item whose check state changed.</param>
        public CheckedChangedEventArgs(CheckedListBoxItem item)
        {
            this.Item = item;
        }

        /// <summary>
        /// Gets the item whose check state changed.
        /// </summary>
        public CheckedListBoxItem Item { get; private set; }
    }
}
