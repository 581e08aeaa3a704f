/*
 * Declares four button display choices, numbered from zero; TextOnly is the default zero value.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
	public enum ButtonDisplayMode
	{
		TextOnly,ImageOnly,TextAndImage,None
	}
}
