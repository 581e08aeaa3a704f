using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines an abstract class that represents classes that process appointment pattern.
    /// </summary>
    public abstract class RecurrencePattern : INotifyPropertyChanged, IEquatable<RecurrencePattern>
    {

        #region Fields
        /// <summary>
        /// Represents the start date of the pattern
        /// </summary>
        protected DateTime from;

        /// <summary>
        /// Represents the end date of the pattern.
        /// </summary>
        protected DateTime to;

        /// <summary>
        /// Represents a list with dates that are excluded from the appointment recurrenceinstances.
        /// </summary>
        protected List<DateTime> excludedDates;

        /// <summary>
        /// Represents a list with exceptions for specific appointments.
        /// </summary>
        internal List<IAppointment> newExceptions;

        /// <summary>
        /// Represents the number of occurrences.
        /// </summary>
        protected int limit;

        /// <summary>
        /// Represent the interval between occurrences.
        /// </summary>
        protected int repeatIndex;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the mode of the recurrence pattern.
        /// </summary>
        public abstract RecurrenceMode Pattern { get; }

        /// <summary>
        /// Gets a list with dates that are excluded from the appointment recurrence instances.
        /// </summary>
        public List<DateTime> ExcludedDates
        {
            get { return this.excludedDates; }
        }
        #endregion

        #region Constructor

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Pattern.GetHashCode();
                hash = (hash * 397) ^ From.GetHashCode();
                hash = (hash * 397) ^ To.GetHashCode();
                hash = (hash * 397) ^ Limit.GetHashCode();
                hash = (hash * 397) ^ RepeatIndex.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Creates a new instance of the RecurrencePattern class.
        /// </summary>
        public RecurrencePattern()
        {
            // Defaults: starts now, including the current time of day. Ends at the last
            // representable date, allows 1000 occurrences and uses an interval of 1.
            this.from = DateTime.Now;
            this.to = DateTime.MaxValue.Date;
            this.excludedDates = new List<DateTime>();
            this.newExceptions = new List<IAppointment>();
            limit = 1000;
            repeatIndex = 1;
        }

        /// <summary>
        /// Creates a new instance of the RecurrencePattern class.
        /// </summary>
        /// <param name="start">The start date of the recurrence pattern</param>
        /// <param name="interval">The repeat interval between occurrences</param>
        public RecurrencePattern(DateTime start, int interval)
        {
            // Defaults are set first so the chained constructors inherit the unbounded end and the
            // 1000 limit. Only start and interval are overwritten.
            this.from = DateTime.Now;
            this.to = DateTime.MaxValue.Date;
            this.excludedDates = new List<DateTime>();
            newExceptions = new List<IAppointment>();
            limit = 1000;
            repeatIndex = 1;

            this.from = start;
            // The interval is stored without a range check. Weekly matching divides by it, so 0
            // fails there.
            this.repeatIndex = interval;
        }

        /// <summary>
        ///  Creates a new instance of the RecurrencePattern class.
        /// </summary>
        /// <param name="start">The start date of the recurrence pattern</param>
        /// <param name="interval">The repeat interval between occurrences</param>
        /// <param name="limit">The number of occurrences.</param>
        public RecurrencePattern(DateTime start, int interval, int limit)
            : this(start, interval)
        {
            this.limit = limit;
        }
        
        /// <summary>
        /// Creates a new instance of the RecurrencePattern class.
        /// </summary>
        /// <param name="start">The start date of the pattern</param>
        /// <param name="end">The end date of the pattern</param>
        /// <param name="interval">The repeat interval of the pattern between occurrences</param>
        public RecurrencePattern(DateTime start, DateTime end, int interval)
            : this(start, interval)
        {
            // Writes the field directly, bypassing the To setter, so an end earlier than start is
            // kept as given.
            this.to = end;
        }

        /// <summary>
        /// Creates a new instance of the RecurrencePattern class.
        /// </summary>
        /// <param name="start">The start date of the pattern</param>
        /// <param name="end">The end date of the pattern</param>
        /// <param name="interval">The repeat interval of the pattern between occurrences</param>
        /// <param name="limit">The occurrences limit of the pattern</param>
        public RecurrencePattern(DateTime start, DateTime end, int interval, int limit)
            : this(start, interval, limit)
        {
            this.to = end;
        }
        #endregion

        /// <summary>
        /// Gets or sets the start date of the recurrence pattern. 
        /// </summary>
        public DateTime From
        {
            get
            {
                return from;
            }

            set
            {
                // PropertyChanged is raised only when the value actually differs.
                if (from != value)
                {
                    from = value;
                    OnPropertyChanged("From");

                }
            }
        }

        /// <summary>
        /// Gets or sets the end date of the recurrence pattern.
        /// </summary>
        public DateTime To
        {
            get
            {
                return to;
            }

            set
            {
                // The change test uses the value as passed, before the correction below, so an
                // early value is still corrected when it differs from the current end.
                if (to != value)
                {
                    if (value < From)
                    {
                        // An end before the start becomes one day after the start, keeping the
                        // start's time of day. Start at day D 09:30 gives an end of D+1 09:30.
                        value = From.AddDays(1);
                    }
                    to = value;
                    OnPropertyChanged("To");

                }
            }
        }

        /// <summary>
        /// Retrieves a new RecurrencePattern based on the pattern mode.
        /// </summary>
        /// <param name="type">The mode of the recurrence pattern.</param>
        /// <returns>Returns a new instance of the RecurrencePattern.</returns>
        public static RecurrencePattern GetNewRecurrencePattern(RecurrenceMode type)
        {
            // Any mode other than the four listed returns null, so callers must handle a null
            // pattern.
            switch (type)
            {
                case RecurrenceMode.Day:
                    return new DayRecurrencePattern();
                case RecurrenceMode.Week:
                    return new WeekRecurrencePattern();
                case RecurrenceMode.Month:
                    return new MonthRecurrencePattern();
                case RecurrenceMode.Year:
                    return new YearRecurrencePattern();
                default: return null;
            }
        }




        /// <summary>
        /// Gets or sets the maximum number of occurrences.
        /// </summary>
        [DefaultValue(int.MaxValue)]
        public int Limit
        {
            get
            {
                return limit;
            }

            set
            {
                if (limit != value)
                {
                    limit = value;
                    OnPropertyChanged("Limit");

                }
            }
        }

        /// <summary>
        /// Gets or sets the interval of occurrence.
        /// </summary>
        [DefaultValue(1)]
        public int RepeatIndex
        {
            get
            {
                return repeatIndex;
            }

            set
            {
                if (repeatIndex != value)
                {
                    repeatIndex = value;
                    OnPropertyChanged("RepeatIndex");

                }
            }
        }

        /// <summary>
        /// Occurs when a property value is changed. 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Triggers the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Defines whether that there is an occurrence on the specific calendar date or not.
        /// </summary>
        /// <param name="start">The date to check.</param>
        /// <param name="dateTimeFormat">The DateTimeFormatInfo that provides information for the current culture.</param>
        /// <returns>True if type is possible, otherwise return false.</returns>
        public virtual bool CanCreateNewOccurence(DateTime start, DateTimeFormatInfo dateTimeFormat)
        {
            // The base pattern accepts every date; subclasses narrow this down.
            return true;
        }

        

        /// <summary>
        /// Retrieves the date of the occurrence for the specified index.
        /// </summary>
        /// <param name="index">The index of the occurrence.</param>
        /// <param name="dateTimeFormat">The DateTimeFormatInfo that provides information for the current culture.</param>
        /// <returns>The date of the occurrence for the specified index.</returns>
        public abstract DateTime GetNewOccurenceDate(int index, DateTimeFormatInfo dateTimeFormat);



        /// <summary>
        /// Clones the recurrence pattern settings to the recurrence pattern object passed.
        /// </summary>
        /// <param name="other">The recurrence pattern instance that will be configured.</param>
        protected virtual void CloneSettings(RecurrencePattern other)
        {
            // Fields are written directly, so the target raises no PropertyChanged. Excluded dates
            // and exceptions are not copied: the target keeps the lists its own constructor
            // created.
            other.from = this.from;
            other.to = this.to;
            other.limit = this.limit;
            other.repeatIndex = this.repeatIndex;
        }

        /// <summary>
        /// Clones the settings of the recurrence pattern.
        /// </summary>
        /// <returns>The cloned instance.</returns>
        public RecurrencePattern Clone()
        {
            // CreateNewPattern supplies the concrete subclass, and the virtual CloneSettings then
            // copies both base and subclass settings into it.
            RecurrencePattern copy = this.CreateNewPattern();
            CloneSettings(copy);
            return copy;
        }

        /// <summary>
        /// Creates a new instance of the pattern. This method is used internal for cloning pattern settings.
        /// </summary>
        /// <returns>RecurrencePattern object.</returns>
        protected abstract RecurrencePattern CreateNewPattern();

        /// <summary>
        ///  Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A null or non-pattern argument becomes null and compares unequal.
            return Equals(obj as RecurrencePattern);
        }


        /// <summary>
        ///  Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
        public virtual bool Equals(RecurrencePattern other)
        {
            // Compares mode, start, end, limit and interval only. Start and end include the time
            // of day. Excluded dates and exceptions do not affect equality.
            return other != null
                && (Pattern == other.Pattern)
                && (From.Equals(other.From))
                && (To.Equals(other.To))
                && (Limit.Equals(other.Limit))
                && (RepeatIndex.Equals(other.RepeatIndex));
        }



        /// <summary>
        /// Determines whether an appointment is exception based  
        /// </summary>
        /// <param name="eventStart">The start date of the event</param>
        /// <param name="eventDuration">The duration of the event</param>
        /// <param name="exception">The exception to check</param>
        /// <returns>Returns true if the event is an exception, otherwise returns false</returns>
        public abstract bool IsDateInExceptionAppointment(DateTime eventStart, TimeSpan eventDuration, IAppointment exception);

    }
}
