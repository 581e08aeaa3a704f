using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The grid's row headers: items stack downward, each level in its own column (or, in compact
    /// style, all levels in the first column, indented).
    /// </summary>
    public class RowsHierarchy : Hierarchy
    {
        private bool compactStyleRenderingEnabled;
        private double compactStyleRenderingItemsIndent = 15;

        public RowsHierarchy(DataGrid gridControl)
        {
            this.gridControl = gridControl;
            this.RenderingManager.Orientation = Orientation.Vertical;
            if (gridControl != null)
                gridControl.gridCanvas.Children.Add(this.ItemsCanvas);
        }

        internal override bool IsColumnsHierarchy
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets whether child rows are drawn under their parent in the first column,
        /// indented, instead of in a column of their own.
        /// </summary>
        public bool CompactStyleRenderingEnabled
        {
            get { return compactStyleRenderingEnabled; }
            set
            {
                if (compactStyleRenderingEnabled == value) return;
                compactStyleRenderingEnabled = value;
                PreRenderRequired = true;
                OnPropertyChanged("CompactStyleRenderingEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the indent of each level in compact style.
        /// </summary>
        public double CompactStyleRenderingItemsIndent
        {
            get { return compactStyleRenderingItemsIndent; }
            set
            {
                compactStyleRenderingItemsIndent = value;
                PreRenderRequired = true;
                OnPropertyChanged("CompactStyleRenderingItemsIndent");
            }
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
        /// True when the point (in grid coordinates) lies on the details area of the row item.
        /// </summary>
        internal bool IsOnRowDetails(Point point, HierarchyItem item)
        {
            if (item == null || item.RowDetailsVisiblity != Visibility.Visible)
                return false;
            double y = point.Y - Y + ViewPort.Y;
            return y >= item.Y + item.Height && y < item.Y + item.TotalHeight;
        }

        internal override void PreRender()
        {
            ApplyFilters();
            RenderingManager.Clear();
            UpdateColumnsIndexes();
            UpdateColumnsCount();
            double y = 0, width = 0;
            foreach (List<HierarchyItem> list in new[] { RenderedItems, RenderedSummaryItems })
                foreach (HierarchyItem item in list)
                {
                    if (item.Hidden || item.Filtered) continue;
                    item.PreRender(0, y);
                    y += item.HeightWithChildren;
                    width = System.Math.Max(width, item.WidthWithChildren);
                }
            bounds = new Rect(bounds.X, bounds.Y, width, y);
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
