using System;
using System.Linq;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// A start and end pair compared by value. The ends are not kept in order, so Duration is
    /// negative when To precedes From.
    /// </summary>
    public class DateTimePeriod : INotifyPropertyChanged, IEquatable<DateTimePeriod>
    {
        #region Members

        /// <summary>
        /// Empty interval.
        /// </summary>
        public static DateTimePeriod Empty
        {
            get
            {
                // A new instance on every call; comparisons are by value, so any period with both
                // ends at DateTime.MinValue counts as empty.
                return new DateTimePeriod(DateTime.MinValue, DateTime.MinValue);
            }
        }

        /// <summary>
        /// A period made with the default constructor spans the whole DateTime range and is not
        /// Empty.
        /// </summary>
        private DateTime from = DateTime.MinValue;
        private DateTime to = DateTime.MaxValue;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes instance of the DateTimePeriod class.
        /// </summary>
        public DateTimePeriod()
        {

        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return this.from.GetHashCode() ^ (this.to.GetHashCode() * 397);
        }

        /// <summary>
        /// Initializes instance of DateTimePeriod class.
        /// </summary>
        public DateTimePeriod(DateTime start, DateTime end)
        {
            this.from = start;
            this.to = end;
        }

        /// <summary>
        /// Initializes instance of DateTimePeriod class.
        /// </summary>
        public DateTimePeriod(DateTime start, TimeSpan duration)
        {
            this.from = start;
            // From is set first because the Duration setter measures from it. Example: start 9:00
            // and two hours give To 11:00.
            this.Duration = duration;
        }

        public static bool IsNullOrEmpty(DateTimePeriod interval)
        {
            if (interval == null)
                return true;

            if (interval.Equals(DateTimePeriod.Empty))
                return true;

            return false;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets a value that represents the start date/time of interval.
        /// </summary>
        public virtual DateTime From
        {
            get { return this.from; }
            set
            {
                if (this.from != value)
                {
                    this.from = value;
                    this.OnPropertyChanged("From");
                    this.OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the end date/time of interval.
        /// </summary>
        public virtual DateTime To
        {
            get 
            {
                return this.to; 
            }
            set
            {
                if (this.to != value)
                {
                    this.to = value;
                    this.OnPropertyChanged("To");
                    this.OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the duration of interval. 
        /// This is a computed from the To and From properies - Duration = To - From.
        /// </summary>
        public virtual TimeSpan Duration
        {
            get
            {
                return this.to - this.from;
            }
            set
            {
                if (this.Duration != value)
                {
                    // Only To moves; From stays. A span that carries To past DateTime.MaxValue
                    // throws ArgumentOutOfRangeException.
                    this.to = from + value;
                    this.OnPropertyChanged("Duration");
                    this.OnPropertyChanged("To");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true if the specified interval is contained in the current interval, 
        /// otherwise - false.
        /// </summary>
        public bool Contains(DateTimePeriod other)
        {
            // Both ends are inclusive, so a period contains itself. A null argument throws
            // NullReferenceException.
            return this.from <= other.from && other.to <= this.to;
        }

        /// <summary>
        /// Returns true if the specified date is contained in the current interval, 
        /// otherwise - false.
        /// </summary>
        public bool Contains(DateTime date)
        {
            return this.from <= date && date <= this.to;
        }

        /// <summary>
        /// Returns true if a part of the specified interval is contained in 
        /// the current interval (intervals is intercepting), otherwise - false.
        /// </summary>
        public bool IsIntersecting(DateTimePeriod other)
        {
            // Periods are treated as half-open here, so touching periods do not intersect.
            // Example: this 8:00–10:00 and other 10:00–12:00 give false; other 7:00–9:00 passes
            // the second test.
            if (other.from >= this.from && other.from < this.to)
                return true;

            if (other.from < this.from && other.to > this.from)
                return true;

            return false;
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event occurs when property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IEquatable<DateTimePeriod> Members

        public override bool Equals(object obj)
        {
            return this.Equals(obj as DateTimePeriod);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(DateTimePeriod other)
        {
            if (other == null)
                return false;

            return this.from == other.from && this.to == other.to;
        }

        public override string ToString()
        {
            if (Equals(Empty))
                return "Empty";

            return String.Format(System.Globalization.CultureInfo.CurrentCulture, "[{0} - {1}]", this.from, this.to);
        }

        #endregion

        public virtual DateTimePeriod Clone()
        {
            // Copies the two ends only; PropertyChanged subscribers stay with the original.
            return new DateTimePeriod(this.from, to);
        }
    }
}
