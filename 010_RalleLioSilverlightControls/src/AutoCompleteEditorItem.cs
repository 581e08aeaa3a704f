namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item of the list that an AutoCompleteEditor opens.
    /// </summary>
    public class AutoCompleteEditorItem : ListBoxItem
    {
        /// <summary>
        /// Creates a new instance of the AutoCompleteEditorItem class.
        /// </summary>
        public AutoCompleteEditorItem()
        {
            this.DefaultStyleKey = typeof(AutoCompleteEditorItem);
        }
    }
}
