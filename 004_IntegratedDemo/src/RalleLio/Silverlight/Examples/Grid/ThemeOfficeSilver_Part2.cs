namespace RalleLio.Silverlight.Examples.Grid
{
    using System.Windows;
    using System.Windows.Controls;
    using RalleLio.Silverlight.Controls;

    public partial class ThemeOfficeSilver
    {
        /// <summary>
        /// Handles the CellValueNeeded event of the pivotGrid1 control.
        /// It is used to calculate the values for all totals.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="RalleLio.Silverlight.Controls.CellValueNeededEventArgs"/> 
        /// instance containing the event data.</param>
        private void pivotGrid1_CellValueNeeded(object sender, CellValueNeededEventArgs args)
        {
            // A Total cell is the sum of its siblings to its left, for example 500 + 700 + 300 +
            // 900 = 2400. Values that are not double count as 0.
            if (args.ColumnItem.Text == "Total")
            {
                double result = 0.0d;
                object cellValue;

                foreach (HierarchyItem hierarchyItem in args.ColumnItem.ParentItem.Items)
                {
                    if (hierarchyItem == args.ColumnItem)
                    {
                        // The loop stops at Total itself so the column never sums its own value.
                        break;
                    }

                    cellValue = pivotGrid1.CellsArea.GetCellValue(args.RowItem, hierarchyItem);
                    if (cellValue != null && cellValue.GetType() == typeof(double))
                    {
                        result += (double)cellValue;
                    }
                }

                args.CellValue = result;
            }
            else if (args.ColumnItem.Text == "All Customers")
            {
                // "All Customers" shows the same value as its child at index 4, the Total column.
                args.CellValue = pivotGrid1.CellsArea.GetCellValue(args.RowItem, args.ColumnItem.Items[4]);
            }
        }
    }
}
