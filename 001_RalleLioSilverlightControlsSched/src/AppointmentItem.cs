using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Resources;
using RalleLio.Silverlight.Extensions;
using RalleLio.Silverlight.Menu;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents an scheduler appointment item.
    /// </summary>
    /// <remarks>Appointments are elements of the Scheduler that specify a event associated with a given schedule</remarks>    
    public class AppointmentItem : ContentControl, ISchedulerElement, INotifyPropertyChanged
    {
#region Template parts
        const string DefaultStatusBorderName = "DefaultStatusBorder";
        const string HighlightStatusBorderName = "HighlightStatusBorder";
        const string SelectedStatusBorderName = "SelectedStatusBorder";
        const string DefaultBorderName = "DefaultBorder";
        const string HighlightBorderName = "HighlightBorder";
        const string SelectionBorderName = "SelectionBorder";
        const string DisabledBorderName = "DisabledBorder";
        const string RecurrenceImageName = "ReccurenceImage";
#endregion

        #region Fields

        Scheduler scheduler;
        View view;
        bool isSelected;
        Rect bounds;
        IAppointment appointment;
        DateTime from;
        DateTime to;
        BitmapImage image;

        internal Border Status { get; set; }
        internal int column = -1;
        internal int columnSpan = 1;
        internal int columnsCount = 1;
        Border defaultBorder;
        Border highlightBorder;
        Border selectionBorder;
        Border disabledBorder;
        Border highlightStatusBorder;
        Border selectionStatusBorder;
        Image recurrenceImage;

        internal double scrollOffset = 0;
        #endregion

#region Constructors	
        /// <summary>
        /// Creates an instance of AppointmentItem.
        /// </summary>
        /// <param name="scheduler">The scheduler that contains this appointment</param>
        /// <param name="view">The view that displays this appointment.</param>
        /// <param name="appointment">The appointment that represents this instance.
        /// </param>
        public AppointmentItem(Scheduler scheduler, View view,IAppointment appointment)
        {
            this.scheduler = scheduler;
            this.view = view;
            this.appointment = appointment;
            this.DefaultStyleKey = typeof(AppointmentItem);            
        }
        /// <summary>
        /// Creates a new instance of AppointmentItem.
        /// </summary>
        public AppointmentItem()
        {
            this.DefaultStyleKey = typeof(AppointmentItem);            
        }
#endregion
        ~AppointmentItem()
        {            
            this.IsEnabledChanged -= AppointmentItem_IsEnabledChanged;
        }

        #region Dependency Properties

        #region CornerRadii

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius"
          , typeof(CornerRadius)
          , typeof(AppointmentItem)
          , null);
        /// <summary>
        /// Gets or sets the corner radius of the items border.        
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
        #endregion

        #region StatusCategoryVisibility

        public static readonly DependencyProperty StatusCategoryVisibilityProperty
            = DependencyProperty.Register(
            "StatusCategoryVisibility"
          , typeof(Visibility)
          , typeof(AppointmentItem),
          new PropertyMetadata(
            Visibility.Visible
          , new PropertyChangedCallback(AppointmentItem.OnStatusCategoryVisibilityPropertyChanged))
          );
        /// <summary>
        /// Gets or sets the visibility of the StatusCategory.
        /// </summary>
        public Visibility StatusCategoryVisibility
        {
            get
            {
                return (Visibility)GetValue(StatusCategoryVisibilityProperty);
            }
            set
            {
                SetValue(StatusCategoryVisibilityProperty, value);
            }
        }
        private static void OnStatusCategoryVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
        }
        #endregion

        #region StatusCategory

        public static readonly DependencyProperty StatusCategoryProperty
            = DependencyProperty.Register(
            "StatusCategory"
          , typeof(SchedulerCategory)
          , typeof(AppointmentItem),
          new PropertyMetadata(
            null
          , new PropertyChangedCallback(AppointmentItem.OnStatusCategoryPropertyChanged))
          );
        /// <summary>
        /// Gets or sets the status category that is assigned to this appointment.
        /// </summary>
        public SchedulerCategory StatusCategory
        {
            get
            {
                return (SchedulerCategory)GetValue(StatusCategoryProperty);
            }
            set
            {
                SetValue(StatusCategoryProperty, value);
            }
        }
        private static void OnStatusCategoryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            SchedulerCategory newValue = (SchedulerCategory)args.NewValue;
            AppointmentItem owner = d as AppointmentItem;

            if (owner != null) owner.ApplyStatusCategory();
        }
        #endregion
        #region Category

        public static readonly DependencyProperty CategoryProperty
            = DependencyProperty.Register(
            "Category"
          , typeof(AppointmentCategory)
          , typeof(AppointmentItem),
          new PropertyMetadata(
            null
          , new PropertyChangedCallback(AppointmentItem.OnCategoryPropertyChanged))
          );

        /// <summary>
        /// Gets or sets the category that is assigned to this appointment.
        /// </summary>
        public AppointmentCategory Category
        {
            get
            {
                return (AppointmentCategory)GetValue(CategoryProperty);
            }
            set
            {
                SetValue(CategoryProperty, value);
            }
        }
        private static void OnCategoryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            AppointmentCategory newValue = (AppointmentCategory)args.NewValue;
            AppointmentItem owner = d as AppointmentItem;

            if (owner != null) owner.ApplyCategory();
        }
        #endregion

        #endregion
        #region Properties

        #region Appointment
        /// <summary>
        /// Gets or sets the data item that is associated with this appointment.
        /// </summary>
        /// <remarks>By default that is the instance of type IAppointment that was specified in Scheduler.IAppointmentfactory method.</remarks>
        public IAppointment Appointment
        {
            get
            {
                return this.appointment;
            }
            internal set
            {                
                appointment = value;
            }
        }
        #endregion
        #region Scheduler

        /// <summary>
        /// Gets the scheduler that is the owner of this appointment .
        /// </summary>
        public Scheduler Scheduler
        {
            get
            {
                return this.scheduler;
            }
        }
        #endregion
        #region View
        /// <summary>
        /// Gets the view that displays this appointment.
        /// </summary>
        public View View
        {
            get
            {
                return view;
            }
            set
            {
                if (value != view)
                {
                    view = value;
                    OnPropertyChanged("View");
                }
            }
        }
        #endregion
        #region Image

        internal BitmapImage Image
        {
            get
            {
                return image;
            }
            set
            {
                if (value != image)
                {
                    image = value;
                    OnPropertyChanged("Image");
                }
            }
        }
        #endregion
        #region From
        /// <summary>
        /// Gets or sets the start date and time of this appointment.
        /// </summary>
        /// <remarks>You must make sure that the From and To properties specify resonable start and end date and time. Only then the Scheduler will be able to properly layout the current appointment.</remarks>
        public virtual DateTime From
        {
            get
            {
                return FixDateTime(from);
            }
            set
            {
                // The comparison is against the rounded start, not the stored one. A new value
                // equal to the current rounded start is not stored and raises no notification.
                if (From != value)
                {
                    from = value;
                    OnPropertyChanged("From");
                }
            }
        }

        /// <summary>
        /// Start and end times are snapped to the view's timeslot grid outside Month view, so items
        /// line up with slots. The start rounds down and the end rounds up. With TimeslotMinutes
        /// 30, an end of 9:10 becomes 9:30 and a start of 9:10 becomes 9:00. Seconds are cleared
        /// only when the minute was off-grid. View.TimeslotMinutes must be nonzero or the modulo
        /// throws.
        /// </summary>
        private DateTime FixDateTime(DateTime value)
        {
            DateTime v = value;
            // In Month view times are returned unchanged, because layout there is per day rather
            // than per slot.
            if (Scheduler.DisplayViewMode == ViewMode.Month)
                return value;

            // A value is treated as an end time when it equals the stored end time, so it rounds
            // up. A start equal to the end therefore also rounds up.
            bool isTo = value.Equals(to);
            //fix date time for different time slot minutes
            if (value.Minute % View.TimeslotMinutes != 0)
            {
                int difference = value.Minute % View.TimeslotMinutes;
                if (isTo)
                {
                    v = value.AddMinutes(View.TimeslotMinutes - difference);
                }
                else
                {
                    v = value.AddMinutes(-difference);
                }
                //clear seconds if any
                v = new DateTime(v.Year, v.Month, v.Day, v.Hour, v.Minute, 0, 0);
            }
            return v;
        }

        #endregion
        #region To
        /// <summary>
        /// Gets or sets the end date and time of this appointment.
        /// </summary>
        /// <remarks>You must make sure that the From and To properties specify resonable start and end date and time. Only then the Scheduler will be able to properly layout the current appointment.</remarks>
        public virtual DateTime To
        {
            get
            {
                return FixDateTime(to);
            }
            set
            {
                // The comparison is against the rounded end, so a value equal to it is ignored.
                if (To != value)
                {
                    to = value;
                    OnPropertyChanged("To");
                }
            }
        }
        #endregion

        #region Subject
        /// <summary>
        /// Gets or sets the subject of this appointment.
        /// </summary>
        public virtual string Subject
        {
            // Subject, Description and Location read and write through to the appointment, which
            // must be non-null.
            get
            {
                return appointment.Subject;
            }
            set
            {
                if (value != Subject)
                {
                    appointment.Subject = value;
                    OnPropertyChanged("Subject");
                }
            }
        }
        #endregion
        #region Description
        /// <summary>
        /// Gets or sets the description of this appointment.
        /// </summary>
        public virtual string Description
        {
            get
            {
                return appointment.Description;
            }
            set
            {
                if (value != Description)
                {
                    appointment.Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        #endregion
        #region Location
        /// <summary>
        /// Gets or sets the location of this appointment.
        /// </summary>
        public virtual string Location
        {
            get
            {
                return appointment.Location;
            }
            set
            {
                if (value != Location)
                {
                    appointment.Location = value;
                    OnPropertyChanged("Location");
                }
            }
        }
        #endregion
        #region X

        /// <summary>
        /// Gets the x-coordinate of this appointment.
        /// </summary>
        public double X
        {
            get
            {
                return this.Bounds.X;
            }
        }
        #endregion
        #region Y
        /// <summary>
        /// Gets the y-coordinate of this appointment.
        /// </summary>
        public double Y
        {
            get
            {
                return this.Bounds.Y;
            }
        } 
        #endregion
        #region Size
        /// <summary>
        /// Gets the size of this appointmenrt.
        /// </summary>
        public Size Size
        {
            get
            {
                // Only width and height are taken, so the scroll offset does not affect the size.
                Size size = new Size(0, 0);

                Rect bounds = this.Bounds;
                size = new Size(bounds.Width, bounds.Height);

                return size;
            }
        }
        #endregion
        #region Bounds
        /// <summary>
        /// Gets the bounds of this appointment relative to the scheduler.
        /// </summary>
        public Rect Bounds
        {
            // Bounds are stored unscrolled and shifted up by scrollOffset on read. Stored Y 200
            // with scrollOffset 50 reads as Y 150.
            get
            {
                Rect result = this.bounds;
                result = new Rect(result.X, result.Y - scrollOffset, result.Width, result.Height);
                return result;
            }
            internal set
            {
                // The setter compares and stores the unscrolled rectangle.
                if (value != bounds)
                {
                    bounds = value;
                    OnPropertyChanged("Bounds");
                }
            }
        }
        #endregion

        #region IsSelected

        /// <summary>
        /// Gets or sets whether the appointment is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Selection needs an appointment whose Interaction includes CanSelect. Otherwise
                // the item is forced unselected and its visual state is refreshed without raising
                // PropertyChanged.
                if ((this.Appointment != null) && ((this.Appointment.Interaction
                    & Interaction.CanSelect) == Interaction.CanSelect))
                {
                    if (value != isSelected)
                    {
                        isSelected = value;

                        OnPropertyChanged("IsSelected");

                        ChangeVisualState(true);
                    }
                }
                else
                {
                    isSelected = false;
                    ChangeVisualState(true);
                }
            }
        }
        #endregion
        #endregion
        #region Events                

        internal void RaiseMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (this.Scheduler != null)
            {
                this.Scheduler.OnAppointmentMouseDown(new SchedulerAppointmentMouseEventArgs(this.Appointment, e));
            }
        }

        /// <summary>
        /// Each mouse-up raises MouseUp first and then MouseClick, each with its own event args.
        /// </summary>
        internal void RaiseMouseUp(Object sender, MouseButtonEventArgs e)
        {
            if (this.Scheduler != null)
            {
                this.Scheduler.OnAppointmentMouseUp(new SchedulerAppointmentMouseEventArgs(this.Appointment, e));
            }
            if (this.Scheduler != null)
            {
                this.Scheduler.OnAppointmentMouseClick(new SchedulerAppointmentMouseEventArgs(this.Appointment, e));
            }
        }

        #endregion

        #region Methods

        #region MouseEvents

        #region ToolTip

        /// <summary>
        /// Gets or sets a custom tooltip object for this appointment.
        /// </summary>
        public ToolTip ToolTip
        {
            get;
            set;
        }

        #endregion

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IsMouseOver = true;

            // Without a custom tooltip the scheduler builds one for this appointment. A custom one
            // is shown through the scheduler instead.
            if (ToolTip == null)
                this.Scheduler.SetAppointmentToolTip(this.Appointment, this);
            else
            {
                this.Scheduler.ShowToolTip(ToolTip);
            }
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsMouseOver = false;

            // Only a custom tooltip is closed here, and its Tag is cleared on close.
            if (ToolTip != null)
            {
                ToolTip.IsOpen = false;
                ToolTip.Tag = null;
            }
        }

        /// <summary>
        /// Gets whether the mouse is currently over this item.
        /// </summary>
        public bool IsMouseOver
        {
            get
            {
                return isMouseOver;
            }
            // Changes refresh the visual state with transitions; setting the same value does
            // nothing.
            internal set
            {
                if (value != isMouseOver)
                {
                    isMouseOver = value;
                    ChangeVisualState(true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Makes the provided VisualState current.
        /// </summary>
        /// <param name="useTransitions">Determines whether to use transitions.</param>
        public void ChangeVisualState(bool useTransitions)
        {
            // Disabled takes priority over Selected, Selected over MouseOver, and MouseOver over
            // Normal. A selected item under the mouse stays in Selected.
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);                
            }
            else if (IsSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);                
            }
            else if (IsMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);                
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);                
            }

        }

        internal bool isMouseOver;
        /// <summary>
        /// Determines whether the appointment is under the specified point.
        /// </summary>
        public bool HitTest(Point point)
        {
            // This tests the stored, unscrolled bounds. A miss also clears the mouse-over state
            // and refreshes the visual state.
            if (bounds.Contains(point))
                return true;

            IsMouseOver = false;
            ChangeVisualState(true);
            return false;
        }
        [Category("Action")]
        public event PropertyChangedEventHandler PropertyChanged;
        #region OnPropertyChanged
        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)                
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region OnApplyTemplate

        /// <summary>
        /// Builds the visual tree for the <see cref="AppointmentItem"/> control
        /// when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Template parts are looked up before styles are applied. Category changes made before
            // the template exists find null borders and return early, so they are applied again
            // below.
            base.OnApplyTemplate();

            Status = GetTemplateChild(DefaultStatusBorderName) as Border;
            selectionBorder = GetTemplateChild(SelectionBorderName) as Border;
            highlightBorder = GetTemplateChild(HighlightBorderName) as Border;
            defaultBorder = GetTemplateChild(DefaultBorderName) as Border;
            disabledBorder = GetTemplateChild(DisabledBorderName) as Border;
            highlightStatusBorder = GetTemplateChild(HighlightStatusBorderName) as Border;
            selectionStatusBorder = GetTemplateChild(SelectedStatusBorderName) as Border;            
            recurrenceImage = GetTemplateChild(RecurrenceImageName) as Image;

            UpdateImage();
            // The status visibility follows Appointment.ShowStatus only when the template has a
            // status border.
            if (Status != null)
            {
                if (this.Appointment.ShowStatus)
                    StatusCategoryVisibility = Visibility.Visible;
                else
                    StatusCategoryVisibility = Visibility.Collapsed;
            }

            ApplyCategory();
            ApplyStatusCategory();

            // Handlers are added on every template application and removed on Unloaded.
            this.IsEnabledChanged += AppointmentItem_IsEnabledChanged;
            this.Unloaded += AppointmentItem_Unloaded;

            // No transition is used for the first state so the item appears directly in its state.
            ChangeVisualState(false);
        }

        /// <summary>
        /// The template must contain a part named as RecurrenceImageName spells it, and Appointment
        /// must be set. Neither is null-checked here.
        /// </summary>
        protected internal virtual void UpdateImage()
        {
            recurrenceImage.Source = this.Scheduler.GetRecurrenceImage();

            // Only occurrences with a root appointment get full opacity; other items keep the
            // template's opacity. Exception occurrences swap to the exception image.
            if (this.Appointment.RootAppointment != null)
            {                
                recurrenceImage.Opacity = 1.0;
                if(this.Appointment.IsException)
                    recurrenceImage.Source = this.Scheduler.GetRecurrenceExceptionImage();
            }

        }
        void AppointmentItem_Unloaded(object sender, RoutedEventArgs e)
        {
            this.IsEnabledChanged -= AppointmentItem_IsEnabledChanged;
            this.Unloaded -= AppointmentItem_Unloaded;
        }

        void AppointmentItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualState(false);
        }
        #endregion

        /// <summary>
        /// Applies the Category style settings to the current control.
        /// </summary>
        void ApplyCategory()
        {
            if (this.Category != null)
            {
                // All four borders must exist; if any is missing, no category style is applied at
                // all.
                if ((defaultBorder == null)
                    || (highlightBorder == null)
                    || (disabledBorder == null)
                    || (selectionBorder == null))
                    return;

                StyleBlock.ApplyStylePart(defaultBorder, Category.StyleNormal);
                StyleBlock.ApplyStylePart(highlightBorder, Category.StyleHighlight);
                StyleBlock.ApplyStylePart(disabledBorder, Category.StyleDisabled);
                StyleBlock.ApplyStylePart(selectionBorder, Category.StyleSelected);
            }
        }

        /// <summary>
        /// Applies the StatusCategory style settings to the current control.
        /// </summary>
        void ApplyStatusCategory()
        {
            // Status styling runs only when a Category is also set. Without one, a StatusCategory
            // has no effect.
            if (this.Category != null)
            {
                if (Status == null)
                    return;

                if (this.StatusCategory == null)
                    return;

                StyleBlock.ApplyStylePart(Status, StatusCategory.StyleNormal);
                // The highlight status border uses the normal status style, since the status
                // category has no separate highlight style.
                StyleBlock.ApplyStylePart(highlightStatusBorder, StatusCategory.StyleNormal);
                StyleBlock.ApplyStylePart(selectionStatusBorder, StatusCategory.StyleSelected);
            }
        }

        #region Clone
        /// <summary>
        /// Clones the properties of this element to the supplied appointment.
        /// </summary>
        /// <param name="appointment">The appointment item which properties will be provided with the values of this element.</param>
        public void Clone(AppointmentItem appointment)
        {
            // From and To are the rounded values, and the target's setters skip values equal to
            // its own rounded times.
            appointment.From = this.From;
            appointment.To = this.To;
            double x = (double)(this.GetValue(Canvas.LeftProperty));
            double y = (double)(this.GetValue(Canvas.TopProperty));

            appointment.SetValue(Canvas.LeftProperty, x);
            appointment.SetValue(Canvas.TopProperty, y);
            appointment.Width = this.Width;
            appointment.Height = this.Height;
            appointment.Bounds = this.bounds;
            appointment.Category = this.Category;
            appointment.Status = this.Status;
            // These write through to the target's appointment, so it must be set.
            appointment.Location = this.Location;
            appointment.Description = this.Description;
            appointment.Subject = this.Subject;
            appointment.AllowDrop = this.AllowDrop;
            // Selection on the target still depends on its own appointment allowing CanSelect.
            appointment.IsSelected = this.IsSelected;
            appointment.IsMouseOver = this.IsMouseOver;
            appointment.Content = this.Content;
            appointment.ContentTemplate = this.ContentTemplate;
        } 
        #endregion

        #endregion
    }
}
