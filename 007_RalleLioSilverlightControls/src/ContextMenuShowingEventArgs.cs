using System;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
	/*
	 * EventArgs for the event VGrid.ContextMenuShowing.
	 */
	public class ContextMenuShowingEventArgs : CancelEventArgs
	{
		/*
		 * The context menu that will be opened by the VGrid.
		 */
		private ContextMenu contextMenu;


		/*
		 * Constructor
		 */
		public ContextMenuShowingEventArgs(ContextMenu contextMenu)
		{
			// The menu is fixed at construction and has no setter, while handlers can still set
			// Cancel, which comes from CancelEventArgs.
			this.contextMenu = contextMenu;
		}


		/*
		 * Property that returns the context menu being opened by the VGrid.
		 */
		public ContextMenu ContextMenu
		{
			get { return contextMenu; }
		}
	}
}
