using System.Windows;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents information for a filter, applied to a specific HierarchyItem
    /// </summary>
    public struct HierarchyItemFilter{
        /// <summary>
        /// Gets or sets the HierarchyItem instance
        /// </summary>
        public HierarchyItem Item { get; set; }

        /// <summary>
        /// Gets or sets the IFilter instance
        /// </summary>
        public IFilterBase Filter { get; set; }
    }
}
