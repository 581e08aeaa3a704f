/*
 * Gathers the type and property identifiers the designer uses to find the controls without
 * referencing their assemblies. Control is named by XAML namespace and name, and the extension
 * controls by full type name.
 */
using Microsoft.Windows.Design.Metadata;

namespace Extensions.Common.VisualStudio.Design
{
	public class MyPlatformTypes
	{
		#region MyRegion
		public class Control
		{
			/// <summary>
			/// The two property identifiers below are built on this type identifier, so they refer
			/// to properties declared on Control.
			/// </summary>
			public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");

			public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");

			public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
		}
		#endregion

		#region MyRegion
		/// <summary>
		/// Deriving from Control makes its TypeId and property identifiers reachable through
		/// Extensions as well.
		/// </summary>
		public class Extensions : MyPlatformTypes.Control
		{
			/// <summary>
			/// These use the single-string form, a full type name with no XAML namespace.
			/// </summary>
			public static readonly TypeIdentifier DateTimePickerTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.DateTimePicker");
			public static readonly TypeIdentifier DateTimePickerTextBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.DatePickerTextBox");
			public static readonly TypeIdentifier CalendarTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.Calendar");
			public static readonly TypeIdentifier CalendarButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.CalendarButton");
			public static readonly TypeIdentifier CalendarDayButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.CalendarDayButton");
			public static readonly TypeIdentifier CalendarItemTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.CalendarItem");

		}
		#endregion
	}
}
