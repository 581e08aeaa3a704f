namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Check event args of TreeView control
    /// </summary>
    public class TreeViewCheckEventArgs : TreeViewEventArgs
    {
        /// <summary>
        /// isChecked is nullable; null means the indeterminate state rather than missing data.
        /// </summary>
        public TreeViewCheckEventArgs(TreeViewItem item, TreeViewAction action, bool? isChecked):base(item,action)
        {
            this.IsChecked = isChecked;
        }

        /// <summary>
        /// Gets the new checked state.
        /// </summary>
        public bool? IsChecked { get; internal set; }
    }
}
