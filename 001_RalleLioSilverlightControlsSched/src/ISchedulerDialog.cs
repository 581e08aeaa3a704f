namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides functionality for a agregated object encapsulating the appropriate dialog of a scheduler
    /// </summary>
    public interface ISchedulerDialog : ISchedulerElement
    {
        /// <summary>
        /// Initializes the data in the appointment settings of the dialog
        /// </summary>
        /// <param name="appointment">The appointment on which the data will be based</param>
        void InitializeAppointmentSettings(IAppointment appointment);
        /// <summary>
        /// Gets the IAppointment that is currently edited in the dialog box
        /// </summary>
        IAppointment EditAppointment { get; }

        /// <summary>
        /// Saves the settings of the dialog to a given IAppointment object
        /// </summary>
        /// <param name="appointment">The IAppointment object which will carry the settings after that</param>
        void SaveSettingsToAppointment(IAppointment appointment);
        /// <summary>
        /// Initialize the dialog with a given scheduler, appointment(null for a new one), view 
        /// </summary>
        /// <param name="scheduler">The parent scheduler object</param>
        /// <param name="appointment">IAppointment object to initialize the dialog. Leave null for a new appointment</param>
        /// <param name="view">The parentview object</param>
        void InitializeDialog(Scheduler scheduler, IAppointment appointment, View view);

        /// <summary>
        /// The ChildWindow that displays the dialog. InitializeDialog supplies the scheduler, the
        /// view and the appointment, with null meaning a new appointment.
        /// </summary>
        ChildWindow Window { get; }
    }
}
