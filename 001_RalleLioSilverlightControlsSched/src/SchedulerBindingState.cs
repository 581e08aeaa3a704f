namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies whether the scheduler is bound to a data source
    /// </summary>
    public enum SchedulerBindingState
    {
        /// <summary>
        /// Appointments and resources are not bound
        /// </summary>
        Unbound,
        /// <summary>
        /// Appointments and resources are loaded from a data source and written back to it
        /// </summary>
        Bound,
    }
}
