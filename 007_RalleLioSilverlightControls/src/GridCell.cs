/*
 * Event argument types that hand a grid cell to handlers; the key variant also carries the
 * original keyboard event arguments.
 */
using System;
using System.Windows.Input;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents event args for cell events
    /// </summary>
    public class CellEventArgs : EventArgs
    {
        private GridCell cell;

        public GridCell Cell
        {
            get { return this.cell; }
        }
        /// <summary>
        /// Constructor for CellEventArgs class
        /// </summary>
        public CellEventArgs(GridCell cell)
        {
            this.cell = cell;
        }
    }

    /// <summary>
    /// Unlike CellEventArgs, it does not derive from EventArgs, and its KeyEventArgs can be set
    /// only by this class or a subclass.
    /// </summary>
    public class CellKeyEventArgs
    {
        private GridCell cell;
        public GridCell Cell
        {
            get { return cell; }
        }

        public KeyEventArgs KeyEventArgs { get; protected set; }

        public CellKeyEventArgs(GridCell cell, KeyEventArgs args)
        {
            this.cell = cell;
            this.KeyEventArgs = args;
        }
    }
}
