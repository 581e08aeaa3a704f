/*
 * Event data that pairs a tree item with an action, both fixed at construction and read-only
 * afterwards; check event data derives from it.
 */
namespace RalleLio.Silverlight.Controls
{
    using System;

    public class TreeViewEventArgs:EventArgs
    {
        private TreeViewItem item;
        private TreeViewAction action;
        
        /// <summary>
        /// Stores both arguments as given, including a null item, without validation.
        /// </summary>
        public TreeViewEventArgs(TreeViewItem item,TreeViewAction action) 
        {
            this.item = item;
            this.action = action;
        }

        public TreeViewAction Action
        {
            get { return action; }
        }

        public TreeViewItem Item
        {
            get { return item; }
        }
    }
}
