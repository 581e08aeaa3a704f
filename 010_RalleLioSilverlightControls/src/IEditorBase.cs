using System;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// This is just a helper interface.
	/// </summary>
	public interface IEditorBase
	{
		/// <summary>
		/// Raised with the standard key arguments from System.Windows.Input.
		/// </summary>
		event EventHandler<KeyEventArgs> EditorKeyPressed;
	}
}
