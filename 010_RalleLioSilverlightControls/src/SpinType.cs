using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents the spin behaviour of the date time editor
	/// </summary>
	public enum SpinType
	{
		/// <summary>
		/// None is zero, so an unset field of this type means no spinning.
		/// </summary>
		None, Digit,
ValueBeforeDigit, DigitWithWrap
	}
}
