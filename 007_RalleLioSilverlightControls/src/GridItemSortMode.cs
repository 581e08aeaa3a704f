using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the possibles states that the DataGrid columns can be in
    /// </summary>
    public enum GridItemSortMode
    {
        /// <summary>
        /// Indicates that the DataGrid column is not sortable or automatically sorted but, manual sorting can be performed by the user via context menu of the header.
        /// This is the default value of a column upon its creation
        /// </summary>
        Default,

        /// <summary>
        /// Indicates that the DataGrid column is sortable. Automatic sorting is applied upon large size of cells.
        /// Manual sorting can be performed by the user via the quick sort button in the column header
        /// </summary>
        Automatic,

        /// <summary>
        /// Indicates that the column is not sortable. Context menu is not available for such columns
        /// </summary>
        NotSortable
    }
}
