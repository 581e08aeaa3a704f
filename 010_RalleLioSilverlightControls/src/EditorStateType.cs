/*
 * Declares three editor states; Insert is zero and so the default value.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	public enum EditorStateType
	{
		Insert,Delete,Selection
	}
}
