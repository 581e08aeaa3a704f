#region using
using System;
using System.ComponentModel;
#endregion
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies the settings that define an appointment.
    /// </summary>
    public interface IAppointment : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the start date and time for an appointment.
        /// </summary>
        DateTime From { get; set; }
        /// <summary>
        /// Gets or sets the end date and time for an appointment.
        /// </summary>
        DateTime To { get; set; }
        /// <summary>
        /// Gets or sets whether this appointment is enabled.
        /// </summary>
        bool IsEnabled { get; set; }
        /// <summary>
        /// Gets or sets the length of the signed time interval between the start and end dates and times for an appointment.
        /// </summary>
        TimeSpan Duration { get; set; }
        /// <summary>
        /// Gets or sets the subject of an appointment.
        /// </summary>
        string Subject { get; set; }
        /// <summary>
        /// Gets or sets the description of an appointment.
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Gets or sets the location or address of an appointment.
        /// </summary>
        string Location { get; set; }
        /// <summary>
        /// Gets or sets the tooltip text that is displayed by the tooltip UI element when the appointment is created.
        /// </summary>
        object ToolTip { get; set; }

        /// <summary>
        /// Gets or sets whether this event is visible.
        /// </summary>
        bool IsVisible { get; set; }
        /// <summary>
        /// Gets or sets the options that define whether an appointment can be resized,
        /// moved, deleted or edited by an end-user in the UI.
        /// </summary>
        Interaction Interaction { get; set; }
        /// <summary>
        /// Gets or sets the ID of the resource that an appointment is associated to.
        /// </summary>
        PartID ResourceId { get; set; }
        /// <summary>
        /// Gets the collection of resource IDs that an appointment is associated to.
        /// </summary>
        SchedulerCollection<PartID> ResourceIds { get; }
        /// <summary>
        /// Identifies the appointment itself. ResourceId and ResourceIds link it to resources.
        /// </summary>
        PartID Id { get; set; }
        AppointmentCategory Category { get; set; }
        /// <summary>
        /// Whether Status is displayed for the appointment.
        /// </summary>
        bool ShowStatus { get; set; }

        SchedulerCategory Status { get; set; }

        /// <summary>
        /// Gets or sets the appointment's recurrence settings.
        /// </summary>
        RecurrencePattern RecurrencePattern { get; set; }
        /// <summary>
        /// Gets a collection that contains all occurrences of a recurring appointment.
        /// </summary>
        RecurrentAppointmentsList Occurrences { get; }
        /// <summary>
        /// Gets the collection of exceptions for a given reccurent appointment or occurrence.
        /// </summary>
        SchedulerCollection<IAppointment> Exceptions { get; }
        /// <summary>
        /// Creates a new occurrence from the base appointment (on which the reccurent method is called).
        /// </summary>
        /// <param name="start">The start of the occurrence</param>
        /// <returns>The new occurrence</returns>
        IAppointment CreateOccurrence(DateTime start);

        /// <summary>
        /// The appointment that occurrences and exceptions belong to.
        /// </summary>
        IAppointment RootAppointment { get; }

        /// <summary>
        /// Read-only. It is set by the implementation, not by callers.
        /// </summary>
        bool IsException
        {
            get;
        }
 
        /// <summary>
        /// Gets or sets whether the appointment occurs during the entire day(s).
        /// </summary>
        bool IsAllDay { get; set; }

        /// <summary>
        /// Gets or sets the time zone of an appointment
        /// </summary>
        TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// Gets or sets the custom object containing info for the appintment if
        /// the scheduler is DataProvider mode.
        /// </summary>

        object DataContext { get; set; }

        /// <summary>
        /// Gets or sets the data template used to display the content of the appointment.
        /// </summary>
        System.Windows.DataTemplate DataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the object containing info for the appintment if
        /// the scheduler is Bining mode.
        /// </summary>
        object BoundField { get; set; }
    }
}
