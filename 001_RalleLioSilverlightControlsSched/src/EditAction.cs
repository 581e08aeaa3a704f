namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines the type of edit allowed 
    /// </summary>
    public enum EditAction
    {
        /// <summary>
        /// Appointment editing is allowed
        /// </summary>
        Edit,
        /// <summary>
        /// Appointment movement is allowed
        /// </summary>
        Move,
        /// <summary>
        /// Appointment resizing is allowed
        /// </summary>
        Resize,
    }
}
