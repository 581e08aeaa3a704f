/*
 * Holds the full type names of the calendar and date-picker controls, matching the identifier
 * strings used in MyPlatformTypes.Extensions.
 */
namespace Extensions.Common.VisualStudio.Design
{
	public static class Constants
	{
		public const string STR_BELVEVIKCALENDAR = "RalleLio.Silverlight.Controls.Calendar";
		public const string STR_BELVEVIKDATETIMEPICKER = "RalleLio.Silverlight.Controls.DateTimePicker";
		public const string STR_BELVEVIKDATETIMETEXTBOX = "RalleLio.Silverlight.Controls.DatePickerTextBox";
		public const string STR_BELVEVIKCALENDARITEM = "RalleLio.Silverlight.Controls.CalendarItem";
		public const string STR_BELVEVIKCALENDARBUTTON = "RalleLio.Silverlight.Controls.CalendarButton";
		public const string STR_BELVEVIKCALENDARDAYBUTTON = "RalleLio.Silverlight.Controls.CalendarDayButton";
	}
}
