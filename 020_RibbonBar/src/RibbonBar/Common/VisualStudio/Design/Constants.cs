/*
 * Holds the full CLR names of the ribbon controls and their helper parts as compile-time string
 * constants. Each value is the same name passed to a TypeIdentifier in MyPlatformTypes.Ribbon, so
 * renaming or moving a control class means updating both places by hand.
 */
namespace RibbonBar.Common.VisualStudio.Design
{
    public static class Constants
    {
        /// <summary>
        /// Being const, these values are copied into any assembly that uses them at compile time,
        /// and such callers must be rebuilt after a change.
        /// </summary>
        public const string STR_RIBBONBAR = "RalleLio.Silverlight.Controls.RibbonBar";
        public const string STR_RIBBONGROUP = "RalleLio.Silverlight.Controls.RibbonGroup";
        public const string STR_RIBBONBUTTONGROUP = "RalleLio.Silverlight.Controls.RibbonButtonGroup";
        public const string STR_RIBBONGALLERY = "RalleLio.Silverlight.Controls.RibbonGallery";
        public const string STR_SCREENTIPS = "RalleLio.Silverlight.Controls.ScreenTip";
        public const string STR_QAT = "RalleLio.Silverlight.Controls.QuickAccessToolbar";
        public const string STR_RIBBONGALLERYGROUP = "RalleLio.Silverlight.Controls.RibbonGalleryGroup";
        public const string STR_RIBBONGALLERYITEM = "RalleLio.Silverlight.Controls.RibbonGalleryItem";
        public const string STR_KEYTIP = "RalleLio.Silverlight.Controls.KeyTip";
        public const string STR_RIBBONCONTEXTUALGROUPSCONTAINER = "RalleLio.Silverlight.Controls.RibbonContextualGroupsContainer";
        public const string STR_CONTEXTUALTABGROUP = "RalleLio.Silverlight.Controls.RibbonContextualTabGroup";
        public const string STR_RIBBONTABITEM = "RalleLio.Silverlight.Controls.RibbonTabItem";
        public const string STR_RIBBONTABSLAYOUTPANEL = "RalleLio.Silverlight.Controls.RibbonTabsLayoutPanel";
        public const string STR_RIBBONTITLEBAR = "RalleLio.Silverlight.Controls.RibbonTitleBar";
        public const string STR_BACKSTAGEMENU = "RalleLio.Silverlight.Controls.BackstageApplicationMenu";
        public const string STR_KEYTIPSERVICE = "RalleLio.Silverlight.Controls.KeyTipService";


    }
}
