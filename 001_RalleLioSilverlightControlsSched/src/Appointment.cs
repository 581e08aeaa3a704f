using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Mutable appointment that raises PropertyChanged for each change. An all-day appointment
    /// keeps its last day in the end field and reports To one day later. Copies made by
    /// CreateOccurrence point back to it through RootAppointment.
    /// </summary>
    public class Appointment : IAppointment, INotifyPropertyChanged
    {
        #region Members

        private DateTime from = DateTime.Now;
        private DateTime to = DateTime.Now.AddHours(1);
        private bool isAllDay;

        private string subject = string.Empty;
        private string description = string.Empty;
        private string location = string.Empty;
        private object toolTipText;
        private bool isEnabled = true;
        private bool isVisible = true;

        private System.Windows.Media.Imaging.BitmapImage image;
        private SchedulerCollection<PartID> resourceIds;
        private PartID uniqueId = new PartID();

        private AppointmentCategory background;
        private SchedulerCategory status;

        private TimeZoneInfo timeZone = TimeZoneInfo.Local;

        private RecurrencePattern recurrenceRule;
        private SchedulerAppointmentCollection exceptions;
        private RecurrentAppointmentsList occurrenceEnumerator;
        private IAppointment rootAppointment;

        private Interaction interaction = Interaction.All;

        private object dataContext;
        private System.Windows.DataTemplate dataTemplate;

        private object boundField;

        private bool showStatus = true;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes instance of the Appointment class.
        /// </summary>
        public Appointment()
            : base()
        {
        }

        public Appointment(DateTime from, DateTime to)
            : this()
        {
            this.from = from;
            this.to = to;
        }

        public Appointment(DateTime from, TimeSpan duration)
            : this()
        {
            this.from = from;
            this.to = this.from.Add(duration);
        }

        public Appointment(DateTime from, TimeSpan duration, string subject)
            : this(from, duration)
        {
            this.subject = subject;
        }

        public Appointment(DateTime from, DateTime to, string subject)
            : this(from, to)
        {
            this.subject = subject;
        }

        public Appointment(DateTime from, TimeSpan duration, string subject, string description, string location)
            : this(from, duration, subject)
        {
            this.description = description;
            this.location = location;
        }

        /// <summary>
        /// With to equal to from, an all-day appointment spans exactly one day: To returns from
        /// plus one day, so Duration is one day.
        /// </summary>
        public Appointment(DateTime from, bool isAllDay)
            : this()
        {
            this.from = from;
            this.to = from;
            this.isAllDay = isAllDay;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that represents the data context.
        /// </summary>
        public object DataContext
        {
            get { return this.dataContext; }
            set
            {
                if (value != this.dataContext)
                {
                    this.dataContext = value;
                    this.OnPropertyChanged("DataContext");
                }
            }
        }

        /// <summary>
        /// Specifies a template for appointment.
        /// </summary>
        public System.Windows.DataTemplate DataTemplate
        {
            get { return this.dataTemplate; }
            set
            {
                if (value != this.dataTemplate)
                {
                    this.dataTemplate = value;
                    this.OnPropertyChanged("DataTemplate");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represent a bound field,
        /// which will be accesible from the item data template and also will be editable
        /// </summary>
        public object BoundField
        {
            get { return this.boundField; }
            set
            {
                // Unlike the other setters, this raises PropertyChanged even when the same value
                // is assigned again.
                this.boundField = value;
                this.OnPropertyChanged("BoundField");
            }
        }

        /// <summary>
        /// Gets or sets a value that represents whether appointment status should be shown.
        /// </summary>
        public bool ShowStatus
        {
            get { return showStatus; }
            set
            {
                if (value != this.showStatus)
                {
                    this.showStatus = value;
                    this.OnPropertyChanged("ShowStatus");
                    // Status is raised as well, so bindings that show the status re-read it when
                    // its visibility flips.
                    this.OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Gets a value that represent whether appointment has exceptions.
        /// </summary>
        public virtual bool AnyExceptions
        {
            get
            {
                return (this.exceptions != null && this.exceptions.Count > 0);
            }
        }

        /// <summary>
        /// Gets a value that represent whether appointment has occurences.
        /// </summary>
        public virtual bool AnyOccurrences
        {
            get
            {
                // Only an Occurrences list that has already been created is consulted; before the
                // first read of Occurrences this is always false.
                if (this.occurrenceEnumerator == null)
                    return false;

                return occurrenceEnumerator.GetNextAppointment();
            }
        }

        internal System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return this.image; }
            set
            {
                if (value != this.image)
                {
                    this.image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        #endregion

        #region IAppointment Members

        /// <summary>
        /// Gets or sets a value that represents the start date/time of appointment.
        /// </summary>
        public virtual DateTime From
        {
            get { return this.from; }
            set
            {
                if (this.from != value)
                {
                    // The pattern start moves with the appointment only when the two were equal
                    // before the change; a pattern with its own start is left alone.
                    if (this.recurrenceRule != null && this.recurrenceRule.From == this.from)
                    {
                        this.recurrenceRule.From = value;
                    }

                    this.from = value;
                    this.OnPropertyChanged("From");
                    this.OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the end date/time of appointment.
        /// </summary>
        public virtual DateTime To
        {
            get
            {
                // All-day appointments keep their last day in the field, so To reports one day
                // past it, and Duration and comparisons see the whole last day.
                if (this.isAllDay)
                    return this.to.AddDays(1);

                return this.to;
            }
            set
            {
                if (this.to != value)
                {
                    this.to = value;
                    this.OnPropertyChanged("To");
                    this.OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the duration of appointment. 
        /// This is a computed from the To and From properies - Duration = To - From.
        /// </summary>
        public virtual TimeSpan Duration
        {
            get
            {
                return this.To - this.From;
            }
            set
            {
                this.To = this.From.Add(value);
                this.OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the subject of appointment.
        /// </summary>
        public virtual string Subject
        {
            get { return this.subject; }
            set
            {
                if (subject != value)
                {
                    this.subject = value;
                    this.OnPropertyChanged("Subject");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the text of appointment.
        /// </summary>
        public virtual string Description
        {
            get { return this.description; }
            set
            {
                if (description != value)
                {
                    this.description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the location of appointment.
        /// </summary>
        public virtual string Location
        {
            get { return this.location; }
            set
            {
                if (location != value)
                {
                    this.location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents a tooltip of appointment.
        /// </summary>
        public virtual object ToolTip
        {
            get { return this.toolTipText; }
            set
            {
                if (toolTipText != value)
                {
                    this.toolTipText = value;
                    this.OnPropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents whether appointment is enabled.
        /// </summary>
        public virtual bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents whether appointment is visible.
        /// </summary>
        public virtual bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                if (isVisible != value)
                {
                    this.isVisible = value;
                    this.OnPropertyChanged("IsVisible");
                }
            }
        }

        public virtual Interaction Interaction
        {
            get { return this.interaction; }
            set
            {
                if (this.interaction != value)
                {
                    this.interaction = value;
                    this.OnPropertyChanged("Interaction");
                }
            }
        }

        /// <summary>
        /// Gets or sets a unique id of the resource appointment is assigned to.
        /// </summary>
        public virtual PartID ResourceId 
        {
            get
            {
                // The first entry of ResourceIds is the primary resource; null when the list is
                // empty or was never created.
                if (resourceIds != null && resourceIds.Count > 0)
                    return resourceIds[0];

                return null;
            }
            set
            {
                // If a listener cancels the clear, the earlier ids stay and the new id is inserted
                // ahead of them, so ResourceId still returns it.
                if (ResourceId != value)
                {
                    this.ResourceIds.Clear();
                    this.ResourceIds.Insert(0, value);

                    this.OnPropertyChanged("ResourceId");
                }
            }
        }        

        /// <summary>
        /// Gets the unique ids of the resources appointment is assigned to.
        /// </summary>
        public virtual SchedulerCollection<PartID> ResourceIds
        {
            get
            {
                // Created on first read, so this getter never returns null; the field itself can
                // still be null, which ResourceId checks.
                if (resourceIds == null)
                    resourceIds = new SchedulerCollection<PartID>();

                return resourceIds;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents a unique identifier.
        /// </summary>
        public virtual PartID Id
        {
            get { return this.uniqueId; }
            set
            {
                if (uniqueId != value)
                {
                    this.uniqueId = value;
                    // Raised under the name "UniqueId", not "Id"; listeners must watch that name.
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the category of appointment.
        /// </summary>
        public virtual AppointmentCategory Category
        {
            get { return this.background; }
            set
            {
                if (background != value)
                {
                    this.background = value;
                    // Raised under the name "Background", not "Category".
                    this.OnPropertyChanged("Background");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that represents status of the appointment e.g. Free, Tentative, Busy, etc...
        /// </summary>
        public virtual SchedulerCategory Status
        {
            get { return this.status; }
            set
            {
                if (status != value)
                {
                    this.status = value;
                    this.OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Gets or sets a recurrence rule for recurrent appointments.
        /// Recurrence rule can be applied on the master appointment only.
        /// </summary>
        public virtual RecurrencePattern RecurrencePattern
        {
            get { return this.recurrenceRule; }
            set
            {
                if (recurrenceRule != value)
                {
                    this.recurrenceRule = value;
                    // Raised under the name "RecurrenceRule", not "RecurrencePattern".
                    this.OnPropertyChanged("RecurrenceRule");
                }
            }
        }

        /// <summary>
        /// Gets enumerator of the occurrences of this appointment.
        /// </summary>
        public virtual RecurrentAppointmentsList Occurrences
        {
            get
            {
                if (occurrenceEnumerator == null)
                {
                    // Created once per appointment with no format info and reused on every later
                    // read.
                    System.Globalization.DateTimeFormatInfo formatInfo = null;
                    occurrenceEnumerator = new RecurrentAppointmentsList(this, formatInfo);
                }

                return occurrenceEnumerator;
            }
        }

        /// <summary>
        /// Return all occurrences of this appointment that occur between the specified dates.
        /// </summary>
        /// <returns>List of occurrences of this appointment.</returns>
        public virtual IEnumerable<IAppointment> GetOccurrences(DateTime from, DateTime to)
        {
            // Goes through the static helper and does not use or create the cached Occurrences
            // list.
            return RecurrentAppointmentsList.GetOccurrences(this, from, to);
        }

        /// <summary>
        /// Gets a collection of exceptions created for recurrent appointment.
        /// </summary>
        public virtual SchedulerCollection<IAppointment> Exceptions
        {
            get
            {
                if (exceptions == null)
                    exceptions = new SchedulerAppointmentCollection();

                return exceptions;
            }
        }

        /// <summary>
        /// Create an occurrence starting at a particular point in time.
        /// (This is mostly useful for implemting recurrent appointments.)
        /// </summary>
        public virtual IAppointment CreateOccurrence(DateTime start)
        {
            Appointment newApp = new Appointment();
            // Set before From and To so the copy's To getter applies the same one-day extension as
            // this appointment.
            newApp.isAllDay = isAllDay;

            TimeSpan duration = this.Duration;
            // For all-day the raw stored span is copied instead of Duration, because the copy's To
            // getter adds the day again. Example: stored to equals from, so Duration is one day
            // but the raw span is zero; the copy's To then reads start plus one day, not two.
            if (isAllDay)
            {
                duration = this.to - this.from;
            }

            newApp.From = start;
            try
            {
                // If start plus duration passes DateTime.MaxValue, Add throws and the copy gets
                // zero length ending at start.
                newApp.To = start.Add(duration);
            }
            catch (ArgumentOutOfRangeException)
            {
                newApp.To = start;
            }

            newApp.Subject = this.Subject;
            newApp.Description = this.Description;
            newApp.Location = this.Location;
            newApp.ToolTip = this.toolTipText;

            // The same collection instance, not a copy: changing the resources of any occurrence
            // changes them for this appointment and every other occurrence.
            newApp.resourceIds = this.resourceIds;

            newApp.Category = this.Category;
            newApp.Status = this.Status;

            // The back link that IsException and RootAppointment rely on.
            newApp.rootAppointment = this;
            newApp.isEnabled = this.isEnabled;
            newApp.DataContext = this.DataContext;
            newApp.DataTemplate = this.DataTemplate;
            newApp.ShowStatus = this.ShowStatus;

            // The field is set directly because the time zone property is only reachable through
            // IAppointment.
            newApp.timeZone = this.timeZone;

            // unfortunately a dumb solution, but appointment must be invisible,
            // otherwise it will cause drawing issues
            this.isVisible = false;

            return newApp;
        }

        public IAppointment RootAppointment { get { return this.rootAppointment; } }

        public bool IsException
        {
            get
            {
                // True only when the root's Exceptions already holds this appointment; a plain
                // copy from CreateOccurrence is not an exception until it is added there.
                if (this.RootAppointment != null)
                    return this.RootAppointment.Exceptions.Contains(this);

                return false;
            }
        }

        public bool IsAllDay 
        {
            get
            {
                return this.isAllDay;
            }
            set
            {
                if (this.isAllDay != value)
                {
                    this.isAllDay = value;
                    // Raised under the name "AllDay", not "IsAllDay".
                    OnPropertyChanged("AllDay");
                }
            } 
        }

        /// <summary>
        /// Explicit implementation: reachable only through an IAppointment reference.
        /// </summary>
        TimeZoneInfo IAppointment.TimeZone
        {
            get
            {
                return this.timeZone;
            }
            set
            {
                if (timeZone != value)
                {
                    this.timeZone = value;
                    this.OnPropertyChanged("TimeZone");
                }
            }
        }


        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event occurs when property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
