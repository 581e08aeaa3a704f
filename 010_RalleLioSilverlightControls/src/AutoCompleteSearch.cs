using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Gives the filter that belongs to each filter mode.
    /// </summary>
    internal static class AutoCompleteSearch
    {
        /// <summary>
        /// Returns the filter of the mode. An empty search text matches every item.
        /// </summary>
        /// <param name="mode">The filter mode.</param>
        public static EditFilterPredicate<string> GetFilter(EditFilterMode mode)
        {
            switch (mode)
            {
                case EditFilterMode.StartsWith:
                    return (search, item) => string.IsNullOrEmpty(search) || (item != null && item.StartsWith(search, StringComparison.CurrentCultureIgnoreCase));
                case EditFilterMode.EndsWith:
                    return (search, item) => string.IsNullOrEmpty(search) || (item != null && item.EndsWith(search, StringComparison.CurrentCultureIgnoreCase));
                case EditFilterMode.Equals:
                    return (search, item) => string.IsNullOrEmpty(search) || string.Equals(search, item, StringComparison.CurrentCultureIgnoreCase);
                default:
                    return (search, item) => string.IsNullOrEmpty(search) || (item != null && item.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0);
            }
        }
    }
}
