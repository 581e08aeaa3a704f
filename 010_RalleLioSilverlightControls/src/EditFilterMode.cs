namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents how the search text is compared with an item's text when a list is filtered. The
    /// comparisons ignore case.
    /// </summary>
    public enum EditFilterMode
    {
        /// <summary>
        /// The item's text begins with the search text.
        /// </summary>
        StartsWith,

        /// <summary>
        /// The item's text contains the search text.
        /// </summary>
        Contains,

        /// <summary>
        /// The item's text ends with the search text.
        /// </summary>
        EndsWith,

        /// <summary>
        /// The item's text is the search text.
        /// </summary>
        Equals
    }
}
