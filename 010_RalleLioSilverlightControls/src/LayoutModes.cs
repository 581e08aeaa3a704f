/*
 * Declares four layout arrangements; Vertical is zero and so the default value.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	public enum LayoutModes
	{
		Vertical, HorizontalWrap, VerticalWrap, Columns
	}
}
