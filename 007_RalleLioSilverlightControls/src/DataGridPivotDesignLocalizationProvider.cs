/*
 * Supplies the default English text for the pivot design surface. The abstract base declares one
 * lookup from a DataGridPivotDesignLocalizationNames value to a string, and the concrete provider
 * answers it with a fixed switch. Other wording can be supplied by deriving from the base and
 * overriding GetString. Callers pass an enum member and get back its text, or null when the member
 * has no case.
 */
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the <see cref="DataGridPivotDesignLocalizationProviderBase"/> class.
    /// </summary>
    public abstract class DataGridPivotDesignLocalizationProviderBase
    {
        /// <summary>
        /// Gets the string, associated with the specified name. 
        /// </summary>
        /// <param name="name">Specified string name.</param>
        /// <returns>The localized string.</returns>
        public abstract string GetString(DataGridPivotDesignLocalizationNames name);
    }
    /// <summary>
    /// Represents the <see cref="DataGridPivotDesignLocalizationProvider"/> class.
    /// </summary>
    public class DataGridPivotDesignLocalizationProvider : DataGridPivotDesignLocalizationProviderBase
    {
        /// <summary>
        /// Gets the string, associated with the specified name. 
        /// </summary>
        /// <param name="name">Specified string name.</param>
        /// <returns>The localized string.</returns>
        public override string GetString(DataGridPivotDesignLocalizationNames name)
        {
            // Each case returns a literal directly, so the lookup keeps no state and repeated
            // calls with the same name give the same text. A newly added enum member needs a
            // matching case here or it falls through to null.
            switch (name)
            {
                // The parenthesised figures, 1 by 4 versus 2 by 2, are what tell the two area-only
                // layouts apart in the text, so the two strings must stay distinct.
                case DataGridPivotDesignLocalizationNames.AreasSectionOnlyVertical: return "Areas Section Only(1 by 4)";
                case DataGridPivotDesignLocalizationNames.AreasSectionOnlyStacked: return "Areas Section Only(2 by 2)";
                case DataGridPivotDesignLocalizationNames.FieldsSectionAndAreasSectionStackad: return "Fields Section and Areas Section Stacked";
                case DataGridPivotDesignLocalizationNames.ColumnAreaName: return "Column Area";
                case DataGridPivotDesignLocalizationNames.DataAreaName: return "Data Area";
                case DataGridPivotDesignLocalizationNames.RowAreaName: return "Row Area";
                case DataGridPivotDesignLocalizationNames.DeferLayoutUpdate: return "Defer Layout Update";
                case DataGridPivotDesignLocalizationNames.DragFieldsBetweenAreas: return "Drag fields between areas below:";
                case DataGridPivotDesignLocalizationNames.DragFieldsToAreasBelow: return "Drag fields to areas below:";
                case DataGridPivotDesignLocalizationNames.FilterAreaName: return "Filter Area";
                case DataGridPivotDesignLocalizationNames.Update: return "Update";
                case DataGridPivotDesignLocalizationNames.MoveDown: return "Move Down";
                case DataGridPivotDesignLocalizationNames.MoveUp: return "Move Up";
                case DataGridPivotDesignLocalizationNames.RemoveField: return "Remove Field";
                // SelectItems maps to the text "Filter", not to a wording built from its name.
                case DataGridPivotDesignLocalizationNames.SelectItems: return "Filter";
                case DataGridPivotDesignLocalizationNames.MoveToRowArea: return "Move to Row Area";
                case DataGridPivotDesignLocalizationNames.MoveToFilterArea: return "Move to Filter Area";
                case DataGridPivotDesignLocalizationNames.MoveToDataArea: return "Move to Data Area";
                case DataGridPivotDesignLocalizationNames.MoveToColumnArea: return "Move to Column Area";
                // From Min down to VarP the names are aggregate-function labels; StDev, StDevP,
                // Var and VarP are returned in their short form unchanged.
                case DataGridPivotDesignLocalizationNames.Min: return "Min";
                case DataGridPivotDesignLocalizationNames.Max: return "Max";
                case DataGridPivotDesignLocalizationNames.Function: return "Function";
                case DataGridPivotDesignLocalizationNames.Sum: return "Sum";
                case DataGridPivotDesignLocalizationNames.Product: return "Product";
                case DataGridPivotDesignLocalizationNames.Average: return "Average";
                case DataGridPivotDesignLocalizationNames.Count: return "Count";
                case DataGridPivotDesignLocalizationNames.StDev: return "StDev";
                case DataGridPivotDesignLocalizationNames.StDevP: return "StDevP";
                case DataGridPivotDesignLocalizationNames.Var: return "Var";
                case DataGridPivotDesignLocalizationNames.VarP: return "VarP";
            }
            // Any name without a case, including a cast value outside the enum's declared members,
            // reaches this line, so callers receive null and must handle it.
            return null;
        }
    }
}
