/*
 * Declares anchor edges as separate bit values (1, 2, 4, 8), so edges combine with bitwise OR;
 * None is zero.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum AnchorStyles
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8
	}
}
