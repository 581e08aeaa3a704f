using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of a date and time. It shows the value in the current culture and takes
    /// a typed value on Enter or when it loses the focus.
    /// </summary>
    [Description("Represents an editor of a date and time.")]
    public class DateTimeEditor : UpDownBase
    {
        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(DateTimeEditor), new PropertyMetadata(DateTime.Today, OnValuePropertyChanged));

        /// <summary>
        /// Creates a new instance of the DateTimeEditor class.
        /// </summary>
        public DateTimeEditor()
        {
            this.ShowValue();
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [Category("Common Properties")]
        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeEditor)d).ShowValue();
        }

        private void ShowValue()
        {
            this.Text = this.Value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Takes the typed text as the value when it reads as a date, and shows the value again.
        /// </summary>
        internal override void CommitText()
        {
            DateTime value;
            if (DateTime.TryParse(this.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
            {
                this.Value = value;
            }
            this.ShowValue();
        }
    }
}
