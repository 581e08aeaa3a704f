/*
 * Identifiers for types and properties, described by XAML namespace or full type name instead of
 * CLR types. These identifiers let the builder and initializers name the grid controls and
 * Control's size properties. DataGrid derives from Control, so Control's property identifiers are
 * also reachable through DataGrid. However, those identifiers are built from Control.TypeId, so
 * DataGrid.WidthProperty still refers to Control's Width. DataGrid declares its own TypeId, which
 * hides Control.TypeId when accessed through DataGrid.
 */
using Microsoft.Windows.Design.Metadata;

namespace DataGrid.Common.VisualStudio.Design
{
    /// <summary>
    /// This class defines identifiers for a subset of the classes and properties in the .NET framework.
    /// These identifiers may be used instead of CLR types to register features with the design-time host.
    /// </summary>
    public class MyPlatformTypes
    {
        public class Control
        {
            #region Types
            /// <summary>
            /// Identifies the Control type by the XAML presentation namespace plus the local name
            /// "Control".
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");
            #endregion

            #region Properties
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
            /// <summary>
            /// Width and Height are the two properties the default initializers set.
            /// </summary>
            public static readonly PropertyIdentifier WidthProperty = new PropertyIdentifier(TypeId, "Width");
            public static readonly PropertyIdentifier HeightProperty = new PropertyIdentifier(TypeId, "Height");
            #endregion
        }

        public class DataGrid : Control
        {
            #region Types
            /// <summary>
            /// Built from a full type name rather than a namespace and name, unlike Control.TypeId.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(Constants.STR_BELVEVIKDATAGRID);
            public static readonly TypeIdentifier HierarchyItemElementTypeId = new TypeIdentifier(Constants.STR_BELVEVIKHIERARCHYITEM);
            public static readonly TypeIdentifier GridCellElementTypeId = new TypeIdentifier(Constants.STR_BELVEVIKGRIDCELL);
            public static readonly TypeIdentifier FilterWindowTypeId = new TypeIdentifier(Constants.STR_BELVEVIKFILTERWINDOW);
            public static readonly TypeIdentifier RowGroupHeaderTypeId = new TypeIdentifier(Constants.STR_BELVEVIKGRIDROW);

            /// <summary>
            /// The groups header types and pivot design use the same full-name form as the element
            /// types above.
            /// </summary>
            public static readonly TypeIdentifier GroupsHeaderItem = new TypeIdentifier(Constants.STR_DATAGRIDGROUPSHEADERITEM);
            public static readonly TypeIdentifier GroupsHeader = new TypeIdentifier(Constants.STR_DATAGRIDGROUPSHEADER);
            public static readonly TypeIdentifier PivotDesign = new TypeIdentifier(Constants.STR_DATAGRIDPIVOTDESIGN);
            #endregion
        }
    }
}
