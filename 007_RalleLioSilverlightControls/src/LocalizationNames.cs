/*
 * Lists keys for text in the header context menu, the filter window, the filter operator choices,
 * the filter item lists and the pivot totals. With no explicit values, each member's number is its
 * position, so ContextMenuSortSmallestToLargest is 0 and inserting a member renumbers all that
 * follow.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the possibles names for localization
    /// </summary>
    public enum LocalizationNames
    {
        ContextMenuSortSmallestToLargest,
        ContextMenuSortLargestToSmallest,
        ContextMenuRemoveSort,
        ContextMenuFilter,
        ContextMenuClearFilter,
        FilterWindowOrRadioButton,
        FilterWindowAndRadioButton,
        FilterWindowOkButton,
        FilterWindowCancelButton,
        FilterWindowFilterBy,
        FilterOperatorSelect,
        /// <summary>
        /// Equal through IsNotNull share their names with the numeric comparison operators, and
        /// IsEmpty through RegularExpression with the string-only ones.
        /// </summary>
        FilterOperatorEqual,
        FilterOperatorNotEqual,
        FilterOperatorLessThan,
        FilterOperatorLessThanOrEqual,
        FilterOperatorGreaterThan,
        FilterOperatorGreaterThanOrEqual,
        FilterOperatorIsNull,
        FilterOperatorIsNotNull,
        FilterOperatorIsEmpty,
        FilterOperatorIsNotEmpty,
        FilterOperatorContains,
        FilterOperatorDoesNotContain,
        FilterOperatorStartsWith,
        FilterOperatorEndsWith,
        FilterOperatorRegularExpression,
        FilterValueText,
        FilterShowRowsWhereText,
        FilterCriteriaDefinition,
        FilterButtonCustomFilter,
        FilterButtonBasicFilter,
        FilterItemsAllText,
        FilterItemsBlanksText,
        FilterItemsNullsText,
        PivotTableSubTotalText,
        PivotTableGrandTotalText
    }
}
