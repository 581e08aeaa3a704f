namespace RalleLio.Silverlight.Controls
{
    using System.Windows;

    /// <summary>
    /// Represents the <see cref="CellValueChangingEventArgs"/> class.
    /// </summary>
    public class CellValueChangingEventArgs : CellCancelEventArgs
    {
        /// <summary>
        /// The cell goes to CellCancelEventArgs. NewValue has a public setter, so a handler may
        /// replace it.
        /// </summary>
        public CellValueChangingEventArgs(GridCell cell, object newValue)
            : base(cell)
        {
            this.NewValue = newValue;
        }

        /// <summary>
        /// The new value will be set to the cell. 
        /// </summary>
        public object NewValue
        {
            get;
            set;
        }
    }
}
