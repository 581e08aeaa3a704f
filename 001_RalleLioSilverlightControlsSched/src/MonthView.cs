using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the Month view of the Scheduler
    /// </summary>
    public class MonthView : View
    {
        /// <summary>
        /// Defaults to DayOfWeek.Sunday, the enum's zero value.
        /// </summary>
        private DayOfWeek firstDayOfWeek;

        public virtual DayOfWeek FirstDayOfWeek
        {
            get
            {
                return firstDayOfWeek;
            }
            set
            {
                if (value != firstDayOfWeek)
                {
                    // When the new first day comes later in the Monday-based order, aligning back
                    // from From + 7 moves the view forward. Example: From on Monday the 1st, new
                    // first day Wednesday: From + 7 is Monday the 8th, which aligns back to
                    // Wednesday the 3rd.
                    DateTime temp = this.From.AddDays(7);

                    int oldIndex = GetDayOfWeekIndex(firstDayOfWeek);
                    int newIndex = GetDayOfWeekIndex(value);

                    if (newIndex < oldIndex)
                    {
                        temp = this.From;
                    }

                    // This must be assigned before From, because the From setter aligns to
                    // FirstDayOfWeek.
                    firstDayOfWeek = value;

                    From = temp;

                    this.OnPropertyChanged("FirstDayOfWeek");
                }
            }
        }

        /// <summary>
        /// Moves back at most 6 days to the nearest FirstDayOfWeek on or before the value. The time
        /// of day is kept. Example: Thursday with a Monday start goes back 3 days.
        /// </summary>
        public override DateTime From
        {
            get
            {
                return base.From;
            }
            set
            {
                DateTime previousDay = value;

                DayOfWeek day = previousDay.DayOfWeek;
                int dayIndex = GetDayOfWeekIndex(day);
                int startIndex = GetDayOfWeekIndex(this.FirstDayOfWeek);

                DateTime dateTime = value;

                while (startIndex != dayIndex)
                {
                    dateTime = dateTime.AddDays(-1);
                    dayIndex = GetDayOfWeekIndex(dateTime.DayOfWeek);
                }

                base.From = dateTime;
            }
        }


        /// <summary>
        /// Get the index(position) of a week day name(position in the week)
        /// </summary>
        /// <param name="dayOfWeek">enumerator representing day of the week</param>
        /// <returns>Index of the week day</returns>
        public int GetDayOfWeekIndex(DayOfWeek dayOfWeek)
        {
            // Monday is 1 and Sunday is 7. The 0 of the default branch is reached only by values
            // outside the enum.
            int index = 0;

            DayOfWeek day = dayOfWeek;
            switch (day)
            {
                case DayOfWeek.Sunday:
                    {
                        index = 7;
                        break;
                    }
                case DayOfWeek.Saturday:
                    {
                        index = 6;
                        break;
                    }
                case DayOfWeek.Friday:
                    {
                        index = 5;
                        break;
                    }
                case DayOfWeek.Thursday:
                    {
                        index = 4;
                        break;
                    }
                case DayOfWeek.Wednesday:
                    {
                        index = 3;
                        break;
                    }
                case DayOfWeek.Tuesday:
                    {
                        index = 2;
                        break;
                    }
                case DayOfWeek.Monday:
                    {
                        index = 1;
                        break;
                    }
                default:
                    break;
            }
            return index;
        }

        private double appointmentHeight = 25.0;

        public double AppointmentHeight
        {
            get
            {
                return appointmentHeight;
            }
            set
            {
                if (value != appointmentHeight)
                {
                    appointmentHeight = value;
                    this.OnPropertyChanged("AppointmentHeight");
                }
            }
        }

        /// <summary>
        /// Gets the minutes per timeslot - which is fixed for each view
        /// </summary>
        public override int TimeslotMinutes
        {
            get
            {
                // One timeslot covers a whole day, 1440 minutes.
                return 24 * 60;
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MonthView class
        /// </summary>
        public MonthView(Scheduler scheduler)
            : base(scheduler)
        {

        }

        /// <summary>
        /// Initializes a new instance of the MonthView class
        /// </summary>
        public MonthView(Scheduler scheduler, DateTime startDate)
            : base(scheduler, startDate)
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the number of columns in the calendar
        /// </summary>
        public int VisibleColumns
        {
            get
            {
                return this.visibleDays;
            }
            set
            {
                // Values outside 1 to 7 are ignored without an error.
                if (value >= 1 && value <= 7)
                {
                    this.visibleDays = value;
                    this.OnPropertyChanged("VisibleColumns");
                }
            }
        }

        private int visibleDays = 7;
        private int visibleWeeks = 5;


        internal bool NavigateByWeek
        {
            get { return navigateByWeek; }
            set
            {
                navigateByWeek = value;
                OnPropertyChanged("NavigateByWeek");
            }
        }
        private bool navigateByWeek;

        /// <summary>
        /// Gets or sets the number of Rows in the calendar
        /// </summary>
        public int VisibleRows
        {
            get
            {
                return this.visibleWeeks;
            }
            set
            {
                // Values outside 1 to 10 are ignored without an error.
                if (value >= 1 && value <= 10)
                {
                    this.visibleWeeks = value;
                    this.OnPropertyChanged("VisibleRows");
                }
            }
        }

        /// <summary>
        /// Gets the view mode enum - the mode of the extended view. In this case -Month
        /// </summary>
        public override ViewMode ViewMode
        {
            get
            {
                return ViewMode.Month;
            }
        }

        /// <summary>
        /// Gets the ending date for the month view.
        /// </summary>
        public override DateTime To
        {
            get
            {
                // Example: the defaults of 5 rows and 7 columns give From + 35 days.
                return base.From.AddDays((this.VisibleRows * this.VisibleColumns));
            }
        }

        #endregion Properties

        #region Navigation

        /// <summary>
        /// Navigate back on #steps 
        /// </summary>
        /// <param name="step">Represent howmany steps you want to move back</param>
        public override void NavigateBack(int step)
        {
            // The move happens only when the target lies within the scheduler's navigation range.
            // If AddDays passes the DateTime limits, the exception is swallowed and From stays
            // unchanged.
            base.NavigateBack(step);

            try
            {
                DateTime dateTime = this.From.AddDays(-step);

                if (this.scheduler.NavigationStartDate <= dateTime && dateTime <= this.scheduler.NavigationEndDate)
                {
                    // The From setter realigns the result to FirstDayOfWeek.
                    this.From = this.From.AddDays(-step);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Navigate forward on #steps
        /// </summary>
        /// <param name="step">Represent howmany steps you want to go forawad</param>
        public override void NavigateForward(int step)
        {
            base.NavigateForward(step);

            try
            {
                DateTime dateTime = this.From.AddDays(step);

                if (this.scheduler.NavigationStartDate <= dateTime && dateTime <= this.scheduler.NavigationEndDate)
                {
                    this.From = this.From.AddDays(step);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Navigates backwards depending on the visible weeks and number of columns in the Month
        /// </summary>
        public override void NavigateBack()
        {
            base.NavigateBack();

            if (this.NavigateByWeek)
            {
                // The negative step goes through NavigateForward, so the same navigation range
                // check applies.
                NavigateForward(-7);
            }
            else
            {
                NavigateForward(-this.VisibleColumns);
            }
        }
        /// <summary>
        /// Navigates forward depending on the visible weeks and number of columns in the Month
        /// </summary>
        public override void NavigateForward()
        {
            base.NavigateForward();

            if (this.NavigateByWeek)
            {
                NavigateForward(7);
            }
            else
            {
                NavigateForward(7);
            }
        }

        #endregion Navigation


        /// <summary>
        /// Each of these changes the layout, so the view resets its items and renders again.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "FirstDayOfWeek":
                case "VisibleRows":
                case "VisibleColumns":
                case "AppointmentHeight":
                    {
                        this.Update(NotifyCollectionChangedAction.Reset);
                        this.Render();
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
