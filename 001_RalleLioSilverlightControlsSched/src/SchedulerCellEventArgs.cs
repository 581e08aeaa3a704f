using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the event arguments passed when some of the events in SchedulerControl is fired.
    /// </summary>
    public class SchedulerCellEventArgs : EventArgs
    {


        /// <summary>
        /// Gets the cell for this event args.
        /// </summary>
        public SchedulerCell Cell { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerCellEventArgs"/> class.
        /// </summary>
        /// <param name="cell">The cell.</param>
        public SchedulerCellEventArgs(SchedulerCell cell) {
            // The cell is stored as given, with no null check. Its setter is internal, so handlers
            // can read the cell but cannot replace it.
            this.Cell = cell;
        }
    }
}
