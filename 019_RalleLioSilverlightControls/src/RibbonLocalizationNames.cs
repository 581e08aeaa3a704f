using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RalleLio.Utilities;
namespace RalleLio.Silverlight.Controls
{
        /// <summary>
        /// Defines the resource strings names for the RibbonBar control.
        /// </summary>
        public enum RibbonLocalizationNames
        {
            /// <summary>
            /// Specifies if the text for the show quick access tool bar below ribbon menu item.
            /// </summary>
            ShowQuickAccessToolBarBelowRibbonMenuItem,

            /// <summary>
            /// Specifies if the text for the show quick access tool bar above ribbon menu item.
            /// </summary>
            ShowQuickAccessToolBarAboveRibbonMenuItem,

            /// <summary>
            /// Specifies if the text for the minimize ribbon menu item.
            /// </summary>
            MinimizeRibbonMenuItem,

            /// <summary>
            /// Specifies if the text for the customize quick access tool bar menu item.
            /// </summary>
            CustomizeQuickAccessToolBar
        }
}
