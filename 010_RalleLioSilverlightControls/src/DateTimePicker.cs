using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a date and time picker: a text box that shows the selected date in its format and
    /// culture, a button that drops down a <see cref="Calendar"/>, or up/down buttons in its place.
    /// </summary>
    [TemplatePart(Name = TextBoxName, Type = typeof(DatePickerTextBox))]
    [TemplatePart(Name = DropDownButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = UpButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = DownButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PopupName, Type = typeof(Popup))]
    [System.ComponentModel.Description("Represents a date and time picker.")]
    public class DateTimePicker : Control
    {
        #region Constants

        private const string TextBoxName = "TextBox";
        private const string DropDownButtonName = "Button";
        private const string UpButtonName = "UpButton";
        private const string DownButtonName = "DownButton";
        private const string PopupName = "Popup";

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DateTimePicker), new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// Identifies the FormatValue dependency property.
        /// </summary>
        public static readonly DependencyProperty FormatValueProperty = DependencyProperty.Register("FormatValue", typeof(string), typeof(DateTimePicker), new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// Identifies the Culture dependency property.
        /// </summary>
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register("Culture", typeof(CultureInfo), typeof(DateTimePicker), new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// Identifies the ShowUpDown dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowUpDownProperty = DependencyProperty.Register("ShowUpDown", typeof(bool), typeof(DateTimePicker), new PropertyMetadata(false, OnShowUpDownPropertyChanged));

        #endregion

        private DatePickerTextBox textBox;
        private ButtonBase dropDownButton;
        private ButtonBase upButton;
        private ButtonBase downButton;
        private Popup popup;
        private Calendar calendar;

        /// <summary>
        /// Creates a new instance of the DateTimePicker class.
        /// </summary>
        public DateTimePicker()
        {
            DefaultStyleKey = typeof(DateTimePicker);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the selected date and time, or null when none is chosen.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the format string of the shown date; the culture's short date when empty.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public string FormatValue
        {
            get { return (string)GetValue(FormatValueProperty); }
            set { SetValue(FormatValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the culture that shows and reads the date; the current culture when null.
        /// </summary>
        public CultureInfo Culture
        {
            get { return (CultureInfo)GetValue(CultureProperty); }
            set { SetValue(CultureProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether up/down buttons step the date in place of the drop-down calendar.
        /// </summary>
        public bool ShowUpDown
        {
            get { return (bool)GetValue(ShowUpDownProperty); }
            set { SetValue(ShowUpDownProperty, value); }
        }

        private CultureInfo CurrentCulture
        {
            get { return Culture ?? CultureInfo.CurrentCulture; }
        }

        private string Format
        {
            get { return string.IsNullOrEmpty(FormatValue) ? "d" : FormatValue; }
        }

        private string FormattedDate
        {
            get { return SelectedDate.HasValue ? SelectedDate.Value.ToString(Format, CurrentCulture) : ""; }
        }

        #endregion

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d).ShowText();
        }

        private static void OnShowUpDownPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d).ShowButtons();
        }

        /// <summary>
        /// Finds the parts, puts a new calendar into the popup and wires the buttons and the text box.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Licensing.LICheck(this);
            base.OnApplyTemplate();
            textBox = GetTemplateChild(TextBoxName) as DatePickerTextBox;
            dropDownButton = GetTemplateChild(DropDownButtonName) as ButtonBase;
            upButton = GetTemplateChild(UpButtonName) as ButtonBase;
            downButton = GetTemplateChild(DownButtonName) as ButtonBase;
            popup = GetTemplateChild(PopupName) as Popup;
            if (textBox != null)
            {
                textBox.KeyDown += textBox_KeyDown;
                textBox.LostFocus += delegate { CommitText(); };
            }
            if (dropDownButton != null && popup != null)
            {
                calendar = new Calendar();
                calendar.SelectedDatesChanged += calendar_SelectedDatesChanged;
                popup.Child = calendar;
                dropDownButton.Click += delegate { SetDropDownOpen(!popup.IsOpen); };
            }
            if (upButton != null)
            {
                upButton.Click += delegate { Step(1); };
            }
            if (downButton != null)
            {
                downButton.Click += delegate { Step(-1); };
            }
            ShowText();
            ShowButtons();
        }

        /// <summary>
        /// Focus given to the picker goes on to its text box.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (textBox != null && e.OriginalSource == this)
            {
                textBox.Focus();
            }
        }

        /// <summary>
        /// Opens the calendar on the selected date (today when none), below the picker, or closes it.
        /// </summary>
        private void SetDropDownOpen(bool open)
        {
            if (open)
            {
                calendar.SelectedDate = SelectedDate.HasValue ? SelectedDate.Value.Date : (DateTime?)null;
                calendar.DisplayDate = SelectedDate ?? DateTime.Today;
                popup.VerticalOffset = ActualHeight;
            }
            popup.IsOpen = open;
        }

        /// <summary>
        /// A day chosen in the open calendar becomes the selected date, keeping its time of day,
        /// and closes the calendar.
        /// </summary>
        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!popup.IsOpen || calendar.SelectedDate == null)
            {
                return;
            }
            TimeSpan time = SelectedDate.HasValue ? SelectedDate.Value.TimeOfDay : TimeSpan.Zero;
            SelectedDate = calendar.SelectedDate.Value.Date + time;
            SetDropDownOpen(false);
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        /// <summary>
        /// Takes the typed text as the selected date when it reads as a date in the culture, and
        /// shows the selected date again. Unchanged text leaves the date as it is, and a format
        /// without a date part keeps the selected day.
        /// </summary>
        private void CommitText()
        {
            DateTime value;
            if (textBox.Text == FormattedDate)
            {
                return;
            }
            if (DateTime.TryParse(textBox.Text, CurrentCulture, DateTimeStyles.None, out value))
            {
                if (SelectedDate.HasValue && Format.IndexOfAny(new[] { 'd', 'M', 'y' }) < 0)
                {
                    value = SelectedDate.Value.Date + value.TimeOfDay;
                }
                SelectedDate = value;
            }
            ShowText();
        }

        /// <summary>
        /// Steps the selected date (today when none) by an hour when the format shows hours, else
        /// by a day.
        /// </summary>
        private void Step(int direction)
        {
            TimeSpan step = Format.IndexOfAny(new[] { 'H', 'h' }) >= 0 ? TimeSpan.FromHours(direction) : TimeSpan.FromDays(direction);
            SelectedDate = (SelectedDate ?? DateTime.Today) + step;
        }

        private void ShowText()
        {
            if (textBox != null)
            {
                textBox.Text = FormattedDate;
            }
        }

        private void ShowButtons()
        {
            Visibility upDown = ShowUpDown ? Visibility.Visible : Visibility.Collapsed;
            if (dropDownButton != null)
            {
                dropDownButton.Visibility = ShowUpDown ? Visibility.Collapsed : Visibility.Visible;
            }
            if (upButton != null)
            {
                upButton.Visibility = upDown;
            }
            if (downButton != null)
            {
                downButton.Visibility = upDown;
            }
        }
    }
}
