namespace RalleLio.Silverlight.Examples.Grid
{
    using System.Windows;
    using System.Windows.Controls;
    using RalleLio.Silverlight.Controls;

    public partial class ThemeOfficeSilver
    {
        /// <summary>
        /// Rollups the data.
        /// </summary>
        /// <param name="columnItem">The column item.</param>
        /// <param name="rowItem">The row item.</param>
        private void RollupData(HierarchyItem columnItem, HierarchyItem rowItem)
        {
            // We are using a simple SUM row data calculation. 
            double sum = 0;

            // This walks the tree depth first, so every child row is summed before its own value
            // is read.
            foreach (HierarchyItem cityItem in rowItem.Items)
            {
                // check whether the current city item do contain state items
                if (cityItem.Items.Count > 0)
                {
                    RollupData(columnItem, cityItem);
                }

                // The cast fails if a child cell is empty or not a double, so every leaf must
                // already hold a double.
                sum += (double)(pivotGrid1.CellsArea.GetCellValue(cityItem, columnItem));
            }

            // The sum is stored on the parent row, and the next level up reads it from there.
            pivotGrid1.CellsArea.SetCellValue(rowItem, columnItem, sum);
        }
    }
}
