/*
 * Identifiers the designer uses to name types and properties without a direct type reference.
 * Control identifiers use the XAML presentation namespace plus a local name. Tab identifiers use
 * full type names from Constants. Because Tab derives from Control, the border property
 * identifiers can also be reached through Tab.
 */
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;

namespace TabControl.Common.VisualStudio.Design
{
    public class MyPlatformTypes
    {
        public class Control
        {
            /// <summary>
            /// Identifies the platform Control type by XAML namespace and name rather than by
            /// assembly-qualified type.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");
            /// <summary>
            /// Property identifiers are tied to the Control type identifier, so they resolve on any
            /// control that inherits these properties.
            /// </summary>
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        public class Tab : Control
        {
            /// <summary>
            /// Single-argument form: the identifier is the full type name from Constants.
            /// </summary>
            public static readonly TypeIdentifier TabTypeId = new TypeIdentifier(Constants.STR_BELVEVIKTAB);
            public static readonly TypeIdentifier TabItemTypeId = new TypeIdentifier(Constants.STR_BELVEVIKTABITEM);
            public static readonly TypeIdentifier TabItemBaseTypeId = new TypeIdentifier(Constants.STR_BELVEVIKTABITEMBASE);
            public static readonly TypeIdentifier AnimatedPanelContentPresenterTypeId = new TypeIdentifier(Constants.STR_BELVEVIKANIMATEDPANELCONTENTPRESENTER);
            public static readonly TypeIdentifier AnimatedScrollElementTypeId = new TypeIdentifier(Constants.STR_BELVEVIKANIMATEDSCROLLELEMENT);
            public static readonly TypeIdentifier AnimatedScrollViewerTypeId = new TypeIdentifier(Constants.STR_BELVEVIKANIMATEDSCROLLVIEWER);
            public static readonly TypeIdentifier TabPositionElementTypeId = new TypeIdentifier(Constants.STR_BELVEVIKTABPOSITIONELEMENT);
        }
    }
}
