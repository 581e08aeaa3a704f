namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents a value changed event handler with ValueChangedEditorEventArgs type as arguments
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void ValueChangedEditorEventHandler(object sender, ValueChangedEditorEventArgs args);  
}
