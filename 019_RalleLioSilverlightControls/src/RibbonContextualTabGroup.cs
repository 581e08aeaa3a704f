using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a contextual tab group: a header in the title bar over the tabs whose
    /// ContextualTabGroupName is its Name. The tabs follow the group's Visibility.
    /// </summary>
    public class RibbonContextualTabGroup : ContentControl
    {
        private readonly List<RibbonTabItem> ribbonTabItems = new List<RibbonTabItem>();

        /// <summary>
        /// Initializes a new instance of the RibbonContextualTabGroup class.
        /// </summary>
        public RibbonContextualTabGroup()
        {
            DefaultStyleKey = typeof(RibbonContextualTabGroup);
        }

        /// <summary>
        /// Gets the tabs of the group, in the ribbon's order.
        /// </summary>
        [Browsable(false)]
        public IList<RibbonTabItem> RibbonTabItems
        {
            get { return ribbonTabItems; }
        }

    }
}
