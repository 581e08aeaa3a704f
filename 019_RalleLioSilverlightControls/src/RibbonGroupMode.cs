using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RalleLio.Utilities;
namespace RalleLio.Silverlight.Controls
{
        /// <summary>
        /// Defines the display mode of the ribbon group.
        /// </summary>
        public enum RibbonGroupMode
        {
            /// <summary>
            /// Specifies that the ribbon group will display child items in the preffered way.
            /// </summary>
            Default,

            /// <summary>
            /// Specifies that the ribbon group display the child control toolbar items with height equal to half of the current height.
            /// </summary>
            Medium,

            /// <summary>
            /// Specifies that the ribbon group display will be collapsed.
            /// </summary>
            Collapsed
        }
}
