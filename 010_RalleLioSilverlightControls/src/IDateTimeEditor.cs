/*
 * Declares a date-time part editor: read its text or numeric value, insert text, step up or down,
 * get its item.
 */
namespace RalleLio.Silverlight.Controls
{
   public interface IDateTimeEditor
   {
   	string  TextValue{get;}
   	bool  InsertString(string inserted);
   	long GetTextValue();
   	bool Up();
   	bool Down();
   	DateTimeEditorFormatItem GetDateTimeItem();
   }
}
