namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Mouse event args of TreeView controls
    /// </summary>
    public class TreeViewMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor of TreeViewMouseEventArgs class
        /// </summary>
        /// <param name="item">hit item</param>
        /// <param name="args">Original mouse event argument.</param>
        /// <param name="changedButton">Changed mouse button.</param>
        public TreeViewMouseEventArgs(TreeViewItem item,MouseButtonEventArgs args,MouseButton changedButton)
        {
            // No null check on item or args, so handlers must allow for a null HitItem or
            // MouseArgs.
            this.HitItem = item;
            this.MouseArgs = args;
            // ChangedButton is passed separately from args, so it may differ from any button the
            // original mouse event reports, and only derived classes may reset it.
            this.ChangedButton = changedButton;
        }

        /// <summary>
        /// Gets mouse args.
        /// </summary>
        public MouseButtonEventArgs MouseArgs { get; internal set; }

        /// <summary>
        /// Changed mouse button.
        /// </summary>
        public MouseButton ChangedButton { get; protected set; }

        /// <summary>
        /// Gets the hit item.
        /// </summary>
        public TreeViewItem HitItem { get; internal set; }
    }
}
