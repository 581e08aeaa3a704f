/*
 * Lists the keys for localizable text shown by the pivot designer. Members have no explicit
 * values, so each takes its position from zero, and inserting one renumbers all that follow.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the possible localizable names, for PivotDesigner instances
    /// </summary>
    public enum DataGridPivotDesignLocalizationNames
    {
        FieldsSectionAndAreasSectionStackad,
        AreasSectionOnlyVertical,
        AreasSectionOnlyStacked,

        FilterAreaName,
        DataAreaName,
        ColumnAreaName,
        RowAreaName,
        DragFieldsToAreasBelow,

        DeferLayoutUpdate,
        Update,
        DragFieldsBetweenAreas,

        MoveUp,
        MoveDown,
        MoveToRowArea,
        MoveToColumnArea,
        MoveToFilterArea,
        MoveToDataArea,
        RemoveField,
        SelectItems,

        /// <summary>
        /// Average through VarP reuse the names of PivotFieldFunction in a different order, so map
        /// between the two by name.
        /// </summary>
        Function,
        Average,
        Min,
        Max,
        Sum,
        Count,
        Product,
        StDev,
        StDevP,
        Var,
        VarP

    }
}
