using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The part of a <see cref="Calendar"/> that shows its month: a header with the previous and
    /// next buttons, the day names and six weeks of day buttons. Clicking the header shows the
    /// year's months, and a month button shows that month again.
    /// </summary>
    [TemplatePart(Name = PreviousButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = NextButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = HeaderButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = MonthViewName, Type = typeof(Grid))]
    [TemplatePart(Name = YearViewName, Type = typeof(Grid))]
    public class CalendarItem : Control
    {
        #region Constants

        private const string PreviousButtonName = "PreviousButton";
        private const string NextButtonName = "NextButton";
        private const string HeaderButtonName = "HeaderButton";
        private const string MonthViewName = "MonthView";
        private const string YearViewName = "YearView";

        #endregion

        private ButtonBase headerButton;
        private Grid monthView;
        private Grid yearView;
        private readonly CalendarDayButton[] dayButtons = new CalendarDayButton[42];
        private readonly CalendarButton[] monthButtons = new CalendarButton[12];
        private readonly TextBlock[] dayNames = new TextBlock[7];
        private bool isYearView;

        /// <summary>
        /// Creates a new instance of the CalendarItem class.
        /// </summary>
        public CalendarItem()
        {
            DefaultStyleKey = typeof(CalendarItem);
        }

        /// <summary>
        /// The calendar whose month this part shows.
        /// </summary>
        internal Calendar Owner { get; set; }

        /// <summary>
        /// Finds the parts and fills the month view with the day names and day buttons (seven
        /// rows: the names, then six weeks) and the year view with twelve month buttons (three
        /// rows of four).
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonBase previousButton = GetTemplateChild(PreviousButtonName) as ButtonBase;
            ButtonBase nextButton = GetTemplateChild(NextButtonName) as ButtonBase;
            headerButton = GetTemplateChild(HeaderButtonName) as ButtonBase;
            monthView = GetTemplateChild(MonthViewName) as Grid;
            yearView = GetTemplateChild(YearViewName) as Grid;
            if (previousButton != null)
            {
                previousButton.Click += delegate { Step(-1); };
            }
            if (nextButton != null)
            {
                nextButton.Click += delegate { Step(1); };
            }
            if (headerButton != null)
            {
                headerButton.Click += delegate { isYearView = true; Update(); };
            }
            if (monthView != null)
            {
                for (int i = 0; i < dayNames.Length; i++)
                {
                    dayNames[i] = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
                    Grid.SetColumn(dayNames[i], i);
                    monthView.Children.Add(dayNames[i]);
                }
                for (int i = 0; i < dayButtons.Length; i++)
                {
                    CalendarDayButton dayButton = new CalendarDayButton();
                    dayButton.Click += delegate { Owner.SelectedDate = dayButton.Date; };
                    Grid.SetRow(dayButton, i / 7 + 1);
                    Grid.SetColumn(dayButton, i % 7);
                    monthView.Children.Add(dayButton);
                    dayButtons[i] = dayButton;
                }
            }
            if (yearView != null)
            {
                for (int i = 0; i < monthButtons.Length; i++)
                {
                    CalendarButton monthButton = new CalendarButton();
                    monthButton.Click += delegate
                    {
                        isYearView = false;
                        Owner.DisplayDate = monthButton.Date;
                        Update();
                    };
                    Grid.SetRow(monthButton, i / 4);
                    Grid.SetColumn(monthButton, i % 4);
                    yearView.Children.Add(monthButton);
                    monthButtons[i] = monthButton;
                }
            }
            Update();
        }

        /// <summary>
        /// Shows the previous (-1) or next (1) month, or year in the year view.
        /// </summary>
        private void Step(int direction)
        {
            Owner.DisplayDate = isYearView ? Owner.DisplayDate.AddYears(direction) : Owner.DisplayDate.AddMonths(direction);
        }

        /// <summary>
        /// Shows the owner's display month, or its year's months in the year view, in the current
        /// culture. The month view starts on the culture's first day of the week.
        /// </summary>
        internal void Update()
        {
            if (Owner == null || headerButton == null || monthView == null || yearView == null)
            {
                return;
            }
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            DateTime display = Owner.DisplayDate;
            monthView.Visibility = isYearView ? Visibility.Collapsed : Visibility.Visible;
            yearView.Visibility = isYearView ? Visibility.Visible : Visibility.Collapsed;
            if (isYearView)
            {
                headerButton.Content = display.Year.ToString(CultureInfo.CurrentCulture);
                for (int i = 0; i < monthButtons.Length; i++)
                {
                    monthButtons[i].Date = new DateTime(display.Year, i + 1, 1);
                    monthButtons[i].Content = format.AbbreviatedMonthNames[i];
                }
                return;
            }
            headerButton.Content = display.ToString("Y", CultureInfo.CurrentCulture);
            int firstDay = (int)format.FirstDayOfWeek;
            for (int i = 0; i < dayNames.Length; i++)
            {
                dayNames[i].Text = format.ShortestDayNames[(firstDay + i) % 7];
            }
            DateTime first = new DateTime(display.Year, display.Month, 1);
            DateTime start = first.AddDays(-(((int)first.DayOfWeek - firstDay + 7) % 7));
            DateTime? selected = Owner.SelectedDate;
            for (int i = 0; i < dayButtons.Length; i++)
            {
                DateTime date = start.AddDays(i);
                CalendarDayButton dayButton = dayButtons[i];
                dayButton.Date = date;
                dayButton.Content = date.Day.ToString(CultureInfo.CurrentCulture);
                dayButton.GoToStates(selected.HasValue && selected.Value.Date == date ? "Selected" : "Unselected",
                    date.Month == display.Month ? "Active" : "Inactive", date == DateTime.Today ? "Today" : "RegularDay");
            }
        }
    }
}
