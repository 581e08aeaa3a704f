/*
 * A day view that always shows seven days, starting on the configured first day of the week. Every
 * assignment to From goes through the overridden setter, which moves the date back to that first
 * day. Navigation moves in whole weeks and only when the new start date is inside the scheduler's
 * NavigationStartDate to NavigationEndDate range. Changing FirstDayOfWeek moves From and then
 * rebuilds and redraws the view through OnPropertyChanged.
 */
using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a Week view
    /// </summary>
    public class WeekView : DayView
    {
        /// <summary>
        /// New WeekView
        /// </summary>
        /// <param name="scheduler"></param>
        public WeekView(Scheduler scheduler) : base (scheduler)
        {
            // Goes through DayView's VisibleDays setter, so the change is announced and the view
            // is updated and rendered.
            this.VisibleDays = 7;
        }

        /// <summary>
        /// Creates a new <see cref="WeekView"/>
        /// </summary>
        /// <param name="scheduler"></param>
        /// <param name="startDate"></param>
        public WeekView(Scheduler scheduler, DateTime startDate) : base (scheduler, startDate)
        {
            this.VisibleDays = 7;
            // Assigning From again runs this class's setter, which moves startDate back to the
            // first day of the week.
            this.From = startDate;
        }

        #region Private members

        /// <summary>
        /// Defaults to DayOfWeek.Sunday, the zero value of the enum, until FirstDayOfWeek is set.
        /// </summary>
        DayOfWeek firstDayOfWeek;

        #endregion

        #region Public members

        /// <summary>
        /// Gets or sets the start date, moved back to the first day of week
        /// </summary>
        public override DateTime From
        {
            get
            {
                return base.From;
            }
            set
            {
                // Steps back one day at a time until the weekday matches FirstDayOfWeek, so at
                // most six days are removed and the time of day is kept. Example: first day Monday
                // (1), value Thursday (4), so three steps back to Monday.
                DayOfWeek dayOfWeek = value.DayOfWeek;
                int dayOfWeekIndex = GetDayOfWeekIndex(dayOfWeek);
                int firstIndex = GetDayOfWeekIndex(FirstDayOfWeek);
                DateTime result = value;
                while (firstIndex != dayOfWeekIndex)
                {
                    result = result.AddDays(-1);
                    dayOfWeekIndex = GetDayOfWeekIndex(result.DayOfWeek);
                } // while
                base.From = result;
            }
        } // From

        /// <summary>
        /// Navigates back
        /// </summary>
        /// <param name="step"></param>
        public override void NavigateBack(int step)
        {
            try
            {
                // Here step counts weeks, so step 2 moves back 14 days. If the new date is out of
                // range, or any exception is thrown, From stays unchanged.
                DateTime date = this.From.AddDays(-7 * step);
                if (scheduler.NavigationStartDate <= date && date <= scheduler.NavigationEndDate)
                {
                    this.From = this.From.AddDays(-7 * step);
                } // if
            }
            catch (Exception) { }
        } // NavigateBack

        /// <summary>
        /// Navigates forwards
        /// </summary>
        /// <param name="step"></param>
        public override void NavigateForward(int step)
        {
            try
            {
                // A negative step moves backward. DayView's parameterless NavigateBack calls
                // NavigateForward(-1), so it reaches this method and moves one week back.
                DateTime date = this.From.AddDays(7 * step);
                if (scheduler.NavigationStartDate <= date && date <= scheduler.NavigationEndDate)
                {
                    this.From = this.From.AddDays(7 * step);
                } // if
            }
            catch (Exception) { }
        } // NavigateForward

        /// <summary>
        /// Gets the day of week index
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns></returns>
        public int GetDayOfWeekIndex(DayOfWeek dayOfWeek)
        {
            // Orders the days Monday = 1 through Sunday = 7. The From setter compares the indexes
            // for equality, and FirstDayOfWeek compares their order. Any value outside the enum
            // gives 0.
            int index = 0;
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    {
                        index = 7;
                    } break;
                case DayOfWeek.Saturday:
                    {
                        index = 6;
                    } break;
                case DayOfWeek.Friday:
                    {
                        index = 5;
                    } break;
                case DayOfWeek.Thursday:
                    {
                        index = 4;
                    } break;
                case DayOfWeek.Wednesday:
                    {
                        index = 3;
                    } break;
                case DayOfWeek.Tuesday:
                    {
                        index = 2;
                    } break;
                case DayOfWeek.Monday:
                    {
                        index = 1;
                    } break;
                default:
                    break;
            } // switch
            return index;
        } // GetDayOfWeekIndex(...)

        /// <summary>
        /// Gets a value representing the current view mode
        /// </summary>
        public override ViewMode ViewMode
        {
            get
            {
                return RalleLio.Silverlight.Controls.Scheduler.ViewMode.Week;
            }
        } // ViewMode

        /// <summary>
        /// Gets or sets a value for the <see cref="FirstDayOfWeek"/> property
        /// </summary>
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
                    // If the new first day comes later than the old one in the Monday-to-Sunday
                    // order, the start moves forward. Example: old Monday, From Mon 10th, new
                    // Wednesday: Mon 17th snaps back to Wed 12th. Otherwise From snaps back, for
                    // example old Wednesday, From Wed 12th, new Monday: Mon 10th.
                    DateTime result = this.From.AddDays(7);
                    int oldIndex = GetDayOfWeekIndex(firstDayOfWeek);
                    int newIndex = GetDayOfWeekIndex(value);
                    if (newIndex < oldIndex)
                    {
                        result = this.From;
                    } // if
                    // Must be set before From is assigned, so that the From setter snaps to the
                    // new first day.
                    firstDayOfWeek = value;
                    this.From = result;
                    OnPropertyChanged("FirstDayOfWeek");
                } // if
            }
        } // FirstDayOfWeek

        protected override void OnPropertyChanged(string propertyName)
        {
            // The base handler runs first, so DayView's own property names still refresh the view.
            // FirstDayOfWeek is the only extra name that triggers a reset and render here.
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "FirstDayOfWeek":
                    {
                        Update(NotifyCollectionChangedAction.Reset);
                        Render();
                    } break;
                default:
                    break;
            } // switch
        } // OnPropertyChanged

        #endregion
    }
}
