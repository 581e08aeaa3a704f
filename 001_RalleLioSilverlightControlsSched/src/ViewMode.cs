namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies which view the scheduler shows
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// One or more days, timeslot by timeslot
        /// </summary>
        Day,
        /// <summary>
        /// The seven days of a week
        /// </summary>
        Week,
        /// <summary>
        /// The work days of a week
        /// </summary>
        WorkWeek,
        /// <summary>
        /// The weeks of a month, a cell per day
        /// </summary>
        Month,
    }
}
