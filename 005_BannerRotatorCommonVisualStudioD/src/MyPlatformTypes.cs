/*
 * Identifiers that let the designer refer to control types and properties by name rather than by
 * runtime Type. Control points at the XAML presentation namespace's Control and its border
 * properties. BannerRotator can reach those through inheritance and adds identifiers built from
 * the names in Constants.
 */
using Microsoft.Windows.Design.Metadata;

namespace BannerRotator.Common.VisualStudio.Design
{
    public class MyPlatformTypes
    {
        public class Control
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation","Control");
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }
        public class BannerRotator : Control
        {
            public static readonly TypeIdentifier BannerTypeId = new TypeIdentifier(Constants.STR_BELVEVIKBANNER);
            public static readonly TypeIdentifier BannerItemTypeId = new TypeIdentifier(Constants.STR_BELVEVIKBANNERITEM);
        }
    }
}
