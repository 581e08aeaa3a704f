using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Provides data for the AutoCompleteEditorConverter event, which lets a handler turn an item into
    /// the AutoCompleteEditorItem that shows it.
    /// </summary>
    public class AutoCompleteEditorEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the AutoCompleteEditorEventArgs class.
        /// </summary>
        /// <param name="item">The item to convert.</param>
        /// <param name="autoCompleteItem">The converted item, if any.</param>
        public AutoCompleteEditorEventArgs(object item, AutoCompleteEditorItem autoCompleteItem)
        {
            this.Item = item;
            this.AutoCompleteItem = autoCompleteItem;
        }

        /// <summary>
        /// Gets the item to convert.
        /// </summary>
        public object Item { get; private set; }

        /// <summary>
        /// Gets or sets the item that shows Item. It is used when Handled is set.
        /// </summary>
        public AutoCompleteEditorItem AutoCompleteItem { get; set; }

        /// <summary>
        /// Gets or sets whether the handler converted the item.
        /// </summary>
        public bool Handled { get; set; }
    }
}
