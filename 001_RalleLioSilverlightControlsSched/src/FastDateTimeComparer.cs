using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Orders appointment items by start, and items that start together longest first.
    /// </summary>
    internal class FastDateTimeComparer : IComparer<AppointmentItem>
    {
        public int Compare(AppointmentItem x, AppointmentItem y)
        {
            int result = x.From.CompareTo(y.From);
            return result != 0 ? result : y.To.CompareTo(x.To);
        }
    }
}
