using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Day view
    /// </summary>
    public class DayView : View
    {
        /// <summary>
        /// New DayView
        /// </summary>
        /// <param name="scheduler"></param>
        public DayView(Scheduler scheduler) : base (scheduler)
        {
        }

        /// <summary>
        /// Creates a new <see cref="DayView"/>
        /// </summary>
        /// <param name="scheduler"></param>
        /// <param name="startDate"></param>
        public DayView(Scheduler scheduler, DateTime startDate) : base(scheduler, startDate)
        {
        }

        #region Private members

        /// <summary>
        /// A day view shows 1 day by default; WeekView sets 7 in its constructors.
        /// </summary>
        int visibleDays = 1;

        TimeslotTypes timeslotType = TimeslotTypes.HalfHour;

        bool hasAllDayView = true;

        double allDayAppointmentHeight = 25;

        #endregion

        #region Public members

        internal bool VisibleAllDayArea
        {
            get
            {
                return hasAllDayView;
            }
            set
            {
                if (value != hasAllDayView)
                {
                    this.hasAllDayView = value;
                    // Raised as "HasAllDayView", which OnPropertyChanged below does not list, so
                    // toggling this does not rebuild the view here.
                    OnPropertyChanged("HasAllDayView");
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the appointments presented in the top part of the 
        /// Scheduler which means that they last for the entire day.
        /// </summary>
        public double AllDayAppointmentHeight
        {
            get
            {
                return allDayAppointmentHeight;
            }
            set
            {
                if (value != allDayAppointmentHeight)
                {
                    allDayAppointmentHeight = value;
                    OnPropertyChanged("AllDayAppointmentHeight");
                } // if
            }
        } // AllDayAppointmentHeight

        /// <summary>
        /// Gets or sets a value for the <see cref="VisibleDays"/> property - determines the number of days visible
        /// </summary>
        public int VisibleDays
        {
            get
            {
                return visibleDays;
            }
            set
            {
                // Values outside 1 to 7 are ignored with no notification, and the old value stays.
                // Setting the current value again still notifies and rebuilds.
                if (value >= 1 && value <= 7)
                {
                    this.visibleDays = value;
                    OnPropertyChanged("VisibleDays");
                } // if
            }
        } // VisibleDays

        /// <summary>
        /// Gets a value representing the minutes per timeslot
        /// </summary>
        public override int TimeslotMinutes
        {
            get
            {
                // Any timeslot type not listed falls back to 60 minutes.
                switch (TimeslotType)
                {
                    case TimeslotTypes.OneHour:
                        return 60;
                    case TimeslotTypes.HalfHour:
                        return 30;
                    case TimeslotTypes.QuarterHour:
                        return 15;
                    case TimeslotTypes.TenMinutes:
                        return 10;
                    case TimeslotTypes.FiveMinutes:
                        return 5;
                    default:
                        return 60;
                }
            }
        } // TimeslotMinutes

        /// <summary>
        /// Gets or sets a value for the <see cref="TimeslotType"/> property
        /// </summary>
        public TimeslotTypes TimeslotType
        {
            get
            {
                return timeslotType;
            }
            set
            {
                if (value != timeslotType)
                {
                    timeslotType = value;
                    OnPropertyChanged("TimeslotType");
                } // if
            }
        } // TimeslotType

        /// <summary>
        /// Gets a value representing the curren view mode
        /// </summary>
        public override ViewMode ViewMode
        {
            get
            {
                return RalleLio.Silverlight.Controls.Scheduler.ViewMode.Day;
            }
        } // ViewMode

        /// <summary>
        /// Gets a value representing the end date
        /// </summary>
        public override DateTime To
        {
            get
            {
                // Example: From at midnight of day D with VisibleDays 3 gives midnight of day D+3.
                return this.From.AddDays(this.VisibleDays);
            }
        } // To

        /// <summary>
        /// Navigates back
        /// </summary>
        /// <param name="step"></param>
        public override void NavigateBack(int step)
        {
            // The base implementation runs first; the date is moved afterwards.
            base.NavigateBack(step);
            // AddDays throws ArgumentOutOfRangeException near DateTime.MinValue or MaxValue; that
            // and any other exception here is swallowed rather than passed on.
            try
            {
                // Only the new start is checked against the inclusive limits, so later visible
                // days may still lie past NavigationEndDate.
                DateTime date = this.From.AddDays(-step);
                if (scheduler.NavigationStartDate <= date && date <= scheduler.NavigationEndDate)
                {
                    this.From = this.From.AddDays(-step);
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
            base.NavigateForward(step);
            try
            {
                DateTime date = this.From.AddDays(step);
                if (scheduler.NavigationStartDate <= date && date <= scheduler.NavigationEndDate)
                {
                    this.From = this.From.AddDays(step);
                } // if
            }
            catch (Exception) { }
        } // NavigateForward

        /// <summary>
        /// Navigates back
        /// </summary>
        public override void NavigateBack()
        {
            base.NavigateBack();
            // This goes through the virtual NavigateForward(int), so in a WeekView it moves back
            // one week, not one day.
            NavigateForward(-1);
        } // NavigateBack

        /// <summary>
        /// Navigates forwatds
        /// </summary>
        public override void NavigateForward()
        {
            base.NavigateForward();
            NavigateForward(1);
        } // NavigateForward

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Only these three names rebuild with a Reset and then re-render; other names only
            // notify.
            switch (propertyName)
            {
                case "AllDayAppointmentHeight":
                case "VisibleDays":
                case "TimeslotType":
                    Update(NotifyCollectionChangedAction.Reset);
                    Render();
                    break;
                default:
                    break;
            } // switch
        } // OnPropertyChanged

        /// <summary>
        /// Copies only the all-day height and the timeslot type; VisibleDays stays as the target
        /// has it. Each assignment goes through the target's setter, so each real change rebuilds
        /// and re-renders the target.
        /// </summary>
        internal void CloneSettings(DayView view)
        {
            if (view != null)
            {
                view.AllDayAppointmentHeight = this.AllDayAppointmentHeight;
                view.TimeslotType = this.TimeslotType;
            } // if
        } // CloneSettings(...)
        #endregion
    }
}
