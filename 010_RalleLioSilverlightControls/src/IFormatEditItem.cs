/*
 * Internal contract that builds an item editor for a DateTime and applies an integer offset to a
 * DateTime.
 */
using System;
namespace RalleLio.Silverlight.Controls
{
	internal interface IFormatEditItem
	{
		IDateTimeEditor SetItemEditor(DateTime editedDateTime);
		DateTime SetItem(int offset, DateTime editedDateTime);
	}
}
