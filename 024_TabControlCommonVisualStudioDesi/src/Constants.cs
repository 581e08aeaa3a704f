/*
 * Full type names of the tab control library's types, used to build the TypeIdentifiers through
 * which the designer resolves those types at design time.
 */
namespace TabControl.Common.VisualStudio.Design
{
    public static class Constants
    {
        /// <summary>
        /// Each string must match the runtime type's full namespace and class name for a lookup by
        /// name to find it.
        /// </summary>
        public const string STR_BELVEVIKTAB = "RalleLio.Silverlight.Controls.TabControl";
        public const string STR_BELVEVIKTABITEM = "RalleLio.Silverlight.Controls.TabItem";
        public const string STR_BELVEVIKTABITEMBASE = "RalleLio.Silverlight.Controls.TabItemBase";
        public const string STR_BELVEVIKANIMATEDPANELCONTENTPRESENTER = "RalleLio.Silverlight.Controls.AnimatedPanelContentPresenter";
        public const string STR_BELVEVIKANIMATEDSCROLLELEMENT = "RalleLio.Silverlight.Controls.AnimatedScrollElement";
        public const string STR_BELVEVIKANIMATEDSCROLLVIEWER = "RalleLio.Silverlight.Controls.AnimatedScrollViewer";
        public const string STR_BELVEVIKTABPOSITIONELEMENT = "RalleLio.Silverlight.Controls.TabPositionElement";
    }
}
