/*
 * Declares four dock sides; Left is zero and so the default value.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum Dock
	{
	Left,Top,Right,Bottom
	}
}
