/*
 * Drives a modal child window that edits one scheduler appointment. InitializeDialog stores the
 * scheduler, appointment and view, primes a reused recurrence dialog, and fills the date pickers,
 * text boxes and combo boxes from the appointment and from the scheduler's status, category and
 * resource lists. The user's choices stay in the controls until SaveSettingsToAppointment copies
 * them back inside a suspended update of the scheduler's appointment collection and, when the
 * scheduler is data-bound, pushes each property to the bound list. Save, cancel, Escape and delete
 * end the dialog through DialogResult, and save must first pass ValidateDialog or it shows a
 * reusable error window. The recurrence dialog opens from the Repeat box or the edit link, and its
 * Closing handler either unchecks Repeat or copies the recurrence dialog's dates back into this
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Controls.Scheduler;
using System.Reflection;
using System.Windows.Resources;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a dialog for managing Scheduler Appointments
    /// </summary>
    public partial class AppointmentDialog : ChildWindow, ISchedulerDialog
    {
        /// <summary>
        /// Appointment being edited, set only by InitializeDialog. InitializeAppointmentSettings,
        /// ApplyDateTimePickerFormat and the all-day handler all read it, so InitializeDialog must
        /// run before the dialog is shown.
        /// </summary>
        private IAppointment editAppointment;
        /// <summary>
        /// Owning scheduler, also set only by InitializeDialog. It supplies the culture, styles,
        /// localization, categories and resources, and it raises the window-opening event.
        /// </summary>
        private Scheduler scheduler;
        private View view;
        /// <summary>
        /// Created once in the constructor and reused for every opening. Its DialogResult is reset
        /// to null on each initialization, so SaveAppointmentProperties applies only recurrence
        /// settings confirmed during the current session.
        /// </summary>
        private RecurrenceDialog recurrenceDialog;

        #region Dialogs

        /// <summary>
        /// Ocours when the recurrence dialog is about to be opened
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event EventHandler<SchedulerDialogEventArgs> RecurrenceDialogOpening;

        /// <summary>
        /// Called when the recurrence dialog is about to be opened
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnRecurrenceDialogOpening(SchedulerDialogEventArgs args)
        {
            if (RecurrenceDialogOpening != null)
            {
                RecurrenceDialogOpening(this, args);
            }
        }
   
        /// <summary>
        /// Opens the recurrence dialog
        /// </summary>
        public virtual void OpenRecurrenceDialog()
        {
            // Delegates with the built-in recurrence dialog, so the date and format seeding in the
            // overload below applies.
            OpenRecurrenceDialog(recurrenceDialog);
        }

        /// <summary>
        /// Opens the recurrence dialog
        /// </summary>
        /// <param name="dialog"></param>
        public virtual void OpenRecurrenceDialog(ISchedulerDialog dialog)
        {
            // Dates and display formats are seeded only when the built-in recurrence dialog is
            // passed; any other dialog opens as it is.
            if (dialog != null && dialog.Equals(recurrenceDialog))
            {
                // An exact AppointmentDialog passes its current picker values, so unsaved edits
                // carry over. A subclass instead starts the recurrence dialog from the stored
                // appointment's From and To.
                if (this.GetType() == typeof(RalleLio.Silverlight.Controls.Scheduler.AppointmentDialog))
                {
                    recurrenceDialog.FromDateTimePicker.SelectedDate = FromDateTimePicker.SelectedDate;
                    recurrenceDialog.ToDateTimePicker.SelectedDate = ToDateTimePicker.SelectedDate;
                }
                else
                {
                    recurrenceDialog.FromDateTimePicker.SelectedDate = new DateTime?(editAppointment.From);
                    recurrenceDialog.ToDateTimePicker.SelectedDate = new DateTime?(editAppointment.To);
                }
                // Copying the formats keeps the recurrence pickers on the same pattern as these
                // pickers, either date only or date with HH:mm.
                recurrenceDialog.FromDateTimePicker.FormatValue = FromDateTimePicker.FormatValue;
                recurrenceDialog.ToDateTimePicker.FormatValue = ToDateTimePicker.FormatValue;
            }
            var args = new SchedulerDialogEventArgs(dialog);
            // Handlers see the args before anything opens. Whatever dialog args.SchedulerDialog
            // holds afterward is the one shown, and a null there opens nothing.
            OnRecurrenceDialogOpening(args);
            if (args.SchedulerDialog != null)
            {
                SchedulerWindowEventArgs windowArgs = new SchedulerWindowEventArgs(args.SchedulerDialog.Window);
                // The scheduler-wide window-opening event gets a final chance to cancel. On cancel
                // nothing is shown and no Closing handler is attached.
                this.Scheduler.OnSchedulerWindowOpening(windowArgs);
                if (windowArgs.Cancel)
                {
                    return;
                }
                // Removing the handler before adding it keeps a single Window_Closing subscription
                // when the same dialog is opened several times.
                args.SchedulerDialog.Window.Closing -= Window_Closing;
                args.SchedulerDialog.Window.Closing += Window_Closing;
                args.SchedulerDialog.Window.ShowDialog();
            }
        }

        #endregion

        /// <summary>
        /// Single error window reused by OpenErrorPromtWindow; its content is rebuilt on each call.
        /// </summary>
        private ChildWindow childWindow = new ChildWindow();

        /// <summary>
        /// Initializes a new instance of AppointmentDialog class
        /// </summary>
        public AppointmentDialog()
        {
            InitializeComponent();

            // The recurrence dialog is centered over its owner and kept for the lifetime of this
            // dialog.
            recurrenceDialog = new RecurrenceDialog();
            recurrenceDialog.WindowStartupLocation =  WindowStartupLocation.CenterOwner;
            #region Eventy

            // Each named control is null-checked before its handler is attached.
            if (this.OKButton != null)
            {
                this.OKButton.Click += new RoutedEventHandler(OKButton_Click);
            }
            if (this.CancelButton != null)
            {
                this.CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
            }
            if (this.DeleteButton != null)
            {
                this.DeleteButton.Click += new RoutedEventHandler(DeleteButton_Click);
            }
            if (this.allDayCheckBox != null)
            {
                this.allDayCheckBox.Checked += new RoutedEventHandler(allDayCheckBox_Checked);
                this.allDayCheckBox.Unchecked += new RoutedEventHandler(allDayCheckBox_Unchecked);
            }
            if (this.EditHyperlinkButton != null)
            {
                this.EditHyperlinkButton.Click += new RoutedEventHandler(EditHyperlinkButton_Click);
            }
            if (this.RepeatCheckBox != null)
            {
                this.RepeatCheckBox.Checked += new RoutedEventHandler(RepeatCheckBox_Checked);
                // Checked, Click and Unchecked are all wired. The Checked and Unchecked handlers
                // show or hide the edit link, and Click opens the recurrence dialog.
                this.RepeatCheckBox.Click += new RoutedEventHandler(RepeatCheckBox_Click);
                this.RepeatCheckBox.Unchecked += new RoutedEventHandler(RepeatCheckBox_Unchecked);
            }
            #endregion
        }

        /// <summary>
        /// Gives the recurrence dialog the same Style this dialog has right now. Call it after this
        /// dialog's Style is set, because it copies only the current value.
        /// </summary>
        internal void SetRecurrenceStyle()
        {
            recurrenceDialog.Style = this.Style;
        }
   

        /// <summary>
        /// Runs when the recurrence dialog closes. If that dialog was cancelled (DialogResult
        /// false), Repeat is unchecked; otherwise its picked dates replace this dialog's dates, and
        /// a null DialogResult also takes that copy branch. The handler then unsubscribes itself,
        /// so it fires once per opening.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (recurrenceDialog != null && recurrenceDialog.DialogResult == false)
            {
                RepeatCheckBox.IsChecked = false;
            }
            else
            {
                FromDateTimePicker.SelectedDate = recurrenceDialog.FromDateTimePicker.SelectedDate;
                ToDateTimePicker.SelectedDate = recurrenceDialog.ToDateTimePicker.SelectedDate;
            }
            recurrenceDialog.Closing -= Window_Closing;

        }

        /// <summary>
        /// Called when the dialog is closing
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Detaching here covers the case where this dialog closes while the handler is still
            // attached to the recurrence dialog.
            recurrenceDialog.Window.Closing -= Window_Closing;
        }
        #region Methods

        /// <summary>
        /// Called when ok button is pressed
        /// </summary>
        /// <returns></returns>
        public virtual bool ValidateDialog()
        {
            // An empty picker fails validation, because saving needs both dates.
            if (FromDateTimePicker.SelectedDate == null || ToDateTimePicker.SelectedDate == null)
            {
                return false;
            }
            DateTime from = FromDateTimePicker.SelectedDate != null
                                ? FromDateTimePicker.SelectedDate.Value
                                : EditAppointment.From;

            DateTime to = ToDateTimePicker.SelectedDate != null
                              ? ToDateTimePicker.SelectedDate.Value
                              : EditAppointment.To;

            // An end before the start fails, for example from 10:00 to 09:00 on the same day.
            if (to < from)
            {
                return false;
            }
            // Equal start and end fail for timed appointments. A single all-day day still passes,
            // because InitializeAppointmentSettings shows its To picker on the same date as From.
            if (allDayCheckBox.IsChecked != true && to.Equals(from))
            {
                return false;
            }
            
            return true;         
        }

        /// <summary>
        /// Shows a small system-mode window with the localized validation message. It returns at
        /// once if the window is already open, so repeated failed saves never stack prompts.
        /// </summary>
        public virtual void OpenErrorPromtWindow()
        {
            if (childWindow.IsOpen)
            {
                return;
            }
            //prepare error dialog
            childWindow.Title = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogValidationWindowTitleName);
            TextBlock txt = new TextBlock();
            childWindow.Width = 250;
            childWindow.Height = 100;
            txt.TextWrapping = TextWrapping.Wrap;
            txt.Margin = new Thickness(5);
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            childWindow.ResizeMode = ResizeMode.NoResize;
            txt.Text =
                this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogValidationWindowMessage);
            childWindow.Content = txt;
            childWindow.WindowMode = WindowMode.System;
            childWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // As with the recurrence dialog, the scheduler's window-opening event can cancel the
            // prompt before it is shown.
            SchedulerWindowEventArgs windowArgs = new SchedulerWindowEventArgs(childWindow);
            this.Scheduler.OnSchedulerWindowOpening(windowArgs);
            if (windowArgs.Cancel)
            {
                return;
            }
            childWindow.ShowDialog();
        }
        void OKButton_Click(object sender, RoutedEventArgs e)
        {
            PerformSave();
        }
        /// <summary>
        /// Programmatically close dialog an save changes
        /// </summary>
        public void PerformSave()
        {
            // Validation decides the outcome. An invalid entry shows the prompt and leaves the
            // dialog open; only a valid one sets DialogResult true, which closes it. The
            // appointment itself is not written here.
            bool isValid = ValidateDialog();
            if (!isValid)
            {
                OpenErrorPromtWindow();       
                return;
            }
            this.DialogResult = true;
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            PerformCancel();
        }
        /// <summary>
        /// Programmatically close and cancel changes
        /// </summary>
        public void PerformCancel()
        {
            // Closes with DialogResult false without touching the appointment.
            this.DialogResult = false;
        }

        /// <summary>
        /// Called when a keyboard key has been pressed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Escape closes the dialog the same way Cancel does, with DialogResult false.
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Initialize dialog with appointment settings
        /// </summary>
        /// <param name="appointment"></param>
        public virtual void InitializeAppointmentSettings(IAppointment appointment)
        {
            // Clearing the result stops SaveAppointmentProperties from reapplying recurrence
            // settings that were accepted in an earlier opening of this reused dialog.
            recurrenceDialog.DialogResult = null;
            bool repeat = false;
            bool delete = false;

            SetStyle();

            // Interaction is a flag set, and CanRepeat and CanDelete are each tested by masking,
            // so other flags do not affect these checks.
            if ((appointment.Interaction & Interaction.CanRepeat) == Interaction.CanRepeat)
            {
                repeat = true;
            }

            if ((appointment.Interaction & Interaction.CanDelete) == Interaction.CanDelete)
            {
                delete = true;
            }

            if (delete)
            {
                DeleteButton.IsEnabled = true;
            }
            else
            {
                DeleteButton.IsEnabled = false;
            }
            //setup edit link
            if (appointment.RootAppointment != null || !repeat)
            {
                // Occurrences (RootAppointment set) and appointments without CanRepeat get neither
                // the Repeat box nor the edit link. For the rest, the link is shown here only when
                // a pattern already exists.
                this.RepeatCheckBox.Visibility = Visibility.Collapsed;
                this.EditHyperlinkButton.Visibility = Visibility.Collapsed;                      
            }
            else
            {
                this.RepeatCheckBox.Visibility = Visibility.Visible;
                if (appointment.RecurrencePattern != null)
                {
                    this.EditHyperlinkButton.Visibility = Visibility.Visible;          
                }
            }
            // Setting IsChecked can raise allDayCheckBox_Checked, which reads EditAppointment and
            // resets the pickers. The explicit picker assignments below then overwrite what that
            // handler set.
            this.allDayCheckBox.IsChecked = appointment.IsAllDay;
            if (appointment.RootAppointment != null)
            {
                // For an occurrence, CurrentInstance mode locks the dates and the all-day box.
                // Other modes unlock them and turn on the up/down spinners, alongside the
                // HH:mm-only format that ApplyDateTimePickerFormat uses for occurrences.
                if (scheduler.RecurrentAppointmentEditMode == RecurrentAppointmentEditMode.CurrentInstance)
                {
                    this.FromDateTimePicker.IsEnabled = false;
                    this.ToDateTimePicker.IsEnabled = false;
                    this.allDayCheckBox.IsEnabled = false;
                }
                else
                {
                    this.FromDateTimePicker.IsEnabled = true;
                    this.ToDateTimePicker.IsEnabled = true;
                    this.allDayCheckBox.IsEnabled = true;
                }
                if (scheduler.RecurrentAppointmentEditMode != RecurrentAppointmentEditMode.CurrentInstance)
                {
                    this.FromDateTimePicker.ShowUpDown = true;
                    this.ToDateTimePicker.ShowUpDown = true;                   
                }
            }
            else
            {
                this.FromDateTimePicker.IsEnabled = true;
                this.ToDateTimePicker.IsEnabled = true;
                this.allDayCheckBox.IsEnabled = true;
                this.FromDateTimePicker.ShowUpDown = false;
                this.ToDateTimePicker.ShowUpDown = false;      
            }             
            
            // The pickers take the scheduler's culture before they receive their format and dates.
            FromDateTimePicker.Culture = scheduler.Culture;
            ToDateTimePicker.Culture = scheduler.Culture;           
            ApplyDateTimePickerFormat();
            this.FromDateTimePicker.SelectedDate = appointment.From;
            this.ToDateTimePicker.SelectedDate = appointment.To;

            // All-day appointments show whole days. When the span exceeds one day, the To picker
            // shows the day before To: From at midnight of day 10 and To at midnight of day 13
            // span 3 days, so the pickers read day 10 to day 12. A span of one day or less shows
            // From's date in both pickers.
            if (appointment.IsAllDay)
            {
                this.FromDateTimePicker.SelectedDate = appointment.From.Date;
                if (appointment.Duration.TotalDays > 1)
                {
                    this.ToDateTimePicker.SelectedDate = appointment.To.Date.AddDays(-1);
                }
                else
                {
                    this.ToDateTimePicker.SelectedDate = appointment.From.Date;
                }
            }
            DescriptionTextBox.Text = appointment.Description;
            SubjectTextBox.Text = appointment.Subject;
            LocationTextBox.Text = appointment.Location;
            // Repeat starts checked exactly when the appointment has a recurrence pattern.
            RepeatCheckBox.IsChecked = appointment.RecurrencePattern != null;

            #region Localization

            InitializeLocalizationStrings();

            #endregion

            // The lists are cleared first because the dialog is reused; without this each opening
            // would append duplicate items.
            ResourceComboBox.Items.Clear();
            CategoryComboBox.Items.Clear();
            ShowAsComboBox.Items.Clear();
            //fill statuses
            foreach (SchedulerCategory category in scheduler.AppointmentStatusCategoriesContainer.Categories)
            {
                // Items are added in the same order as the status categories, which lets
                // SaveAppointmentProperties map SelectedIndex straight back into Categories. The
                // current status is selected by matching Id.
                ComboBoxItem p = new ComboBoxItem();
                p.Content = category.Name;
                p.Tag = category.Id;
                ShowAsComboBox.Items.Add(p);
                if (appointment.Status != null && appointment.Status.Id.Equals(category.Id))
                {
                    ShowAsComboBox.SelectedItem = p;
                }
            }
           
            foreach (SchedulerCategory category in scheduler.AppointmentCategoriesContainer.Categories)
            {
                ComboBoxItem p = new ComboBoxItem();
                p.Content = category.Name;
                p.Tag = category.Id;
                CategoryComboBox.Items.Add(p);
                if (appointment.Category != null && appointment.Category.Id.Equals(category.Id))
                {
                    CategoryComboBox.SelectedItem = p;
                }
            }
            //fill resources
            foreach (IResource resource in scheduler.Resources)
            {
                // Resource items carry no Tag. Saving relies on their index matching
                // scheduler.Resources, and the current selection is found by comparing ResourceId
                // with each resource's Id.
                ComboBoxItem p = new ComboBoxItem();
                p.Content = resource.Name;
                ResourceComboBox.Items.Add(p);
                if (appointment.ResourceId != null && appointment.ResourceId.Equals(resource.Id))
                {
                    ResourceComboBox.SelectedItem = p;
                }
            }
        }

        /// <summary>
        /// Occurs when appointment settings are initializing so the dialog can have its style set.
        /// </summary>
        protected virtual void SetStyle()
        {

            // TitleBackground keeps its current value when the scheduler has none. Every other
            // style is assigned exactly as the scheduler holds it, null included.
            if (this.Scheduler.DialogTitleBackground != null)
            {
                this.TitleBackground = this.Scheduler.DialogTitleBackground;
            }
            Style = this.Scheduler.DialogStyle;
            OKButton.Style = this.Scheduler.DialogButtonStyle;
            CancelButton.Style = this.Scheduler.DialogButtonStyle;
            DeleteButton.Style = this.Scheduler.DialogButtonStyle;
            RepeatCheckBox.Style = this.Scheduler.DialogCheckBoxStyle;
            allDayCheckBox.Style = this.Scheduler.DialogCheckBoxStyle;
            FromDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            ToDateTimePicker.Style = this.Scheduler.DialogDateTimePickerStyle;
            SubjectTextBox.Style = this.Scheduler.DialogTextBoxStyle;
            LocationTextBox.Style = this.Scheduler.DialogTextBoxStyle;
            DescriptionTextBox.Style = this.Scheduler.DialogTextBoxStyle;
            ResourceComboBox.Style = this.Scheduler.DialogComboBoxStyle;
            CategoryComboBox.Style = this.Scheduler.DialogComboBoxStyle;
            ShowAsComboBox.Style = this.Scheduler.DialogComboBoxStyle;
        }

        /// <summary>
        /// Called when appointment settings are initializing so the localization strings
        /// can be applied
        /// </summary>
        protected virtual void InitializeLocalizationStrings()
        {
            // Every visible caption and the title are looked up by name in the scheduler's
            // localization, so this must run after Scheduler is set.
            allDayCheckBox.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogAllDayBoxName);
            CancelButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogCancelButtonName);
            CategoryLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogCategoriesBoxName);
            DeleteButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogDeleteButtonName);
            DescriptionLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogDescriptionName);
            EditHyperlinkButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogEditRepeatName);
            FromLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogFromName);
            LocationLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogLocationName);
            RepeatCheckBox.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogRepeatBoxName);
            ResourceLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogResourcesBoxName);
            OKButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogSaveAndCloseButtonName);
            ShowAsLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogStatusBoxName);
            SubjectLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogSubjectName);
            Title = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogTitleName);
            ToLabel.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.AppointmentDialogToName);
        }

        /// <summary>
        /// Saves all settings into the appointment.
        /// </summary>
        /// <param name="appointment">The <see cref="IAppointment"/> to save.</param>
        public virtual void SaveSettingsToAppointment(IAppointment appointment)
        {
            // The property writes are wrapped in SuspendUpdate and EndUpdate(true) on the
            // scheduler's appointment collection.
            this.Scheduler.Appointments.SuspendUpdate();
            SaveAppointmentProperties(appointment);
            this.Scheduler.Appointments.EndUpdate(true);

            // For a bound scheduler, each public property name of the passed appointment's runtime
            // type is sent to UpdateBoundProperty. Each call also gets EditAppointment and i, the
            // position of its BoundField in the data list; IndexOf yields -1 when BoundField is
            // not in that list.
            if (scheduler.BindingState == SchedulerBindingState.Bound && scheduler.AppointmentsDataConnection.List != null)
            {
                int i = scheduler.AppointmentsDataConnection.List.IndexOf(this.EditAppointment.BoundField);
                PropertyInfo[] pInfo = appointment.GetType().GetProperties();
                foreach (PropertyInfo p in pInfo)
                {
                    scheduler.UpdateBoundProperty(scheduler.AppointmentsDataConnection, 
                        scheduler.AppointmentMapping, EditAppointment, p.Name, i);
                }
            }
        }

        /// <summary>
        /// Saves the values entered in the dialog into the appointment.
        /// </summary>
        /// <param name="appointment">The <see cref="IAppointment"/> to save.</param>
        public virtual void SaveAppointmentProperties(IAppointment appointment)
        {
            // SelectedDate.Value needs both pickers to hold a date, which ValidateDialog checks
            // before PerformSave closes the dialog with true.
            appointment.From = FromDateTimePicker.SelectedDate.Value;
            appointment.To = ToDateTimePicker.SelectedDate.Value;
            appointment.Description = DescriptionTextBox.Text;
            appointment.Subject = SubjectTextBox.Text;
            appointment.Location = LocationTextBox.Text;            
            // An indeterminate all-day box counts as not all-day.
            if (allDayCheckBox.IsChecked != null)
            {
                appointment.IsAllDay = allDayCheckBox.IsChecked.Value;
            }
            else
            {
                appointment.IsAllDay = false;
            }
            if (ShowAsComboBox.SelectedItem != null)
            {
                // SelectedIndex indexes the categories directly, relying on the order used when
                // the combo boxes were filled.
                appointment.Status = this.Scheduler.AppointmentStatusCategoriesContainer.Categories[ShowAsComboBox.SelectedIndex];
            }
            if (CategoryComboBox.SelectedItem != null)
            {
                // The as cast yields null for a category that is not an AppointmentCategory, so
                // such a selection is stored as null.
                appointment.Category = this.Scheduler.AppointmentCategoriesContainer.Categories[CategoryComboBox.SelectedIndex] as AppointmentCategory;
            }
            if (ResourceComboBox.SelectedItem != null)
            {
                // The count check skips the assignment when the selected index has no matching
                // resource.
                if (scheduler.Resources.Count > ResourceComboBox.SelectedIndex)
                {
                    appointment.ResourceId = scheduler.Resources[ResourceComboBox.SelectedIndex].Id;
                } 
            }
            if(recurrenceDialog != null)
            {
                // Recurrence settings are applied only when the recurrence dialog was closed with
                // OK during this session, since DialogResult was reset to null at initialization.
                if (recurrenceDialog.DialogResult != null)
                {
                    if (recurrenceDialog.DialogResult.Value == true)
                    {
                        recurrenceDialog.SaveSettingsToAppointment(appointment);
                    }
                }
            }
            if (appointment.RecurrencePattern != null)
            {
                // The pattern is normalized. Its start keeps the pattern's date but takes the
                // appointment's hour, minute and second: a pattern starting day 5 at 00:00 and an
                // appointment starting at 09:30:15 give day 5 at 09:30:15, with milliseconds
                // dropped. Its end is cut to its date and passed to GetEndOfDay.
                DateTime recurrenceFrom = appointment.RecurrencePattern.From;
                DateTime recFrom = recurrenceFrom.Date;
                DateTime resultFrom = new DateTime(recFrom.Year, recFrom.Month, recFrom.Day, 
                    appointment.From.Hour,
                    appointment.From.Minute,
                    appointment.From.Second);

                DateTime recurrenceTo = appointment.RecurrencePattern.To.Date;      
           

                appointment.RecurrencePattern.From = resultFrom;
                appointment.RecurrencePattern.To = SchedulerUtilities.GetEndOfDay(recurrenceTo);

                // Unchecking Repeat removes the pattern after normalization and makes the
                // appointment visible; an indeterminate box leaves the pattern in place.
                if (RepeatCheckBox.IsChecked != null)
                {
                    if (!RepeatCheckBox.IsChecked.Value)
                    {
                        appointment.RecurrencePattern = null;
                        appointment.IsVisible = true;
                    }
                }
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// The appointment configured with this dialog
        /// </summary>
        public IAppointment EditAppointment { get { return editAppointment; } }

        /// <summary>
        /// Scheduler dialog belongs to
        /// </summary>
        public Scheduler Scheduler { get { return scheduler; } }

        /// <summary>
        /// The parent view of dialog
        /// </summary>
        public View View
        {
            get { return view; }
            set
            {
                view = value;
            }
        }

        #endregion

        #region ISchedulerDialog Members

        /// <summary>
        /// Ocours when a property of the editor has been changed
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property value was changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets the custom recurrence dialog
        /// </summary>
        /// <returns></returns>
        public virtual ISchedulerDialog GetRecurrenceDialog()
        {
            // Returns the built-in recurrence dialog, the same instance the edit link and the
            // Repeat box open.
            return recurrenceDialog;
        }

        /// <summary>
        /// Called when the dialog is initializing 
        /// </summary>
        /// <param name="scheduler"></param>
        /// <param name="appointment"></param>
        /// <param name="view"></param>
        public void InitializeDialog(Scheduler scheduler, IAppointment appointment, View view)
        {

            // The fields are stored before the recurrence dialog and the settings are initialized,
            // because InitializeAppointmentSettings and the handlers it triggers read scheduler
            // and editAppointment.
            this.scheduler = scheduler;
            this.editAppointment = appointment;
            this.view = view;
            recurrenceDialog.InitializeDialog(scheduler, appointment, view);
            this.InitializeAppointmentSettings(appointment);
        }

        /// <summary>
        /// Sets prompt texts.
        /// </summary>
        /// <param name="category">Promt text to set on the categories combo box.</param>
        /// <param name="resource">Promt text to set on the resources combo box.</param>
        /// <param name="status">Promt text to set on the statuses combo box.</param>
        /// <param name="location">Promt text to set on the location text box.</param>
        /// <param name="description">Promt text to set on the description text box.</param>
        /// <param name="subject">Promt text to set on the subject text box.</param>
        public virtual void SetPromptTexts(string category, string resource, string status, string location, string description, string subject)
        {
            // Arguments are assigned as given, so a null argument becomes a null prompt, whereas
            // ClearPromptTexts uses empty strings.
            CategoryComboBox.PromptText = category;
            ResourceComboBox.PromptText = resource;
            ShowAsComboBox.PromptText = status;
            LocationTextBox.Watermark = location;
            SubjectTextBox.Watermark = subject;
            DescriptionTextBox.Watermark = description;
            
        }

        /// <summary>
        /// Clears all prompt texts.
        /// </summary>
        public void ClearPromptTexts()
        {
            CategoryComboBox.PromptText = "";
            ResourceComboBox.PromptText = "";
            ShowAsComboBox.PromptText = "";
            LocationTextBox.Watermark = "";
            SubjectTextBox.Watermark = "";
            DescriptionTextBox.Watermark = "";
        }

        /// <summary>
        /// Get the Window object holding the dialog
        /// </summary>
        public ChildWindow Window { get { return this; } }

        #endregion

        #region Private methods

        /// <summary>
        /// Occurs when the repeat check box is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RepeatCheckBox_Checked(object sender, RoutedEventArgs e)
        {

            // Only a true value shows the edit link. A null IsChecked hides it, and false is left
            // to the Unchecked handler.
            if (this.RepeatCheckBox.IsChecked.HasValue)
            {
                if (RepeatCheckBox.IsChecked.Value)
                {
                    this.EditHyperlinkButton.Visibility = Visibility.Visible;
                }
            }
            else
            {
                this.EditHyperlinkButton.Visibility = Visibility.Collapsed;              
            }
        }

        /// <summary>
        /// Occurs when the edit link button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Reopens the built-in recurrence dialog, which for an exact AppointmentDialog
            // receives the current pickers' dates.
            OpenRecurrenceDialog(recurrenceDialog);
        }

        /// <summary>
        /// Occurs when the repeat check box is unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RepeatCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.EditHyperlinkButton.Visibility = Visibility.Collapsed;           
        }
        /// <summary>
        /// Occurs when the delete button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            PerformDelete();
        }

        /// <summary>
        /// Programmatically close dialog and remove 
        /// </summary>
        public void PerformDelete()
        {
            // Scheduler.OnAppointmentDeleting can veto the delete; a vetoed delete still closes
            // the dialog, with DialogResult false.
            AppointmentCancelEventArgs args = new AppointmentCancelEventArgs(this.EditAppointment);
            this.Scheduler.OnAppointmentDeleting(args);
            if (args.Cancel)
            {
                this.DialogResult = false;
                return;
            }

            // An occurrence is never removed from the collection; it is hidden inside a suspended
            // update. DialogResult is false when the occurrence is already in its root's
            // Exceptions, and true when it is not.
            if (this.EditAppointment.RootAppointment != null)
            {
                //deleting an occurrence of a recurring appointment: hide it
                if (EditAppointment.RootAppointment.Exceptions.Contains(EditAppointment))
                {
                    this.Scheduler.Appointments.SuspendUpdate();
                    EditAppointment.IsVisible = false;                    
                    this.DialogResult = false;
                    this.Scheduler.Appointments.EndUpdate(true);                    
                }
                else
                {
                    this.Scheduler.Appointments.SuspendUpdate();
                    EditAppointment.IsVisible = false;                    
                    this.DialogResult = true;                     
                    this.Scheduler.Appointments.EndUpdate(true);                    
                }
            }
            else
            {
                //remove appointment from scheduler
                if (this.Scheduler.Appointments.Contains(EditAppointment))
                {
                    // A standalone appointment is removed only if the collection contains it;
                    // either way the dialog closes with false.
                    this.Scheduler.Appointments.Remove(EditAppointment);                    
                }
                this.DialogResult = false;
            }
          
        }

        /// <summary>
        /// Occurs when the repeat check box is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RepeatCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Click comes from user interaction, so the recurrence dialog opens when the user
            // checks the box, not when code sets IsChecked.
            if (RepeatCheckBox.IsChecked != null)
            {
                if (RepeatCheckBox.IsChecked.Value)
                {                   
                    OpenRecurrenceDialog(recurrenceDialog);
                }
            }
        }

        /// <summary>
        /// Applies selected value format to the date time pickers based on 
        /// all day property. If all day is checked, the is no need to display
        /// hours, minutes and seconds.
        /// </summary>
        protected virtual void ApplyDateTimePickerFormat()
        {
            // A null IsChecked is treated like unchecked. With a culture whose ShortDatePattern is
            // M/d/yyyy, all-day gives M/d/yyyy and timed gives M/d/yyyy HH:mm, always on a 24-hour
            // clock.
            if (allDayCheckBox.IsChecked != null)
            {
                if (allDayCheckBox.IsChecked.Value)
                {
                    FromDateTimePicker.FormatValue = this.scheduler.Culture.DateTimeFormat.ShortDatePattern;
                    ToDateTimePicker.FormatValue = this.scheduler.Culture.DateTimeFormat.ShortDatePattern;
                }
                else
                {
                    FromDateTimePicker.FormatValue = this.scheduler.Culture.DateTimeFormat.ShortDatePattern + " HH:mm";
                    ToDateTimePicker.FormatValue = this.scheduler.Culture.DateTimeFormat.ShortDatePattern + " HH:mm";
                }
            }
            else
            {
                FromDateTimePicker.FormatValue = this.scheduler.Culture.DateTimeFormat.ShortDatePattern + " HH:mm";
                ToDateTimePicker.FormatValue = this.scheduler.Culture.DateTimeFormat.ShortDatePattern + " HH:mm";
            }
            // Occurrences override both cases and show only the time.
            if (editAppointment.RootAppointment != null)
            {
                FromDateTimePicker.FormatValue = "HH:mm";
                ToDateTimePicker.FormatValue = "HH:mm";                
            }
        }
        
        void allDayCheckBox_Checked(object sender, RoutedEventArgs e)
        {
           
            // The format switches first, then both pickers reset to the stored appointment's dates
            // at midnight, discarding any times entered in this session.
            ApplyDateTimePickerFormat();
            FromDateTimePicker.SelectedDate = EditAppointment.From.Date;
            ToDateTimePicker.SelectedDate = EditAppointment.To.Date;
        }

        void allDayCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking only restores the time format; the midnight values set when the box was
            // checked stay in the pickers.
            ApplyDateTimePickerFormat();
        }
        #endregion

    }

}
