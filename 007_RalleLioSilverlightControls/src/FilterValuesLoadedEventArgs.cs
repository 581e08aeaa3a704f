/*
 * Event arguments that carry the checked list box of filter values; FilterValues returns that list
 * box's own Items, so changes made through it act on the list itself.
 */
using System;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the event arguments for values load event
    /// </summary>
    public class FilterValuesLoadedEventArgs : EventArgs
    {
        private CheckedListBox checkedListBox;

        public FilterValuesLoadedEventArgs(CheckedListBox listBox)
        {
            this.checkedListBox = listBox;
        }
        public ItemCollection FilterValues
        {
            get { return this.checkedListBox.Items; }
        }

        public CheckedListBox FilterListBox
        {
            get { return this.checkedListBox; }
        }
    }
}
