using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the event arguments for cell mouse events
    /// </summary>
    public class CellMouseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CellMouseEventArgs"/> class
        /// </summary>
        /// <param name="cell">The cell</param>
        /// <param name="args">The args</param>
        public CellMouseEventArgs(GridCell cell, MouseEventArgs args)
        {
            // The cell is fixed at construction; Cell has no setter.
            this.cell = cell;
            // Only this class or a subclass can replace the wrapped mouse arguments afterwards.
            this.MouseEventArgs = args;
        }

        private GridCell cell;

        public GridCell Cell
        {
            get { return cell; }
        }

        public MouseEventArgs MouseEventArgs { get; protected set; }
    }

    /// <summary>
    /// Represents the event arguments for cell mouse button events
    /// </summary>
    public class CellMouseButtonEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CellMouseButtonEventArgs"/> class
        /// </summary>
        /// <param name="cell">The cell</param>
        /// <param name="args">The args</param>
        /// <param name="changedButton">The button</param>
        public CellMouseButtonEventArgs(GridCell cell, MouseButtonEventArgs args, MouseButton changedButton)
        {
            // The cell is fixed at construction; Cell has no setter.
            this.cell = cell;
            this.MouseButtonEventArgs = args;
            // The changed button is passed in separately from the mouse button arguments and
            // stored as given.
            this.ChangedButton = changedButton;
        }

        private GridCell cell;

        public GridCell Cell
        {
            get { return cell; }
        }

        public MouseButtonEventArgs MouseButtonEventArgs { get; protected set; }

        public MouseButton ChangedButton { get; protected set; }
    }



}
