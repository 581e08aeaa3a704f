/*
 * Holds the identifiers the designer uses to find types and properties by name instead of by
 * direct type reference. Control's border properties are keyed to the XAML presentation namespace,
 * while the menu types use full type names.
 */
namespace Menu.Common.VisualStudio.Design
{
    using Microsoft.Windows.Design.Metadata;

    public class MyPlatformTypes
    {
        public class Control
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        /// <summary>
        /// Menu inherits Control's static fields, so the border properties can also be reached
        /// through Menu.
        /// </summary>
        public class Menu : Control
        {
            public static readonly TypeIdentifier ContextMenuTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ContextMenu");
            public static readonly TypeIdentifier MenuTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.Menu");
            public static readonly TypeIdentifier MenuItemTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.MenuItem");
        }
    }
}
