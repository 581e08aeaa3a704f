using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Event args class for Appointment's mouse events
    /// </summary>
    public class SchedulerAppointmentMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Creates new instance of the class
        /// </summary>
        /// <param name="appointment">The appointment associated with the event</param>
        /// <param name="args">The mouse event args associated with the event</param>
        public SchedulerAppointmentMouseEventArgs(IAppointment appointment, MouseButtonEventArgs args)
        {
            // Both values are stored as given, with no null check, and can later be replaced only
            // from inside this assembly.
            this.Appointment = appointment;
            MouseArgs = args;
        }
        /// <summary>
        /// Returns the mouse event args associated with the event
        /// </summary>
        public MouseButtonEventArgs MouseArgs { get; internal set; }
        /// <summary>
        /// Returns the appointment associated with the event
        /// </summary>
        public IAppointment Appointment { get; internal set; }
    }
}
