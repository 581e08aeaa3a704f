/*
 * Declares six icon placements, top, middle or bottom on the left or right; TopLeft is zero.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum ErrorProviderIconAlignment
	{
		TopLeft,
		TopRight,
		MiddleLeft,
		MiddleRight,
		BottomLeft,
		BottomRight
	}
}
