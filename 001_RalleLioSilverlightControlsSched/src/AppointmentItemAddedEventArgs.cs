using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the arguments passed when adding new AppointmentItem in SchedulerControl.
    /// </summary>
    public class AppointmentItemAddedEventArgs : EventArgs
    {
        private AppointmentItem item;
        private bool handled;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppointmentItemAddedEventArgs"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public AppointmentItemAddedEventArgs(AppointmentItem item)
        {
            this.item = item;
        }

        /// <summary>
        /// Gets the AppointmentItem being added.
        /// </summary>
        public AppointmentItem AppointmentItem
        {
            get { return item; }
        }

        /// <summary>
        /// Gets the Appointment being added.
        /// </summary>
        public IAppointment Appointment
        {
            // This reads through the item on every access, so a null item throws here rather than
            // in the constructor.
            get { return item.Appointment; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the handler should use the AppointmentItem property in this object as the AppointmentItem added to the SchedulerControl
        /// </summary>
        public bool Handled
        {
            // This is false unless a handler sets it. Setting it to true tells the raiser to use
            // AppointmentItem as the item that is added.
            get { return handled; }
            set { handled = value; }
        }
    }
}
