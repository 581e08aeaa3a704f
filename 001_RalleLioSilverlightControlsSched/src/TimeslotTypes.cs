namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies the length of a timeslot in the day views
    /// </summary>
    public enum TimeslotTypes
    {
        /// <summary>
        /// Five minutes, twelve timeslots an hour
        /// </summary>
        FiveMinutes,
        /// <summary>
        /// Ten minutes, six timeslots an hour
        /// </summary>
        TenMinutes,
        /// <summary>
        /// Fifteen minutes, four timeslots an hour
        /// </summary>
        QuarterHour,
        /// <summary>
        /// Thirty minutes, two timeslots an hour
        /// </summary>
        HalfHour,
        /// <summary>
        /// One timeslot an hour
        /// </summary>
        OneHour,
    }
}
