using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the activated totals area for a specific pivot mode
    /// </summary>
    public enum PivotTotalsMode
    {
        /// <summary>
        /// Indicated that only subtotals area will be displayed
        /// </summary>
        DISPLAY_SUBTOTALS = 0,

        /// <summary>
        /// Indicated that only grand totals area will be displayed
        /// </summary>
        DISPLAY_GRANDTOTALS = 1,

        /// <summary>
        /// Indicated that the subtotals and the grand totals area will be displayed
        /// </summary>
        DISPLAY_BOTH = 2
    }
}
