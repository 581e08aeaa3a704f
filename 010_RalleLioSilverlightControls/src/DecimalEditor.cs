using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of a decimal number. It shows the value in its culture with
    /// DecimalPlaces decimals, takes a typed value on Enter or when it loses the focus, and spins
    /// the digit at the caret as SpinType says.
    /// </summary>
    [Description("Represents an editor of a decimal number.")]
    public class DecimalEditor : UpDownBase
    {
        #region Fields

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(DecimalEditor), new PropertyMetadata(0m, OnShownPropertyChanged));

        /// <summary>
        /// Identifies the DecimalPlaces dependency property.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(DecimalEditor), new PropertyMetadata(2, OnShownPropertyChanged));

        /// <summary>
        /// Identifies the CultureInfo dependency property.
        /// </summary>
        public static readonly DependencyProperty CultureInfoProperty = DependencyProperty.Register("CultureInfo", typeof(CultureInfo), typeof(DecimalEditor), new PropertyMetadata(null, OnShownPropertyChanged));

        /// <summary>
        /// Identifies the SpinType dependency property.
        /// </summary>
        public static readonly DependencyProperty SpinTypeProperty = DependencyProperty.Register("SpinType", typeof(SpinType), typeof(DecimalEditor), new PropertyMetadata(SpinType.None));

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the DecimalEditor class.
        /// </summary>
        public DecimalEditor()
        {
            this.ShowValue();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [Category("Common Properties")]
        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of decimals shown. A negative number shows none.
        /// </summary>
        [Category("Common Properties")]
        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the culture the value is shown and read in; the current culture when null.
        /// </summary>
        [Category("Common Properties")]
        public CultureInfo CultureInfo
        {
            get { return (CultureInfo)GetValue(CultureInfoProperty); }
            set { SetValue(CultureInfoProperty, value); }
        }

        /// <summary>
        /// Gets or sets how the Up and Down keys and buttons change the value.
        /// </summary>
        [Category("Behavior")]
        public SpinType SpinType
        {
            get { return (SpinType)GetValue(SpinTypeProperty); }
            set { SetValue(SpinTypeProperty, value); }
        }

        /// <summary>
        /// Gets the standard numeric format the value is shown in.
        /// </summary>
        internal virtual string FormatSpecifier
        {
            get { return "F"; }
        }

        /// <summary>
        /// Gets how many shown units make one unit of the value (100 for a percentage).
        /// </summary>
        internal virtual decimal Scale
        {
            get { return 1m; }
        }

        /// <summary>
        /// Gets the decimal separator of the shown text.
        /// </summary>
        internal virtual string DecimalSeparator
        {
            get { return this.Culture.NumberFormat.NumberDecimalSeparator; }
        }

        internal CultureInfo Culture
        {
            get { return this.CultureInfo ?? CultureInfo.CurrentCulture; }
        }

        #endregion Properties

        #region Methods

        private static void OnShownPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DecimalEditor)d).ShowValue();
        }

        /// <summary>
        /// Shows the value in the culture with DecimalPlaces decimals.
        /// </summary>
        internal void ShowValue()
        {
            this.Text = this.Value.ToString(this.FormatSpecifier + Math.Max(0, this.DecimalPlaces).ToString(CultureInfo.InvariantCulture), this.Culture);
        }

        /// <summary>
        /// Takes the typed text as the value when it reads as a number, and shows the value again.
        /// </summary>
        internal override void CommitText()
        {
            string text = this.Text.Replace(this.Culture.NumberFormat.PercentSymbol, string.Empty);
            decimal value;
            if (decimal.TryParse(text, NumberStyles.Any, this.Culture, out value))
            {
                this.Value = value / this.Scale;
            }
            this.ShowValue();
        }

        /// <summary>
        /// Spins the digit at the caret (the one after it, or else the one before it). Digit
        /// steps that digit and stops at 0 and 9; DigitWithWrap steps it round from 9 to 0 and
        /// back; ValueBeforeDigit adds or takes one unit of its place, carrying into the digits
        /// before it. None leaves the value as it is. The caret stays on the same place.
        /// </summary>
        protected override void OnSpin(UpDownEventArgs e)
        {
            base.OnSpin(e);
            if (this.SpinType == SpinType.None)
            {
                return;
            }
            int fromEnd = this.Text.Length - this.SelectionStart;
            this.CommitText();
            string text = this.Text;
            int caret = Math.Max(0, text.Length - fromEnd);
            int index = caret < text.Length && char.IsDigit(text[caret]) ? caret : (caret > 0 && char.IsDigit(text[caret - 1]) ? caret - 1 : -1);
            if (index < 0)
            {
                return;
            }
            int step = e.Direction == UpDownDirection.Increase ? 1 : -1;
            decimal place = PlaceOf(text, index, this.DecimalPlaces > 0 ? text.IndexOf(this.DecimalSeparator, StringComparison.Ordinal) : -1);
            decimal shown = this.Value * this.Scale;
            if (this.SpinType == SpinType.ValueBeforeDigit)
            {
                shown += step * place;
            }
            else
            {
                int digit = text[index] - '0';
                int newDigit = digit + step;
                if (newDigit < 0 || newDigit > 9)
                {
                    if (this.SpinType != SpinType.DigitWithWrap)
                    {
                        return;
                    }
                    newDigit = (newDigit + 10) % 10;
                }
                decimal change = (newDigit - digit) * place;
                shown += shown < 0 ? -change : change;
            }
            this.Value = shown / this.Scale;
            this.Select(Math.Max(0, this.Text.Length - fromEnd), 0);
        }

        /// <summary>
        /// Returns the place value of the digit at the index: 1 for the last digit before the
        /// decimal separator, 10 for the one before it, 0.1 for the first one after it.
        /// </summary>
        private static decimal PlaceOf(string text, int index, int separator)
        {
            if (separator < 0)
            {
                separator = text.Length;
                while (separator > 0 && !char.IsDigit(text[separator - 1]))
                {
                    separator--;
                }
            }
            decimal place = 1m;
            if (index < separator)
            {
                for (int i = index + 1; i < separator; i++)
                {
                    if (char.IsDigit(text[i]))
                    {
                        place *= 10m;
                    }
                }
            }
            else
            {
                for (int i = separator; i < index; i++)
                {
                    if (char.IsDigit(text[i]) || i == separator)
                    {
                        place /= 10m;
                    }
                }
            }
            return place;
        }

        #endregion Methods
    }
}
