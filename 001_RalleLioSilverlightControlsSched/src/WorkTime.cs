using System;
using System.ComponentModel;
using System.Windows;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the working hours of a scheduler.
    /// </summary>
    public class WorkTime : INotifyPropertyChanged
    {
        private int startHour = 9;
        private int startMinute;
        private int endHour = 17;
        private int endMinute;
        private DayOfWeek startDay = DayOfWeek.Monday;
        private DayOfWeek endDay = DayOfWeek.Friday;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkTime"/> class.
        /// </summary>
        public WorkTime() {
        }

        #region Dependency Properties

        /// <summary>
        /// Gets or sets the start day of the work week. This value must be smaller than EndDayOfWorkWeek. Default value is DayOfWeek.Monday.
        /// </summary>
        public DayOfWeek StartDayOfWorkWeek {
            get { return startDay; }
            set {
                // changed only when the new value is smaller than EndDayOfWorkWeek
                if (value < EndDayOfWorkWeek) {
                    startDay = value;
                    OnPropertyChanged("StartDayOfWorkWeek");
                }
            }
        }

        /// <summary>
        /// Gets or sets the end day of the work week. This value must be bigger than StartDayOfWorkWeek. Default value is DayOfWeek.Friday.
        /// </summary>
        public DayOfWeek EndDayOfWorkWeek {
            get { return endDay; }
            set {
                // changed only when the new value is bigger than StartDayOfWorkWeek
                if (value > StartDayOfWorkWeek) {
                    endDay = value;
                    OnPropertyChanged("EndDayOfWorkWeek");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start hour of the work time. This value must be smaller than EndHour. Default value is 9.
        /// </summary>
        public int StartHour {
            get { return startHour; }
            set {
                // the start hour must be smaller than end hour
                if (value < EndHour) {
                    startHour = value;
                    OnPropertyChanged("StartHour");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start minute of the work time. The resulting start time must be earlier than the end time. Default value is 0.
        /// </summary>
        public int StartMinute {
            get { return startMinute; }
            set {
                // the start time must be earlier than the end time
                if (StartHour * 60 + value < EndHour * 60 + EndMinute) {
                    startMinute = value;
                    OnPropertyChanged("StartMinute");
                }
            }
        }

        /// <summary>
        /// Gets or sets the end hour of the work time. This value must be bigger than StartHour. Default value is 17.
        /// </summary>
        public int EndHour {
            get { return endHour; }
            set {
                // the end hour must be bigger than start hour
                if (value > StartHour) {
                    endHour = value;
                    OnPropertyChanged("EndHour");
                }
            }
        }

        /// <summary>
        /// Gets or sets the end minute of the work time. The resulting end time must be later than the start time. Default value is 0.
        /// </summary>
        public int EndMinute {
            get { return endMinute; }
            set {
                // the end time must be later than the start time
                if (EndHour * 60 + value > StartHour * 60 + StartMinute) {
                    endMinute = value;
                    OnPropertyChanged("EndMinute");
                }
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Called when a property value of an Scheduler element changes.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        /// <summary>
        /// Fired when a property value of an Scheduler element changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}
