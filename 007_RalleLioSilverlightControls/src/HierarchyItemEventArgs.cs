using System;
using System.ComponentModel;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents event args for hierarchy item events.
    /// </summary>
    public class HierarchyItemEventArgs : EventArgs
    {
        public HierarchyItemEventArgs(HierarchyItem item)
        {
            HierarchyItem = item;
        }

        public HierarchyItem HierarchyItem { get; private set; }
    }

    /// <summary>
    /// Represents event args for hierarchy item events that a handler can cancel.
    /// </summary>
    public class HierarchyItemCancelEventArgs : CancelEventArgs
    {
        public HierarchyItemCancelEventArgs(HierarchyItem item)
        {
            HierarchyItem = item;
        }

        public HierarchyItem HierarchyItem { get; private set; }
    }

    /// <summary>
    /// Represents event args for dragging a hierarchy item onto another (null while the drag starts).
    /// </summary>
    public class HierarchyItemDragEventArgs : EventArgs
    {
        public HierarchyItemDragEventArgs(HierarchyItem sourceItem, HierarchyItem targetItem)
        {
            SourceItem = sourceItem;
            TargetItem = targetItem;
        }

        public HierarchyItem SourceItem { get; private set; }

        public HierarchyItem TargetItem { get; private set; }
    }

    /// <summary>
    /// Represents event args for dragging a hierarchy item that a handler can cancel.
    /// </summary>
    public class HierarchyItemDragCancelEventArgs : CancelEventArgs
    {
        public HierarchyItemDragCancelEventArgs(HierarchyItem sourceItem, HierarchyItem targetItem)
        {
            SourceItem = sourceItem;
            TargetItem = targetItem;
        }

        public HierarchyItem SourceItem { get; private set; }

        public HierarchyItem TargetItem { get; private set; }
    }

    /// <summary>
    /// Represents event args for the CellValueNeeded event: the handler sets CellValue.
    /// </summary>
    public class CellValueNeededEventArgs : EventArgs
    {
        public CellValueNeededEventArgs(HierarchyItem rowItem, HierarchyItem columnItem)
        {
            RowItem = rowItem;
            ColumnItem = columnItem;
        }

        public HierarchyItem RowItem { get; private set; }

        public HierarchyItem ColumnItem { get; private set; }

        public object CellValue { get; set; }
    }

    /// <summary>
    /// Represents event args for the CellDataExportFormat event: handlers may replace the value
    /// that is written for the cell.
    /// </summary>
    public class CellDataExportEventArgs : CellEventArgs
    {
        public CellDataExportEventArgs(GridCell cell, object value)
            : base(cell)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
