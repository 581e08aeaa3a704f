using System.Windows;
namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents the possible types of resizing behaviour for the visualelement and it's child elements.
	/// </summary>
	public enum ResizeMode
	{
		/// <summary>
		/// NoResize is zero and therefore the default for unset fields.
		/// </summary>
		NoResize, CanResize, CanResizeWithGrip
	}
}
