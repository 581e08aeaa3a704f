using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of a number shown with group separators. The currency, percentage and
    /// fixed point editors are number editors of another EditorType.
    /// </summary>
    [Description("Represents an editor of a number.")]
    public class NumberEditor : DecimalEditor
    {
        /// <summary>
        /// How the value is shown.
        /// </summary>
        private EditorType editorType;

        /// <summary>
        /// Creates a new instance of the NumberEditor class.
        /// </summary>
        public NumberEditor() : this(EditorType.Number)
        {
        }

        /// <summary>
        /// Creates a number editor that shows its value as the editor type says.
        /// </summary>
        /// <param name="editorType">How the value is shown.</param>
        internal NumberEditor(EditorType editorType)
        {
            this.editorType = editorType;
            this.ShowValue();
        }

        /// <summary>
        /// Gets the format of the editor type: currency, number with group separators, percentage
        /// or fixed point.
        /// </summary>
        internal override string FormatSpecifier
        {
            get
            {
                switch (this.editorType)
                {
                    case EditorType.Currency:
                        return "C";
                    case EditorType.Percentage:
                        return "P";
                    case EditorType.FixedPoint:
                        return "F";
                    default:
                        return "N";
                }
            }
        }

        /// <summary>
        /// Gets 100 for a percentage, which shows a value of 0.5 as 50, and 1 otherwise.
        /// </summary>
        internal override decimal Scale
        {
            get { return this.editorType == EditorType.Percentage ? 100m : 1m; }
        }

        internal override string DecimalSeparator
        {
            get
            {
                switch (this.editorType)
                {
                    case EditorType.Currency:
                        return this.Culture.NumberFormat.CurrencyDecimalSeparator;
                    case EditorType.Percentage:
                        return this.Culture.NumberFormat.PercentDecimalSeparator;
                    default:
                        return base.DecimalSeparator;
                }
            }
        }
    }
}
