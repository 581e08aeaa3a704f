/*
 * Declares four sides with Top as zero, an order that differs from Dock's.
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	public enum Position
	{
		Top, Bottom, Left, Right
	}
}
