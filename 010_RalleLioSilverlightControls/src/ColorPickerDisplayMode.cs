/*
 * Declares four color picker display formats; Default is the zero value.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum ColorPickerDisplayMode
	{
		 Default,RGB,ARGB,Html
	}
}
