/*
 * Declares five arrangements of text and image; ImageBeforeText is the zero default.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
	public enum TextImageRelation
	{
		ImageBeforeText, ImageAboveText,
		TextAboveImage, TextBeforeImage, Overlay
	}
}
