/*
 * Tracks the editor element together with the row and column HierarchyItem of the grid cell being
 * edited, and rebuilds the GridCell each time either item is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    internal class ActiveEditor {
        private FrameworkElement editor;
        private HierarchyItem columnItem;
        private HierarchyItem rowItem;
        private GridCell cell;

        public FrameworkElement Editor {
            get { return this.editor; }
            set { this.editor = value; }
        }
        public GridCell Cell {
            get { return this.cell; }
        }
        public HierarchyItem ColumnItem {
            get {
                return this.columnItem;
            }
            set {
                this.columnItem = value;
                // A cell exists only while both items are set, and setting either one to null
                // drops it. The cell's area comes from the row item's grid, so RowItem must belong
                // to a grid.
                if (this.rowItem != null && this.columnItem != null)
                {
                    this.cell = new GridCell(this.rowItem, this.columnItem, this.rowItem.GridControl.CellsArea);
                }
                else
                    this.cell = null;
            }
        }

        public HierarchyItem RowItem {
            get {
                return this.rowItem;
            }
            set {
                this.rowItem = value;
                // This is the same rebuild as in ColumnItem, so the two items can be set in either
                // order.
                if (this.rowItem != null && this.columnItem != null)
                {
                    this.cell = new GridCell(this.rowItem, this.columnItem, this.rowItem.GridControl.CellsArea);
                }
                else
                    this.cell = null;
            }
        }
    }
}
