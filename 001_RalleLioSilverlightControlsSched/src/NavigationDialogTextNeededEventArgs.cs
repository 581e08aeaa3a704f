using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a NavigationDialogTextNeededEventArgs
    /// </summary>
    public class NavigationDialogTextNeededEventArgs : EventArgs
    {
        IAppointment appointment;
        string text;

        /// <summary>
        /// Creates a new NavigationDialogTextNeededEventArgs
        /// </summary>
        /// <param name="appointment"></param>
        /// <param name="text"></param>
        public NavigationDialogTextNeededEventArgs(IAppointment appointment, string text)
        {
            // The appointment is fixed at construction and read-only; only Text can be changed by
            // handlers.
            this.appointment = appointment;
            this.text = text;
        }

        /// <summary>
        /// Gets or sets a value reporesenting a part of the text to be shown
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            // Whatever a handler assigns here, null included, is stored without checks.
            set
            {
                text = value;
            }
        } // Text

        /// <summary>
        /// Gets the associated <see cref="IAppointment"/> of this element
        /// </summary>
        public IAppointment Appointment
        {
            get
            {
                return appointment;
            }
        } // Appointment
    }
}
