using System;
using System.Globalization;
using System.Linq;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines Repeating pattern that repeats a specified event yearly
    /// on a given month and day.
    /// </summary>
   public class YearRecurrencePattern : MonthRecurrencePattern
    {
        /// <summary>
        /// January is the month used until MonthNumber is set.
        /// </summary>
        public static readonly int DefaultMonthNumber = 1;
        private int monthNumber = DefaultMonthNumber;

        public YearRecurrencePattern()
            : base()
        { }

        /// <summary>
        /// Occurs every year on specified month,day
        /// </summary>
        public YearRecurrencePattern(DateTime start, int month, int day, int interval)
        {
            // DayNumber and MonthNumber validate separately, so an invalid month or day is ignored
            // and the default kept.
            this.From = start;
            DayNumber = day;
            MonthNumber = month;
            RepeatIndex = interval;
        }

        /// <summary>
        /// Occurs every year on specified month,day
        /// </summary>
        public YearRecurrencePattern(DateTime start, DateTime end, int month, int day, int interval)
        {
            this.From = start;
            this.To = end;
            DayNumber = day;
            MonthNumber = month;
            RepeatIndex = interval;
        }

        public YearRecurrencePattern(DateTime start, int month, int day, int interval, int count)
        {
            this.From = start;
            this.Limit = count;
            this.DayNumber = day;
            this.MonthNumber = month;
            this.RepeatIndex = interval;
        }

        public override RecurrenceMode Pattern
        {
            get { return RecurrenceMode.Year; }
        }

        /// <summary>
        /// Gets or sets the starting monthNumber of the event.
        /// This monthNumber will be used for every entry in the pattern.
        /// Month number must be between 1 and 12
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int MonthNumber
        {
            get { return monthNumber; }
            set
            {
                // Values outside 1..12 are ignored, and PropertyChanged is raised only on a real
                // change.
                if (monthNumber != value)
                    if (value >= 1 && value <= 12)
                    {
                        monthNumber = value;
                        OnPropertyChanged("MonthNumber");
                    }
            }
        }

        /// <summary>
        /// Gets a new occurence date for a given index
        /// </summary>
        public override DateTime GetNewOccurenceDate(int index, DateTimeFormatInfo dateTimeFormat)
        {
            try
            {
                // Years are counted from the first of MonthNumber in From's year; DayNumber is then
                // clamped to the month's last day, so Feb 29 gives Feb 28 in non-leap years. Index 2
                // with RepeatIndex 2 adds 4 years.
                var Value = new DateTime(From.Year, MonthNumber, 1, From.Hour, From.Minute, From.Second);
                Value = Value.AddYears((index) * RepeatIndex);
                Value = Value.AddDays(Math.Min(this.DayNumber, DateTime.DaysInMonth(Value.Year, Value.Month)) - 1);
                return Value;
            }
            catch
            {
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Same rules as the monthly pattern: excluded dates by date part, and nothing before From.
        /// </summary>
        public override bool CanCreateNewOccurence(DateTime start, DateTimeFormatInfo dateTimeFormat)
        {
            if (this.ExcludedDates.Contains(start.Date))
                return false;
            if (start < From)
                return false;
            return true;
        }

        protected override void CloneSettings(RecurrencePattern other)
        {
            base.CloneSettings(other);
            YearRecurrencePattern otherPattern = other as YearRecurrencePattern;
            if (otherPattern != null)
            {
                // Writes the field directly, so the copy raises no PropertyChanged and skips the
                // range check.
                otherPattern.monthNumber = monthNumber;
            }
        }

        /// <summary>
        /// creates a new pattern
        /// </summary>
        protected override RecurrencePattern CreateNewPattern()
        {
            return new YearRecurrencePattern();
        }

        /// <summary>
        /// Compares MonthNumber here; DayNumber and the remaining settings are compared by the base
        /// classes.
        /// </summary>
        public override bool Equals(RecurrencePattern other)
        {
            YearRecurrencePattern otherPattern = other as YearRecurrencePattern;
            if (otherPattern == null)
                return false;
            if (!MonthNumber.Equals(otherPattern.MonthNumber))
                return false;
            return base.Equals(other);
        }
    }
}
