/*
 * Edits an appointment's recurrence in a modal dialog. InitializeDialog stores the scheduler,
 * appointment and view, localizes and styles the controls, then maps an existing
 * RecurrencePattern, or the lack of one, onto the time pickers, the range radios and one of four
 * frequency panels. On OK, ValidatePattern builds a trial pattern through CreatePattern. It
 * rejects input where the end precedes the start, or where one occurrence would still be running
 * when the next accepted one starts. Only a valid pattern sets DialogResult to true.
 * SaveSettingsToAppointment then writes the picker times and a newly built day, week, month or
 * year pattern to an appointment, while the frequency radios swap which pattern panel is visible.
 */
namespace RalleLio.Silverlight.Controls.Scheduler
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Linq;
    using RalleLio.Utilities;
    using System.ComponentModel;

    /// <summary>
    /// Represents the dialog for recurrence.
    /// </summary>
    public partial class RecurrenceDialog : ChildWindow, ISchedulerDialog, ISchedulerElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by InitializeDialog. ValidatePattern builds its trial pattern from this
        /// appointment and falls back to its times, so it has to be set before OK is clicked.
        /// </summary>
        private IAppointment editAppointment;
        /// <summary>
        /// Set by InitializeDialog and read for culture, captions, styles and the validation popup;
        /// InitializeLocalizationStrings dereferences it with no null check.
        /// </summary>
        private Scheduler scheduler;
        /// <summary>
        /// Stored by InitializeDialog or the View setter and handed back to callers through View.
        /// </summary>
        private View view;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public RecurrenceDialog()
        {
            // Creates the named controls from markup; every other member reaches into them, so
            // this has to run first.
            InitializeComponent();
        }

        /// <summary>
        /// Gets the edited appointment.
        /// </summary>
        public IAppointment EditAppointment
        {
            get
            {
                // Null until InitializeDialog has run.
                return this.editAppointment;
            }
        }

        /// <summary>
        /// Gets the Scheduler.
        /// </summary>
        public Scheduler Scheduler
        {
            get
            {
                return this.scheduler;
            }
        }

        /// <summary>
        /// Gets or sets the View which show the detail.
        /// </summary>
        public View View
        {
            get
            {
                return this.view;
            }
            set
            {
                this.view = value;
            }
        }

        /// <summary>
        /// Backing delegate for PropertyChanged; the event's add and remove accessors combine
        /// handlers into it and remove them from it.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedHandler;

        /// <summary>
        /// Raised when property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedHandler = (PropertyChangedEventHandler)Delegate.Combine(PropertyChangedHandler, value); }
            remove { PropertyChangedHandler = (PropertyChangedEventHandler)Delegate.Remove(PropertyChangedHandler, value); }
        }

        /// <summary>
        /// Raises PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when no handler is attached, since invoking a null delegate would
            // throw.
            if (PropertyChangedHandler != null)
            {
                PropertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Initialize the appointment settings.
        /// </summary>
        /// <param name="appointment"></param>
        public void InitializeAppointmentSettings(IAppointment appointment)
        {
            // Clears any OK or Cancel result already on the window, so it can be shown again with
            // no outcome recorded; a null result is left alone.
            if (this.DialogResult != null)
            {
                this.DialogResult = null;
            }
        }

        /// <summary>
        /// Save settings from dialog to the current appointment.
        /// </summary>
        /// <param name="appointment"></param>
        public void SaveSettingsToAppointment(IAppointment appointment)
        {
            // An empty picker leaves the appointment's From unchanged. For an all-day appointment
            // only the date part is kept and any picked time is dropped.
            if (this.FromDateTimePicker.SelectedDate != null)
            {
                if (appointment.IsAllDay)
                {
                    appointment.From = this.FromDateTimePicker.SelectedDate.Value.Date;
                }
                else
                {
                    appointment.From = this.FromDateTimePicker.SelectedDate.Value;
                }
            }

            // Same rule as From: an empty picker keeps To, and an all-day appointment stores the
            // date at midnight.
            if (this.ToDateTimePicker.SelectedDate != null)
            {
                if (appointment.IsAllDay)
                {
                    appointment.To = this.ToDateTimePicker.SelectedDate.Value.Date;
                }
                else
                {
                    appointment.To = this.ToDateTimePicker.SelectedDate.Value;
                }
            }

            // Runs after From and To are written, so CreatePattern copies the new start and end
            // times of day onto the pattern's range dates.
            RecurrencePattern pattern = this.CreatePattern(appointment);
            // Replaces whatever pattern the appointment had, with null when no frequency button is
            // checked.
            appointment.RecurrencePattern = pattern;
        }

        /// <summary>
        /// Creates a new recurrence pattern.
        /// </summary>
        /// <param name="appointment">Thw recurrence appointment.</param>
        /// <returns>Returns the created pattern.</returns>
        protected virtual RecurrencePattern CreatePattern(IAppointment appointment)
        {
            // Besides this null case, the method also returns null when none of the four frequency
            // buttons is checked.
            if (appointment == null)
            {
                return null;
            }
            RecurrencePattern pattern = null;

            // The range start takes its date from the range picker, or from the appointment's
            // start date when that picker is empty. The next line then adds the appointment's
            // start time. Example: picker on day D and appointment From at 09:30:15 give D
            // 09:30:15; milliseconds are dropped.
            DateTime dateFrom = (this.RecurrenceRangeDateTimePicker.SelectedDate != null ? this.RecurrenceRangeDateTimePicker.SelectedDate.Value.Date : appointment.From.Date);
            dateFrom = new DateTime(dateFrom.Year, dateFrom.Month, dateFrom.Day, appointment.From.Hour, appointment.From.Minute, appointment.From.Second);

            // The range end is built the same way from the range-end picker and the appointment's
            // To time, then usually replaced by DateTime.MaxValue below.
            DateTime dateTo = this.RecurrenceRangeToDateTimePicker.SelectedDate != null ? this.RecurrenceRangeToDateTimePicker.SelectedDate.Value.Date : appointment.To.Date;
            dateTo = new DateTime(dateTo.Year, dateTo.Month, dateTo.Day, appointment.To.Hour, appointment.To.Minute, appointment.To.Second);

            // For all-day appointments both ends lose their time.
            if (appointment.IsAllDay)
            {
                dateFrom = dateFrom.Date;
                dateTo = dateTo.Date;
            }

            // This runs after the all-day branch, so "no end date" and "end after" always store
            // exactly DateTime.MaxValue. A range end date survives only when the To radio is
            // checked.
            if (this.ToButton.IsChecked == null || this.ToButton.IsChecked.Value == false)
            {
                dateTo = DateTime.MaxValue;
            }

            // Only the first checked button among Daily, Weekly, Monthly and Yearly is used, in
            // that order. In every branch, Limit is int.MaxValue unless EndAfter is checked; then
            // the occurrences editor value is cast to int, which truncates any fraction.
            if (this.DailyButton.IsChecked != null && this.DailyButton.IsChecked.Value == true)
            {
                // A null or unchecked every-weekday radio gives IsEveryWeekDay false.
                pattern = new DayRecurrencePattern()
                {
                    From = dateFrom,
                    To = dateTo,
                    Limit = this.EndAfterButton.IsChecked == null || this.EndAfterButton.IsChecked.Value == false ? int.MaxValue : (int)this.EndAfterEditor.Value,
                    IsEveryWeekDay = this.DayControl.EveryWeekDayButton.IsChecked == null || this.DayControl.EveryWeekDayButton.IsChecked.Value == false ? false : true,
                };
                // RepeatIndex is written only for the every-N-days choice; with every weekday the
                // pattern keeps its own default.
                if (!((DayRecurrencePattern)pattern).IsEveryWeekDay)
                    ((DayRecurrencePattern)pattern).RepeatIndex = (int)this.DayControl.DayEditor.Value;
            }
            else if (this.WeeklyButton.IsChecked != null && this.WeeklyButton.IsChecked.Value == true)
            {
                // WeekDays comes from WeekControl.GetWeekDays, the reverse of the flag checks
                // InitializeDialog makes when loading a week pattern.
                pattern = new WeekRecurrencePattern()
                {
                    From = dateFrom,
                    To = dateTo,
                    RepeatIndex = (int)this.WeekControl.WeekEditor.Value,
                    Limit = this.EndAfterButton.IsChecked == null || this.EndAfterButton.IsChecked.Value == false ? int.MaxValue : (int)this.EndAfterEditor.Value,
                    WeekDays = this.WeekControl.GetWeekDays()
                };
            }
            else if (this.MonthlyButton.IsChecked != null && this.MonthlyButton.IsChecked.Value == true)
            {
                // RepeatIndex takes the month interval from MonthEditor, and DayNumber takes the
                // day of the month from DayEditor.
                pattern = new MonthRecurrencePattern()
                {
                    From = dateFrom,
                    To = dateTo,
                    RepeatIndex = (int)this.MonthControl.MonthEditor.Value,
                    Limit = this.EndAfterButton.IsChecked == null || this.EndAfterButton.IsChecked.Value == false ? int.MaxValue : (int)this.EndAfterEditor.Value,
                    DayNumber = (int)this.MonthControl.DayEditor.Value
                };

            }
            else if (this.YearlyButton.IsChecked != null && this.YearlyButton.IsChecked.Value == true)
            {
                // Month and day are set after construction from the year picker; the year shown in
                // that picker is not used.
                pattern = new YearRecurrencePattern()
                {
                    From = dateFrom,
                    To = dateTo,
                    RepeatIndex = (int)this.YearControl.YearEditor.Value,
                    Limit = (this.EndAfterButton.IsChecked == null || this.EndAfterButton.IsChecked.Value == false) ? int.MaxValue : (int)this.EndAfterEditor.Value

                };

                // An empty year picker is filled with today's date. Calling this method can
                // therefore change what the dialog shows, and the pattern then recurs on today's
                // month and day.
                if (this.YearControl.YearDateTimePicker.SelectedDate == null)
                {
                    this.YearControl.YearDateTimePicker.SelectedDate = DateTime.Now.Date;
                }
                ((YearRecurrencePattern)pattern).MonthNumber = this.YearControl.YearDateTimePicker.SelectedDate.Value.Month;
                ((YearRecurrencePattern)pattern).DayNumber = this.YearControl.YearDateTimePicker.SelectedDate.Value.Day;
            }
            // Null when no frequency button was checked.
            return pattern;
        }

        /// <summary>
        /// Initialize the dialog.
        /// </summary>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="appointment">The appointment.</param>
        /// <param name="view">The view for appointment.</param>
        public void InitializeDialog(Scheduler scheduler, IAppointment appointment, View view)
        {
            // Fields are stored first so that the localization, style and validation code can read
            // Scheduler and EditAppointment.
            this.scheduler = scheduler;
            this.editAppointment = appointment;
            this.view = view;

            // Runs before the appointment null check, so the scheduler is needed even when no
            // appointment is given; its Localization supplies every caption.
            this.InitializeLocalizationStrings();

            // With no appointment the dialog keeps its localized captions but gets no styles,
            // dates or pattern settings.
            if (appointment == null)
            {
                return;
            }

            SetStyle();

            // The pickers first get the full start and end. Culture is applied to all four pickers
            // so they format and read dates by the scheduler's culture.
            this.FromDateTimePicker.SelectedDate = appointment.From;
            this.ToDateTimePicker.SelectedDate = appointment.To;
            this.FromDateTimePicker.Culture = this.Scheduler.Culture;
            this.ToDateTimePicker.Culture = this.Scheduler.Culture;
            this.RecurrenceRangeDateTimePicker.Culture = this.Scheduler.Culture;
            this.RecurrenceRangeToDateTimePicker.Culture = this.Scheduler.Culture;

            // For all-day appointments this replaces the From and To values set above with dates only.
            InitializeDefaultDateTimePickerValues(appointment);

            // A stored pattern drives the range pickers, the end radio and the frequency panel.
            // With no pattern, the range starts at the appointment and ends at DateTime.MaxValue.
            if (appointment.RecurrencePattern != null)
            {
                this.RecurrenceRangeDateTimePicker.SelectedDate = appointment.RecurrencePattern.From;
                this.RecurrenceRangeToDateTimePicker.SelectedDate = appointment.RecurrencePattern.To;

                // An end more than a day before DateTime.MaxValue counts as a real end date, which
                // matches CreatePattern storing exactly MaxValue when the To radio is off.
                // Otherwise a Limit other than 1000 or int.MaxValue selects EndAfter. If neither
                // holds, no end radio is changed here.
                if (appointment.RecurrencePattern.To < DateTime.MaxValue.AddDays(-1))
                {
                    this.ToButton.IsChecked = true;
                }
                else if (appointment.RecurrencePattern.Limit != 1000 && appointment.RecurrencePattern.Limit != int.MaxValue)
                {
                    this.EndAfterButton.IsChecked = true;
                }

                switch (appointment.RecurrencePattern.Pattern)
                {
                    case RecurrenceMode.Day:
                        this.DailyButton.IsChecked = true;
                        // This cast relies on Pattern reporting Day only for a
                        // DayRecurrencePattern; the month, week and year casts below rely on the
                        // same thing.
                        if (((DayRecurrencePattern)appointment.RecurrencePattern).IsEveryWeekDay)
                        {
                            this.DayControl.EveryWeekDayButton.IsChecked = true;
                        }
                        // RepeatIndex is loaded into the editor even for every-weekday patterns,
                        // so switching back to every N days shows the stored interval.
                        this.DayControl.DayEditor.Value = appointment.RecurrencePattern.RepeatIndex;
                        break;

                    case RecurrenceMode.Month:
                        this.MonthlyButton.IsChecked = true;
                        this.MonthControl.DayEditor.Value = ((MonthRecurrencePattern)appointment.RecurrencePattern).DayNumber;
                        this.MonthControl.MonthEditor.Value = appointment.RecurrencePattern.RepeatIndex;
                        break;

                    case RecurrenceMode.Week:
                        this.WeeklyButton.IsChecked = true;
                        this.WeekControl.WeekEditor.Value = appointment.RecurrencePattern.RepeatIndex;
                        // Each weekday checkbox mirrors one bit of the WeekDays flags; for
                        // example, a value holding Monday and Friday checks just those two boxes
                        // and clears the other five.
                        WeekDays weekDays = ((WeekRecurrencePattern)appointment.RecurrencePattern).WeekDays;
                        this.WeekControl.MondayCheckbox.IsChecked = (weekDays & WeekDays.Monday) == WeekDays.Monday;
                        this.WeekControl.TuesdayCheckBox.IsChecked = (weekDays & WeekDays.Tuesday) == WeekDays.Tuesday;
                        this.WeekControl.WednesdayCheckbox.IsChecked = (weekDays & WeekDays.Wednesday) == WeekDays.Wednesday;
                        this.WeekControl.ThursdayCheckBox.IsChecked = (weekDays & WeekDays.Thursday) == WeekDays.Thursday;
                        this.WeekControl.FridayCheckBox.IsChecked = (weekDays & WeekDays.Friday) == WeekDays.Friday;
                        this.WeekControl.SaturdayCheckBox.IsChecked = (weekDays & WeekDays.Saturday) == WeekDays.Saturday;
                        this.WeekControl.SundayCheckbox.IsChecked = (weekDays & WeekDays.Sunday) == WeekDays.Sunday;
                        break;

                    case RecurrenceMode.Year:
                        this.YearlyButton.IsChecked = true;
                        this.YearControl.YearEditor.Value = appointment.RecurrencePattern.RepeatIndex;

                        // The year picker needs a valid date, so the current year is used. For
                        // February 29 the loop steps forward to the next leap year, at most three
                        // steps, so the DateTime constructor does not throw. CreatePattern reads
                        // back only the month and day.
                        int year = DateTime.Now.Year;
                        if (((YearRecurrencePattern)appointment.RecurrencePattern).MonthNumber == 2 && ((YearRecurrencePattern)appointment.RecurrencePattern).DayNumber == 29)
                        {
                            while (!DateTime.IsLeapYear(year))
                            {
                                year++;
                            }
                        }
                        DateTime date = new DateTime(year, ((YearRecurrencePattern)appointment.RecurrencePattern).MonthNumber, ((YearRecurrencePattern)appointment.RecurrencePattern).DayNumber);
                        this.YearControl.YearDateTimePicker.SelectedDate = date;
                        break;
                }
            }
            else
            {
                // This path checks no end radio, and CreatePattern stores MaxValue as the end
                // unless the To radio is checked.
                this.RecurrenceRangeDateTimePicker.SelectedDate = appointment.From;
                this.RecurrenceRangeToDateTimePicker.SelectedDate = DateTime.MaxValue;
            }
            // Shows the pattern panel for the checked frequency button, testing in the same order
            // as CreatePattern.
            if (this.DailyButton.IsChecked.Value)
            {
                CheckDayButton();
            }
            else if (this.WeeklyButton.IsChecked.Value)
            {
                CheckWeekButton();
            }
            else if (this.MonthlyButton.IsChecked.Value)
            {
                CheckMonthButton();
            }
            else if (this.YearlyButton.IsChecked.Value)
            {
                CheckYearButton();
            }
        }

        /// <summary>
        /// Sets the style of controls.
        /// </summary>
        protected virtual void SetStyle()
        {
            // Without a scheduler no style is changed.
            if (this.Scheduler == null)
            {
                return;
            }

            // The title background is replaced only when the scheduler supplies one; every other
            // style below is assigned as it is, null included.
            if (this.Scheduler.DialogTitleBackground != null)
            {
                this.TitleBackground = this.Scheduler.DialogTitleBackground;
            }

            // The window's own style comes first, then each child control gets the scheduler style
            // for its kind.
            this.Style = this.Scheduler.DialogStyle;
            this.FromDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            this.ToDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            this.RecurrenceRangeDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            this.RecurrenceRangeToDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            this.DailyButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.WeeklyButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.MonthlyButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.YearlyButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.NoEndDateButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.EndAfterButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.ToButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.OKButton.Style = this.Scheduler.DialogButtonStyle;
            this.CancelButton.Style = this.Scheduler.DialogButtonStyle;
            this.WeekControl.WeekEditor.Style = this.Scheduler.DialogSpinEditorStyle;
            this.WeekControl.MondayCheckbox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.WeekControl.TuesdayCheckBox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.WeekControl.WednesdayCheckbox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.WeekControl.ThursdayCheckBox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.WeekControl.FridayCheckBox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.WeekControl.SaturdayCheckBox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.WeekControl.SundayCheckbox.Style = this.Scheduler.DialogCheckBoxStyle;
            this.DayControl.EveryDayButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.DayControl.EveryWeekDayButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.DayControl.DayEditor.Style = this.Scheduler.DialogSpinEditorStyle;
            this.YearControl.YearEditor.Style = this.Scheduler.DialogSpinEditorStyle;
            this.YearControl.YearDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            this.MonthControl.DayEditor.Style = this.Scheduler.DialogSpinEditorStyle;
            this.MonthControl.MonthEditor.Style = this.Scheduler.DialogSpinEditorStyle;
        }

        /// <summary>
        /// All-day appointments show dates only, and the To picker shows the day before the stored
        /// end. Example: day 1 00:00 to day 4 00:00 lasts 3 days, so To shows day 3. A duration of
        /// one day or less shows the From date. ValidatePattern adds the day back before it
        /// compares.
        /// </summary>
        private void InitializeDefaultDateTimePickerValues(IAppointment appointment)
        {
            if (appointment.IsAllDay)
            {
                this.FromDateTimePicker.SelectedDate = appointment.From.Date;

                if (appointment.Duration.TotalDays > 1)
                {
                    this.ToDateTimePicker.SelectedDate = appointment.To.Date.AddDays(-1); ;
                }
                else
                {
                    this.ToDateTimePicker.SelectedDate = appointment.From.Date;
                }
                this.FromDateTimePicker.FormatValue = this.Scheduler.Culture.DateTimeFormat.ShortDatePattern;
                this.ToDateTimePicker.FormatValue = this.Scheduler.Culture.DateTimeFormat.ShortDatePattern;
            }
            else
            {
                // Timed appointments show the culture's short date plus a 24-hour hour and minute.
                this.FromDateTimePicker.FormatValue = this.Scheduler.Culture.DateTimeFormat.ShortDatePattern + " HH:mm";
                this.ToDateTimePicker.FormatValue = this.Scheduler.Culture.DateTimeFormat.ShortDatePattern + " HH:mm";
            }
        }

        /// <summary>
        /// Initialize the localization strings used in this dialog.
        /// </summary>
        protected virtual void InitializeLocalizationStrings()
        {
            // Title
            this.Title = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogTitleName);
            // Time Panel
            this.AppointmentTimeLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogAppointmentTimeName);
            this.ToLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogToName);
            this.FromLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogFromName);
            // Recurrence Range Panel
            this.RecurrenceRangeLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogRecurrenceRangeName);
            // Reuses the From caption of the appointment time panel.
            this.RecurrenceRangeFromLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogFromName);
            this.EndAfterButton.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogEndAfterName));
            this.NoEndDateButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogNoEndDateName);
            this.OccurencesLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogOccurencesName);
            // Reuses the To caption with a colon appended.
            this.ToButton.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogToName) + ":");
            // Buttons
            this.OKButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogOkButtonName);
            this.CancelButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogCancelButtonName);
            // Recurrence Panel
            this.RecurrencePatternLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogReccurencePatternName);
            // Reads the field rather than the Scheduler property; both give the same instance.
            this.DailyButton.Content = scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogDailyName);
            this.WeeklyButton.Content = scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeeklyName);
            this.MonthlyButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogMonthlyName);
            this.YearlyButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogYearlyName);

            // Day pattern control
            this.DayControl.EveryDayButton.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogDayPatternEveryLabelName));
            this.DayControl.EveryWeekDayButton.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogDayPatternEveryWeekDayLabelName));
            this.DayControl.DayLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogDayPatternDayLabelName));
            // Week pattern control
            this.WeekControl.WeekLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternWeeksLabelName));
            this.WeekControl.WednesdayCheckbox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternWednesDayName));
            this.WeekControl.MondayCheckbox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternMondayName));
            this.WeekControl.TuesdayCheckBox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternTuesdayName));
            this.WeekControl.ThursdayCheckBox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternThursdayName));
            this.WeekControl.FridayCheckBox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternFridayName));
            this.WeekControl.SaturdayCheckBox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternSaturdayName));
            this.WeekControl.SundayCheckbox.Content = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternSundayName));
            this.WeekControl.RecurEveryLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogWeekPatternRecurEveryLabelName));
            // Month pattern control
            this.MonthControl.DayLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogMonthPatternDayName));
            this.MonthControl.OfEveryLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogMonthPatternEveryLabelName));
            this.MonthControl.MonthLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogMonthPatternMonthLabelName));
            // Year pattern control
            this.YearControl.RecurEveryLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogYearPatternRecurEveryLabelName));
            this.YearControl.YearLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogYearPatternYearLabelName));
            this.YearControl.WhenLabel.Text = (this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogYearPatternWhenLabelName));
        }

        /// <summary>
        /// Returns the Window.
        /// </summary>
        public ChildWindow Window
        {
            get
            {
                // The dialog is itself the window, so callers get this instance.
                return this;
            }
        }

        private bool ValidatePattern()
        {
            // Builds a trial pattern from the current dialog state without assigning it to the
            // appointment, though an empty year picker gets filled as a side effect.
            RecurrencePattern newPattern = CreatePattern(this.EditAppointment);

            // Start and end come from the pickers, falling back to the appointment's stored times
            // when a picker is empty.
            DateTime startDate = this.FromDateTimePicker.SelectedDate != null ? this.FromDateTimePicker.SelectedDate.Value : this.EditAppointment.From;
            DateTime endDate = this.ToDateTimePicker.SelectedDate != null ? this.ToDateTimePicker.SelectedDate.Value : this.EditAppointment.To;
            if (this.EditAppointment.IsAllDay)
            {
                // An all-day To picker shows the last covered day, so one day is added to measure
                // the full length. Example: pickers on day 1 and day 3 give a 3-day duration.
                endDate = endDate.AddDays(1);
            }

            // Index 0 gives the pattern's first start, and index 1 gives the first candidate for
            // the next one.
            DateTime originalOccurenceStart = newPattern.GetNewOccurenceDate(0, this.Scheduler.Culture.DateTimeFormat);
            DateTime newOccurenceStart = newPattern.GetNewOccurenceDate(1, this.Scheduler.Culture.DateTimeFormat);
            // Asks for later indices, at most 30 attempts, stopping at the first start the pattern
            // accepts; if none is accepted, the last candidate is used anyway.
            for (int i = 0; i < 30; i++)
            {
                bool canCreateOccurence = newPattern.CanCreateNewOccurence(newOccurenceStart, this.Scheduler.Culture.DateTimeFormat);
                if (canCreateOccurence)
                {
                    break;
                }

                newOccurenceStart = newPattern.GetNewOccurenceDate(1 + i, this.Scheduler.Culture.DateTimeFormat);
            }
            // Negative when the end precedes the start, which the check below also rejects on its
            // own.
            TimeSpan apptDuration = endDate - startDate;

            // Positive when the first occurrence would still be running at the next start.
            // Example: occurrence 0 starts at 09:00 and the accepted next start is 24 hours later.
            // A 25-hour appointment gives +1 hour and is rejected, while a 24-hour one gives zero
            // and passes.
            TimeSpan diff = originalOccurenceStart.Add(apptDuration) - newOccurenceStart;

            if (diff.TotalMilliseconds > 0 || endDate < startDate)
            {
                // Builds a small fixed-size modal message window in code, with a localized title
                // and text.
                ChildWindow window = new ChildWindow();
                window.Title = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogValidationWindowTitleName);
                TextBlock content = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                window.Width = 250;
                window.Height = 130;
                content.Margin = new Thickness(5);
                content.HorizontalAlignment = HorizontalAlignment.Center;
                content.VerticalAlignment = VerticalAlignment.Center;
                window.ResizeMode = ResizeMode.NoResize;
                content.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.RecurrenceDialogValidationWindowMessage);
                window.Content = content;
                window.WindowMode = WindowMode.Modal;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The scheduler's opening hook may cancel the popup; the pattern is reported
                // invalid either way.
                SchedulerWindowEventArgs args = new SchedulerWindowEventArgs(window);
                this.Scheduler.OnSchedulerWindowOpening(args);
                if (args.Cancel)
                {
                    return false;
                }
                window.ShowDialog();
                return false;
            }
            return true;
        }


        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set only for a valid pattern; otherwise it keeps its current value.
            bool valid = this.ValidatePattern();
            if (valid)
            {
                this.DialogResult = true;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel records a false result without validating anything.
            this.DialogResult = false;
        }

        /// <summary>
        /// Guards the Checked handlers so they do nothing while any of the four pattern panels is
        /// still null, which would otherwise throw when a visibility is set.
        /// </summary>
        private bool ValidateControls()
        {
            if (this.DayControl != null && this.WeekControl != null && this.MonthControl != null && this.YearControl != null)
            {
                return true;
            }
            return false;
        }

        private void DailyButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!ValidateControls())
            {
                return;
            }

            CheckDayButton();
        }

        /// <summary>
        /// Each Check method makes exactly one of the four panels visible and collapses the other
        /// three, so only the chosen pattern's controls take up space.
        /// </summary>
        private void CheckDayButton()
        {
            this.DayControl.Visibility = System.Windows.Visibility.Visible;
            this.WeekControl.Visibility = System.Windows.Visibility.Collapsed;
            this.MonthControl.Visibility = System.Windows.Visibility.Collapsed;
            this.YearControl.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void WeeklyButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!ValidateControls())
            {
                return;
            }

            CheckWeekButton();
        }

        private void CheckWeekButton()
        {
            this.DayControl.Visibility = System.Windows.Visibility.Collapsed;
            this.WeekControl.Visibility = System.Windows.Visibility.Visible;
            this.MonthControl.Visibility = System.Windows.Visibility.Collapsed;
            this.YearControl.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void MonthlyButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!ValidateControls())
            {
                return;
            }

            CheckMonthButton();
        }

        private void CheckMonthButton()
        {
            this.DayControl.Visibility = System.Windows.Visibility.Collapsed;
            this.WeekControl.Visibility = System.Windows.Visibility.Collapsed;
            this.MonthControl.Visibility = System.Windows.Visibility.Visible;
            this.YearControl.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void YearlyButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!ValidateControls())
            {
                return;
            }

            CheckYearButton();
        }

        private void CheckYearButton()
        {
            this.DayControl.Visibility = System.Windows.Visibility.Collapsed;
            this.WeekControl.Visibility = System.Windows.Visibility.Collapsed;
            this.MonthControl.Visibility = System.Windows.Visibility.Collapsed;
            this.YearControl.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
