namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The text box of a <see cref="DateTimePicker"/>, where a date is typed.
    /// </summary>
    public class DatePickerTextBox : System.Windows.Controls.TextBox
    {
    }
}
