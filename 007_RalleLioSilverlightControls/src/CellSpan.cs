using System.Windows;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a cell with span via a HierarchyItems for row(s) and HierarchyItem(s) for column(s)
    /// </summary>
    public struct CellSpan
    {
        /// <summary>
        /// Gets or sets the associated HierarchyItem to a particular row
        /// </summary>
        public HierarchyItem RowItem;

        /// <summary>
        /// Gets or sets the associated HierarchyItem to a particular column
        /// </summary>
        public HierarchyItem ColumnItem;

        /// <summary>
        /// Gets or sets the number of spanned rows
        /// </summary>
        public int RowsCount;

        /// <summary>
        /// Gets or sets the number of spanned columns
        /// </summary>
        public int ColumnsCount;

        /// <summary>
        /// Initializes a new instance of CellSpan
        /// </summary>
        /// <param name="rowItem">A HierarchyItem from the rows's hierarchy</param>
        /// <param name="columnItem">A HierarchyItem from the columns's hierarchy</param>
        /// <param name="rowsCount">The number of rows that the cell will span</param>
        /// <param name="columnsCount">The number of columns that the cell will span</param>
        public CellSpan(HierarchyItem rowItem, HierarchyItem columnItem, int rowsCount, int columnsCount)
        {
            // Values are stored exactly as given, with no null or range check, so null items and
            // zero or negative counts pass through unchanged. A default CellSpan likewise has null
            // items and both counts at zero.
            RowItem = rowItem;
            ColumnItem = columnItem;
            RowsCount = rowsCount;
            ColumnsCount = columnsCount;
        }
    }
}
