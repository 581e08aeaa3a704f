using System;
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	[Flags]
	public enum WindowMode
	{
		/// <summary>
		/// No member is zero, so an unset value matches no named flag; all three together are 7.
		/// </summary>
		CanClose = 1, CanMinimize = 2, CanMaximize = 4, 
		/// <summary>
		/// All the system buttons; Modal marks a window that takes the input while it is open.
		/// </summary>
		System = CanClose | CanMinimize | CanMaximize, Modal = 8,
	}
}
