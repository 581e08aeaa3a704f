/*
 * Maps each LocalizationNames value to a fixed English string through a single override of
 * GetString. The switch holds no state and caches nothing, so the same name always yields the same
 * text. A name that matches no case returns null rather than throwing.
 */
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The DataGrid's built-in English texts. Set DataGrid.Localization to another
    /// DataGridLocalizationBase for other languages.
    /// </summary>
    public class DataGridLocalization : DataGridLocalizationBase
    {
        /// <summary>
        /// The lookup is a switch in which each case returns directly. A subclass for another
        /// language overrides this same method and can return its own text for any of these names.
        /// </summary>
        public override string GetString(LocalizationNames name)
        {
            // The cases group by name prefix: context menu commands, filter window controls,
            // filter operators, filter value and item texts, and pivot table totals.
            switch (name)
            {
                case LocalizationNames.ContextMenuSortSmallestToLargest: return "Sort Smallest to Largest";
                case LocalizationNames.ContextMenuSortLargestToSmallest: return "Sort Largest to Smallest";
                case LocalizationNames.ContextMenuRemoveSort: return "Remove Sort";
                case LocalizationNames.ContextMenuFilter: return "Filter";
                case LocalizationNames.ContextMenuClearFilter: return "Clear Filter";
                case LocalizationNames.FilterWindowOrRadioButton: return "Or";
                case LocalizationNames.FilterWindowAndRadioButton: return "And";
                case LocalizationNames.FilterWindowOkButton: return "OK";
                case LocalizationNames.FilterWindowCancelButton: return "Cancel";
                case LocalizationNames.FilterWindowFilterBy: return "Filter by";
                // The operator list's placeholder entry, which stands for no operator chosen yet
                // rather than for a comparison.
                case LocalizationNames.FilterOperatorSelect: return "(Select)";
                case LocalizationNames.FilterOperatorEqual: return "Equal";
                case LocalizationNames.FilterOperatorNotEqual: return "Not equal";
                case LocalizationNames.FilterOperatorLessThan: return "Less than";
                case LocalizationNames.FilterOperatorLessThanOrEqual: return "Less than or equal";
                case LocalizationNames.FilterOperatorGreaterThan: return "Greater than";
                case LocalizationNames.FilterOperatorGreaterThanOrEqual: return "Greater than or equal";
                case LocalizationNames.FilterOperatorIsNull: return "Is null";
                case LocalizationNames.FilterOperatorIsNotNull: return "Is not null";
                case LocalizationNames.FilterOperatorIsEmpty: return "Is empty";
                case LocalizationNames.FilterOperatorIsNotEmpty: return "Is not empty";
                case LocalizationNames.FilterOperatorContains: return "Contains";
                case LocalizationNames.FilterOperatorDoesNotContain: return "Does not contain";
                case LocalizationNames.FilterOperatorStartsWith: return "Starts with";
                case LocalizationNames.FilterOperatorEndsWith: return "Ends with";
                case LocalizationNames.FilterOperatorRegularExpression: return "Regular expression";
                case LocalizationNames.FilterValueText: return "Value";
                case LocalizationNames.FilterShowRowsWhereText: return "Show rows where:";
                case LocalizationNames.FilterCriteriaDefinition: return "Criteria";
                case LocalizationNames.FilterButtonCustomFilter: return "Custom Filter";
                case LocalizationNames.FilterButtonBasicFilter: return "Basic Filter";
                // These three entries are item texts in the filter list for selecting everything,
                // blank values and null values. They are kept in parentheses so they read apart
                // from real data values.
                case LocalizationNames.FilterItemsAllText: return "(Select All)";
                case LocalizationNames.FilterItemsBlanksText: return "(Blanks)";
                case LocalizationNames.FilterItemsNullsText: return "(Nulls)";
                // The pivot table uses two texts: one for subtotal rows or columns, and another
                // for the overall total.
                case LocalizationNames.PivotTableSubTotalText: return "Total";
                case LocalizationNames.PivotTableGrandTotalText: return "Grand Total";
            }
            // Reached when the name matches none of the 36 cases above. Callers therefore get
            // null, not an exception, for an unmapped name.
            return null;
        }
    }
}
