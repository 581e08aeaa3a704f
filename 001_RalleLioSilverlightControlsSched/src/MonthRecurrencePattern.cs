using System;
using System.Globalization;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a RecurrencePattern that repeats itself every RepeatIndex months on DayNumber.
    /// </summary>
    public class MonthRecurrencePattern : WeekRecurrencePattern
    {
        /// <summary>
        /// Starts at 1 so DayNumber is a valid day of the month before any setter runs.
        /// </summary>
        private int dayIndex = 1;

        public MonthRecurrencePattern()
            : base()
        { }

        /// <summary>
        /// Sets From, DayNumber and RepeatIndex only; Limit and To keep their defaults.
        /// </summary>
        public MonthRecurrencePattern(DateTime start, int day, int interval)
        {
            this.From = start;
            this.DayNumber = day;
            this.RepeatIndex = interval;
        }

        public MonthRecurrencePattern(DateTime start, int day)
        {
            this.From = start;
            this.DayNumber = day;
            this.RepeatIndex = 1;
        }

        public MonthRecurrencePattern(DateTime start, int day, int interval, int count)
            : this(start, day, interval)
        {
            this.Limit = count;
        }

        /// <summary>
        /// Gets or sets the DayOfMonth
        /// </summary>
        public int DayNumber
        {
            get { return dayIndex; }
            set
            {
                // Values outside 1..31 are silently ignored and the previous day is kept, so
                // setting 0 leaves DayNumber at 1.
                if (value >= 1 && value <= 31)
                    dayIndex = value;
            }
        }

        public override RecurrenceMode Pattern
        {
            get { return RecurrenceMode.Month; }
        }

        /// <summary>
        /// gets a DateTime value for a given index in pattern. Index 0 is
        /// the same as the first entry.
        /// </summary>
        public override DateTime GetNewOccurenceDate(int index, DateTimeFormatInfo dateTimeFormat)
        {
            try
            {

                // Months are counted from the first of From's month; DayNumber is then clamped
                // to the target month's last day: Jan 31 with index 1 and
                // RepeatIndex 1 gives Feb 28 or 29. Index 2 with RepeatIndex 3 adds 6 months.
                var value = new DateTime(From.Year, From.Month, 1, From.Hour, From.Minute, From.Second);
                value = value.AddMonths(index * RepeatIndex);
                value = value.AddDays(Math.Min(this.DayNumber, DateTime.DaysInMonth(value.Year, value.Month)) - 1);
                return value;
            }
            catch
            {
                // Any invalid date yields DateTime.MaxValue instead of an exception.
                return DateTime.MaxValue;
            }
        }

        public override bool CanCreateNewOccurence(DateTime start, DateTimeFormatInfo dateTimeFormat)
        {
            // Exclusions compare only the date part, so the time of start does not matter.
            if (this.ExcludedDates.Contains(start.Date))
                return false;
            // A start equal to From is allowed; only earlier starts are rejected.
            if (start < From)
                return false;
            return true;
        }

        protected override RecurrencePattern CreateNewPattern()
        {
            return new MonthRecurrencePattern();
        }

        public override bool Equals(RecurrencePattern other)
        {
            MonthRecurrencePattern otherPattern = other as MonthRecurrencePattern;
            if (otherPattern == null)
                return false;
            if (!DayNumber.Equals(otherPattern.DayNumber))
                return false;
            return base.Equals(other);
        }
    }

    /// <summary>
    /// Provides information for the cancel events on the calendar view.
    /// </summary>
    public class AppointmentItemCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        private AppointmentItem item;

        /// <summary>
        /// The Appointment property reads through this item, so it must be non-null for that
        /// property.
        /// </summary>
        public AppointmentItemCancelEventArgs(AppointmentItem appointment)
        {
            item = appointment;
        }

        /// <summary>
        /// Gets the AppointmentItem for the cancel event
        /// </summary>
        public AppointmentItem AppointmentItem
        {
            get
            {
                return item;
            }
        }

        /// <summary>
        /// Gets the IAppointment reference for the cancel event.
        /// </summary>
        public IAppointment Appointment
        {
            get
            {
                return this.item.Appointment;
            }
        }
    }
}
