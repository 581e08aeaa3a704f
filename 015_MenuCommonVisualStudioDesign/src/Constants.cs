/*
 * Holds the full type names of the menu, menu item and context menu controls, as also used in
 * MyPlatformTypes.
 */
namespace Menu.Common.VisualStudio.Design
{
    public static class Constants
    {
        public const string STR_BELVEVIKMENU = "RalleLio.Silverlight.Controls.Menu";
        public const string STR_BELVEVIKMENUITEM = "RalleLio.Silverlight.Controls.MenuItem";
        public const string STR_BELVEVIKCONTEXTMENU = "RalleLio.Silverlight.Controls.ContextMenu";
    }
}
