using System.Windows;
using System.Windows.Controls;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The bar above a grouped grid: one DataGridGroupsHeaderItem per grouping column, in order.
    /// </summary>
    public class DataGridGroupsHeader : ItemsControl
    {
        private DataGrid dataGrid;

        /// <summary>
        /// Gets or sets the grid whose grouping columns the header shows: an item per grouping
        /// column, which follow the grid's GroupingColumns.
        /// </summary>
        public DataGrid DataGrid
        {
            get { return dataGrid; }
            set
            {
                if (dataGrid != null)
                    dataGrid.GroupingColumns.CollectionChanged -= GroupingColumns_CollectionChanged;
                dataGrid = value;
                if (dataGrid != null)
                    dataGrid.GroupingColumns.CollectionChanged += GroupingColumns_CollectionChanged;
                GroupingColumns_CollectionChanged(this, System.EventArgs.Empty);
            }
        }

        private void GroupingColumns_CollectionChanged(object sender, System.EventArgs e)
        {
            Items.Clear();
            if (dataGrid == null)
                return;
            foreach (BoundField field in dataGrid.GroupingColumns)
            {
                Items.Add(new DataGridGroupsHeaderItem { Column = field, Content = field.Text });
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridGroupsHeaderItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DataGridGroupsHeaderItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((DataGridGroupsHeaderItem)element).ParentItemsControl = this;
        }

        /// <summary>
        /// The grouping column of the grid that the header item stands for: grouping columns are
        /// the grid's first top-level columns, in the header's order.
        /// </summary>
        public HierarchyItem GetAssociatedItem(DataGridGroupsHeaderItem headerItem)
        {
            int index = Items.IndexOf(headerItem);
            if (DataGrid == null || index < 0 || index >= DataGrid.ColumnsHierarchy.Items.Count)
                return null;
            return DataGrid.ColumnsHierarchy.Items[index];
        }

        /// <summary>
        /// Lays the items out again once one has loaded, so the lines joining them follow.
        /// </summary>
        public void UpdateLinesVisibility()
        {
            InvalidateMeasure();
        }
    }
}
