using System;
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents the visualelement can increase, decrease or both
	/// </summary>
	[Flags]
	public enum SpinDirections
	{
		/// <summary>
		/// Flags values: Increase|Decrease is 3, meaning both directions are allowed.
		/// </summary>
		None = 0, Increase = 1, Decrease = 2
	}
}
