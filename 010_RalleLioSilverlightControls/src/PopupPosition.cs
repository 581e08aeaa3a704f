/*
 * Declares popup placement choices; Auto is zero, so a field left unset holds Auto.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum PopupPosition
	{
		Auto, Top, Bottom, Left, Right
	}
}
