using System;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a specific HierarchyItem MouseMove event
    /// </summary>
    public class HierarchyItemMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of HierarchyItemMouseEventArgs
        /// </summary>
        /// <param name="hierarchyItem">A HierarchyItem instance</param>
        /// <param name="args">A MouseEventArgs instance</param>
        public HierarchyItemMouseEventArgs(HierarchyItem hierarchyItem, MouseEventArgs args)
        {
            // Both values are kept as passed, null included. The setters are protected, so only
            // this class or a subclass can replace them after construction.
            this.HierarchyItem = hierarchyItem;
            this.MouseEventArgs = args;
        }

        /// <summary>
        /// Gets or sets the associated HierarchyItem with the event
        /// </summary>
        public HierarchyItem HierarchyItem { get; protected set; }

        /// <summary>
        /// Gets or sets the associated MouseEventArgs with the event
        /// </summary>
        public MouseEventArgs MouseEventArgs { get; protected set; }
    }
}
