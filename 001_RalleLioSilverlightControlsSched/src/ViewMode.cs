namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies which view the scheduler shows
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// The work days of a week; the zero value, as the work week is the scheduler's initial view
        /// </summary>
        WorkWeek,
        /// <summary>
        /// One or more days, timeslot by timeslot
        /// </summary>
        Day,
        /// <summary>
        /// The seven days of a week
        /// </summary>
        Week,
        /// <summary>
        /// The weeks of a month, a cell per day
        /// </summary>
        Month,
    }
}
