using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// This class holds data for RibbonTabItem events such as PopupOpening.
    /// </summary>
    public class RibbonTabItemEventArgs : EventArgs
    {
        /// <summary>
        /// RibbonTabItem object.
        /// </summary>
        public RibbonTabItem TabItem { get; internal set; }

        /// <summary>
        /// Creates an instance of RibbonTabItemEventArgs.
        /// </summary>
        /// <param name="item">The RibbonTabItem object</param>
        public RibbonTabItemEventArgs(RibbonTabItem item)
        {
            // The item is stored as given, and only internal code can replace it afterwards.
            TabItem = item;
        }

    }
}
