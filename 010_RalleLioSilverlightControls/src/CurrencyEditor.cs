using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of an amount of money, with the currency symbol of its culture.
    /// </summary>
    [Description("Represents an editor of an amount of money, with the currency symbol of its culture.")]
    public class CurrencyEditor : NumberEditor
    {
        /// <summary>
        /// Creates a new instance of the CurrencyEditor class.
        /// </summary>
        public CurrencyEditor() : base(EditorType.Currency)
        {
        }
    }
}
