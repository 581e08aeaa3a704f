using System.Windows;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the possible display modes for PivotDesigner instances
    /// </summary>
    public enum PivotDesignDisplayMode
    {
        /// <summary>
        /// Indicates that the FieldsSection and the AreasSection will be displayed stacked one below the another inside the ContentPanel
        /// </summary>
        FieldsAndAreasStacked,

        /// <summary>
        /// Indicates that the FieldsSection and the AreasSection  will be displayed vertically stacked in two columns inside the ContentPanel
        /// </summary>
        AreasSectionOnlyVertical,

        /// <summary>
        /// Indicates that the FieldsSection and the AreasSection  will be displayed stacked in one column inside the ContentPanel
        /// </summary>
        AreasSectionOnlyStacked
    }
}
