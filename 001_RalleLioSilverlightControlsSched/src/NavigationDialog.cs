/*
 * Shows a child window that lists the scheduler's appointments in a combo box and lets the user
 * pick one. InitializeDialog must run first: it stores the scheduler and view, then sets localized
 * captions, applies the scheduler's styles and fills the list, and each of those steps reads the
 * stored scheduler. Each list item carries its appointment in Tag, which EditAppointment hands
 * back once the window closes. OK and Cancel set DialogResult, which closes the window and tells
 * the caller whether to act on the pick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace RalleLio.Silverlight.Controls.Scheduler
{
    public partial class NavigationDialog : ChildWindow, ISchedulerDialog
    {
        public NavigationDialog()
        {
            InitializeComponent();


        }

        #region Public Properties

        /// <summary>
        /// Returns null when the combo box part is absent or nothing is selected. Otherwise it
        /// returns the appointment that InitializeComboBox stored in the selected item's Tag.
        /// </summary>
        public IAppointment EditAppointment
        {
            get
            {
                if (AppointmentComboBox == null)
                {
                    return null;
                }

                if (AppointmentComboBox.SelectedItem == null)
                {
                    return null;
                }

                return (AppointmentComboBox.SelectedItem as ComboBoxItem).Tag as IAppointment;
            }
        }

        #endregion

        #region Implementation of ISchedulerDialog

        /// <summary>
        /// Set by InitializeDialog; the view can also be replaced through the View setter. Every
        /// other method here reads the scheduler through the Scheduler property, so it must be set
        /// first.
        /// </summary>
        private Scheduler scheduler;
        private View view;

        /// <summary>
        /// Gets the scheduler
        /// </summary>
        public Scheduler Scheduler
        {
            get { return scheduler; }
        }

        /// <summary>
        /// Gets or sets the scheduler view
        /// </summary>
        public View View
        {
            get
            {
                return view;
            }
            set
            {
                view = value;
            }
        }

        /// <summary>
        /// Initialize the appointment settings
        /// </summary>
        /// <param name="appointment"></param>
        public void InitializeAppointmentSettings(IAppointment appointment)
        {
            // Only clears the result of an earlier showing, so a reused dialog starts with neither
            // OK nor Cancel recorded.
            this.DialogResult = null;
        }

        /// <summary>
        /// Saves the settings to a specified appointment if the Cancel button
        /// is not been pressed
        /// </summary>
        /// <param name="appointment"></param>
        public void SaveSettingsToAppointment(IAppointment appointment)
        {

        }

        /// <summary>
        /// Initialize the scheduler dialog
        /// </summary>
        /// <param name="scheduler"></param>
        public void InitializeDialog(Scheduler scheduler, IAppointment appointment, View view)
        {
            // The scheduler is stored before the three calls below because each of them reads it
            // through the Scheduler property.
            this.scheduler = scheduler;
            this.view = view;
            this.InitializeLocalizationStrings();
            this.SetStyle();
            this.InitializeComboBox(scheduler);
            
        }

        /// <summary>
        /// Sets the Dialog styling by using the RalleLio Theme functionality
        /// </summary>
        protected virtual void SetStyle()
        {
            // The title background is replaced only when the scheduler supplies one, so the
            // window's own background stays otherwise. The remaining styles are copied as they
            // are, even when null.
            if (this.Scheduler.DialogTitleBackground != null)
            {
                this.TitleBackground = this.Scheduler.DialogTitleBackground;
            }

            this.Style = this.Scheduler.DialogStyle;
            this.OKButton.Style = this.Scheduler.DialogButtonStyle;
            this.CancelButton.Style = this.Scheduler.DialogButtonStyle;
            this.AppointmentComboBox.Style = this.Scheduler.DialogComboBoxStyle;
            

        }

        /// <summary>
        /// Fills the combo box items
        /// </summary>
        /// <param name="scheduler">The current scheduler instance</param>
        public virtual void InitializeComboBox(Scheduler scheduler)
        {
            // Clearing the items first, and detaching the handler before attaching it, lets this
            // method run again without duplicate items or a handler that fires twice per
            // selection.
            this.AppointmentComboBox.Items.Clear();
            this.AppointmentComboBox.SelectionChanged -= new SelectionChangedEventHandler(AppointmentComboBox_SelectionChanged);
            this.AppointmentComboBox.SelectionChanged += new SelectionChangedEventHandler(AppointmentComboBox_SelectionChanged);
            foreach (IAppointment appointment in scheduler.Appointments)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Filtering uses the scheduler's own view, not the view stored in this dialog.
                IResource selectedResource = this.Scheduler.View.SelectedResource;
                // Because && binds tighter than ||, an appointment is listed when there is no
                // selected resource, when that resource has a null Id, or when the appointment's
                // ResourceId is non-null and equals that Id. With a selected Id of 5, an
                // appointment with ResourceId 5 is listed, while one with ResourceId null or 7 is
                // skipped.
                if (selectedResource == null ||
                    selectedResource.Id == null ||
                    (appointment.ResourceId == null ||
                    selectedResource.Id.Equals(appointment.ResourceId))

                    && appointment.ResourceId != null)
                {
                    NavigationDialogTextNeededEventArgs args = new NavigationDialogTextNeededEventArgs(appointment, null);
                    // Handlers of the scheduler's event can supply the item text. A null or empty
                    // result falls back to the built-in stacked layout below.
                    this.Scheduler.OnNavigationDialogItemTextNeeded(args);
                    if (!String.IsNullOrEmpty(args.Text))
                    {
                        item.Text = args.Text;
                    }
                    else
                    {
                        TextBlock start = new TextBlock();
                        start.Text = "Start: " + appointment.From;

                        TextBlock duration = new TextBlock();
                        duration.Text = "Duration: " + appointment.Duration;

                        TextBlock subject = new TextBlock();
                        subject.Text = "Subject: " + appointment.Subject;

                        TextBlock description = new TextBlock();
                        description.Text = "Description: " + appointment.Description;

                        TextBlock location = new TextBlock();
                        location.Text = "Location: " + appointment.Location;


                        // Start and duration always appear. Subject, description and location are
                        // added only when non-empty, so an appointment that has just a subject
                        // shows three lines.
                        StackPanel temp = new StackPanel();
                        temp.Children.Add(start);
                        temp.Children.Add(duration);
                        start.Margin = new Thickness(3);
                        duration.Margin = new Thickness(3);
                        if (!String.IsNullOrEmpty(appointment.Subject))
                        {
                            temp.Children.Add(subject);
                            subject.Margin = new Thickness(3);
                        }
                        if (!String.IsNullOrEmpty(appointment.Description))
                        {
                            temp.Children.Add(description);
                            description.Margin = new Thickness(3);
                        }
                        if (!String.IsNullOrEmpty(appointment.Location))
                        {
                            temp.Children.Add(location);
                            location.Margin = new Thickness(3);
                        }
                        item.Content = temp;
                    }

                    // Every listed item gets its appointment here, because EditAppointment and the
                    // selection handler both read it back from Tag.
                    item.Tag = appointment;
                    this.AppointmentComboBox.Items.Add(item);
                    
                }
            }
        }

        /// <summary>
        /// Only items built with the stacked layout get a shorter edit-field summary of start and
        /// duration; items whose text came from the event handler are left unchanged.
        /// </summary>
        private void AppointmentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.AppointmentComboBox != null)
            {
                if (AppointmentComboBox.SelectedItem == null)
                {
                    return;
                }
                ComboBoxItem item = this.AppointmentComboBox.SelectedItem as ComboBoxItem;
                if (item.Content is StackPanel)
                {
                    IAppointment appointment =  item.Tag as IAppointment;
                    String start = "Start: " + appointment.From;
                    String duration = "Duration: " + appointment.Duration;
                    this.AppointmentComboBox.SetEditFieldContent(start + " " + duration);
                    
                }
            }
        }

        /// <summary>
        /// Initializes the localization strings
        /// </summary>
        protected virtual void InitializeLocalizationStrings()
        {
            // All four captions come from the scheduler's localization source, so they follow
            // whatever strings it returns for these names.
            this.Title = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigationDialogTitleName);

            this.AppointmentTextBlock.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigationDialogAppointmentName);
            this.OKButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigationDialogOKButtonName);
            this.CancelButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigationDialogCancelButtonName);
        }

        /// <summary>
        /// Gets the main dialog window
        /// </summary>
        public ChildWindow Window
        {
            get
            {
                // The dialog is itself the ChildWindow, so callers show and close this same
                // instance.
                return this;
            }
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Invokes when the OKButton is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a ChildWindow closes it; true tells the caller to read
            // EditAppointment.
            this.DialogResult = true;
        }


        /// <summary>
        /// Invokes when the CancelButton is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // False closes the window and tells the caller to ignore the selection.
            this.DialogResult = false;

        }


        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Raised when a property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a property is changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


    }
}
