using System.Windows;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A cell of the grid: the crossing of a row item and a column item. It holds no state of its
    /// own; its value, bounds and selection are read from and written to the cells area.
    /// </summary>
    public class GridCell
    {
        private HierarchyItem rowItem;
        private HierarchyItem columnItem;
        private CellsArea cellsArea;

        public GridCell(HierarchyItem rowItem, HierarchyItem columnItem, CellsArea cellsArea)
        {
            this.rowItem = rowItem;
            this.columnItem = columnItem;
            this.cellsArea = cellsArea;
        }

        public HierarchyItem RowItem
        {
            get { return rowItem; }
        }

        public HierarchyItem ColumnItem
        {
            get { return columnItem; }
        }

        /// <summary>
        /// Gets or sets the cell's value.
        /// </summary>
        public object Value
        {
            get { return cellsArea.GetCellValue(rowItem, columnItem); }
            set { cellsArea.SetCellValue(rowItem, columnItem, value); }
        }

        /// <summary>
        /// Gets whether the cell is selected.
        /// </summary>
        public bool Selected
        {
            get { return cellsArea.IsCellSelected(rowItem, columnItem); }
        }

        /// <summary>
        /// Gets the cell's rectangle (its merged span included).
        /// </summary>
        public Rect Bounds
        {
            get { return cellsArea.GetSpannedCellRect(rowItem, columnItem); }
        }

        /// <summary>
        /// True when the other cell stands at the same row and column.
        /// </summary>
        public bool IsSameAs(GridCell cell)
        {
            return cell != null && cell.rowItem == rowItem && cell.columnItem == columnItem;
        }
    }

    /// <summary>
    /// The top-left cell of the span that a merged cell belongs to.
    /// </summary>
    internal class CellMergeInfo
    {
        public CellMergeInfo(HierarchyItem rowItem, HierarchyItem colItem)
        {
            RowItem = rowItem;
            ColItem = colItem;
        }

        public HierarchyItem RowItem { get; private set; }

        public HierarchyItem ColItem { get; private set; }
    }
}
