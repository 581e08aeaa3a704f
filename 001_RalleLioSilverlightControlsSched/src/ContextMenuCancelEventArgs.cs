using System.Windows.Controls;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a ContextMenuCancelEventArgs
    /// </summary>
    public class ContextMenuCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets or sets the context menu for the event
        /// </summary>
        public ContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="menu"></param>
        public ContextMenuCancelEventArgs(ContextMenu menu)
        {
            // Handlers can replace ContextMenu or set the inherited Cancel flag; acting on either
            // is left to the code that raises the event.
            this.ContextMenu = menu;
        } // ContextMenuCancelEventArgs(...)
    }
}
