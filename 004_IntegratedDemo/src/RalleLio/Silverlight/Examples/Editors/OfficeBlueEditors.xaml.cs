/*
 * Drives a demo page of numeric editors from three inputs, each pushing one setting onto the
 * editors. The culture list sets CultureInfo on four editors. The decimal-places text box sets
 * DecimalPlaces on those same four. The spin-type radio buttons set SpinType on five, which adds
 * DecimalEditor. Only the culture handler is attached in this code; the other two handlers use the
 * standard TextChanged and RoutedEvent signatures.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Controls.Editors;

namespace RalleLio.Silverlight.Examples.Editors
{
    [Category("RalleLio.Silverlight.Examples")]
    public partial class OfficeBlueEditors : System.Windows.Controls.UserControl
    {
        public OfficeBlueEditors()
        {
            this.InitializeComponent();
            // Each entry is a culture name that the selection handler passes straight to the
            // CultureInfo constructor.
            this.CultureInfoBox.Items.Add("en-US");
            this.CultureInfoBox.Items.Add("en-GB");
            this.CultureInfoBox.Items.Add("he-IL");
            this.CultureInfoBox.Items.Add("fr-FR");
            this.CultureInfoBox.Items.Add("de-DE");
            this.CultureInfoBox.SelectionChanged += new SelectionChangedEventHandler(CultureInfoBox_SelectionChanged);
        }
        void CultureInfoBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // SelectedItem is one of the strings added above. For "fr-FR", one CultureInfo is
            // built and shared by the four editors below, and DecimalEditor keeps its own culture.
            CultureInfo c = new CultureInfo(CultureInfoBox.SelectedItem.ToString());
            PercentageEditor.CultureInfo = c;
            CurrencyEditor.CultureInfo = c;
            NumberEditor.CultureInfo = c;
            FixedPointEditor.CultureInfo = c;
        }

        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box below raises this event again, and this check ends that second
            // call. An empty box also leaves the editors' decimal places as they are.
            if (string.IsNullOrEmpty(this.NumberBox.Text))
                return;
            long n;
            // Text that is not a whole number, such as "abc" or "2.5", fails TryParse and clears
            // the box.
            if (long.TryParse(this.NumberBox.Text, out n))
            {
                // Only values under 11 are applied. For example, "4" gives four decimal places to
                // each of the four editors, while "12" clears the box. Parsing as long first means
                // the int cast only sees values that pass this check.
                if (n < 11)
                {
                    this.NumberEditor.DecimalPlaces = (int)n;
                    this.CurrencyEditor.DecimalPlaces = (int)n;
                    this.PercentageEditor.DecimalPlaces = (int)n;
                    this.FixedPointEditor.DecimalPlaces = (int)n;
                }
                else
                    this.NumberBox.Text = "";
            }
            else
                this.NumberBox.Text = "";

        }

        void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Returns early while the None field is still unassigned.
            if (this.None == null)
                return;
            // The buttons are tested in the order None, Digit, DigitWithWrap, ValueBeforeDigit.
            // The first checked one sets the same SpinType on all five editors, and if none is
            // checked nothing changes.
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
