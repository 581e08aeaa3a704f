/*
 * Fully qualified names of the grid's control and element types. MyPlatformTypes wraps each name
 * in a TypeIdentifier, so the controls are identified by name rather than by CLR type.
 */
namespace DataGrid.Common.VisualStudio.Design
{
    public static class Constants
    {
        public const string STR_BELVEVIKDATAGRID = "RalleLio.Silverlight.Controls.DataGrid";

        public const string STR_BELVEVIKFILTERWINDOW = "RalleLio.Silverlight.Controls.FilterWindow";

        public const string STR_BELVEVIKHIERARCHYITEM = "RalleLio.Silverlight.Controls.HierarchyItemElement";

        public const string STR_BELVEVIKGRIDCELL = "RalleLio.Silverlight.Controls.GridCellElement";

        /// <summary>
        /// Despite the constant's name, the value names the row group header element type.
        /// </summary>
        public const string STR_BELVEVIKGRIDROW = "RalleLio.Silverlight.Controls.RowGroupHeaderElement";

        public const string STR_DATAGRIDPIVOTDESIGN = "RalleLio.Silverlight.Controls.DataGridPivotDesign";

        public const string STR_DATAGRIDGROUPSHEADER = "RalleLio.Silverlight.Controls.DataGridGroupsHeader";

        public const string STR_DATAGRIDGROUPSHEADERITEM = "RalleLio.Silverlight.Controls.DataGridGroupsHeaderItem";
    }
}
