using System;
using System.Linq;
using System.Globalization;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    using Calendar = System.Globalization.Calendar;
    /// <summary>
    /// WeekRecurrencePattern class is a preset that represents weekly appointments
    /// </summary>
    public class WeekRecurrencePattern : RecurrencePattern
    {

        /// <summary>
        /// Creates a new instance of the WeekRecurrencePattern
        /// </summary>
        public WeekRecurrencePattern()
        {

        }

        /// <summary>
        /// Creates a new instance of the WeekRecurrencePattern
        /// </summary>
        /// <param name="start">The start date of the pattern</param>
        /// <param name="weekDays">The weekdays to include</param>
        /// <param name="interval">The repeat interval between occurrences</param>
        public WeekRecurrencePattern(DateTime start, WeekDays weekDays, int interval)
            : base(start, interval)
        {
            this.weekDays = weekDays;
        }
        private WeekDays weekDays;

        /// <summary>
        /// Null means the culture's first day of the week is used; see GetFirstDayOfWeek.
        /// </summary>
        private Nullable<DayOfWeek> firstDayOfWeek = null;

        /// <summary>
        /// Creates a new instance of the WeekRecurrencePattern
        /// </summary>
        /// <param name="start">The start date of the pattern</param>
        /// <param name="weekDays">The weekdays to include</param>
        /// <param name="interval">The repeat interval between occurrences</param>
        /// <param name="count">The occurrences limit for the pattern</param>
        public WeekRecurrencePattern(DateTime start, WeekDays weekDays, int interval, int count)
            : base(start, interval, count)
        {
            this.weekDays = weekDays;
        }

        /// <summary>
        /// Creates a new instance of the WeekRecurrencePattern
        /// </summary>
        /// <param name="start">The start date of the pattern</param>
        /// <param name="end">The end date of the pattern</param>
        /// <param name="weekDays">The weekdays to include</param>
        /// <param name="interval">The repeat interval between occurrences</param>
        public WeekRecurrencePattern(DateTime start, DateTime end, WeekDays weekDays, int interval)
            : base(start, end, interval)
        {
            this.weekDays = weekDays;
        }

        /// <summary>
        /// Creates a new instance of the WeekRecurrencePattern
        /// </summary>
        /// <param name="start">The start date of the pattern</param>
        /// <param name="end">The end date of the pattern</param>
        /// <param name="weekDays">The weekdays to include</param>
        /// <param name="interval">The repeat interval between occurrences</param>
        /// <param name="count">The occurrences limit for the pattern</param>
        public WeekRecurrencePattern(DateTime start, DateTime end, WeekDays weekDays, int interval, int count)
            : base(start, end, interval, count)
        {
            this.weekDays = weekDays;
        }

        #region RecurrencePattern Members

        /// <summary>
        /// Gets the mode of the recurrence pattern.
        /// </summary>
        public override RecurrenceMode Pattern
        {
            get { return RecurrenceMode.Week; }
        }
        #endregion

        /// <summary>
        /// Gets or sets the weekdays to include
        /// </summary>
        [DefaultValue(WeekDays.None)]
        public WeekDays WeekDays
        {
            get
            {
                return weekDays;
            }

            set
            {
                if (weekDays != value)
                {
                    weekDays = value;
                    OnPropertyChanged("WeekDays");

                }
            }
        }
        /// <summary>
        /// Gets or sets the day of the week to be interpreted as the first day of the week for the recurrence pattern.
        /// </summary>
        public Nullable<DayOfWeek> FirstDayOfWeek
        {
            get
            {
                return this.firstDayOfWeek;
            }
            set
            {
                if (this.firstDayOfWeek != value)
                {
                    this.firstDayOfWeek = value;
                    OnPropertyChanged("FirstDayOfWeek");
                }
            }
        }

        #region RecurrencePattern Members


        /// <summary>
        /// Retrieves the date of the occurrence for the specified index.
        /// </summary>
        /// <param name="index">The index of the occurrence.</param>
        /// <param name="dateTimeFormat">The DateTimeFormatInfo that provides information for the current culture.</param>
        /// <returns>The date of the occurrence for the specified index.</returns>
        public override DateTime GetNewOccurenceDate(int index, DateTimeFormatInfo dateTimeFormat)
        {
            // by default, the new occurrence is next day. 
            DateTime newStart;
            try
            {
                // Every index yields a candidate one day further on, keeping From's time of day.
                // With From on a Monday at 09:00, index 3 gives Thursday at 09:00.
                // CanCreateNewOccurence then decides which candidates are kept.
                newStart = this.From.AddDays(index);
            }
            catch
            {
                // AddDays throws when the result falls outside the DateTime range. Such an index
                // is mapped to MaxValue instead of failing.
                newStart = DateTime.MaxValue;
            }
            return newStart;
        }

        /// <summary>
        /// Defines whether that there is an occurrence on the specific calendar date or not.
        /// </summary>
        /// <param name="start">The date to check.</param>
        /// <param name="dateTimeFormat">The DateTimeFormatInfo that provides information for the current culture.</param>
        /// <returns>True if type is possible, otherwise return false.</returns>
        public override bool CanCreateNewOccurence(DateTime start, DateTimeFormatInfo dateTimeFormat)
        {
            // Only the date part of start is looked up, and Contains needs an exact match.
            // Excluded entries therefore only take effect when they are stored at midnight.
            if (this.ExcludedDates.Contains(start.Date)) return false;

            // Weeks are counted from the start of the week that contains From, so From's week is
            // index 0.
            int weekIndex = GetWeekIndexFromDate(start, dateTimeFormat);
            // With RepeatIndex 2, weeks 0, 2, 4 and so on pass and odd weeks are skipped.
            // RepeatIndex 0 throws DivideByZeroException here.
            if ((weekIndex % this.RepeatIndex) != 0)
            {
                return false;
            }

            Calendar calendar = dateTimeFormat.Calendar;
            // With no weekdays selected, the pattern repeats on the weekday of From only.
            if (this.WeekDays == WeekDays.None) // no day specified
            {
                // retrieves the day of the week of start of recurrence and the specified date
                // if the are equal, the Appoint must be added to the specified date
                if (calendar.GetDayOfWeek(this.From) != calendar.GetDayOfWeek(start))
                    return false;
            }
            // if they are not equal
            else if (!IsDayOfWeekIncluded(start, dateTimeFormat.Calendar))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Retrieves the identifier that represents the first day of week.
        /// </summary>
        /// <param name="dateTimeFormat">The DateTimeFormatInfo that provides information for the current culture.</param>
        /// <returns>The first day of the week. </returns>
        protected DayOfWeek GetFirstDayOfWeek(DateTimeFormatInfo dateTimeFormat)
        {
            // An explicit FirstDayOfWeek overrides the culture's setting. Changing it moves the
            // week boundaries and so which weeks the interval selects.
            if (this.firstDayOfWeek == null)
            {
                return dateTimeFormat.FirstDayOfWeek;
            }
            else
            {
                return this.firstDayOfWeek.Value;
            }
        }

        /// <summary>
        /// Retrieves the week number of the week that contains the date.
        /// </summary>
        /// <param name="current">The date.</param>
        /// <param name="dateTimeFormat">The DateTimeFormatInfo that provides information for the current culture.</param>
        /// <returns>The index of the week for the specific date.</returns>
        private int GetWeekIndexFromDate(DateTime current, DateTimeFormatInfo dateTimeFormat)
        {
            DayOfWeek firstDayOfWeek = this.GetFirstDayOfWeek(dateTimeFormat);
            DateTime startOfWeek = SchedulerUtilities.GetStartOfWeek(this.From, dateTimeFormat, firstDayOfWeek);
            // Whole days divided by 7, truncated. A date 15 days after the week start gives 2, the
            // third week. For the six days before the week start, Days is -1 to -6 and the
            // division truncates toward zero, so they also give 0.
            return (current.Subtract(startOfWeek).Days / 7);
        }

        /// <summary>
        /// Check if the day of week is in the value of weekDays property
        /// </summary>
        /// <param name="start">The date to check</param>
        /// <param name="calendar">The calendar to use</param>
        protected bool IsDayOfWeekIncluded(DateTime start, Calendar calendar)
        {
            DayOfWeek secondDayOfWeek = calendar.GetDayOfWeek(start);
            // Maps the date's weekday to its WeekDays flag and tests it against the selected set.
            WeekDays mockup = SchedulerUtilities.GetFromDayOfWeek(secondDayOfWeek);
            bool result = SchedulerUtilities.AreWeekDaysIncluded(this.WeekDays, mockup);
            return result;
        }

        /// <summary>
        /// Determines whether an appointment is exception based  
        /// </summary>
        public override bool IsDateInExceptionAppointment(DateTime eventStart, TimeSpan eventDuration, IAppointment exception)
        {
            // Only the calendar day is compared. The time of day and eventDuration are ignored, so
            // any exception starting on the same day matches.
            if (eventStart.Year == exception.From.Year
                && eventStart.DayOfYear == exception.From.DayOfYear)
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Clones the recurrence pattern settings to the recurrence pattern object passed.
        /// </summary>
        /// <param name="other">The recurrence pattern instance that will be configured.</param>
        protected override void CloneSettings(RecurrencePattern other)
        {
            base.CloneSettings(other);
            WeekRecurrencePattern other2 = other as WeekRecurrencePattern;
            if (other2 != null)
            {
                // The weekdays are copied only when the target is also a weekly pattern; the base
                // settings are copied for any target.
                other2.weekDays = this.weekDays;
                other2.firstDayOfWeek = this.firstDayOfWeek;
            }
        }

        /// <summary>
        /// Creates a new instance of the WeekRecurrencePattern.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override RecurrencePattern CreateNewPattern()
        {
            return new WeekRecurrencePattern();
        }

        /// <summary>
        ///  Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(RecurrencePattern other)
        {
            // Patterns of any other type never equal a weekly one, even when the shared settings
            // match.
            if (other as WeekRecurrencePattern == null) return false;
            return base.Equals(other);
        }
    }
}
