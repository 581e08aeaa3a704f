using System;
using System.Globalization;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Date helpers shared by the views and the recurrence patterns
    /// </summary>
    internal static class SchedulerUtilities
    {
        /// <summary>
        /// The last moment of the day of the given date
        /// </summary>
        public static DateTime GetEndOfDay(DateTime date)
        {
            return date.Date.AddTicks(TimeSpan.TicksPerDay - 1);
        }

        /// <summary>
        /// The number of calendar days from the day of from to the day of to, both included
        /// </summary>
        public static int GetDaysCount(DateTime from, DateTime to)
        {
            return (to.Date - from.Date).Days + 1;
        }

        /// <summary>
        /// The first day of the week that holds the given date
        /// </summary>
        public static DateTime GetStartOfWeek(DateTime date, DateTimeFormatInfo dateTimeFormat, DayOfWeek firstDayOfWeek)
        {
            int offset = ((int)dateTimeFormat.Calendar.GetDayOfWeek(date) - (int)firstDayOfWeek + 7) % 7;
            return date.Date.AddDays(-offset);
        }

        /// <summary>
        /// The WeekDays flag of a day of the week
        /// </summary>
        public static WeekDays GetFromDayOfWeek(DayOfWeek day)
        {
            return day == DayOfWeek.Sunday ? WeekDays.Sunday : (WeekDays)(1 << ((int)day - 1));
        }

        /// <summary>
        /// Whether all the days of value are among weekDays
        /// </summary>
        public static bool AreWeekDaysIncluded(WeekDays weekDays, WeekDays value)
        {
            return value != WeekDays.None && (weekDays & value) == value;
        }
    }
}
