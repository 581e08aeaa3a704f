using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Globalization;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Examples.Editors
{
    /// <summary>
    /// This example shows an example with multiple editors grouped into groupbox.
    /// </summary>
    [CategoryAttribute("RalleLio.Silverlight.Examples")]
    public partial class OfficeSilverEditors : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public OfficeSilverEditors()
        {
            InitializeComponent();

            // Add the cultures to the culture info combobox
            CultureInfoBox.Items.Add("en-US");
            CultureInfoBox.Items.Add("en-GB");
            CultureInfoBox.Items.Add("he-IL");
            CultureInfoBox.Items.Add("fr-FR");
            CultureInfoBox.Items.Add("de-DE");
            // Listen to the SelectionChanged event of the combobox for the culture info
            CultureInfoBox.SelectionChanged += new
                System.Windows.Controls.SelectionChangedEventHandler(CultureInfoBox_SelectionChanged); 
        }

        /// <summary>
        /// Fires when the value for the CultureInfo box is changed.
        /// Updates the culture informations of the editors.
        /// </summary>
        void CultureInfoBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The selected text must be a valid culture name; only the five names added in the
            // constructor are offered.
            CultureInfo cultureinfo = new CultureInfo(CultureInfoBox.SelectedItem.ToString());

            // Updating the culture info of each editors
            PercentageEditor.CultureInfo = cultureinfo; 
            CurrencyEditor.CultureInfo = cultureinfo; 
            NumberEditor.CultureInfo = cultureinfo; 
            FixedPointEditor.CultureInfo = cultureinfo;
        }


        /// <summary>
        /// Fires when text has been changed in the textbox.
        /// Updates the number of decimal places for the editors.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(NumberBox.Text))
            {
                return;
            }
            long intValue;
            // Input that is not a whole number clears the box, which raises TextChanged again and
            // stops at the empty check.
            if (long.TryParse(NumberBox.Text, out intValue))
            {
                // Accepts 10 or fewer places; negative numbers also pass this check and go on to
                // the editors.
                if (intValue < 11)
                {
                    // Changes the Decimal Places value of the desired spin control
                    this.NumberEditor.DecimalPlaces = (int)intValue;
                    this.CurrencyEditor.DecimalPlaces = (int)intValue;
                    this.PercentageEditor.DecimalPlaces = (int)intValue;
                    this.FixedPointEditor.DecimalPlaces = (int)intValue;
                }
                else
                {
                    NumberBox.Text = "";
                }
            }
            else
            {
                NumberBox.Text = "";
            }
        }


        /// <summary>
        /// Fires when one of the four radio buttons was checked.
        /// Sets up the spin type for the editors.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while the XAML is still loading, before None is assigned, so the
            // handler returns early then.
            if (None == null) return;
            if (this.None.IsChecked.Value)
            {
                this.NumberEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.None;
                this.CurrencyEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.None;
                this.PercentageEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.None;
                this.FixedPointEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.None;
                this.DecimalEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.None;
            }
            else if (this.Digit.IsChecked.Value)
            {
                this.NumberEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.Digit;
                this.CurrencyEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.Digit;
                this.PercentageEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.Digit;
                this.FixedPointEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.Digit;
                this.DecimalEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.Digit;
            }
            else if (this.DigitWithWrap.IsChecked.Value)
            {
                this.NumberEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.DigitWithWrap;
                this.CurrencyEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.DigitWithWrap;
                this.PercentageEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.DigitWithWrap;
                this.FixedPointEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.DigitWithWrap;
                this.DecimalEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.DigitWithWrap;
            }
            else if (this.ValueBeforeDigit.IsChecked.Value)
            {
                this.NumberEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.ValueBeforeDigit;
                this.CurrencyEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.ValueBeforeDigit;
                this.PercentageEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.ValueBeforeDigit;
                this.FixedPointEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.ValueBeforeDigit;
                this.DecimalEditor.SpinType = RalleLio.Silverlight.Controls.SpinType.ValueBeforeDigit;
            }
        }
    }
}
