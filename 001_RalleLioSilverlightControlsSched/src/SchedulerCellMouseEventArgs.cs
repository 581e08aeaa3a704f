using System.Windows.Input;
using System.Windows.Controls;
using System;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a mouse event argument for <see cref="Scheduler" /> cell
    /// </summary>
    public class SchedulerCellMouseEventArgs : System.EventArgs
    {
        /// <summary>
        /// Stores both values as given, with no null check. The setters are internal, so handlers
        /// outside the assembly cannot replace them.
        /// </summary>
        public SchedulerCellMouseEventArgs(SchedulerCell cell, MouseButtonEventArgs args)
        {
            this.Cell = cell;
            this.MouseArgs = args;
        }

        /// <summary>
        /// Gets the base mouse events that raised the current event
        /// </summary>
        public MouseButtonEventArgs MouseArgs { get; internal set; }

        /// <summary>
        /// Gets the Scheduler Cell that the event is raised from
        /// </summary>
        public SchedulerCell Cell { get; internal set; }

    }

}
