namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents one item of a date time editor's format, as an item editor returns it.
    /// </summary>
    public class DateTimeEditorFormatItem
    {
    }
}
