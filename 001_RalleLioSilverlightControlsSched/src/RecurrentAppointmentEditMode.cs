namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies how an occurrence of a recurring appointment is edited
    /// </summary>
    public enum RecurrentAppointmentEditMode
    {
        /// <summary>
        /// Occurrences can not be edited
        /// </summary>
        CannotEdit,
        /// <summary>
        /// Only the occurrence itself is edited
        /// </summary>
        CurrentInstance,
        /// <summary>
        /// The end-user chooses between the occurrence and the series
        /// </summary>
        CanEditWithOccurenceDetection,
    }
}
