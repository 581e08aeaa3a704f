namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents a value changing event handler with ValueChangingEditorEventArgs type as arguments
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void ValueChangingEditorEventHandler(object sender, ValueChangingEditorEventArgs args);  
}
