/*
 * Bit-flag kinds of collection change, passed to view updates and collection events.
 */
using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    [Flags]
    public enum NotifyCollectionChangedAction
    {
        Add = 1,
        Remove = 2,
        Replace = 4,
        Reset = 16,
        Move = 64
    }
}
