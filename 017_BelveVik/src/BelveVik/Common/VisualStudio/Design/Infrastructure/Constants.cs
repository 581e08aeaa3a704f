/*
 * Holds the fully qualified names of the pane controls and their parts. The design metadata turns
 * these names into type identifiers, and each control type is resolved from its name.
 */
namespace BelveVik.Common.VisualStudio.Design.Infrastructure
{
    public static class Constants
    {
        public const string STR_BELVEVIKNAVIGATIONPANE = "RalleLio.Silverlight.Controls.NavigationPane";
        public const string STR_BELVEVIKNAVIGATIONPANEITEM = "RalleLio.Silverlight.Controls.NavigationPaneItem";
        public const string STR_BELVEVIKHEADERBUTTON = "RalleLio.Silverlight.Controls.HeaderButton";
        public const string STR_BELVEVIKINDICATORBUTTON = "RalleLio.Silverlight.Controls.PaneIndicatorButton";
        /// <summary>
        /// Names the LayoutPanel type, which the navigation pane registration hides from the
        /// toolbox.
        /// </summary>
        public const string STR_BELVEVIKILAYOUT = "RalleLio.Silverlight.Controls.LayoutPanel";
        public const string STR_BELVEVIKOUTLOOKPANE = "RalleLio.Silverlight.Controls.OutlookPane";
        public const string STR_BELVEVIKOUTLOOKPANEITEM = "RalleLio.Silverlight.Controls.OutlookPaneItem";
        public const string STR_BELVEVIKOUTLOOKPANESTATUS = "RalleLio.Silverlight.Controls.OutlookPaneStatus";
        public const string STR_BELVEVIKOUTLOOKPANEHEADER = "RalleLio.Silverlight.Controls.OutlookPaneHeaderItem";
    }
}
