using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies the days of the week on which a recurrence pattern occurs
    /// </summary>
    [Flags]
    public enum WeekDays
    {
        /// <summary>
        /// No day
        /// </summary>
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        /// <summary>
        /// Monday to Friday
        /// </summary>
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        /// <summary>
        /// All seven days
        /// </summary>
        EveryDay = WorkDays | Saturday | Sunday,
    }
}
