using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents the possible editor types for a Number editor.
	/// </summary>
	public enum EditorType
	{
		/// <summary>
		/// Currency is zero, so an unset editor type defaults to Currency.
		/// </summary>
		Currency, Number, Percentage, FixedPoint
	}
}
