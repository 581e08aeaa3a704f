namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines how cells can be selected
    /// </summary>
    internal enum CellSelectionType
    {
        /// <summary>
        /// Multiple cells can be selected
        /// </summary>
        MultipleCells,
        /// <summary>
        /// A single cell can be selected
        /// </summary>
        SingleCell,
        /// <summary>
        /// Cells can not be selected
        /// </summary>
        None,
    }
}
