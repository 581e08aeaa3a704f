namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Represents the <see cref="CellDataAggregationEventArgs"/> class.
    /// </summary>
    public class CellDataAggregationEventArgs:EventArgs
    {
        /// <summary>
        /// Starts null. A handler sets Value to supply the aggregated result for the cell.
        /// </summary>
        private object value;
        /// <summary>
        /// Gets the drill through rows(only if drill through is enabled).
        /// </summary>
        public object[] DrillThroughRows { get { return drillThroughRows; } }
        /// <summary>
        /// Gets the drill through cell values(only if drill through is enabled).
        /// </summary>
        public object[] DrillThroughCellValues { get { return drillThroughCellValues; } }

        private object[] drillThroughRows;
        private object[] drillThroughCellValues;
        private HierarchyItem row;
        private HierarchyItem column;
        /// <summary>
        /// Gets the row HierarchyItem
        /// </summary>
        public HierarchyItem RowItem { get { return row; } }
        /// <summary>
        /// Gets the column HierarchyItem
        /// </summary>
        public HierarchyItem ColumnItem { get { return column; } }


        /// <summary>
        /// Represents the <see cref="CellDataAggregationEventArgs"/> constructor.
        /// </summary>
        /// <param name="row">Row HierarchyItem.</param>
        /// <param name="column">Column HierarchyItem.</param>
        /// <param name="drillThroughRows">Drill through rows.</param>
        /// <param name="drillThroughCellValues">Drill through cell values.</param>
        public CellDataAggregationEventArgs(HierarchyItem row, HierarchyItem column, object[] drillThroughRows,
            object[] drillThroughCellValues)
        {
            // Row and column are fixed at construction and exposed read-only.
            this.row = row;
            this.column = column;
            // The arrays are stored as passed, not copied, and the getters return the same
            // instances, so element changes are seen by everyone holding them. No null check is
            // made.
            this.drillThroughRows = drillThroughRows;
            this.drillThroughCellValues = drillThroughCellValues;
        }

        /// <summary>
        /// Gets or sets the aggregated value for the pivot cell.
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
