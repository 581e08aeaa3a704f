/*
 * Declares two step directions with Increase as zero; these are plain values, not bit flags.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	public enum UpDownDirection
	{
		 Increase,Decrease
	}
}
