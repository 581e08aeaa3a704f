/*
 * Names ten predefined date-time patterns plus Custom; values count up from zero in declared
 * order, so RFC1123Pattern is 0 and Custom is 10.
 */
using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents date time patterns
	/// </summary>
	public enum DefaultDateTimePatterns
	{
		RFC1123Pattern,
		SortableDateTimePattern,
		UniversalSortableDateTimePattern,
		YearMonthPattern,
		ShortDatePattern,
		LongDatePattern,
		ShortTimePattern,
		LongTimePattern,
		FullDateTimePattern,
		MonthDayPattern,
		Custom
	}
}
