using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The grid's column headers: items sit side by side, their children in the row below.
    /// </summary>
    public class ColumnsHierarchy : Hierarchy
    {
        private bool autoStretchColumns;

        public ColumnsHierarchy(DataGrid gridControl)
        {
            this.gridControl = gridControl;
            this.RenderingManager.Orientation = Orientation.Horizontal;
            if (gridControl != null)
                gridControl.gridCanvas.Children.Add(this.ItemsCanvas);
        }

        internal override bool IsColumnsHierarchy
        {
            get { return true; }
        }

        public double Width
        {
            get { return bounds.Width; }
        }

        public double Height
        {
            get { return bounds.Height; }
        }

        /// <summary>
        /// Gets or sets whether the leaf columns are stretched to fill the grid's width when it
        /// changes size.
        /// </summary>
        public bool AutoStretchColumns
        {
            get { return autoStretchColumns; }
            set
            {
                if (autoStretchColumns == value) return;
                autoStretchColumns = value;
                if (value)
                    ResizeColumnsToFitGridWidth(-1);
                OnPropertyChanged("AutoStretchColumns");
            }
        }

        /// <summary>
        /// True for the leading top-level columns that show the group texts while the grid is
        /// grouped by bound columns.
        /// </summary>
        public bool IsGroupingColumn(HierarchyItem item)
        {
            return item != null && gridControl != null && gridControl.GroupingEnabled
                && item.IsColumnsHierarchyItem && item.ParentItem == null && !item.IsSummaryItem
                && item.ItemIndex < gridControl.GroupingColumns.Count;
        }

        /// <summary>
        /// Spreads the width left of the grid (less the row headers and the vertical scroll bar)
        /// over the visible leaf columns in proportion to their widths. A width of -1 means the
        /// grid's own width.
        /// </summary>
        internal void ResizeColumnsToFitGridWidth(double width)
        {
            if (gridControl == null)
                return;
            if (width < 0)
                width = gridControl.GetWidth() - (gridControl.RowsHierarchy.Visible ? gridControl.RowsHierarchy.Width : 0)
                    - (gridControl.vScrollBar.Visibility == Visibility.Visible ? gridControl.vScrollBar.Width : 0);
            if (PreRenderRequired)
                PreRender();
            List<HierarchyItem> leaves;
            GetVisibleLeafLevelItems(out leaves);
            double total = 0;
            foreach (HierarchyItem item in leaves)
                total += item.Width;
            if (width <= 0 || total <= 0)
                return;
            foreach (HierarchyItem item in leaves)
                item.Width = item.Width * width / total;
            PreRenderRequired = true;
        }

        internal override void PreRender()
        {
            ApplyFilters();
            RenderingManager.Clear();
            UpdateColumnsIndexes();
            UpdateColumnsCount();
            double x = 0, height = 0;
            foreach (List<HierarchyItem> list in new[] { RenderedItems, RenderedSummaryItems })
                foreach (HierarchyItem item in list)
                {
                    if (item.Hidden || item.Filtered) continue;
                    item.PreRender(x, 0);
                    x += item.WidthWithChildren;
                    height = System.Math.Max(height, item.HeightWithChildren);
                }
            bounds = new Rect(bounds.X, bounds.Y, x, height);
            UpdateVisibleLeaves();
            PreRenderRequired = false;
        }

        internal override void UpdateBounds()
        {
            PreRender();
        }

        internal override void RefreshContent()
        {
            if (PreRenderRequired)
                PreRender();
            ItemsCanvas.SetValue(Canvas.LeftProperty, X);
            ItemsCanvas.SetValue(Canvas.TopProperty, Y);
            RenderingManager.ViewPort = ViewPort;
            RenderingManager.ScrollToOffset(ViewPort.X, ViewPort.Y);
            if (IsRenderRequired)
                RenderingManager.Render(true);
            IsRenderRequired = false;
        }

        public override void AutoResize(AutoResizeMode autoResizeMode)
        {
            foreach (HierarchyItem item in Items)
                item.AutoResize(autoResizeMode);
            foreach (HierarchyItem item in SummaryItems)
                item.AutoResize(autoResizeMode);
            PreRenderRequired = true;
        }
    }
}
