using System.Windows;
using System.Windows.Controls;
namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents a date time item type
	/// </summary>
	public enum DateTimeItemType
	{
       /// <summary>
       /// Values are implicit and ordered from zero, so Year is 0 and ReadOnly is 10; reordering
       /// changes them.
       /// </summary>
       Year,Month, Day,Minute, Second, Millisecond, FORMAT_hh, FORMAT_HH, FORMAT_AMPM, Character, ReadOnly
	}
}
