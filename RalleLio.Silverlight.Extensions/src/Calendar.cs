using System;
using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a calendar that shows a month and lets the user select a day.
    /// </summary>
    [TemplatePart(Name = CalendarItemName, Type = typeof(CalendarItem))]
    [System.ComponentModel.Description("Represents a calendar that shows a month and lets the user select a day.")]
    public class Calendar : Control
    {
        #region Constants

        /// <summary>
        /// Defines name of "CalendarItem" part, which shows the month. This field is constant.
        /// </summary>
        private const string CalendarItemName = "CalendarItem";

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the DisplayDate dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(Calendar), new PropertyMetadata(DateTime.Today, OnDisplayDatePropertyChanged));

        /// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(Calendar), new PropertyMetadata(null, OnSelectedDatePropertyChanged));

        #endregion

        private CalendarItem calendarItem;

        /// <summary>
        /// Creates a new instance of the Calendar class.
        /// </summary>
        public Calendar()
        {
            DefaultStyleKey = typeof(Calendar);
        }

        #region Properties

        /// <summary>
        /// Gets or sets a date of the month that is shown.
        /// </summary>
        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected day, or null when no day is selected. The month of a new
        /// selected day is shown.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        #endregion

        /// <summary>
        /// Occurs when the selected date changes. RemovedItems holds the old date and AddedItems
        /// the new one.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectedDatesChanged;

        private static void OnDisplayDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Calendar)d).UpdateItem();
        }

        private static void OnSelectedDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Calendar calendar = (Calendar)d;
            if (e.NewValue != null)
            {
                calendar.DisplayDate = (DateTime)e.NewValue;
            }
            calendar.UpdateItem();
            if (calendar.SelectedDatesChanged != null)
            {
                object[] removed = e.OldValue == null ? new object[0] : new object[] { e.OldValue };
                object[] added = e.NewValue == null ? new object[0] : new object[] { e.NewValue };
                calendar.SelectedDatesChanged(calendar, new SelectionChangedEventArgs(removed, added));
            }
        }

        /// <summary>
        /// Hands the month part this calendar and shows the month.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Licensing.LICheck(this);
            base.OnApplyTemplate();
            calendarItem = GetTemplateChild(CalendarItemName) as CalendarItem;
            if (calendarItem != null)
            {
                calendarItem.Owner = this;
            }
            UpdateItem();
        }

        private void UpdateItem()
        {
            if (calendarItem != null)
            {
                calendarItem.Update();
            }
        }
    }
}
