namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the type of the recurrency edit for an one of the multiple occurrences
    /// </summary>
    public enum RecurrenceMode
    {
        /// <summary>
        /// Edit the day occurrence 
        /// </summary>
        Day,
        /// <summary>
        /// Edit the week occurrencen
        /// </summary>
        Week,
        /// <summary>
        /// Edot the month occurrence
        /// </summary>
        Month,
        /// <summary>
        /// Edit the year occurrence
        /// </summary>
        Year,
    }
}
