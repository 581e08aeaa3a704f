using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the dialog used when double clicking an occurence of a series.
    /// </summary>
    public partial class OccurenceAppointmentDialog : ChildWindow, ISchedulerDialog, ISchedulerElement, INotifyPropertyChanged
    {

        /// <summary>
        /// Gets a value indicating whether the series should be opened when OKButton is clicked.
        /// </summary>
        public bool OpenSeries { get; set; }

        /// <summary>
        /// Gets the side window used only for getting the result from the dialog.
        /// </summary>
        public ChildWindow Window { get { return this; } }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OccurenceAppointmentDialog"/> class.
        /// </summary>
        public OccurenceAppointmentDialog()
        {
            // The content is built here, but labels and styles stay empty until InitializeDialog
            // runs.
            InitializeComponent();
        }

        #endregion


        #region Properties

        private IAppointment editAppointment;

        /// <summary>
        /// Gets the appointment used in the dialog.
        /// </summary>
        public IAppointment EditAppointment
        {
            get { return editAppointment; }
        }


        private Scheduler scheduler;

        /// <summary>
        /// Gets the Scheduler control owning the dialog.
        /// </summary>
        public Scheduler Scheduler
        {
            get { return scheduler; }
        }

        private View view;

        /// <summary>
        /// Gets or sets the view where the appointment is added.
        /// </summary>
        public View View
        {
            get { return view; }
            set { view = value; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Fired when a property value of an Scheduler element changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when a property value of a scheduler element changes
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called first to initialize the settings of the dialog when created.
        /// </summary>
        /// <param name="appointment"></param>
        public void InitializeAppointmentSettings(IAppointment appointment)
        {
            // Clears any result left from an earlier showing, so a reused dialog does not report a
            // stale choice.
            DialogResult = null;
        }
        /// <summary>
        /// Called last to get the user settings in the dialog and save them to the appointment.
        /// </summary>
        /// <param name="appointment"></param>
        public void SaveSettingsToAppointment(IAppointment appointment)
        {
        }

        /// <summary>
        /// Initializes the dialog to setup initial values and style.
        /// </summary>
        /// <param name="scheduler"></param>
        /// <param name="appointment"></param>
        public void InitializeDialog(Scheduler scheduler, IAppointment appointment, View view)
        {
            // The fields must be set before the two calls below, because both read Scheduler.
            this.scheduler = scheduler;
            this.editAppointment = appointment;
            this.view = view;

            InitializeLocalizationStrings();
            SetStyle();
        }

        /// <summary>
        /// Applies a default style to the dialog.
        /// </summary>
        protected virtual void SetStyle()
        {
            // A null title background keeps the window's existing one. The other styles below are
            // assigned even when null.
            if (this.Scheduler.DialogTitleBackground != null)
            {
                TitleBackground = this.Scheduler.DialogTitleBackground;
            }
            this.Style = this.Scheduler.DialogStyle;
            this.OKButton.Style = this.Scheduler.DialogButtonStyle;
            this.CancelButton.Style = this.Scheduler.DialogButtonStyle;
            this.SeriesButton.Style = this.Scheduler.DialogRadioButtonStyle;
            this.OccurenceButton.Style = this.Scheduler.DialogRadioButtonStyle;
        }

        /// <summary>
        /// Sets the text of the dialog from the Localization class in Scheduler.
        /// </summary>
        protected virtual void InitializeLocalizationStrings()
        {
            this.Title = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.OccurenceDialogTitleName);
            this.RecurringTextBlock.Text = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.OccurenceDialogPromtText);
            this.SeriesButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.OccurenceDialogSeriesName);
            this.OccurenceButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.OccurenceDialogOccurenceAppointmentName);
            this.OKButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.OccurenceDialogOKButtonName);
            this.CancelButton.Content = this.Scheduler.Localization.GetString(SchedulerLocalizationNames.OccurenceDialogCancelButtonName);
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs only on OK. Cancel leaves OpenSeries at whatever value it held before.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an unset or indeterminate series button counts as
            // choosing the single occurrence.
            OpenSeries = this.SeriesButton.IsChecked.HasValue && this.SeriesButton.IsChecked.Value ? true : false;
            // Setting DialogResult closes the ChildWindow, so OpenSeries must be assigned before
            // this line.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion
    }
}
