using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// This class holds data for TabItem events such as ItemClicked.
    /// </summary>
    public class TabItemEventArgs : EventArgs
    {
        /// <summary>
        /// TabItem object.
        /// </summary>
        public TabItem TabItem { get; internal set; }

        /// <summary>
        /// Creates an instance of TabItemEventArgs.
        /// </summary>
        /// <param name="item">The TabItem object</param>
        public TabItemEventArgs(TabItem item)
        {
            TabItem = item;
        }
    }
}
