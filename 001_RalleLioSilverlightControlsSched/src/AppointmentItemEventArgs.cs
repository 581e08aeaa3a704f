using System;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides information for the events on the calendar view.
    /// </summary>
    public class AppointmentItemEventArgs : EventArgs
    {
        private AppointmentItem item;

        /// <summary>
        /// The Appointment property reads through this item, so it must be non-null for that
        /// property.
        /// </summary>
        public AppointmentItemEventArgs(AppointmentItem appointment)
        {
            item = appointment;
        }

        /// <summary>
        /// Gets the AppointmentItem for the event
        /// </summary>
        public AppointmentItem AppointmentItem
        {
            get
            {
                return item;
            }
        }

        /// <summary>
        /// Gets the IAppointment reference for the event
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
