using System;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a specific HierarchyItem MouseButton event
    /// </summary>
    public class HierarchyItemMouseButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of HierarchyItemMouseButtonEventArgs
        /// </summary>
        /// <param name="hierarchyItem">A HierarchyItem instance</param>
        /// <param name="args">A MouseButtonEventArgs instance</param>
        public HierarchyItemMouseButtonEventArgs(HierarchyItem hierarchyItem, MouseButtonEventArgs args, MouseButton changedButton)
        {
            // The changed button comes from the caller rather than from args, so the two are
            // independent values. All three are stored as given, null included, and only this
            // class or a subclass can change them afterwards.
            this.HierarchyItem = hierarchyItem;
            this.MouseButtonEventArgs = args;
            this.ChangedButton = changedButton;
        }

        /// <summary>
        /// Gets or sets the associated HierarchyItem with the event
        /// </summary>
        public HierarchyItem HierarchyItem { get; protected set; }

        /// <summary>
        /// Gets or sets the associated MouseEventArgs with the event
        /// </summary>
        public MouseButtonEventArgs MouseButtonEventArgs { get; protected set; }

        /// <summary>
        /// Gets or sets the associated MouseButton with the event
        /// </summary>
        public MouseButton ChangedButton { get; protected set; }
    }
}
