using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows;
using System.Collections;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Browser;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using ViewModes = RalleLio.Silverlight.Controls.Scheduler;
using RalleLio.Utilities;
using System.Globalization;

namespace RalleLio.Silverlight.Controls.Scheduler
{ 
    /// <summary>
    /// Represents the Scheduler control.
    /// </summary>
    public class Scheduler: Control, INotifyPropertyChanged
    {
        #region Template part names

        /// <summary>
        /// Template part names looked up by OnApplyTemplate. The border and area parts are fetched
        /// with "as" casts, so a template that lacks one of them, or supplies the wrong type,
        /// leaves the matching field null rather than throwing.
        /// </summary>
        private const string ContentBorderName = "ContentBorder";
        private const string DateNavigatorBorderName = "DateNavigatorBorder";
        private const string DateNavigatorName = "DateNavigationElement";
        private const string LayoutGridName = "LayoutGrid";
        private const string ResourceNavigatorName = "ResourceNavigator";
        /// <summary>
        /// Tokens that mark an indexer segment in a bound data property path, such as "[Title]",
        /// and the separator between path parts.
        /// </summary>
        internal const char LeftIndexerToken = '[';
        internal const char PropertyNameSeparator = '.';
        internal const char RightIndexerToken = ']';

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets what Recurrent Appointment operation should result in editing the series or occurence
        /// </summary>
        public RecurrentAppointmentEditMode RecurrentAppointmentEditMode
        {
            // Plain field accessor: unlike most settings here it raises no PropertyChanged, and
            // its stored default is CanEditWithOccurenceDetection.
            get
            {
                return this.recurrenceAppointmentEditMode;
            }
            set
            {
                this.recurrenceAppointmentEditMode = value;
            }
        }

        /// <summary>
        /// Fires OnAppointmentDeleting event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentDeleting(AppointmentCancelEventArgs args)
        {
            // DeleteAppointment reads args.Cancel as soon as this returns, so a handler that sets
            // Cancel stops both the occurrence exclusion and the removal from Appointments.
            if (AppointmentDeleting != null)
            {
                AppointmentDeleting(this, args);
            }
        }

        /// <summary>
        /// Fires OnAppointmentDeleted event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentDeleted(AppointmentEventArgs args)
        {
            // Raised from OnAppointmentsChanged after the Remove has been written back to the data
            // source and the view updated; it carries only the first removed item.
            if (AppointmentDeleted != null)
            {
                AppointmentDeleted(this, args);
            }
        }
        /// <summary>
        /// Fires OnAppointmentEditing event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentEditing(AppointmentEditCancelEventArgs args)
        {
            // ShowAppointmentDialog raises this with Action set to Edit, even when the appointment
            // is null and a new one is about to be created; a handler setting Cancel stops any
            // dialog from opening.
            if (AppointmentEditing != null)
            {
                AppointmentEditing(this, args);
            }
        }
        /// <summary>
        /// Fires OnAppointmentEdited event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentEdited(AppointmentEditEventArgs args)
        {
            // Raised from window_Closing after a dialog result has been saved into the
            // appointment, and also when a dialog for an appointment that is not yet in the
            // collection closes without a true result.
            if (AppointmentEdited != null)
            {
                AppointmentEdited(this, args);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when a Binding to DataSource is completed
        /// </summary>
        public event EventHandler BindingComplete;
        /// <summary>
        /// Occurs when a Binding to DataSource has started
        /// </summary>
        public event EventHandler BindingStart;
        /// <summary>
        /// Occurs when there is a need to get descriptive text for a cell usually for tooltip or cell text purposes.
        /// </summary>
        public event EventHandler<TimeslotEventArgs> TimeslotTextNeeded;
        /// <summary>
        /// Occurs when a window dialog is openning.
        /// </summary>
        public event EventHandler<SchedulerWindowEventArgs> WindowOpening;
        /// <summary>
        /// Occurs when TimeslotsPresenter is rendered.
        /// </summary>
        public event EventHandler<TimeslotsPresenterEventArgs> TimeslotsPresenterRender;
        /// <summary>
        /// Occurs when scheduler appointment item is added.
        /// </summary>
        public event EventHandler<AppointmentItemAddedEventArgs> AppointmentElementAdded;
        /// <summary>
        /// Occurs when the appointment provider has opened a new appointment window.
        /// </summary>
        public event EventHandler<SchedulerDialogEventArgs> AppointmentDialogOpening;
        /// <summary>
        /// Occurs when the navigation provider has opened a new navigation window.
        /// </summary>
        public event EventHandler<SchedulerDialogEventArgs> NavigationDialogOpening;
        /// <summary>
        /// Occurs when context menu is initialized.
        /// </summary>
        public event EventHandler<ContextMenuEventArgs> ContextMenuInitialized;
        /// <summary>
        /// Occurs when context menu is being opened.
        /// </summary>
        public event EventHandler<ContextMenuCancelEventArgs> ContextMenuOpening;
        /// <summary>
        /// Occurs when a visual scheduler item needs to be generated for a corresponding data appointment.
        /// </summary>
        public event EventHandler<AppointmentItemEventArgs> AppointmentElementNeeded;
        /// <summary>
        /// Occurs when new appointment is being created.
        /// </summary>
        public event EventHandler<AppointmentEventArgs> AppointmentCreating;
        /// <summary>
        /// Occurs when new appointment is created.
        /// </summary>
        public event EventHandler<AppointmentEventArgs> AppointmentCreated;
        /// <summary>
        /// Occurs when new appointment is being deleted.
        /// </summary>
        public event EventHandler<AppointmentCancelEventArgs> AppointmentDeleting;
        /// <summary>
        /// Occurs when new appointment is deleted.
        /// </summary>
        public event EventHandler<AppointmentEventArgs> AppointmentDeleted;
        /// <summary>
        /// Occurs when an appointment is being edited.
        /// </summary>
        public event EventHandler<AppointmentEditCancelEventArgs> AppointmentEditing;
        /// <summary>
        /// Occurs when new appointment is edited.
        /// </summary>
        public event EventHandler<AppointmentEditEventArgs> AppointmentEdited;
        /// <summary>
        /// Occurs when new resource is being created.
        /// </summary>
        public event EventHandler<ResourceEventArgs> ResourceCreating;
        /// <summary>
        /// Occurs when new resource is created.
        /// </summary>
        public event EventHandler<ResourceEventArgs> ResourceCreated;
        /// <summary>
        /// Occurs when a resource is deleted.
        /// </summary>
        public event EventHandler<ResourceEventArgs> ResourceDeleted;
        /// <summary>
        /// Occurs when there is a need to provide text for an item in the navigation dialog.
        /// </summary>
        public event EventHandler<NavigationDialogTextNeededEventArgs> NavigationDialogItemTextNeeded;
        /// <summary>
        /// Occurs when a scheduler cell is clicked.
        /// </summary>
        public event EventHandler<SchedulerCellMouseEventArgs> CellMouseDown;
        /// <summary>
        /// Occurs when a scheduler cell is up.
        /// </summary>
        public event EventHandler<SchedulerCellMouseEventArgs> CellMouseUp;
        /// <summary>
        /// Occurs when a scheduler cell is clicked after mouse down and up.
        /// </summary>
        public event EventHandler<SchedulerCellMouseEventArgs> CellMouseClick;
        /// <summary>
        /// Occurs when an appointment in the scheduler is clicked.
        /// </summary>
        public event EventHandler<SchedulerAppointmentMouseEventArgs> AppointmentMouseDown;
        /// <summary>
        /// Occurs when an appointment in the scheduler is up.
        /// </summary>
        public event EventHandler<SchedulerAppointmentMouseEventArgs> AppointmentMouseUp;
        /// <summary>
        /// Occurs when an appointment in the scheduler is clicked after mouse down and mouse up.
        /// </summary>
        public event EventHandler<SchedulerAppointmentMouseEventArgs> AppointmentMouseClick;
        #endregion

        #region Event raisers

        /// <summary>
        /// Fires TimeslotTextNeeded event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnTimeslotTextNeeded(TimeslotEventArgs args)
        {
            // Null-checked forward; handlers receive the scheduler as sender and fill in the
            // arguments they are given.
            if (TimeslotTextNeeded != null)
            {
                TimeslotTextNeeded(this, args);
            }
        }
        /// <summary>
        /// Fires WindowOpening event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnSchedulerWindowOpening(SchedulerWindowEventArgs args)
        {
            // Raised by every dialog path (appointment, occurrence and navigation) just before the
            // window is shown; a handler that sets Cancel keeps the window from being shown.
            if (WindowOpening != null)
            {
                WindowOpening(this, args);
            }
        }
        /// <summary>
        /// Fires AppointmentCreating event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentCreating(AppointmentEventArgs args)
        {
            // CreateAppointment passes in a fresh Appointment; a handler may replace
            // args.Appointment with its own IAppointment implementation, and a null replacement
            // falls back to a plain Appointment.
            if (AppointmentCreating != null)
            {
                AppointmentCreating(this, args);
            }
        }
        /// <summary>
        /// Fires AppointmentCreated event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentCreated(AppointmentEventArgs args)
        {
            // Raised from OnAppointmentsChanged for an Add, after the new item has been written
            // back to a bound source; only the first added item is reported.
            if (AppointmentCreated != null)
            {
                AppointmentCreated(this, args);
            }
        }
        /// <summary>
        /// Fires ResourceDeleted event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnResourceDeleted(ResourceEventArgs args)
        {
            // Raised from OnResourcesChanged for a Remove, after RemoveRecords has run, with the
            // first removed resource.
            if (ResourceDeleted != null)
            {
                ResourceDeleted(this, args);
            }
        }
        /// <summary>
        /// Fires ResourceCreated event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnResourceCreated(ResourceEventArgs args)
        {
            // Raised from OnResourcesChanged for an Add, with the first added resource only.
            if (ResourceCreated != null)
            {
                ResourceCreated(this, args);
            }
        }
        /// <summary>
        /// Fires ResourceCreating event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnResourceCreating(ResourceEventArgs args)
        {
            // CreateResource lets a handler replace args.Resource; null falls back to a plain
            // Resource.
            if (ResourceCreating != null)
            {
                ResourceCreating(this, args);
            }
        }
        /// <summary>
        /// Fires AppointmentElementNeeded event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentElementNeeded(AppointmentItemEventArgs args)
        {
            // PrepareVisualAppointment raises this after it has filled in the item's text,
            // categories and default template, so a handler can override any of those values.
            if (AppointmentElementNeeded != null)
            {
                AppointmentElementNeeded(this, args);
            }
        }
        /// <summary>
        /// Fires ContextMenuInitialized event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnContextMenuInitialized(ContextMenuEventArgs args)
        {
            // Raised as the last step of InitializeContextMenu, once every item has been added and
            // styled, so handlers see and may change the final item list.
            if (ContextMenuInitialized != null)
            {
                ContextMenuInitialized(this, args);
            }
        }
        /// <summary>
        /// Fires ContextMenuOpening event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnContextMenuOpening(ContextMenuCancelEventArgs args)
        {
            // The right-click handler opens args.ContextMenu only when no handler set Cancel and
            // the menu is not null, so a handler can suppress the menu or supply a different one.
            if (ContextMenuOpening != null)
            {
                ContextMenuOpening(this, args);
            }
        }
        /// <summary>
        /// Fires NavigationDialogItemTextNeeded event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnNavigationDialogItemTextNeeded(NavigationDialogTextNeededEventArgs args)
        {
            // Null-checked forward with the scheduler as sender.
            if (NavigationDialogItemTextNeeded != null)
            {
                NavigationDialogItemTextNeeded(this, args);
            }
        }

        #endregion

        #region Mouse events
        /// <summary>
        ///  Fires OnScheduleAppointmentMouseDown event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentMouseDown(SchedulerAppointmentMouseEventArgs args)
        {
            // The mouse raisers below are protected internal virtual: code in the same assembly
            // can raise them, and subclasses can override them to intercept. Each one forwards
            // only when a handler is attached.
            if (AppointmentMouseDown != null)
            {
                AppointmentMouseDown(this, args);
            }
        }
        /// <summary>
        ///  Fires OnScheduleAppointmentMouseUp event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentMouseUp(SchedulerAppointmentMouseEventArgs args)
        {
            if (AppointmentMouseUp != null)
            {
                AppointmentMouseUp(this, args);
            }
        }
        /// <summary>
        ///  Fires OnScheduleAppointmentMouseClick event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentMouseClick(SchedulerAppointmentMouseEventArgs args)
        {
            if (AppointmentMouseClick != null)
            {
                AppointmentMouseClick(this, args);
            }
        }
        /// <summary>
        ///  Fires OnScheduleCellMouseDown event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnCellMouseDown(SchedulerCellMouseEventArgs args)
        {
            if (CellMouseDown != null)
            {
                CellMouseDown(this, args);
            }
        }

        /// <summary>
        ///  Fires OnScheduleCellMouseClick event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnCellMouseClick(SchedulerCellMouseEventArgs args)
        {
            if (CellMouseClick != null)
            {
                CellMouseClick(this, args);
            }
        }
        /// <summary>
        ///  Fires OnScheduleCellMouseUp event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnCellMouseUp(SchedulerCellMouseEventArgs args)
        {
            if (CellMouseUp != null)
            {
                CellMouseUp(this, args);
            }
        }

        #endregion

        #region Private Variables

        internal bool EnableColumnResize;
        /// <summary>
        /// Fired when a new Fast Navigation feedback content must be generated
        /// </summary>
        public event EventHandler<NavigationFeedbackEventArgs> FastNavigationFeedbackContentNeeded;
        /// <summary>
        /// Fires OnFastNavigationFeedbackContentNeeded
        /// </summary>
        /// <param name="args"></param>
        protected internal virtual void OnFastNavigationFeedbackContentNeeded(NavigationFeedbackEventArgs args)
        {
            // Null-checked forward; handlers supply the feedback content through the arguments.
            if (FastNavigationFeedbackContentNeeded != null)
            {
                FastNavigationFeedbackContentNeeded(this, args);
            }
        }

        /// <summary>
        /// Set to true by the right-click handler in day-style views and cleared again when the
        /// click lands on an appointment or a cell. InitializeContextMenu adds the timeslot-size
        /// items only while it is still true.
        /// </summary>
        private bool showTimeSlots;
        /// <summary>
        /// Scheduler-relative position of the last right click. contextMenu_ItemClicked reuses it
        /// to find the target cell for a new appointment, because the menu click itself carries no
        /// position over the view.
        /// </summary>
        private Point mouseRightClickPoint;
        /// <summary>
        /// Set by the first navigationTimer tick, that is, once a navigation has lasted past the
        /// timer interval; EndNavigation clears it and forces a full reset of the view.
        /// </summary>
        private bool isNavigating;
        /// <summary>
        /// Template areas: dayView serves the Day, Week and WorkWeek modes, while monthView serves
        /// Month only.
        /// </summary>
        private DayViewArea dayView;
        private MonthViewArea monthView;
        private Grid viewParent;
        private bool isTemplateApplied;
        /// <summary>
        /// The tooltip most recently passed to ShowToolTip; the two timer tick handlers act on this
        /// one.
        /// </summary>
        private ToolTip toolTip;
        /// <summary>
        /// True for the whole of DataBind, so that AddNewRecords and RemoveRecords do not write
        /// rows back into the source they are being read from.
        /// </summary>
        internal bool bindingInProgress;
        /// <summary>
        /// The last time passed to GoToTime outside month mode. It is replayed after template
        /// application and on Loaded, because the day area it scrolls may not exist when GoToTime
        /// is first called.
        /// </summary>
        private TimeSpan? navigationTime;
        /// <summary>
        /// Each value assigned to DisplayViewMode is appended here; ApplyView walks it backwards to
        /// find the most recent day-style mode other than the current one.
        /// </summary>
        private List<ViewMode> viewModesHistory = new List<ViewMode>();
        private RecurrentAppointmentEditMode recurrenceAppointmentEditMode = RecurrentAppointmentEditMode.CanEditWithOccurenceDetection;

        #endregion

        #region Constructor and template

        /// <summary>
        /// Initializes a new instance of the Scheduler control.
        /// </summary>
        public Scheduler()
        {
            // The default style key is set only outside the designer, while the minimum size and
            // the data connections are set in both cases.
            if (!DesignerProperties.IsInDesignTool)
            {
                this.DefaultStyleKey = typeof(Scheduler);
            }
            this.MinWidth = 200;
            this.MinHeight = 200;
            // The sources still hold their default (null) values at this point, so both
            // connections start with no data; the source-changed callbacks later assign DataSource
            // and wire events.
            this.AppointmentsDataConnection = new SchedulerDataConnection(this, this.AppointmentsSource);
            this.ResourcesDataConnection = new SchedulerDataConnection(this, this.ResourcesSource);
            this.appointments = new SchedulerAppointmentCollection();
            this.resources = new SchedulerResourcesCollection();
            this.statuses = new SchedulerCategoriesContainer();
            this.categories = new SchedulerCategoriesContainer();
            // The containers created above are also stored in the dependency properties, so the
            // fields and property values refer to the same instances until a caller replaces a
            // property.
            this.AppointmentStatusCategoriesContainer = this.statuses;
            this.AppointmentCategoriesContainer = this.categories;
            // Any change inside WorkTime re-renders the current view element through
            // workTime_PropertyChanged.
            this.workTime = new WorkTime();
            this.workTime.PropertyChanged += new PropertyChangedEventHandler(workTime_PropertyChanged);
            // All four view objects are created up front with this scheduler as owner, and
            // WorkWeek becomes the initial View.
            this.schedulerDayView = new DayView(this);
            this.schedulerMonthView = new MonthView(this);
            this.schedulerWorkWeekView = new WorkWeekView(this);
            this.schedulerWeekView = new WeekView(this);
            this.view = this.schedulerWorkWeekView;
            if (!DesignerProperties.IsInDesignTool)
            {
                // Collection handlers, the initial date and the navigation timer are set up only
                // outside the designer, so design-time instances never react to collection
                // changes.
                this.appointments.CollectionChanged += new EventHandler<CollectionChangedEventArgs>(appointments_CollectionChanged);
                this.resources.CollectionChanged += new EventHandler<CollectionChangedEventArgs>(resources_CollectionChanged);
                // Goes through the DisplayDate setter, which stores today's date at midnight in
                // View.From, ends any navigation and resets the view.
                this.DisplayDate = DateTime.Now.Date;
                // A 300 ms one-shot window: BeginNavigation starts the timer and the first tick
                // sets isNavigating and stops it, so a navigation counts as fast only if
                // EndNavigation has not been called within 300 ms.
                this.navigationTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                this.navigationTimer.Tick += new EventHandler(navigationTimer_Tick);
            }
        }

        /// <summary>
        /// The tick also stops the timer, so it runs at most once per BeginNavigation.
        /// </summary>
        private void navigationTimer_Tick(object sender, EventArgs e)
        {
            this.isNavigating = true;
            this.navigationTimer.Stop();
        }

        /// <summary>
        /// Builds the visual tree of the scheduler when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The layout grid uses a hard cast, so a LayoutGrid part of another type throws here;
            // the remaining parts use "as" and may end up null.
            base.OnApplyTemplate();
            Grid layoutGrid = (Grid)GetTemplateChild(LayoutGridName);
            this.DateNavigatorBorder = GetTemplateChild(DateNavigatorBorderName) as Border;
            this.ContentBorder = GetTemplateChild(ContentBorderName) as Border;
            this.navigationElement = GetTemplateChild(DateNavigatorName) as NavigationElement;
            this.resourceNavigator = GetTemplateChild(ResourceNavigatorName) as ResourceNavigation;
            this.LayoutGrid = layoutGrid;
            this.dayView = GetTemplateChild("DayView") as DayViewArea;
            this.monthView = GetTemplateChild("MonthView") as MonthViewArea;
            this.viewParent = GetTemplateChild("ViewParent") as Grid;
            // The day area is the default element, so UpdateStyle and ApplyView have an element to
            // work on; ApplyView then switches to the month area when the mode is Month.
            this.schedulerViewElement = this.dayView;
            ApplyView();
            if (!DesignerProperties.IsInDesignTool)
            {
                // Subscribed on each template application; Dispose removes it again. Unloaded is
                // also raised on a tab switch or a move, so it does not dispose the scheduler.
                this.Loaded += new RoutedEventHandler(Scheduler_Loaded);
            }
            // Replays a GoToTime call made before the template existed, now that a DayViewArea can
            // be scrolled.
            if (this.navigationTime.HasValue)
            {
                GoToTime(this.navigationTime.Value);
            }
            this.isTemplateApplied = true;
        }

        /// <summary>
        /// Forwards to Dispose, and Dispose in turn removes this handler from Unloaded.
        /// </summary>
        private void Scheduler_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Releases the resources and event subscriptions held by the scheduler.
        /// </summary>
        public virtual void Dispose()
        {
            // The collections are cleared while their change handlers are still attached, so the
            // clearing still goes through OnAppointmentsChanged and OnResourcesChanged.
            if (this.contextMenu != null && this.contextMenu.IsOpened)
            {
                // An open context menu is closed first, since the collections and timers it
                // depends on are torn down below.
                this.contextMenu.Close();
            }
            this.Appointments.Clear();
            this.Resources.Clear();
            this.workTime.PropertyChanged -= new PropertyChangedEventHandler(workTime_PropertyChanged);
            this.appointments.CollectionChanged -= new EventHandler<CollectionChangedEventArgs>(appointments_CollectionChanged);
            this.resources.CollectionChanged -= new EventHandler<CollectionChangedEventArgs>(resources_CollectionChanged);
            this.navigationTimer.Tick -= new EventHandler(navigationTimer_Tick);
            this.Loaded -= new RoutedEventHandler(Scheduler_Loaded);
            this.Unloaded -= new RoutedEventHandler(Scheduler_Unloaded);
            // Each timer is stopped and then set to null, so after Dispose the scheduler must not
            // show tooltips, begin navigation or be disposed a second time.
            this.toolTipAfterShowDelayTimer.Stop();
            this.toolTipAfterShowDelayTimer = null;
            this.toolTipDelayTimer.Stop();
            this.toolTipDelayTimer = null;
            this.navigationTimer.Stop();
            this.navigationTimer = null;
            // The areas are disposed only when the template supplied them.
            if (this.dayView != null)
            {
                this.dayView.Dispose();
            }
            if (this.monthView != null)
            {
                this.monthView.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the visible view: it closes tooltips, re-applies the style, swaps in the day or
        /// month area, wires the parts to View, copies settings between day-style views, then
        /// updates, reselects and renders. It is called from OnApplyTemplate, DataBind, RefreshView
        /// and every change of View.
        /// </summary>
        private void ApplyView()
        {
            // Tooltips still open belong to appointment items of the outgoing view, so they are
            // closed before the area is swapped.
            CloseOpenedToolTips();
            // UpdateStyle runs against whichever element was current before the switch below.
            UpdateStyle();
            // Before the template is applied there is nothing to host the areas, so only the style
            // step runs; OnApplyTemplate calls this method again later.
            if (this.viewParent == null)
            {
                return;
            }
            // Only the active area is kept as a child, and visibility is toggled as well, so
            // exactly one of the two areas takes part in layout.
            this.viewParent.Children.Clear();
            if (DisplayViewMode != ViewMode.Month)
            {
                this.dayView.Visibility = Visibility.Visible;
                this.monthView.Visibility = Visibility.Collapsed;
                this.schedulerViewElement = this.dayView;
                this.viewParent.Children.Add(this.dayView);
            }
            else
            {
                this.dayView.Visibility = Visibility.Collapsed;
                this.monthView.Visibility = Visibility.Visible;
                this.schedulerViewElement = this.monthView;
                this.viewParent.Children.Add(this.monthView);
            }
            // The view element, the date navigator and the resource navigator all receive the same
            // View, which keeps dates and resources consistent across them.
            if (this.schedulerViewElement != null)
            {
                this.schedulerViewElement.Scheduler = this;
                this.schedulerViewElement.View = this.View;
            }
            if (this.navigationElement != null)
            {
                this.navigationElement.View = this.View;
                this.navigationElement.Scheduler = this;
            }
            if (this.resourceNavigator != null)
            {
                this.resourceNavigator.Scheduler = this;
                this.resourceNavigator.View = this.View;
            }
            // Needs at least two history entries. Example: history [WorkWeek, Day] with Day
            // current: the index 1 entry (Day) is skipped because it is current, then WorkWeek
            // matches, so schedulerWorkWeekView.CloneSettings is called with the current DayView,
            // and the loop stops at that first match.
            if (this.viewModesHistory.Count > 1)
            {
                for (int i = this.viewModesHistory.Count - 1; i >= 0; i--)
                {
                    ViewMode previousMode = this.viewModesHistory[i];
                    if (previousMode != DisplayViewMode && previousMode != ViewMode.Month)
                    {
                        switch (previousMode)
                        {
                            case ViewMode.Day:
                                if (this.schedulerDayView != null)
                                {
                                    this.schedulerDayView.CloneSettings(this.View as DayView);
                                }
                                break;
                            case ViewMode.Week:
                                if (this.schedulerWeekView != null)
                                {
                                    this.schedulerWeekView.CloneSettings(this.View as DayView);
                                }
                                break;
                            case ViewMode.WorkWeek:
                                if (this.schedulerWorkWeekView != null)
                                {
                                    this.schedulerWorkWeekView.CloneSettings(this.View as DayView);
                                }
                                break;
                        }
                        break;
                    }
                }
            }
            // Clears any fast-navigation flag before the update calls below, so a view switched
            // during navigation does not stay in its deferred state.
            EndNavigation();
            this.View.UpdateView();
            this.View.UpdateViewResources();
            // The current view's resource selection is replaced by whatever the resource navigator
            // has selected.
            if (this.resourceNavigator != null)
            {
                this.View.ClearResourcesSelection();
                this.View.SelectResource(this.resourceNavigator.GetSelectedResource());
            }
            // Selections from the previous view are cleared before rendering, because the cells
            // and items they refer to belong to the old layout.
            ClearAppointmentsSelection();
            ClearCellsSelection();
            this.View.Render();
        }

        /// <summary>
        /// Re-applies the current view and refreshes its elements.
        /// </summary>
        public void RefreshView()
        {
            // After the view is rebuilt, the day area's timeslot ruler is asked to recompute its
            // bounds; the month area has no ruler, so it is skipped.
            ApplyView();
            if (this.ViewElement is DayViewArea)
            {
                DayViewArea dayViewElement = this.ViewElement as DayViewArea;
                if (dayViewElement.TimeslotsPresenter != null)
                {
                    dayViewElement.TimeslotsPresenter.UpdateBounds();
                }
            }
        }

        /// <summary>
        /// OnApplyTemplate replays the stored time too, so the scroll happens whichever of the two
        /// events comes last.
        /// </summary>
        private void Scheduler_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.navigationTime.HasValue)
            {
                GoToTime(this.navigationTime.Value);
            }
        }

        /// <summary>
        /// Pass-through overrides that add no handling of their own; the base Control behavior
        /// applies.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the selected scheduler cells.
        /// </summary>
        public SchedulerCell[] SelectedCells
        {
            get 
            {
                // Prefers the timeslot grid's selection, then the all-day row's. If both are empty
                // in day mode, or the view is Month, the fallback returns the current element's
                // own SelectedCells.
                DayViewArea ctl = this.ViewElement as DayViewArea;
                if (ctl != null)
                {
                    if (ctl.SelectedCells.Length > 0)
                    {
                        return ctl.SelectedCells;
                    }
                    else if (ctl.DayViewAllDayArea.SelectedCells.Length > 0)
                    {
                        return ctl.DayViewAllDayArea.SelectedCells;
                    }
                }
                return this.ViewElement.SelectedCells;
            }
        }
        /// <summary>
        /// Selects an Appointment.
        /// </summary>
        /// <param name="appointment">IAppointment to be selected.</param>
        public void SelectAppointment(IAppointment appointment)
        {
            // A null appointment is ignored rather than clearing the selection; use
            // ClearAppointmentsSelection for that.
            if (appointment == null)
            {
                return;
            }
            this.ViewElement.SelectAppointment(appointment);
        }
        /// <summary>
        /// Selects a scheduler cell.
        /// </summary>
        /// <param name="cell">Scheduler cell to be selected</param>
        public void SelectCell(SchedulerCell cell)
        {
            if (cell == null)
            {
                return;
            }
            this.ViewElement.SelectCell(cell);
        }
        /// <summary>
        /// Determines a scheduler cell selection state.
        /// </summary>
        /// <param name="cell">Scheduler cell whose state is being checked</param>
        /// <returns>A value determining if the cell is selected or not</returns>
        public bool IsSelected(SchedulerCell cell)
        {
            // Reads the flag stored on the cell, so the result does not depend on which view is
            // current.
            if (cell == null)
            {
                return false;
            }
            return cell.IsSelected;
        }
        /// <summary>
        /// Clears the Scheduler cells selection.
        /// </summary>
        public void ClearCellsSelection()
        {
            // The day area keeps separate selections for the timeslot grid and the all-day row,
            // and both are cleared here; the month area has only one.
            DayViewArea dayViewArea = this.ViewElement as DayViewArea;
            MonthViewArea monthViewArea = this.ViewElement as MonthViewArea;
            if (dayViewArea != null)
            {
                dayViewArea.ClearCellsSelection();
                if (dayViewArea.DayViewAllDayArea != null)
	            {
                    dayViewArea.DayViewAllDayArea.UnSelectAllCells();
	            }

            }
            else if (monthViewArea != null)
            {
                monthViewArea.ClearCellsSelection();
            }

        }
        /// <summary>
        /// Clears the Scheduler appointments selection.
        /// </summary>
        public void ClearAppointmentsSelection()
        {
            // Forwards to the current element, which must already exist when this is called.
            this.ViewElement.ClearAppointmentsSelection();
        }
        /// <summary>
        /// Gets or sets the selected scheduler appointment.
        /// </summary>
        public IAppointment SelectedAppointment
        {
            get 
            {
                // In day mode the area that currently holds selected cells decides which selection
                // is asked for its appointment: the timeslot grid first, then the all-day row,
                // then the element itself.
                DayViewArea ctl = this.ViewElement as DayViewArea;
                if (ctl != null)
                {
                    if (ctl.SelectedCells.Length > 0)
                    {
                        return ctl.GetSelectedAppointment();
                    }
                    else if (ctl.DayViewAllDayArea.SelectedCells.Length > 0)
                    {
                        return ctl.DayViewAllDayArea.GetSelectedAppointment();
                    }
                }
                return ViewElement.GetSelectedAppointment();
            }
            set
            {
                // A non-null value replaces every appointment and cell selection with that one
                // appointment, while null clears only appointments and leaves selected cells in
                // place.
                if (value != null)
                {
                    ClearAppointmentsSelection();
                    ClearCellsSelection();
                    SelectAppointment(value);
                }
                else
                {
                    ClearAppointmentsSelection();
                }
            }
        }
        //Layout Grid containing the Scheduler Navigation, Resource Navigation and the Main view.
        private Grid LayoutGrid { get; set; }

        /// <summary>
        /// Returns scheduler cell at certain point.
        /// </summary>
        /// <param name="point">Point to be inspected.</param>
        /// <returns>The cell that has been hit.</returns>
        public SchedulerCell HitTestCell(Point point)
        {
            // Day, Week and WorkWeek test the timeslot grid first and then the all-day row with
            // the same point; Month tests the month area. The point is passed through unchanged,
            // so it must already be in the area's coordinates. A missing area returns null.
            SchedulerCell result = null;
            switch (DisplayViewMode)
            {
                case ViewMode.Day:
                case ViewMode.Week:
                case ViewMode.WorkWeek:
                    if (dayView == null || dayView.DayViewAllDayArea == null)
                    {
                        return null;
                    }
                    result = dayView.HitTestCell(point);
                    if (result == null)
                    {
                        result = dayView.DayViewAllDayArea.HitTestCell(point);
                    }
                    return result;
                case ViewMode.Month:
                    if (monthView == null)
                    {
                        return null;
                    }
                    result = monthView.HitTestCell(point);
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Returns scheduler appointment at certain point.
        /// </summary>
        /// <param name="point">Point to be inspected.</param>
        /// <returns>The appointment that has been hit.</returns>
        public IAppointment HitTestAppointment(Point point)
        {
            // Same dispatch as HitTestCell, but returns the data appointment behind the hit
            // AppointmentItem rather than the visual item.
            AppointmentItem result = null;
            switch(DisplayViewMode)
            {
                case ViewMode.Day:
                case ViewMode.Week:
                case ViewMode.WorkWeek:
                    if (dayView == null || dayView.DayViewAllDayArea == null)
                    {
                        return null;
                    }
                    result = dayView.HitTestAppointment(point);
                    if (result == null)
                    {
                        result = dayView.DayViewAllDayArea.HitTestAppointment(point);
                    }
                    if (result != null)
                    {
                        return result.Appointment;
                    }
                    return null;
                case ViewMode.Month:
                    if (monthView == null)
                    {
                        return null;
                    }
                    result = monthView.HitTestAppointment(point);
                    if (result != null)
                    {
                        return result.Appointment;
                    }
                    return null;
            }
            return null;
        }
        #endregion

        #region override OnMouseRightButtonDown
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            // With the menu disabled the event stays unhandled and nothing is selected.
            if (EnableContextMenu == false)
            {
                return;
            }
            // The click is stored relative to the scheduler; contextMenu_ItemClicked depends on
            // this value later.
            Point controlPoint = e.GetPosition(this);
            mouseRightClickPoint = controlPoint;
            // Top-left corner of the view element in scheduler coordinates; subtracting it turns
            // the click into view-relative coordinates.
            Point newPoint = ViewElement.TransformToVisual(this).Transform(new Point(0, 0));
            double x = mouseRightClickPoint.X;
            double y = mouseRightClickPoint.Y;
            IAppointment appointment = null;
            if (view.ViewMode != ViewModes.ViewMode.Month)
            {
                showTimeSlots = true;
                DayViewArea dayVw = ViewElement as DayViewArea;
                // Moves the origin past the time ruler, whose width is TimeslotsPresenterWidth, so
                // x is measured from the first day column.
                newPoint.X += this.TimeslotsPresenterWidth;
                double allDaySectionHeight = dayVw.AllDayElementHeight + dayVw.DayHeaderElementHeight;
                // Example: view at (0,25), presenter width 53, all-day 40 plus header 20, scroll
                // 100, click (153,300): origin becomes (53,25), and the point is (100,
                // 300-25-60+100) = (100,315) in grid content coordinates, because adding the
                // scroll value turns the viewport offset into a content offset.
                Point relativeOffsetPoint = new Point(
                    x - newPoint.X,
                    y - newPoint.Y - allDaySectionHeight + dayVw.VScrollBar.Value
                    );
                SchedulerCell cell = null;
                // A click on the time ruler skips hit testing, so showTimeSlots stays true and the
                // menu offers timeslot sizes.
                if (x >= newPoint.X)
                {
                    // Below the all-day section the grid is tested with the computed point; inside
                    // it, the all-day row is tested with a position taken relative to that row.
                    if (newPoint.Y + allDaySectionHeight < y)
                    {
                        cell = dayVw.HitTestCell(relativeOffsetPoint);
                        appointment = HitTestAppointment(relativeOffsetPoint);
                    }
                    else
                    {
                        Point allDayPoint = e.GetPosition(dayVw.DayViewAllDayArea);
                        cell = dayVw.DayViewAllDayArea.HitTestCell(allDayPoint);
                        appointment = HitTestAppointment(allDayPoint);
                    }
                    // An appointment wins over the cell underneath it and replaces any selection.
                    // A cell that is already selected is left alone, so right-clicking inside a
                    // multi-cell selection keeps the whole range for the new-appointment action.
                    if (appointment != null)
                    {
                        showTimeSlots = false;
                        ClearAppointmentsSelection();
                        ClearCellsSelection();
                        SelectAppointment(appointment);
                    }
                    else if (cell != null)
                    {
                        showTimeSlots = false;
                        if (!IsSelected(cell))
                        {
                            ClearAppointmentsSelection();
                            ClearCellsSelection();
                            SelectCell(cell);
                        }
                    }
                }
            }
            else
            {
                // The month area has no ruler or all-day row, so only its day-header height is
                // subtracted.
                Point contolPoint = new Point(x - newPoint.X, y - newPoint.Y - monthView.DayHeaderElementHeight);
                SchedulerCell cell = ViewElement.HitTestCell(contolPoint);
                appointment = HitTestAppointment(contolPoint);
                if (appointment != null)
                {
                    showTimeSlots = false;
                    ClearAppointmentsSelection();
                    ClearCellsSelection();
                    SelectAppointment(appointment);
                }
                else if (cell != null)
                {
                    showTimeSlots = false;
                    if (!IsSelected(cell))
                    {
                        ClearAppointmentsSelection();
                        ClearCellsSelection();
                        SelectCell(cell);
                    }
                }
            }
            // The items are rebuilt on every right click, so they always reflect the selection and
            // read-only state just set above.
            InitializeContextMenu();
            ContextMenuCancelEventArgs args;
            args = new ContextMenuCancelEventArgs(this.contextMenu);
            OnContextMenuOpening(args);
            // The menu is opened only if it was not cancelled, is not null and a root visual
            // exists. Otherwise e stays unhandled and the event continues to bubble.
            if (!args.Cancel && args.ContextMenu != null && Application.Current.RootVisual != null )
            {
                GeneralTransform btt = this.TransformToVisual(Application.Current.RootVisual);
                Point controlWindowPoint = btt.Transform(new Point(0, 0));
                // Example: scheduler origin at (200,100) in the root visual and click at (30,40)
                // relative to the scheduler gives a menu position of (230,140).
                Point point = new Point(controlWindowPoint.X + controlPoint.X, controlWindowPoint.Y + controlPoint.Y);
                args.ContextMenu.Open(point);
                e.Handled = true;
            }
        }
        #endregion

        #region Context Menu
        /// <summary>
        /// Initializes the context menu.
        /// </summary>
        protected virtual void InitializeContextMenu()
        {
            // Builds a fresh set of items in the shared contextMenu according to the selection,
            // IsReadOnly, DisplayViewMode and showTimeSlots, then raises ContextMenuInitialized.
            MenuItem editAppointmentContextMenu;

            MenuItem deleteAppointmentContextMenu;
            editAppointmentContextMenu = new MenuItem();
            editAppointmentContextMenu.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuEditAppointmentName);

            deleteAppointmentContextMenu = new MenuItem();
            deleteAppointmentContextMenu.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuDeleteAppointmentName);

            // Old items are removed before the new ones are added. The click handler is detached
            // and then attached again because this runs on every right click, which keeps it to a
            // single subscription.
            this.contextMenu.Items.Clear();
            contextMenu.ItemClicked -= new MenuEventHandler(contextMenu_ItemClicked);
            contextMenu.ItemClicked += new MenuEventHandler(contextMenu_ItemClicked);

            // Edit and delete are listed only for a selected appointment in a writable scheduler.
            // Both stay visible, but each is enabled only when its Interaction flag is set; an
            // appointment with CanEdit alone shows delete greyed out.
            if (this.SelectedAppointment != null && !IsReadOnly)
            {
                this.contextMenu.Items.Add(editAppointmentContextMenu);
                bool deleteEnabled = false;
                bool editEnabled = false;
                if ((SelectedAppointment.Interaction & Interaction.CanDelete) == Interaction.CanDelete)
                {
                    deleteEnabled = true;
                }
                if ((SelectedAppointment.Interaction & Interaction.CanEdit) == Interaction.CanEdit)
                {
                    editEnabled = true;
                }
                deleteAppointmentContextMenu.IsEnabled = deleteEnabled;
                editAppointmentContextMenu.IsEnabled = editEnabled;
                this.contextMenu.Items.Add(deleteAppointmentContextMenu);
                this.contextMenu.Items.Add(new MenuItem() { IsSeparator = true });
            }

 
            MenuItem newAppointmentContextMenu;
            newAppointmentContextMenu = new MenuItem();
            newAppointmentContextMenu.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuNewAppointmentName);

            MenuItem newAllDayAppointmentContextMenu;
            newAllDayAppointmentContextMenu= new MenuItem();
            newAllDayAppointmentContextMenu.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuNewAllDayAppointmentName);

            MenuItem gotoAppointmentContextMenu;
            gotoAppointmentContextMenu = new MenuItem();
            gotoAppointmentContextMenu.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuGoToAppointmentName);

            // Creation items are hidden in read-only mode, while Today and Go To below are always
            // offered.
            if (!IsReadOnly)
            {
                this.contextMenu.Items.Add(newAppointmentContextMenu);
                this.contextMenu.Items.Add(newAllDayAppointmentContextMenu);
                this.contextMenu.Items.Add(new MenuItem() { IsSeparator = true });

                MenuItem newRecurringAppointmentContextMenu;
                newRecurringAppointmentContextMenu = new MenuItem();
                newRecurringAppointmentContextMenu.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuRecurringAppointmentName);

                this.contextMenu.Items.Add(newRecurringAppointmentContextMenu);

                MenuItem separatorItem;
                separatorItem = new MenuItem();
                separatorItem.IsSeparator = true;
                this.contextMenu.Items.Add(separatorItem);
                
            }
            MenuItem todayMenuItem;
            todayMenuItem = new MenuItem();
            todayMenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuTodayName);
            
            this.contextMenu.Items.Add(todayMenuItem);
            this.contextMenu.Items.Add(gotoAppointmentContextMenu);

            // Width and style are applied to the base items here; the branches below apply them
            // again after adding more items.
            foreach (MenuItem contMenu in this.contextMenu.Items)
            {
                contMenu.DropDownWidth = 200;
                contMenu.Style = this.ContextMenuItemStyle;
            }

            // Timeslot sizes appear only in day-style views when the click hit neither a cell nor
            // an appointment. Each item carries its TimeslotTypes value in Tag, which is how
            // contextMenu_ItemClicked tells them apart from the text-matched actions.
            if (DisplayViewMode != ViewMode.Month && showTimeSlots)
            {
                MenuItem sep;
                sep = new MenuItem();
                sep.IsSeparator = true;
                this.contextMenu.Items.Add(sep);

                MenuItem type5MenuItem;
                type5MenuItem = new MenuItem();
                type5MenuItem.Tag = TimeslotTypes.FiveMinutes;
                type5MenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuFiveMinutesName);
                type5MenuItem.AllowCheckState = true;

                MenuItem type10MenuItem;
                type10MenuItem = new MenuItem();
                type10MenuItem.Tag = TimeslotTypes.TenMinutes;
                type10MenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuTenMinutesName);
                type10MenuItem.AllowCheckState = true;


                MenuItem type15MenuItem;
                type15MenuItem = new MenuItem();
                type15MenuItem.Tag = TimeslotTypes.QuarterHour;
                type15MenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuFifteenMinutesName);
                type15MenuItem.AllowCheckState = true;

                MenuItem type30MenuItem;
                type30MenuItem = new MenuItem();
                type30MenuItem.Tag = TimeslotTypes.HalfHour;
                type30MenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuHalfHourName);
                type30MenuItem.AllowCheckState = true;

                MenuItem type60MenuItem;
                type60MenuItem = new MenuItem();
                type60MenuItem.Tag = TimeslotTypes.OneHour;
                type60MenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuHourName);
                type60MenuItem.AllowCheckState = true;

                // Listed from the largest slot (one hour) to the smallest (five minutes).
                this.contextMenu.Items.Add(type60MenuItem);
                this.contextMenu.Items.Add(type30MenuItem);
                this.contextMenu.Items.Add(type15MenuItem);
                this.contextMenu.Items.Add(type10MenuItem);
                this.contextMenu.Items.Add(type5MenuItem);

                // Re-styles every item, including the earlier ones, so the whole menu becomes 240
                // wide when the timeslot items are present.
                foreach (MenuItem contMenu in this.contextMenu.Items)
                {
                    contMenu.DropDownWidth = 240;
                    contMenu.Style = this.ContextMenuItemStyle;
                }

            }
            else if (DisplayViewMode == ViewMode.Month && this.SelectedCells.Length > 0)
            {
                MenuItem showInDayMenuItem;
                showInDayMenuItem = new MenuItem();
                showInDayMenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuShowDateInDayName);

                MenuItem showInWeekMenuItem;
                showInWeekMenuItem = new MenuItem();
                showInWeekMenuItem.Text = Localization.GetString(SchedulerLocalizationNames.ContextMenuShowDateInWeekName);

                this.contextMenu.Items.Add(new MenuItem() { IsSeparator = true });
                this.contextMenu.Items.Add(showInDayMenuItem);
                this.contextMenu.Items.Add(showInWeekMenuItem);

                foreach (MenuItem contMenu in this.contextMenu.Items)
                {
                    contMenu.DropDownWidth = 200;
                    contMenu.Style = this.ContextMenuItemStyle;
                }
            }


            // Raised after all items are in place, so handler changes are not overwritten.
            ContextMenuEventArgs args;
            args = new ContextMenuEventArgs(this.contextMenu);
            this.OnContextMenuInitialized(args);
        }
        /// <summary>
        /// Gets a context menu item with a specific text.
        /// </summary>
        /// <param name="text">Text to be used for lookup.</param>
        /// <returns>The first context menu item with a specific text.</returns>
        public MenuItem GetContextMenuItem(string text)
        {
            // Returns null before any menu exists; otherwise the first item in menu order whose
            // Text equals the argument by ordinal, case-sensitive comparison.
            if (this.contextMenu == null)
            {
                return null;
            }
            foreach (MenuItem item in this.contextMenu.Items)
            {
                if (item.Text.Equals(text))
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Deletes an appointment or an appointment occurrence
        /// </summary>
        /// <param name="appointment">Appointment or a Recurring Appointment occurrence to be deleted</param>
        public void DeleteAppointment(IAppointment appointment)
        {
            // A null appointment is ignored, and a cancelled AppointmentDeleting leaves the
            // appointment untouched.
            if (appointment == null)
            {
                return;
            }
            AppointmentCancelEventArgs args;
            args = new AppointmentCancelEventArgs(appointment);
            this.OnAppointmentDeleting(args);
            if (args.Cancel)
            {
                return;
            }
            // An occurrence of a recurring series is hidden rather than removed: its date is
            // excluded from the root's pattern and it is recorded as an exception. SuspendUpdate
            // and EndUpdate(true) wrap these changes so the collection reports them together.
            if (appointment.RootAppointment != null)
            {
                this.Appointments.SuspendUpdate();
                appointment.IsVisible = false;
                // The check keeps an occurrence that is already an exception from adding its date
                // twice; in that case it is only hidden.
                if (!appointment.RootAppointment.Exceptions.Contains(appointment))
                {
                    appointment.RootAppointment.RecurrencePattern.ExcludedDates.Add(appointment.From.Date);
                    appointment.RootAppointment.Exceptions.Add(appointment);
                }
                this.Appointments.EndUpdate(true);
            }
            else
            {
                // A regular appointment leaves the collection, which runs OnAppointmentsChanged:
                // the row is removed from a bound source, the view is updated and
                // AppointmentDeleted is raised.
                this.Appointments.Remove(appointment);
            }
        }
        // Occurs when the context menu is clicked.
        private void contextMenu_ItemClicked(object sender, MenuEventArgs args)
        {
            // Only the timeslot-size items carry a Tag, and it always holds a TimeslotTypes value.
            // Setting TimeslotType runs its property callback, which passes the new size to the
            // current day-style view.
            if (args.Item.Tag != null)
            {
                TimeslotTypes type = (TimeslotTypes)args.Item.Tag;
                this.TimeslotType = type;
            }
            else
            {
                // The other items are identified by comparing their text with freshly localized
                // strings, so Localization must return the same strings it returned when the menu
                // was built.
                string contextMenuItemText = args.Item.Text;
                string deleteAppointmentLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuDeleteAppointmentName);
                string editAppointmentLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuEditAppointmentName);
                string todayLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuTodayName);
                string newAppointmentLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuNewAppointmentName);
                string newRecurringAppointmentLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuRecurringAppointmentName);
                string newAllDayAppointmentLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuNewAllDayAppointmentName);
                string goToAppointmentsLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuGoToAppointmentName);
                string showDateInWeekLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuShowDateInWeekName);
                string showDateInDayLocalizedText = Localization.GetString(SchedulerLocalizationNames.ContextMenuShowDateInDayName);
                bool recurring = false;
                bool allDayAppointment = false;
                // Navigation, delete, edit and the show-in shortcuts are handled directly. The
                // three "new" items only set flags and fall through to the creation block below.
                if (contextMenuItemText.Equals(goToAppointmentsLocalizedText))
                {                  
                    this.OpenNavigationDialog();
                }
                else if (contextMenuItemText.Equals(todayLocalizedText))
                {
                    this.GoToDate(DateTime.Now.Date);
                }
                else if (contextMenuItemText.Equals(deleteAppointmentLocalizedText))
                {
                    this.DeleteAppointment(this.SelectedAppointment);
                }
                else if (contextMenuItemText.Equals(editAppointmentLocalizedText))
                {
                    this.ShowAppointmentDialog(this.SelectedAppointment);
                }
                else if(contextMenuItemText.Equals(showDateInDayLocalizedText))
                {
                    // The mode is switched first, which positions the new view at the current
                    // date; DisplayDate then moves it to the first selected cell's date when there
                    // is a selection.
                    DateTime selectedDate = this.DisplayDate.Value;
                    if(this.SelectedCells.Length > 0)
                    {
                        selectedDate = this.SelectedCells[0].Date;
                    }
                    this.DisplayViewMode = ViewModes.ViewMode.Day;
                    this.DisplayDate = selectedDate;
                }
                else if (contextMenuItemText.Equals(showDateInWeekLocalizedText))
                {
                    DateTime selectedDate = this.DisplayDate.Value;
                    if (this.SelectedCells.Length > 0)
                    {
                        selectedDate = this.SelectedCells[0].Date;
                    }
                    this.DisplayViewMode = ViewModes.ViewMode.Week;
                    this.DisplayDate = selectedDate;
                }
                else if (contextMenuItemText.Equals(newAllDayAppointmentLocalizedText))
                {
                    allDayAppointment = true;
                }
                else if (contextMenuItemText.Equals(newRecurringAppointmentLocalizedText))
                {                   
                    recurring = true;
                }
                // Plain, recurring and all-day creation share this block; the flags decide
                // IsAllDay and whether the recurrence dialog opens.
                if (contextMenuItemText.Equals(newAppointmentLocalizedText) || recurring || allDayAppointment)
                {
                    // Same geometry as in OnMouseRightButtonDown, but driven by the stored click
                    // point, since this event carries no position over the view.
                    Point newPoint = this.ViewElement.TransformToVisual(this).Transform(new Point(0, 0));
                    double x = this.mouseRightClickPoint.X;
                    double y = this.mouseRightClickPoint.Y;
                    if (view.ViewMode != ViewModes.ViewMode.Month)
                    {
                        DayViewArea dayVw = ViewElement as DayViewArea;
                        newPoint.X += this.TimeslotsPresenterWidth;
                        double allDaySectionHeight = dayVw.AllDayElementHeight + dayVw.DayHeaderElementHeight;
                        Point relativeOffsetPoint = new Point(
                            x - newPoint.X,
                            y - newPoint.Y - allDaySectionHeight + dayVw.VScrollBar.Value
                            );
                        SchedulerCell cell = null;
                        bool isAllDayCell = false;
                        // Without a selection the stored click point decides the cell. A click
                        // that was on the time ruler (x left of the columns) creates nothing.
                        if (this.SelectedCells.Length == 0)
                        {
                            if (x >= newPoint.X)
                            {
                                if (newPoint.Y + allDaySectionHeight < y)
                                {
                                    cell = dayVw.HitTestCell(relativeOffsetPoint);                                    
                                }
                                else
                                {
                                    // Above the grid the relative Y is negative; it is replaced by
                                    // 2 so the all-day row is hit at its top. Example: click y 50,
                                    // view top 25, all-day section 60, no scroll gives 50-25-60 =
                                    // -35, which becomes 2.
                                    if (relativeOffsetPoint.Y < 0)
                                    {
                                        relativeOffsetPoint = new Point(relativeOffsetPoint.X, 2);
                                    }
                                    cell = dayVw.DayViewAllDayArea.HitTestCell(relativeOffsetPoint);
                                    isAllDayCell = true;
                                }
                                // CreateAppointment raises AppointmentCreating, so a handler may
                                // supply the instance. Without a hit cell the appointment starts
                                // at the view's first date.
                                IAppointment appointment = this.CreateAppointment();
                                if (cell != null)
                                {
                                    appointment.From = cell.Date;
                                }
                                else
                                {
                                    appointment.From = this.View.From;
                                }
                                // A grid cell gives a duration of one slot, e.g. 30 minutes for
                                // half-hour slots, or 60 when there is no view; an all-day cell
                                // makes the appointment all-day instead.
                                if (!isAllDayCell)
                                {
                                    int duration = view != null ? view.TimeslotMinutes : 60;
                                    appointment.Duration = new TimeSpan(0, 0, duration, 0);
                                }
                                else
                                {
                                    appointment.IsAllDay = true;
                                }
                                // New appointments are assigned to the resource currently selected
                                // in the view, if there is one.
                                if (this.View.SelectedResource != null)
                                {
                                    appointment.ResourceId = this.View.SelectedResource.Id;
                                }
                                if (allDayAppointment)
                                {
                                    appointment.IsAllDay = true;
                                }
                                // Both recurring branches open the dialog with the recurrence flag
                                // set, so the recurrence sub-dialog opens as soon as the window
                                // opens.
                                if (recurring)
                                {
                                    //Appointment repeats each week
                                    appointment.RecurrencePattern = new WeekRecurrencePattern(appointment.From, DateTime.MaxValue, WeekDays.Monday, 1);
                                    this.OpenAppointmentDialog(appointment, true);
                                }
                                else
                                {
                                    this.OpenAppointmentDialog(appointment);
                                }
                            }
                        }
                        else
                        {
                            
                            // A first cell lasting one whole day (Days == 1) marks an all-day
                            // selection. Example with 30-minute slots and cells at 9:00, 9:30 and
                            // 10:00: From 9:00, To 10:00 plus 30 minutes = 10:30.
                            TimeSpan span = this.SelectedCells[0].Duration;
                            bool duringDay = span.Days == 1;
                            int duration = view != null ? view.TimeslotMinutes : 60;
                            IAppointment appointment = this.CreateAppointment();
                            appointment.From = this.SelectedCells[0].Date;
                            appointment.To = this.SelectedCells[this.SelectedCells.Length - 1].Date.AddMinutes(duration);

                            // For all-day cells To is the last cell's own date. Selecting Monday
                            // and Tuesday gives Monday 00:00 to Tuesday 00:00, and the appointment
                            // is marked all-day.
                            if (duringDay)
                            {
                                appointment.To = this.SelectedCells[this.SelectedCells.Length - 1].Date;
                                allDayAppointment = true;                                
                            }
                            // Enforces a minimum of one slot. A single all-day cell has From equal
                            // to To, so its zero duration becomes one slot (30 minutes with
                            // half-hour slots) before IsAllDay is set.
                            if (appointment.Duration.TotalMinutes < duration)
                            {
                                appointment.Duration = new TimeSpan(0, duration, 0);
                            }
                            if (this.View.SelectedResource != null)
                            {
                                appointment.ResourceId = this.View.SelectedResource.Id;
                            }
                            if (allDayAppointment)
                            {
                                appointment.IsAllDay = true;
                            }
                            if (recurring)
                            {
                                //Appointment repeats each week
                                appointment.RecurrencePattern = new WeekRecurrencePattern(appointment.From, DateTime.MaxValue, WeekDays.Monday, 1);
                                this.OpenAppointmentDialog(appointment, true);
                            }
                            else
                            {
                                this.OpenAppointmentDialog(appointment);
                            }
                        }
                    }
                    else
                    {
                        // In Month every new appointment is all-day. Its dates come from the
                        // selected cells, otherwise from the selected appointment's start (used
                        // for both From and To), otherwise they stay at the appointment's
                        // defaults.
                        IAppointment appointment = this.CreateAppointment();
                        appointment.IsAllDay = true;
                        
                        if (this.SelectedCells.Length > 0)
                        {
                            appointment.From = this.SelectedCells[0].Date;
                            appointment.To = this.SelectedCells[this.SelectedCells.Length - 1].Date;
                        }
                        else if (this.SelectedAppointment != null)
                        {
                            appointment.From = this.SelectedAppointment.From;
                            appointment.To = this.SelectedAppointment.From;
                                
                        }
                        allDayAppointment = true;                        

                        if (this.View.SelectedResource != null)
                        {
                            appointment.ResourceId = this.View.SelectedResource.Id;
                        }
                        if (recurring)
                        {
                            appointment.RecurrencePattern = new WeekRecurrencePattern(appointment.From, DateTime.MaxValue, WeekDays.Monday, 1);
                            this.OpenAppointmentDialog(appointment, true);
                        }
                        else
                        {
                            this.OpenAppointmentDialog(appointment);
                        }
                    } 
                }
            }
        } 

        #endregion

        #region IScheduler Members
        /// <summary>
        /// Gets the scheduler navigation element.
        /// </summary>
        public NavigationElement NavigationElement
        {
            get
            {
                return this.navigationElement;
            }
        }
        /// <summary>
        /// Begins the navigation process.
        /// </summary>
        public bool BeginNavigation()
        {
            // Returns false when fast navigation is disabled. The timer is started only if it is
            // not already running, so repeated calls (e.g. at 0, 100 and 200 ms) do not push the
            // 300 ms mark further out.
            if (EnableFastNavigation == false)
            {
                return false;
            }
            if (!navigationTimer.IsEnabled)
            {
                navigationTimer.Start();
            }
            return true;
        }

        /// <summary>
        /// Gets a Boolean indicating if a fast navigation is in progress
        /// </summary>
        public bool IsNavigating
        {
            get
            {
                return isNavigating;
            }
        }
        /// <summary>
        /// Ends the scheduler navigation process.
        /// </summary>
        public bool EndNavigation()
        {
            // The timer is stopped first so a pending tick cannot set the flag afterwards. Returns
            // true only when a fast navigation was in progress, after a full reset update of the
            // view.
            navigationTimer.Stop();
            if (isNavigating)
            {
                isNavigating = false;
                this.View.Update(NotifyCollectionChangedAction.Reset); 
                return true;
            }
            return false;
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets a boolean property indicating if there should be a context menu.
        /// </summary>
        public bool EnableContextMenu
        {
            get
            {
                return this.enableContextMenu;
            }
            set
            {
                // Notifies only on an actual change; the flag is read at the start of each right
                // click.
                if (value != this.enableContextMenu)
                {
                    this.enableContextMenu = value;
                    OnPropertyChanged("EnableContextMenu");
                }
            }
        }
        
        
        /// <summary>
        /// Gets or sets a boolean property indicating if fast navigation via touch input is enabled or not
        /// </summary>
        public bool EnableFastNavigation
        {
            get
            {
                return this.enableFastNavigation;
            }
            set
            {
                // Notifies only on an actual change. When false, BeginNavigation returns false
                // without starting the timer.
                if (value != this.enableFastNavigation)
                {
                    this.enableFastNavigation = value;
                    OnPropertyChanged("EnableFastNavigation");
                }
            }
        }
        /// <summary>
        /// Gets or sets the scheduler localization provider.
        /// </summary>
        public SchedulerLocalizationBase Localization
        {
            get
            {
                // Creates a default SchedulerLocalization on first read, so setting null makes the
                // next read create a fresh default. The setter always notifies, and
                // OnPropertyChanged then refreshes the view for the new texts.
                if (this.localization == null)
                {
                    this.localization = new SchedulerLocalization();
                }
                return this.localization;   
            }
            set
            {
                this.localization = value;
                OnPropertyChanged("Localization");
            }
        }
        #endregion

        #region Scheduler methods

        /// <summary>
        /// Fires AppointmentDialogOpening event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected virtual void OnAppointmentDialogOpening(SchedulerDialogEventArgs args)
        {
            // Handlers may replace args.SchedulerDialog or set it to null; OpenAppointmentDialog
            // then uses the replacement or shows nothing.
            if (this.AppointmentDialogOpening != null)
            {
                this.AppointmentDialogOpening(this, args);
            }
        }
        /// <summary>
        /// Fires NavigationDialogOpening event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected virtual void OnNavigationDialogOpening(SchedulerDialogEventArgs args)
        {
            if (this.NavigationDialogOpening != null)
            {
                this.NavigationDialogOpening(this, args);
            }
        }

        /// <summary>
        /// Gets the default appointment provider instance.
        /// </summary>
        /// <returns>The default instance.</returns>
        public virtual ISchedulerDialog GetDefaultAppointmentDialog()
        {
            // One AppointmentDialog is created and reused for every later opening, which is why
            // its window handlers are detached and re-attached on each use.
            if (this.appointmentDialog == null)
            {
                this.appointmentDialog = new AppointmentDialog();
            }
            return this.appointmentDialog;
        }
        /// <summary>
        /// Gets the default navigation provider instance.
        /// </summary>
        /// <returns>The default instance.</returns>
        public virtual ISchedulerDialog GetDefaultNavigationDialog()
        {
            // Cached the same way as the appointment dialog.
            if (this.navigationDialog == null)
            {
                this.navigationDialog = new NavigationDialog();
            }
            return this.navigationDialog;
        }

        /// <summary>
        /// Fires OnTimeslotsPresenterRender event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnTimeslotsPresenterRender(TimeslotsPresenterEventArgs args)
        {
            if (this.TimeslotsPresenterRender != null)
            {
                this.TimeslotsPresenterRender(this, args);
            }
        }
        /// <summary>
        /// Lets callers skip building AppointmentItemAddedEventArgs when nobody listens.
        /// </summary>
        internal bool CanFireAppointmentItemAdded()
        {
            return this.AppointmentElementAdded != null;
        }
        /// <summary>
        /// Fires OnAppointmentItemAdded event.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected internal virtual void OnAppointmentItemAdded(AppointmentItemAddedEventArgs args)
        {
            if(this.AppointmentElementAdded != null)
            {
                this.AppointmentElementAdded(this, args);
            }
        }

        //Scheduler template parts
        public Border ContentBorder { get; internal set; }
        /// <summary>
        /// Assigned from the template in OnApplyTemplate; null until then or when the template
        /// lacks the part.
        /// </summary>
        public Border DateNavigatorBorder { get; internal set; }
        #endregion

        #region Public properties

        #region Style properties

        /// <summary>
        /// Gets or sets the Vertical ScrollBar style
        /// </summary>
        public Style VerticalScrollBarStyle
        {
            get { return (Style)GetValue(VerticalScrollBarStyleProperty); }
            set { SetValue(VerticalScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// The style properties' callbacks re-raise PropertyChanged under the CLR property name, so
        /// listeners on INotifyPropertyChanged see changes made through the dependency property.
        /// </summary>
        private static void OnVerticalScrollBarStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("VerticalScrollBarStyle");
            }
        }

        /// <summary>
        /// The day and month view styles are pushed straight into the current area by UpdateStyle
        /// instead of raising PropertyChanged.
        /// </summary>
        private static void OnMonthViewStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.UpdateStyle();
            }
        }

        /// <summary>
        /// Gets or sets the Month View Style
        /// </summary>
        public MonthViewStyle MonthViewStyle
        {
            get { return (MonthViewStyle)GetValue(MonthViewStyleProperty); }
            set { SetValue(MonthViewStyleProperty, value); }
        }
        /// <summary>
        /// Gets or sets the ContextMenu item style
        /// </summary>
        public Style ContextMenuItemStyle
        {
            get { return (Style)GetValue(ContextMenuItemStyleProperty); }
            set { SetValue(ContextMenuItemStyleProperty, value); }
        }

        private static void OnContextMenuItemStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("ContextMenuItemStyle");
            }
        }

        /// <summary>
        /// Gets or sets the Arrow Buttonr style.
        /// </summary>
        public Style NavigationArrowButtonStyle
        {
            get { return (Style)GetValue(NavigationArrowButtonStyleProperty); }
            set { SetValue(NavigationArrowButtonStyleProperty, value); }
        }

        private static void OnNavigationArrowButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("NavigationArrowButtonStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dialogs buttons style.
        /// </summary>
        public Style DialogButtonStyle
        {
            get { return (Style)GetValue(DialogButtonStyleProperty); }
            set { SetValue(DialogButtonStyleProperty, value); }
        }

        private static void OnDialogButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogButtonStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dialog's CheckBox style.
        /// </summary>
        public Style DialogCheckBoxStyle
        {
            get { return (Style)GetValue(DialogCheckBoxStyleProperty); }
            set { SetValue(DialogCheckBoxStyleProperty, value); }
        }

        private static void OnDialogCheckBoxStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogCheckBoxStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dialog's ComboBox style.
        /// </summary>
        public Style DialogComboBoxStyle
        {
            get { return (Style)GetValue(DialogComboBoxStyleProperty); }
            set { SetValue(DialogComboBoxStyleProperty, value); }
        }

        private static void OnDialogComboBoxStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogComboBoxStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dialog's SpinEditor style.
        /// </summary>
        public Style DialogSpinEditorStyle
        {
            get { return (Style)GetValue(DialogSpinEditorStyleProperty); }
            set { SetValue(DialogSpinEditorStyleProperty, value); }
        }

        private static void OnDialogSpinEditorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogSpinEditorStyle");
            }
        }
        /// <summary>
        /// Gets or sets the Dialog Style.
        /// </summary>
        public Style DialogStyle
        {
            get { return (Style)GetValue(DialogStyleProperty); }
            set { SetValue(DialogStyleProperty, value); }
        }

        private static void OnDialogStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dialog's title background.
        /// </summary>
        public Brush DialogTitleBackground
        {
            get { return (Brush)GetValue(DialogTitleBackgroundProperty); }
            set { SetValue(DialogTitleBackgroundProperty, value); }
        }

        private static void OnDialogTitleBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogTitleBackground");
            }
        }
        /// <summary>
        /// Gets or sets the dialog's RadioButton style.
        /// </summary>
        public Style DialogRadioButtonStyle
        {
            get { return (Style)GetValue(DialogRadioButtonStyleProperty); }
            set { SetValue(DialogRadioButtonStyleProperty, value); }
        }

        private static void OnDialogRadioButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogRadioButtonStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dialog's TextBox style.
        /// </summary>
        public Style DialogTextBoxStyle
        {
            get { return (Style)GetValue(DialogTextBoxStyleProperty); }
            set { SetValue(DialogTextBoxStyleProperty, value); }
        }

        private static void OnDialogTextBoxStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogTextBoxStyle");
            }
        }

        /// <summary>
        /// Gets or sets the dialog's DateTimePicker style.
        /// </summary>
        public Style DialogDateTimePickerStyle
        {
            get { return (Style)GetValue(DialogDateTimePickerStyleProperty); }
            set { SetValue(DialogDateTimePickerStyleProperty, value); }
        }

        private static void OnDialogDateTimePickerStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DialogDateTimePickerStyle");
            }
        }

        /// <summary>
        /// Gets or sets the Navigation background.
        /// </summary>
        public Brush NavigationBackground
        {
            get { return (Brush)GetValue(NavigationBackgroundProperty); }
            set { SetValue(NavigationBackgroundProperty, value); }
        }

        private static void OnNavigationBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("NavigationBackground");
            }
        }
        /// <summary>
        /// Gets or sets the DropDown Button style.
        /// </summary>
        public Style NavigationDropDownButtonStyle
        {
            get { return (Style)GetValue(NavigationDropDownButtonStyleProperty); }
            set { SetValue(NavigationDropDownButtonStyleProperty, value); }
        }

        private static void OnNavigationDropDownButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("NavigationDropDownButtonStyle");
            }
        }
        /// <summary>
        /// Gets or sets the calendar style.
        /// </summary>
        public Style NavigationCalendarStyle
        {
            get { return (Style)GetValue(NavigationCalendarStyleProperty); }
            set { SetValue(NavigationCalendarStyleProperty, value); }
        }

        private static void OnNavigationCalendarStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("NavigationCalendarStyle");
            }
        }
        /// <summary>
        /// Gets or set the ResourceNavigator style
        /// </summary>
        public Style ResourceNavigatorStyle
        {
            get { return (Style)GetValue(ResourceNavigatorStyleProperty); }
            set { SetValue(ResourceNavigatorStyleProperty, value); }
        }

        private static void OnResourceNavigatorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("ResourceNavigatorStyle");
            }
        }
        /// <summary>
        /// Gets or sets the navigation buttons style.
        /// </summary>
        public Style NavigatorStyle
        {
            get { return (Style)GetValue(NavigatorStyleProperty); }
            set { SetValue(NavigatorStyleProperty, value); }
        }

        private static void OnNavigatorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("NavigatorStyle");
            }
        }
        /// <summary>
        /// Gets or sets the dropDownButton style.
        /// </summary>
        public Style NavigationButtonStyle
        {
            get { return (Style)GetValue(NavigationButtonStyleProperty); }
            set { SetValue(NavigationButtonStyleProperty, value); }
        }

        private static void OnNavigationButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("NavigationButtonStyle");
            }
        }

        private static void OnDayViewStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.UpdateStyle();
            }
        }
        /// <summary>
        /// Gets or sets the Day View Style.
        /// </summary>
        public DayViewStyle DayViewStyle
        {
            get { return (DayViewStyle)GetValue(DayViewStyleProperty); }
            set { SetValue(DayViewStyleProperty, value); }
        }
        private static void RalleLioStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Updates the current Scheduler style
        /// </summary>
        public void UpdateStyle()
        {
            // Only the style matching the current area is applied. A null style leaves the area's
            // existing style in place, and the other style is applied later, when ApplyView swaps
            // that area in.
            DayViewArea ctl = ViewElement as DayViewArea;
            MonthViewArea mntl = ViewElement as MonthViewArea;
            if (ctl != null)
            {
                if (this.DayViewStyle != null)
                {
                    ctl.RalleLioStyle = this.DayViewStyle;
                }
            }
            else if (mntl != null)
            {
                if (this.MonthViewStyle != null)
                {
                    mntl.RalleLioStyle = this.MonthViewStyle;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets a boolean indicating if there should be a show event tooltip
        /// </summary>
        public bool CanShowAppointmentToolTip
        {
            // Defaults to false, so SetAppointmentToolTip returns at once until this is enabled.
            get { return (bool)GetValue(CanShowAppointmentToolTipProperty); }
            set { SetValue(CanShowAppointmentToolTipProperty, value); }
        }

        /// <summary>
        /// Gets or set CellSelectionType
        /// </summary>
        internal CellSelectionType CellSelectionType
        {
            get 
            {
                // Internal dependency property; its default is MultipleCells.
                return (CellSelectionType)GetValue(CellSelectionTypeProperty); }
            set { SetValue(CellSelectionTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of Date Navigation element
        /// </summary>
        public double DateNavigatorHeight
        {
            get { return (double)GetValue(DateNavigatorHeightProperty); }
            set { SetValue(DateNavigatorHeightProperty, value); }
        }

        private static void OnDateNavigatorHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("DateNavigatorHeight");
            }
        }
        /// <summary>
        /// A new slot size is passed to the current View only when it is a DayView or derives from
        /// it, so Month ignores it; the other day-style views pick up settings through
        /// CloneSettings in ApplyView.
        /// </summary>
        private static void OnTimeslotTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                DayView view = ctl.View as DayView;
                if (view != null)
                {
                    view.TimeslotType = ctl.TimeslotType;
                }
                ctl.OnPropertyChanged("TimeslotType");
            }
        }

        public TimeslotTypes TimeslotType
        {
            get 
            { 
                return (TimeslotTypes)GetValue(TimeslotTypeProperty); 
            }
            set 
            { 
                SetValue(TimeslotTypeProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets the height of the timeslot.
        /// </summary>
        public double TimeslotHeight
        {
            // Defaults to 25; changes are re-raised as PropertyChanged.
            get { return (double)GetValue(TimeslotHeightProperty); }
            set { SetValue(TimeslotHeightProperty, value); }
        }

        private static void OnTimeslotHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("TimeslotHeight");
            }
        }
        /// <summary>
        /// gets or sets the timeslot presenter width
        /// </summary>
        public double TimeslotsPresenterWidth
        {
            // Defaults to 53. The right-click and new-appointment geometry subtracts this width,
            // so it must match the rendered ruler for hit testing to line up with the columns.
            get { return (double)GetValue(TimeslotsPresenterWidthProperty); }
            set { SetValue(TimeslotsPresenterWidthProperty, value); }
        }

        private static void OnTimeslotsPresenterWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Scheduler ctl = d as Scheduler;
            if (ctl != null)
            {
                ctl.OnPropertyChanged("TimeslotsPresenterWidth");
            }
        }
        private bool isResourceGroupingEnabled = true;
        #endregion
        //Gets or sets a boolean determing if Scheduler should show grouped resources.
        public bool IsResourceGroupingEnabled 
        {
            get
            {
                return this.isResourceGroupingEnabled;
            }
            set
            {
                // When it changes, OnPropertyChanged updates the resource navigator and refreshes
                // the view, provided the navigator exists.
                if (value != this.isResourceGroupingEnabled)
                {
                    this.isResourceGroupingEnabled = value;
                    OnPropertyChanged("IsResourceGroupingEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the scheduler is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                // Checked by ShowAppointmentDialog and InitializeContextMenu only; AddAppointment,
                // DeleteAppointment and the collections can still be changed in code.
                if (value != this.isReadOnly)
                {
                    this.isReadOnly = value;
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        #region Appointments, resources and tooltips

        /// <summary>
        /// The two collection handlers forward to the overridable methods, so subclasses can extend
        /// the change handling.
        /// </summary>
        private void resources_CollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            OnResourcesChanged(e);
        }

        private void appointments_CollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            OnAppointmentsChanged(e);
        }

        /// <summary>
        /// Called when the resources collection changes.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnResourcesChanged(CollectionChangedEventArgs e)
        {
            // Add writes new items back to the source, updates the view's resources and reports
            // the first item as created. Remove deletes the first item's row from the source and
            // reports it as deleted. Replace and Reset only update the view. Move carries
            // ItemProperty and ItemIndex and is handled as a single property edit that is written
            // back to the source row.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddNewRecords(e.NewItems, ResourcesDataConnection, this.ResourceMapping);
                    this.View.UpdateResources(e.Action);
                    if (e.NewItems != null && e.NewItems.Length > 0)
                    {
                        OnResourceCreated(new ResourceEventArgs(e.NewItems[0] as IResource));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveRecords(e.NewItems, ResourcesDataConnection, true);
                    this.View.UpdateResources(e.Action);
                    if (e.NewItems.Length > 0)
                    {
                        OnResourceDeleted(new ResourceEventArgs(e.NewItems[0] as IResource));
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    this.View.UpdateResources(e.Action);
                    break;
                case NotifyCollectionChangedAction.Move:
                    UpdateBoundProperty(ResourcesDataConnection, this.ResourceMapping, e.NewItems[0], e.ItemProperty, e.ItemIndex);
                    this.View.UpdateResources(e.Action);
                    break;
            }
        }

        /// <summary>
        /// Creates a new appointment.
        /// </summary>
        /// <returns>The created appointment.</returns>
        public virtual IAppointment CreateAppointment()
        {
            // Raises AppointmentCreating with a fresh instance and returns the handler's
            // replacement when there is one; it is used for both user-created and data-bound
            // appointments.
            AppointmentEventArgs args = new AppointmentEventArgs(new Appointment());
            OnAppointmentCreating(args);
            if (args.Appointment == null)
            {
                return new Appointment();
            }
            return args.Appointment;
        }

        /// <summary>
        /// Creates a new resource.
        /// </summary>
        /// <returns>The created resource.</returns>
        public virtual IResource CreateResource()
        {
            // Resource counterpart of CreateAppointment, called once per data row during binding.
            ResourceEventArgs args = new ResourceEventArgs(new Resource());
            OnResourceCreating(args);
            if (args.Resource == null)
            {
                return new Resource();
            }
            return args.Resource;
        }

        /// <summary>
        /// Creates the visual element for an appointment.
        /// </summary>
        /// <param name="appointment">The appointment to visualize.</param>
        /// <param name="view">The view that hosts the element.</param>
        /// <returns>The visual appointment element.</returns>
        public virtual AppointmentItem PrepareVisualAppointment(IAppointment appointment, View view)
        {
            // SuspendItemUpdate and ResumeItemUpdate(false) wrap the construction of the visual
            // item, and every property is copied from the appointment inside that span.
            this.Appointments.SuspendItemUpdate();
            AppointmentItem item = new AppointmentItem(this, view, appointment);
            item.IsEnabled = appointment.IsEnabled;
            item.Subject = appointment.Subject;
            if (appointment.ShowStatus)
            {
                item.StatusCategoryVisibility = Visibility.Visible;
            }
            else
            {
                item.StatusCategoryVisibility = Visibility.Collapsed;
            }
            item.Category = appointment.Category;
            // A missing category falls back to the container's third category, but only when more
            // than two exist; otherwise it stays null.
            if (appointment.Category == null && this.AppointmentCategoriesContainer != null && this.AppointmentCategoriesContainer.Categories.Count > 2)
            {
                item.Category = this.AppointmentCategoriesContainer.Categories[2] as AppointmentCategory;
            }
            item.StatusCategory = appointment.Status;
            // A missing status falls back to the first status category, if any exist.
            if (appointment.Status == null && this.AppointmentStatusCategoriesContainer != null && this.AppointmentStatusCategoriesContainer.Categories.Count > 0)
            {
                item.StatusCategory = this.AppointmentStatusCategoriesContainer.Categories[0];
            }
            item.Description = appointment.Description;
            item.Location = appointment.Location;
            item.DataContext = appointment.DataContext;
            // An appointment's own DataTemplate wins. Otherwise, in day-style modes an appointment
            // lasting a day or more (e.g. 24 hours) uses the month style's template and shorter
            // ones the day style's; both styles must be set for this step.
            if (appointment.DataTemplate != null)
            {
                item.ContentTemplate = appointment.DataTemplate;
            }
            else
            {
                switch (DisplayViewMode)
                {
                    case ViewMode.Day:
                    case ViewMode.Week:
                    case ViewMode.WorkWeek:
                        if (item.Appointment.Duration.TotalDays >= 1)
                        {
                            item.ContentTemplate = this.MonthViewStyle.AppointmentTemplate;
                        }
                        else
                        {
                            item.ContentTemplate = this.DayViewStyle.AppointmentTemplate;
                        }
                        break;
                    case ViewMode.Month:
                        item.ContentTemplate = this.MonthViewStyle.AppointmentTemplate;
                        break;
                }
            }
            // Raised after all defaults, so a handler can still replace the template or content
            // before the item is returned.
            AppointmentItemEventArgs args = new AppointmentItemEventArgs(item);
            OnAppointmentElementNeeded(args);
            this.Appointments.ResumeItemUpdate(false);
            return item;
        }

        /// <summary>
        /// Schedules the tooltip to open after ToolTipShowDelay (600 ms by default) unless it is
        /// already open. Tag = 1 marks it as pending, and clearing Tag before the tick cancels the
        /// opening. Other tracked tooltips are closed and both timers restarted, so only the latest
        /// request survives.
        /// </summary>
        internal void ShowToolTip(ToolTip toolTip)
        {
            this.toolTip = toolTip;
            if (toolTip != null && !toolTip.IsOpen)
            {
                this.toolTip.Tag = 1;
                CloseOpenedToolTips();
                this.toolTipAfterShowDelayTimer.Stop();
                this.toolTipDelayTimer.Stop();
                this.toolTipDelayTimer.Interval = this.ToolTipShowDelay;
                this.toolTipDelayTimer.Tick += new EventHandler(toolTipDelayTimer_Tick);
                this.toolTipDelayTimer.Start();
            }
        }

        /// <summary>
        /// Gets or sets how long a tooltip stays open.
        /// </summary>
        public TimeSpan ToolTipDelay
        {
            // How long an opened tooltip stays open, 4 seconds by default; it is read each time
            // the show timer fires.
            get
            {
                return this.toolTipDelay;
            }
            set
            {
                this.toolTipDelay = value;
            }
        }

        /// <summary>
        /// Gets or sets the delay before a tooltip is shown.
        /// </summary>
        public TimeSpan ToolTipShowDelay
        {
            // Delay before a requested tooltip opens, 600 ms by default; read by ShowToolTip.
            get
            {
                return this.toolTipShowDelay;
            }
            set
            {
                this.toolTipShowDelay = value;
            }
        }

        private void toolTipDelayTimer_Tick(object sender, EventArgs e)
        {
            // The handler detaches itself, so each scheduled show runs once. A tooltip whose Tag
            // was cleared is treated as cancelled: all tracked tooltips close and the hide timer
            // stops.
            this.toolTipDelayTimer.Tick -= new EventHandler(toolTipDelayTimer_Tick);
            if (this.toolTip != null)
            {
                if (this.toolTip.Tag != null)
                {
                    this.toolTip.IsOpen = true;
                }
                else
                {
                    CloseOpenedToolTips();
                    this.toolTipAfterShowDelayTimer.Stop();
                    return;
                }
                // Unless the list already holds just this tooltip, the others are closed and it
                // becomes the only tracked one. Example: [A] with A current stays as is, while [A,
                // B] is closed and replaced by this one.
                if (!this.openedToolTips.Contains(this.toolTip) || this.openedToolTips.Count > 1)
                {
                    CloseOpenedToolTips();
                    this.openedToolTips.Add(this.toolTip);
                }
                // Starts the auto-hide countdown of ToolTipDelay.
                this.toolTipAfterShowDelayTimer.Stop();
                this.toolTipAfterShowDelayTimer.Interval = this.ToolTipDelay;
                this.toolTipAfterShowDelayTimer.Tick += new EventHandler(toolTipAfterShowDelayTimer_Tick);
                this.toolTipAfterShowDelayTimer.Start();
            }
        }

        /// <summary>
        /// One-shot: closes the tracked tooltips, detaches itself and stops the timer.
        /// </summary>
        private void toolTipAfterShowDelayTimer_Tick(object sender, EventArgs e)
        {
            CloseOpenedToolTips();
            this.toolTipAfterShowDelayTimer.Tick -= new EventHandler(toolTipAfterShowDelayTimer_Tick);
            this.toolTipAfterShowDelayTimer.Stop();
        }

        /// <summary>
        /// Closes all opened tooltips.
        /// </summary>
        public void CloseOpenedToolTips()
        {
            // Closes only tooltips recorded in openedToolTips; one that is still waiting for its
            // show timer is not in the list yet.
            foreach (ToolTip openedToolTip in this.openedToolTips)
            {
                openedToolTip.IsOpen = false;
            }
            this.openedToolTips.Clear();
        }

        /// <summary>
        /// Sets and shows the tooltip of an appointment element.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        /// <param name="item">The visual appointment element.</param>
        protected internal virtual void SetAppointmentToolTip(IAppointment appointment, AppointmentItem item)
        {
            // A custom ToolTip value on the appointment becomes the content of a plain ToolTip
            // with default template and placement; otherwise the styled default below is used.
            if (!CanShowAppointmentToolTip)
            {
                return;
            }
            if (appointment.ToolTip != null)
            {
                ToolTip customToolTip = new ToolTip();
                customToolTip.Content = appointment.ToolTip;
                customToolTip.PlacementTarget = item;
                ShowToolTip(customToolTip);
                item.ToolTip = customToolTip;
                return;
            }
            // The content is the appointment itself, so the tooltip templates bind to its
            // properties. Day-style modes take the control template by duration (a day or more
            // uses the month one) but always the day content template and mouse placement; Month
            // places the tooltip below the item.
            ToolTip appointmentToolTip = new ToolTip();
            item.ToolTip = appointmentToolTip;
            switch (DisplayViewMode)
            {
                case ViewMode.Day:
                case ViewMode.Week:
                case ViewMode.WorkWeek:
                    if (item.Appointment.Duration.TotalDays >= 1)
                    {
                        appointmentToolTip.Template = this.MonthViewStyle.ToolTipControlTemplate;
                    }
                    else
                    {
                        appointmentToolTip.Template = this.DayViewStyle.ToolTipControlTemplate;
                    }
                    appointmentToolTip.Placement = PlacementMode.Mouse;
                    appointmentToolTip.ContentTemplate = this.DayViewStyle.ToolTipTemplate;
                    break;
                case ViewMode.Month:
                    appointmentToolTip.Template = this.MonthViewStyle.ToolTipControlTemplate;
                    appointmentToolTip.ContentTemplate = this.MonthViewStyle.ToolTipTemplate;
                    appointmentToolTip.Placement = PlacementMode.Bottom;
                    break;
            }
            appointmentToolTip.Opened += new RoutedEventHandler(toolTip_Opened);
            appointmentToolTip.PlacementTarget = item;
            appointmentToolTip.Content = appointment;
            ShowToolTip(appointmentToolTip);
        }

        /// <summary>
        /// One-shot handler. If the popup hosting the tooltip still sits at offset (0,0) after a
        /// layout pass, both the tooltip and its popup are closed. A tooltip whose item has left
        /// the tree or has zero size is closed as well.
        /// </summary>
        private void toolTip_Opened(object sender, RoutedEventArgs e)
        {
            ToolTip openedToolTip = sender as ToolTip;
            if (openedToolTip == null)
            {
                return;
            }
            AppointmentItem item = openedToolTip.PlacementTarget as AppointmentItem;
            openedToolTip.Opened -= new RoutedEventHandler(toolTip_Opened);
            foreach (Popup popup in VisualTreeHelper.GetOpenPopups())
            {
                if (popup.Child != null && popup.Child.Equals(openedToolTip))
                {
                    popup.UpdateLayout();
                    double horizontalOffset = popup.HorizontalOffset;
                    double verticalOffset = popup.VerticalOffset;
                    if (horizontalOffset != 0 || verticalOffset != 0)
                    {
                        break;
                    }
                    openedToolTip.IsOpen = false;
                    popup.IsOpen = false;
                    return;
                }
            }
            if (item != null)
            {
                if (item.Parent == null || item.ActualHeight == 0 || item.ActualWidth == 0)
                {
                    openedToolTip.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Adds an appointment to the scheduler.
        /// </summary>
        /// <param name="appointment">The appointment to add.</param>
        public virtual void AddAppointment(IAppointment appointment)
        {
            // Null is ignored. Adding goes through the collection handler, so a bound source also
            // receives a new row.
            if (appointment == null)
            {
                return;
            }
            this.Appointments.Add(appointment);
        }

        /// <summary>
        /// Called when the appointments collection changes.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnAppointmentsChanged(CollectionChangedEventArgs e)
        {
            // Same dispatch as OnResourcesChanged. For a Move (a single property edit) the value
            // is written back, then IsVisible, IsEnabled and ShowStatus force a full Reset of the
            // view while any other property passes Move through.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddNewRecords(e.NewItems, AppointmentsDataConnection, this.AppointmentMapping);
                    this.View.Update(e.Action);
                    if (e.NewItems != null && e.NewItems.Length > 0)
                    {
                        OnAppointmentCreated(new AppointmentEventArgs(e.NewItems[0] as IAppointment));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveRecords(e.NewItems, AppointmentsDataConnection, false);
                    this.View.Update(e.Action);
                    if (e.NewItems.Length > 0)
                    {
                        OnAppointmentDeleted(new AppointmentEventArgs(e.NewItems[0] as IAppointment));
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    this.View.Update(e.Action);
                    break;
                case NotifyCollectionChangedAction.Move:
                    string itemProperty = e.ItemProperty;
                    UpdateBoundProperty(AppointmentsDataConnection, this.AppointmentMapping, e.NewItems[0], itemProperty, e.ItemIndex);
                    if (itemProperty.Equals("IsVisible") || itemProperty.Equals("IsEnabled") || itemProperty.Equals("ShowStatus"))
                    {
                        this.View.Update(NotifyCollectionChangedAction.Reset);
                    }
                    else
                    {
                        this.View.Update(e.Action);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs only when the scheduler is Bound, auto-update is on, no binding is running and a
        /// list exists. The row is found by the BoundField stored during binding, so an appointment
        /// added only in code (no row) is not found and nothing is removed. Only the first item is
        /// handled.
        /// </summary>
        private void RemoveRecords(object[] newItems, SchedulerDataConnection dataConnection, bool isResource)
        {
            if (BindingState == SchedulerBindingState.Bound && AutoUpdateDataProvider && !bindingInProgress && dataConnection.List != null)
            {
                int index = -1;
                if (!isResource)
                {
                    IAppointment appointment = newItems[0] as IAppointment;
                    index = dataConnection.List.IndexOf(appointment.BoundField);
                }
                else
                {
                    IResource resource = newItems[0] as IResource;
                    index = dataConnection.List.IndexOf(resource.BoundField);
                }
                if (index >= 0)
                {
                    // AutoRefreshScheduler, the flag that controls refreshing from data-provider
                    // changes, is turned off around the removal and then restored, so the
                    // scheduler does not react to the change it caused itself.
                    bool autoRefresh = AutoRefreshScheduler;
                    AutoRefreshScheduler = false;
                    dataConnection.List.RemoveAt(index);
                    AutoRefreshScheduler = autoRefresh;
                }
            }
        }

        /// <summary>
        /// Creates one source row per new item and copies mapped values into it. It needs
        /// auto-update, the Bound state, no binding in progress and a list. The row type is taken
        /// from the list's first item, so an empty list ends the loop and nothing is written.
        /// </summary>
        private void AddNewRecords(object[] newItems, SchedulerDataConnection dataConnection, SchedulerMapping propertyMapping)
        {
            if (!AutoUpdateDataProvider)
            {
                return;
            }
            if (BindingState != SchedulerBindingState.Bound || bindingInProgress || dataConnection.List == null)
            {
                return;
            }
            foreach (object newItem in newItems)
            {
                try
                {
                    PropertyInfo[] itemProperties = newItem.GetType().GetProperties();
                    PropertyInfo[] dataProperties = dataConnection.DataProperties;
                    object firstDataItem = dataConnection.GetDataItem(0);
                    if (firstDataItem == null)
                    {
                        break;
                    }
                    ConstructorInfo[] constructors = firstDataItem.GetType().GetConstructors();
                    object dataItem = null;
                    // The first constructor that yields an instance wins: a parameterless one is
                    // called through Activator, any other is invoked with an array of nulls, which
                    // reflection turns into default values for value-type parameters.
                    foreach (ConstructorInfo constructor in constructors)
                    {
                        if (constructor.GetParameters().Length == 0)
                        {
                            dataItem = Activator.CreateInstance(dataConnection.GetDataItem(0).GetType());
                        }
                        else
                        {
                            dataItem = constructor.Invoke(new object[constructor.GetParameters().Length]);
                        }
                        if (dataItem != null)
                        {
                            break;
                        }
                    }
                    if (dataItem == null)
                    {
                        continue;
                    }
                    // Each item property named in the mapping is read, and a non-null value is
                    // written to the data property named by BoundDataPropertyName. Example:
                    // mapping Subject to "Title" copies an appointment's Subject into row.Title.
                    // Bracketed indexer paths are not matched here.
                    foreach (PropertyInfo itemProperty in itemProperties)
                    {
                        object value = null;
                        MappingProperty itemMapping = null;
                        foreach (MappingProperty mapping in propertyMapping.Mappings)
                        {
                            if (mapping.PropertyName == itemProperty.Name)
                            {
                                value = itemProperty.GetValue(newItem, null);
                                itemMapping = mapping;
                                break;
                            }
                        }
                        if (value != null)
                        {
                            foreach (PropertyInfo dataProperty in dataProperties)
                            {
                                if (itemMapping.BoundDataPropertyName == dataProperty.Name)
                                {
                                    dataProperty.SetValue(dataItem, value, null);
                                    break;
                                }
                            }
                        }
                    }
                    // Adding the row is wrapped in the same AutoRefreshScheduler toggle as in
                    // RemoveRecords. An exception anywhere in one item's copy is caught, and that
                    // item is skipped without adding a row.
                    bool autoRefresh = AutoRefreshScheduler;
                    AutoRefreshScheduler = false;
                    dataConnection.List.Add(dataItem);
                    AutoRefreshScheduler = autoRefresh;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets or sets the work time of the scheduler.
        /// </summary>
        public WorkTime WorkTime
        {
            get
            {
                return this.workTime;
            }
            set
            {
                // Null, or the same instance, is ignored. The change handler moves to the new
                // object, so only the current WorkTime triggers re-renders.
                if (value != null && value != this.workTime)
                {
                    if (this.workTime != null)
                    {
                        this.workTime.PropertyChanged -= new PropertyChangedEventHandler(workTime_PropertyChanged);
                    }
                    this.workTime = value;
                    this.workTime.PropertyChanged += new PropertyChangedEventHandler(workTime_PropertyChanged);
                    OnPropertyChanged("WorkTime");
                }
            }
        }

        /// <summary>
        /// Any WorkTime property change re-renders the current view element, if there is one.
        /// </summary>
        private void workTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.schedulerViewElement != null)
            {
                this.schedulerViewElement.Render();
            }
        }

        /// <summary>
        /// Routed through OnPropertyChanged, which refreshes the whole view for the new culture.
        /// </summary>
        private static void OnCulturePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler scheduler = d as Scheduler;
            if (scheduler != null)
            {
                scheduler.OnPropertyChanged("Culture");
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the culture used in the scheduler.
        /// </summary>
        public CultureInfo Culture
        {
            // Default is CultureInfo.CurrentCulture as read when the type's static fields were
            // initialized, not at each instance's construction.
            get { return (CultureInfo)GetValue(CultureProperty); }
            set
            {
                SetValue(CultureProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the appointment categories container.
        /// </summary>
        public SchedulerCategoriesContainer AppointmentCategoriesContainer
        {
            // Registered without metadata, so its default is null; the constructor fills it with
            // the scheduler's own container. PrepareVisualAppointment reads it for the fallback
            // category.
            get { return (SchedulerCategoriesContainer)GetValue(AppointmentCategoriesContainerProperty); }
            set
            {
                SetValue(AppointmentCategoriesContainerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the appointment status categories container.
        /// </summary>
        public SchedulerCategoriesContainer AppointmentStatusCategoriesContainer
        {
            // Same as the categories container; used for the fallback status.
            get { return (SchedulerCategoriesContainer)GetValue(AppointmentStatusCategoriesContainerProperty); }
            set
            {
                SetValue(AppointmentStatusCategoriesContainerProperty, value);
            }
        }

        private ObservableCollection<SpecialTimeslotInfo> specialTimeslots = new ObservableCollection<SpecialTimeslotInfo>();
        private ObservableCollection<SpecialDateInfo> specialDates = new ObservableCollection<SpecialDateInfo>();

        
        /// <summary>
        /// A single menu instance, rebuilt by InitializeContextMenu on each right click.
        /// </summary>
        private ContextMenu contextMenu = new ContextMenu();
        private bool enableFastNavigation = true;
        private DispatcherTimer navigationTimer = new DispatcherTimer();
        private bool enableContextMenu = true;

        private DispatcherTimer toolTipDelayTimer = new DispatcherTimer();
        private DispatcherTimer toolTipAfterShowDelayTimer = new DispatcherTimer();
        TimeSpan toolTipDelay = new TimeSpan(0, 0, 0, 4);
        TimeSpan toolTipShowDelay = new TimeSpan(0, 0, 0, 0, 600);
        private List<ToolTip> openedToolTips = new List<ToolTip>();
        /// <summary>
        /// Cache for GetCellTemplateInfo, keyed by exact DateTime value.
        /// </summary>
        private Dictionary<DateTime, SpecialTimeslotInfo> cellTemplatesDictionary = new Dictionary<DateTime, SpecialTimeslotInfo>();

        public SpecialTimeslotInfo GetCellTemplateInfo(DateTime date)
        {
            // Keys must match exactly, so 9:00 and 9:00 plus one millisecond are different. The
            // cache is filled only while it is empty, so it reflects SpecialTimeslots as they were
            // at that first fill. Two entries with the same Date make Dictionary.Add throw.
            if (cellTemplatesDictionary.ContainsKey(date))
            {
                return cellTemplatesDictionary[date];
            }
            else if (cellTemplatesDictionary.Count == 0)
            {
                foreach (SpecialTimeslotInfo info in specialTimeslots)
                {
                    cellTemplatesDictionary.Add(info.Date, info);
                }
                if (cellTemplatesDictionary.Count > 0)
                {
                    // Retries once after filling; the second call either finds the key or, with
                    // the cache now non-empty, returns null, so the recursion stops.
                    return GetCellTemplateInfo(date);
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the special timeslot infos.
        /// </summary>
        public ObservableCollection<SpecialTimeslotInfo> SpecialTimeslots
        {
            get
            {
                return this.specialTimeslots;
            }
        }
        /// <summary>
        /// Gets the special date infos.
        /// </summary>
        public ObservableCollection<SpecialDateInfo> SpecialDates
        {
            get
            {
                return this.specialDates;
            }
        }

        private AppointmentMapping mapping = new AppointmentMapping();
        private ResourceMapping resourceMapping = new ResourceMapping();

        /// <summary>
        /// Gets or sets the appointment mapping.
        /// </summary>
        public AppointmentMapping AppointmentMapping
        {
            // Plain reference swap with no notification and no rebinding; call DataBind to apply a
            // new mapping to existing data.
            get
            {
                return this.mapping;
            }
            set
            {
                this.mapping = value;
            }
        }
        /// <summary>
        /// Gets or sets the resource mapping.
        /// </summary>
        public ResourceMapping ResourceMapping
        {
            get
            {
                return this.resourceMapping;
            }
            set
            {
                this.resourceMapping = value;
            }
        }
        /// <summary>
        /// Gets or sets the appointments collection data source.
        /// </summary>
        public IEnumerable AppointmentsSource
        {
            get
            {
                return GetValue(AppointmentsSourceProperty) as IEnumerable;
            }
            set
            {
                // Assigning the same reference returns early, so it does not rebind; a different
                // reference runs the property callback.
                if (AppointmentsSource == value)
                {
                    return;
                }
                SetValue(AppointmentsSourceProperty, value);
            }
        }

        private static void OnAppointmentsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler scheduler = d as Scheduler;
            if (scheduler != null)
            {
                // Unwires the old source, drops cached property info, points the connection at the
                // new source and wires it when it is not null, then rebinds. With a null source
                // DataBindAppointments returns at once, so the existing appointments stay.
                if (scheduler.AppointmentsDataConnection != null)
                {
                    scheduler.AppointmentsDataConnection.UnWireEvents(e.OldValue as IEnumerable);
                    scheduler.AppointmentsDataConnection.ClearDataProperties();
                    scheduler.AppointmentsDataConnection.DataSource = scheduler.AppointmentsSource;
                    if (e.NewValue != null)
                    {
                        scheduler.AppointmentsDataConnection.WireEvents(scheduler.AppointmentsSource as IEnumerable);
                    }

                }
                scheduler.DataBind();
            }
        }

        /// <summary>
        /// Gets or sets the resources collection data source.
        /// </summary>
        public IEnumerable ResourcesSource
        {
            get
            {
                return GetValue(ResourcesSourceProperty) as IEnumerable;
            }
            set
            {
                if (ResourcesSource == value)
                {
                    return;
                }
                SetValue(ResourcesSourceProperty, value);
            }
        }

        private static void OnResourcesSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler scheduler = d as Scheduler;
            if (scheduler != null)
            {
                // Mirrors the appointment-source callback for resources; DataBind rebuilds both
                // collections in any case.
                if (scheduler.ResourcesDataConnection != null)
                {
                    scheduler.ResourcesDataConnection.UnWireEvents(e.OldValue as IEnumerable);
                    scheduler.ResourcesDataConnection.ClearDataProperties();
                    scheduler.ResourcesDataConnection.DataSource = scheduler.ResourcesSource;
                    if (e.NewValue != null)
                    {
                        scheduler.ResourcesDataConnection.WireEvents(scheduler.ResourcesSource as IEnumerable);
                    }
                }
                scheduler.DataBind();
            }
        }

        private SchedulerBindingState bindingState = SchedulerBindingState.Unbound;
        /// <summary>
        /// Gets a value indicating the binding state.
        /// </summary>
        public SchedulerBindingState BindingState
        {
            // Read-only. DataBind resets it to Unbound, and either Refresh…FromDataSource method
            // sets it to Bound once its rows are loaded.
            get
            {
                return this.bindingState;
            }
        }
        private bool autoUpdateDataProvider = true;
        /// <summary>
        /// Gets or sets a value indicating whether data provider should be automatically updated as a result of changes in the scheduler itself.
        /// </summary>
        public bool AutoUpdateDataProvider
        {
            get
            {
                return this.autoUpdateDataProvider;
            }
            set
            {
                // When false, scheduler-side adds, removes and property edits are no longer
                // written back to the source list.
                if (value != this.autoUpdateDataProvider)
                {
                    this.autoUpdateDataProvider = value;
                    OnPropertyChanged("AutoUpdateDataProvider");
                }
            }
        }
        private bool autoRefreshScheduler = true;

        /// <summary>
        /// Gets or sets a value indicating whether scheduler should be automatically updated (refreshed) as a result of changes in the data provider.
        /// </summary>
        public bool AutoRefreshScheduler
        {
            get
            {
                return this.autoRefreshScheduler;
            }
            set
            {
                // RemoveRecords and AddNewRecords switch this off briefly and restore it, so its
                // setter may raise PropertyChanged on each write-back.
                if (value != this.autoRefreshScheduler)
                {
                    this.autoRefreshScheduler = value;
                    OnPropertyChanged("AutoRefreshScheduler");
                }
            }
        }
        /// <summary>
        /// Updates the scheduler's appointments collection by using AppointmentsSource.
        /// </summary>
        protected virtual void DataBindAppointments()
        {
            // A null source returns before anything is cleared. Otherwise Appointments is emptied;
            // an empty connection only triggers a layout update and stays Unbound.
            if (this.AppointmentsSource == null)
            {
                return;
            }
            
            AppointmentsDataConnection.ClearDataProperties();
            this.Appointments.Clear();

            if (AppointmentsDataConnection == null || AppointmentsDataConnection.Count == 0)
            {
                this.UpdateLayout();
                return;
            }

            // Need dataProperties if data is not primitive
            if (AppointmentsDataConnection.DataProperties == null && AppointmentsDataConnection.DataIsPrimitive)
            {
                return;
            }
            
            RefreshAppointmentsFromDataSource();
        }
        /// <summary>
        /// Updates the scheduler's resources collection by using ResourcesSource.
        /// </summary>
        protected virtual void DataBindResources()
        {
            // Same sequence as DataBindAppointments, for resources.
            if (this.ResourcesSource == null)
            {
                return;
            }
            
            ResourcesDataConnection.ClearDataProperties();
            this.Resources.Clear();

            if (ResourcesDataConnection == null || ResourcesDataConnection.Count == 0)
            {
                this.UpdateLayout();
                return;
            }

            // Need dataProperties if data is not primitive
            if (ResourcesDataConnection.DataProperties == null && ResourcesDataConnection.DataIsPrimitive)
            {
                return;
            }
            
            RefreshResourcesFromDataSource();
        }
        /// <summary>
        /// Updates the scheduler's data bindings
        /// </summary>

        public void DataBind()
        {
            // Order: BindingStart, set the in-progress flag, mark Unbound, rebuild appointments
            // then resources, apply the view once, clear the flag, then BindingComplete. The flag
            // must be set before the rebuilds, because each Add during them runs the collection
            // handlers.
            if (BindingStart != null)
            {
                BindingStart(this, new EventArgs());
            }
            bindingInProgress = true;
            bindingState = SchedulerBindingState.Unbound;
            // Build appointments
            DataBindAppointments();
            // Build resources
            DataBindResources();
            ApplyView();
            bindingInProgress = false;
            if (BindingComplete != null)
            {
                BindingComplete(this, new EventArgs());
            }
        }

        private void RefreshAppointmentsFromDataSource()
        {
            // Needs a source, a mapping with at least one entry and a non-empty enumeration;
            // otherwise the collection stays empty and the state stays Unbound.
            this.Appointments.Clear();
            if (this.AppointmentsSource == null 
                || this.AppointmentMapping == null 
                || this.AppointmentMapping.Mappings.Count == 0)
            {
                return;
            }

            IEnumerator dataEnumerator = AppointmentsSource.GetEnumerator();
            if (dataEnumerator == null || !dataEnumerator.MoveNext())
            {
                return;
            }
            int count = AppointmentsDataConnection.Count;

            // Each row raises AppointmentCreating, keeps the row as BoundField (used later to find
            // it for removal) and as DataContext, and is added one at a time. Every Add therefore
            // also updates the view and raises AppointmentCreated.
            for (int i = 0; i < count; i++)
            {
                object row = AppointmentsDataConnection.GetDataItem(i);
                IAppointment appointment = this.CreateAppointment();
                appointment.BoundField = row;
                appointment.DataContext = row;

                ApplyMappings(row, appointment);
                this.Appointments.Add(appointment);
            }

            this.bindingState = SchedulerBindingState.Bound;
        }

        private void RefreshResourcesFromDataSource()
        {
            this.Resources.Clear();
            if (this.ResourcesSource == null
                || this.ResourceMapping == null
                || this.ResourceMapping.Mappings.Count == 0)
            {
                return;
            }

            IEnumerator dataEnumerator = ResourcesSource.GetEnumerator();
            if (dataEnumerator == null || !dataEnumerator.MoveNext())
            {
                return;
            }
            int count = ResourcesDataConnection.Count;

            // Resource counterpart of the loop above.
            for (int i = 0; i < count; i++)
            {
                object row = ResourcesDataConnection.GetDataItem(i);
                IResource resource = this.CreateResource();
                resource.BoundField = row;
                resource.DataContext = row;
                ApplyResourceMappings(row, resource);
                this.Resources.Add(resource);
            }
            this.bindingState = SchedulerBindingState.Bound;
        }

        /// <summary>
        /// Scans default members for one-parameter indexers. An int indexer wins, and stops the
        /// scan, when the text parses as an unsigned integer (NumberStyles.None, after trimming);
        /// otherwise the last string indexer found is used. Example: "3" with both kinds uses the
        /// int indexer with 3, while "Name" or "-1" uses the string indexer.
        /// </summary>
        private PropertyInfo FindIndexerInMembers(MemberInfo[] members, string stringIndex, out object[] index)
        {
            index = null;
            ParameterInfo[] arr;
            PropertyInfo stringIndexer = null, intIndexer = null;
            foreach (MemberInfo memberInfo in members)
            {
                PropertyInfo pinfo = memberInfo as PropertyInfo;
                if (pinfo == null)
                {
                    continue;
                }
                arr = pinfo.GetIndexParameters();
                if (arr.Length > 1)
                {
                    continue;
                }
                if (arr[0].ParameterType == typeof(int))
                {
                    int i = -1;
                    if (int.TryParse(stringIndex.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out i))
                    {
                        index = new object[] { i };
                        intIndexer = pinfo;
                        break;
                    }
                }
                else if (arr[0].ParameterType == typeof(string))
                {

                    index = new object[] { stringIndex };
                    stringIndexer = pinfo;
                }
            }
            return intIndexer == null ? stringIndexer : intIndexer;
        }

        /// <summary>
        /// A path that does not start with '[' is an ordinary property lookup; "[" without a
        /// closing "]" returns null. Example: "[Title]" is stripped to "Title" and searched for
        /// among the type's own default members, then among IList's when the type implements IList.
        /// </summary>
        internal PropertyInfo GetIndexer(Type type, string propertyPath, out object[] index)
        {
            index = null;
            if (string.IsNullOrEmpty(propertyPath) || propertyPath[0] != '[')
            {
                return type.GetProperty(propertyPath);
            }
            if (propertyPath.Length < 2 || propertyPath[propertyPath.Length - 1] != ']')
            {
                return null;
            }
            PropertyInfo indexer = null;
            string stringIndex = propertyPath.Substring(1, propertyPath.Length - 2);
            indexer = FindIndexerInMembers(type.GetDefaultMembers(), stringIndex, out index);
            if (indexer != null)
            {
                return indexer;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                indexer = FindIndexerInMembers(typeof(IList).GetDefaultMembers(), stringIndex, out index);
            }
            return indexer;
        }

        /// <summary>
        /// For each mapping the bound value is looked up and set on the writable public property
        /// named by PropertyName. Null values are skipped, leaving the appointment's default.
        /// SetValue does no conversion, so the source value must be assignable to the property
        /// type.
        /// </summary>
        protected virtual void ApplyMappings(object row, IAppointment appointment)
        {
            PropertyInfo[] dataProperties = AppointmentsDataConnection.DataProperties;
            PropertyInfo[] appointmentFields = appointment.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (MappingProperty mapping in this.AppointmentMapping.Mappings)
            {
                object boundValue = GetBoundFieldValue(row, dataProperties, mapping);
                foreach (PropertyInfo prop in appointmentFields)
                {
                    if (prop.CanWrite && prop.Name.Equals(mapping.PropertyName) && boundValue!=null)
                    {
                        prop.SetValue(appointment, boundValue, null);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Resource counterpart of ApplyMappings.
        /// </summary>
        protected virtual void ApplyResourceMappings(object row, IResource resource)
        {
            PropertyInfo[] dataProperties = ResourcesDataConnection.DataProperties;
            PropertyInfo[] resourceFields = resource.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (MappingProperty mapping in this.ResourceMapping.Mappings)
            {
                object boundValue = GetBoundFieldValue(row, dataProperties, mapping);
                foreach (PropertyInfo prop in resourceFields)
                {
                    if (prop.CanWrite && prop.Name.Equals(mapping.PropertyName) && boundValue != null)
                    {
                        prop.SetValue(resource, boundValue, null);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Writes one changed item property back to the row at rowIndex. An index out of range, or
        /// an unknown property, returns without writing; a property with no mapping leaves the data
        /// name empty, so nothing matches.
        /// </summary>
        internal void UpdateBoundProperty(SchedulerDataConnection dataConnection, SchedulerMapping propertyMapping, object item, string propertyName, int rowIndex)
        {
            if (rowIndex < 0)
            {
                return;
            }
            if (rowIndex >= dataConnection.Count)
            {
                return;
            }
            object itemValue = null;
            PropertyInfo itemProp = item.GetType().GetProperty(propertyName);
            if (itemProp == null)
            {
                return;
            }
            if (itemProp.CanRead)
            {
                itemValue = itemProp.GetValue(item, null);
            }
            PropertyInfo[] dataProperties = dataConnection.DataProperties;
            object dataRow = dataConnection.GetDataItem(rowIndex);
            string dataPropertyName = "";
            foreach (MappingProperty mapping in propertyMapping.Mappings)
            {
                if (mapping.PropertyName.Equals(propertyName))
                {
                    dataPropertyName = mapping.BoundDataPropertyName;
                    break;
                }
            }
            object[] memberIndex;
            // A bracketed data name is written through the row's indexer when one is found and
            // writable and the value is not null.
            if (dataPropertyName.Length > 0 && dataPropertyName[0] == '[')
            {
                PropertyInfo indexer = GetIndexer(dataRow.GetType(), dataPropertyName, out memberIndex);
                if (indexer != null && indexer.CanWrite && itemValue != null)
                {
                    indexer.SetValue(dataRow, itemValue, memberIndex);
                    return;
                }
            }
            foreach (PropertyInfo dataProp in dataProperties)
            {
                if (dataProp.Name.Equals(dataPropertyName) && dataProp.CanWrite)
                {
                    try
                    {
                        object existingValue = dataProp.GetValue(dataRow, null);
                        // This compares object references: boxed values are distinct objects, so
                        // value types are always written, while reference types are written only
                        // when the instance changed. A null item value is never written, so
                        // clearing a field in the scheduler leaves the row unchanged.
                        if (existingValue != itemValue)
                        {
                            if (itemValue != null)
                            {
                                dataProp.SetValue(dataRow, itemValue, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the data property named by the mapping; a bracketed name is read through the row's
        /// indexer first, e.g. "[Title]" reads row["Title"]. An unknown name returns null, which
        /// ApplyMappings treats as "leave unset".
        /// </summary>
        private object GetBoundFieldValue(object row, PropertyInfo[] propCollection, MappingProperty property)
        {
            if (property == null || propCollection == null)
            {
                return null;
            }
            object[] index = null;
            int i = 0;
            for (; i < propCollection.Length; i++)
            {
                if (propCollection[i].Name == property.BoundDataPropertyName)
                {
                    break;
                }
            }
            if (property.BoundDataPropertyName.Length > 0 && property.BoundDataPropertyName[0] == '[')
            {
                PropertyInfo prop = GetIndexer(row.GetType(), property.BoundDataPropertyName, out index);
                if (prop != null)
                {
                    return prop.GetValue(row, index);
                }
            }
            if (i == propCollection.Length)
            {
                return null;
            }
            return propCollection[i].GetValue(row, null);
        }
        #endregion
        #region Data Binding

        /// <summary>
        /// Both connections are created in the constructor and reconfigured whenever the matching
        /// source property changes.
        /// </summary>
        internal SchedulerDataConnection AppointmentsDataConnection { get; private set; }
        internal SchedulerDataConnection ResourcesDataConnection { get; private set; }


        /// <summary>
        /// Gets the appointments of the scheduler.
        /// </summary>
        public SchedulerAppointmentCollection Appointments
        {
            get
            {
                return this.appointments;
            }
        }

        /// <summary>
        /// Gets the resources of the scheduler.
        /// </summary>
        public SchedulerResourcesCollection Resources
        {
            get
            {
                return this.resources;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the display date of the scheduler. The display date is
        /// the date that is currently displayed by the scheduler.
        /// </summary>
        public DateTime? DisplayDate
        {
            // The date lives in View.From, so it follows whichever view is current.
            get
            {
                return this.View.From;
            }
            set
            {
                // Only the date part is kept, e.g. a value at 14:30 becomes midnight of that day,
                // and null means today. Every assignment also ends fast navigation and fully
                // resets the view.
                if (value != null)
                {
                    this.View.From = ((DateTime)value).Date;
                    OnPropertyChanged("DisplayDate");
                }
                else
                {
                    this.View.From = DateTime.Now.Date;
                    OnPropertyChanged("DisplayDate");
                }
                EndNavigation();
                this.View.Update(NotifyCollectionChangedAction.Reset);                
            }

        }
        /// <summary>
        /// Navigates the scheduler to the time provided.
        /// </summary>
        /// <param name="navigationTime"></param>
        public void GoToTime(TimeSpan navigationTime)
        {
            // Ignored in Month, where it is not stored either. Otherwise the time is remembered
            // first, so it can be replayed after template application or Loaded if no day area
            // exists yet.
            if (DisplayViewMode != ViewModes.ViewMode.Month)
            {
                this.navigationTime = navigationTime;
                DayViewArea dayViewElement = this.ViewElement as DayViewArea;
                if (dayViewElement == null)
                {
                    return;
                }
                dayViewElement.ScrollToTime(this.navigationTime.Value);
            }
        }

        /// <summary>
        /// Navigates scheduler to work time of the current day and current view
        /// </summary>

        public void GoToWorkTime()
        {
            // Example: StartHour 8 and StartMinute 30 scroll to 08:30.
            TimeSpan navigationTime = new TimeSpan(this.WorkTime.StartHour, this.WorkTime.StartMinute, 0);
            this.GoToTime(navigationTime);
        }

        /// <summary>
        /// Navigates scheduler to a certain Date
        /// </summary>
        /// <param name="navigationDate">Date to navigate to</param>
        public void GoToDate(DateTime navigationDate)
        {
            // Only the date part is used; the setter also ends navigation and resets the view.
            this.DisplayDate = navigationDate.Date;
        }
        private View view;

        #region Views
        /// <summary>
        /// Gets or sets the view of the scheduler.
        /// </summary>
        public View View
        {
            get
            {
                return this.view;
            }
            internal set
            {
                // Null is replaced by a new DayView. A different instance raises
                // PropertyChanged("View"), whose handling in OnPropertyChanged runs ApplyView.
                if (value == null)
                {
                    value = new DayView(this);
                }
                if (this.view != value)
                {
                    this.view = value;
                    this.OnPropertyChanged("View");
                }
            }
        }
        #endregion

        #region Private
        private ViewMode viewMode;
        private bool isReadOnly;
        /// <summary>
        /// Cached by GetDefaultAppointmentDialog and reused for every opening.
        /// </summary>
        private AppointmentDialog appointmentDialog;
        private NavigationDialog navigationDialog;
        SchedulerAppointmentCollection appointments;
        SchedulerResourcesCollection resources;
        SchedulerCategoriesContainer categories;
        SchedulerCategoriesContainer statuses;
        WorkTime workTime;
        private SchedulerViewElement schedulerViewElement;
        private NavigationElement navigationElement;
        private SchedulerLocalizationBase localization;
        private ResourceNavigation resourceNavigator;

        #endregion

        /// <summary>
        /// Shows the appointment dialog.
        /// </summary>
        public virtual void ShowAppointmentDialog(IAppointment appointment)
        {
            // Does nothing in read-only mode or when AppointmentEditing is cancelled. A null
            // appointment becomes a new one. An existing one opens only with the CanEdit flag, and
            // a recurring series or occurrence first gets the occurrence dialog, whose Closing
            // handler then opens the real editor.
            if (IsReadOnly)
            {
                return;
            }
            // Called by control
            AppointmentEditCancelEventArgs args = new AppointmentEditCancelEventArgs(appointment);
            args.Action = EditAction.Edit;
            this.OnAppointmentEditing(args);
            if (args.Cancel)
            {
                return;
            }
            if (appointment == null)
            {
                appointment = CreateAppointment();
                OpenAppointmentDialog(appointment); 
            }
            else
            {
                if ((appointment.Interaction & Interaction.CanEdit) == Interaction.CanEdit)
                {
                    if (appointment.RecurrencePattern != null || appointment.RootAppointment != null)
                    {
                        OccurenceAppointmentDialog dialog = new OccurenceAppointmentDialog();
                        dialog.InitializeDialog(this, appointment, this.View); 
                        // The handler is removed then added so it is subscribed once on this
                        // dialog instance.
                        dialog.Closing -= new EventHandler<CancelEventArgs>(occurenceDialog_Closing);
                        dialog.Closing += new EventHandler<CancelEventArgs>(occurenceDialog_Closing);
                        SchedulerWindowEventArgs schdArgs = new SchedulerWindowEventArgs(dialog.Window);
                        OnSchedulerWindowOpening(schdArgs);
                        if (schdArgs.Cancel)
                        {
                            return;
                        }
                        dialog.ShowDialog();
                        return;
                    }
                    else
                    {
                        OpenAppointmentDialog(appointment);
                    }                  
                }
            }
        }
        /// <summary>
        /// Opens an appointment dialog for a certain appointment
        /// </summary>
        /// <param name="appointment">IAppointment to be edited and shown</param>
        /// <returns></returns>
        protected virtual ISchedulerDialog OpenAppointmentDialog(IAppointment appointment)
        {
            // AppointmentDialogOpening may swap the dialog or null it out (then null is returned
            // and nothing shows). The focused control is remembered for Window_Closed. A cancelled
            // WindowOpening returns the dialog unshown. A swapped dialog is also given
            // InitializeAppointmentSettings before it is shown.
            ISchedulerDialog dialogProvider = this.GetDefaultAppointmentDialog();
            SchedulerDialogEventArgs args = new SchedulerDialogEventArgs(dialogProvider);
            this.OnAppointmentDialogOpening(args);
            if (args.SchedulerDialog != null)
            {
                args.SchedulerDialog.InitializeDialog(this, appointment, this.View);
                focusedElement = FocusManager.GetFocusedElement() as Control;
                SchedulerWindowEventArgs schdArgs = new SchedulerWindowEventArgs(args.SchedulerDialog.Window);
                OnSchedulerWindowOpening(schdArgs);
                if (schdArgs.Cancel)
                {
                    return args.SchedulerDialog;
                }
                
                if ((object)dialogProvider != (object)args.SchedulerDialog)
                {
                    args.SchedulerDialog.InitializeAppointmentSettings(appointment);
                    args.SchedulerDialog.Window.ShowDialog();
                }
                else
                {
                    args.SchedulerDialog.Window.ShowDialog();
                }
                // Handlers are attached after ShowDialog returns; removing them first keeps one
                // subscription on the reused dialog window.
                args.SchedulerDialog.Window.Closing -= new EventHandler<CancelEventArgs>(window_Closing);
                args.SchedulerDialog.Window.Closed -= new EventHandler(Window_Closed);
                args.SchedulerDialog.Window.Closing += new EventHandler<CancelEventArgs>(window_Closing);
                args.SchedulerDialog.Window.Closed += new EventHandler(Window_Closed);

                return args.SchedulerDialog;
            }
            return null;
            
        }
        /// <summary>
        /// Opens a navigation dialog.
        /// </summary>
        public virtual void OpenNavigationDialog()
        {
            // Unlike the appointment path, the dialog is initialized before the opening event, so
            // handlers receive a ready dialog.
            ISchedulerDialog dialogProvider = this.GetDefaultNavigationDialog();
            dialogProvider.InitializeDialog(this, null, this.View);
            SchedulerDialogEventArgs args = new SchedulerDialogEventArgs(dialogProvider);
            //Unsubscribe to prevent duplicate event routing
            dialogProvider.Window.Closing -= new EventHandler<CancelEventArgs>(NavigationWindow_Closing);
            this.OnNavigationDialogOpening(args);
            if (args.SchedulerDialog != null)
            {
                SchedulerWindowEventArgs schdArgs = new SchedulerWindowEventArgs(args.SchedulerDialog.Window);
                OnSchedulerWindowOpening(schdArgs);
                if (schdArgs.Cancel)
                {
                    return;
                }
                args.SchedulerDialog.Window.ShowDialog();
                //Subscribe to catch Navigation event
                args.SchedulerDialog.Window.Closing -= new EventHandler<CancelEventArgs>(NavigationWindow_Closing);
                args.SchedulerDialog.Window.Closing += new EventHandler<CancelEventArgs>(NavigationWindow_Closing);
            }
        }

        /// <summary>
        /// Only a true DialogResult with a chosen appointment navigates: first to its date, then,
        /// outside Month, to its time. Example: a start at 14:45 becomes new TimeSpan(0, 14, 45,
        /// 0), 14 hours 45 minutes.
        /// </summary>
        private void NavigationWindow_Closing(object sender, CancelEventArgs e)
        {
            ISchedulerDialog dialogProvider = (ISchedulerDialog)sender;
            if(dialogProvider.Window.DialogResult !=null)
            {
                if (dialogProvider.Window.DialogResult.Value)
                {
                    if (dialogProvider.EditAppointment != null)
                    {
                        GoToDate(dialogProvider.EditAppointment.From);
                        if (DisplayViewMode != ViewModes.ViewMode.Month)
                        {
                            GoToTime(new TimeSpan(0, dialogProvider.EditAppointment.From.Hour, dialogProvider.EditAppointment.From.Minute, 0));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the default recurrence appointment dialog.
        /// </summary>
        /// <param name="appointment">The appointment to edit.</param>
        /// <param name="openRecurrenceDialog">A value indicating whether should open recurrence dialog.</param>
        private void OpenAppointmentDialog(IAppointment appointment, bool openRecurrenceDialog)
        {
            // With the flag set, a one-shot Opened handler opens the recurrence sub-dialog as soon
            // as the window appears.
            ISchedulerDialog dialogProvider = OpenAppointmentDialog(appointment);
            if (dialogProvider != null)
            {
                if (openRecurrenceDialog)
                {
                    dialogProvider.Window.Opened += new EventHandler(Window_Opened);
                }
            }
        }

        /// <summary>
        /// Acts only when the window is an AppointmentDialog, and then detaches itself so later
        /// openings of the reused window don't reopen the recurrence dialog.
        /// </summary>
        private void Window_Opened(object sender, EventArgs e)
        {
            ISchedulerDialog dialog = (ISchedulerDialog)sender;
            if (dialog.Window is AppointmentDialog)
            {
                (dialog.Window as AppointmentDialog).OpenRecurrenceDialog();
                dialog.Window.Opened -= new EventHandler(Window_Opened);
            }
        }
        /// <summary>
        /// Captured in OpenAppointmentDialog and focused again in Window_Closed, so focus returns
        /// to where it was before the dialog.
        /// </summary>
        Control focusedElement = null;

        private void Window_Closed(object sender, EventArgs e)
        {
            if (focusedElement != null)
            {
                focusedElement.Focus();
            }
        }

        /// <summary>
        /// A true result opens the editor for the occurrence itself when OpenSeries is false, or
        /// for its root appointment (the series) when it is true; any other result does nothing.
        /// </summary>
        private void occurenceDialog_Closing(object sender, CancelEventArgs e)
        {
            ISchedulerDialog dialogProvider = (ISchedulerDialog)sender;
            if (dialogProvider.Window.DialogResult != null)
            {
                if (dialogProvider.Window.DialogResult.Value)
                {
                    OccurenceAppointmentDialog dialog = dialogProvider as OccurenceAppointmentDialog;
                    bool openSeries = dialog.OpenSeries;
                    if (!openSeries)
                    {
                        OpenAppointmentDialog(dialogProvider.EditAppointment);

                    }
                    else
                    {
                        OpenAppointmentDialog(dialogProvider.EditAppointment.RootAppointment);
                    }
                }
            }
        }
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Commits the dialog on a true result. The original date is taken before saving, since
        /// saving may move the appointment.
        /// </summary>
        private void window_Closing(object sender, CancelEventArgs e)
        {
            ISchedulerDialog window = (ISchedulerDialog)sender;
            if (window.Window.DialogResult != null)
            {
                if (window.Window.DialogResult.Value)
                {
                    DateTime prevDate = window.EditAppointment.From.Date;
                    window.SaveSettingsToAppointment(window.EditAppointment);
                    // An edited occurrence becomes an exception once: its original date is
                    // excluded from the root's pattern and it is recorded in both newExceptions
                    // and Exceptions. Example: an occurrence moved from Tuesday to Wednesday
                    // excludes Tuesday and keeps the edited copy as the exception.
                    if (window.EditAppointment.RootAppointment != null)
                    {
                        if (!window.EditAppointment.RootAppointment.Exceptions.Contains(window.EditAppointment))
                        {
                            if (!window.EditAppointment.RootAppointment.Exceptions.Contains(window.EditAppointment) 
                                && !window.EditAppointment.RootAppointment.RecurrencePattern.newExceptions.Contains(window.EditAppointment))
                            {
                                window.EditAppointment.RootAppointment.RecurrencePattern.ExcludedDates.Add(prevDate);
                                window.EditAppointment.RootAppointment.RecurrencePattern.newExceptions.Add(window.EditAppointment);
                                window.EditAppointment.RootAppointment.Exceptions.Add(window.EditAppointment);
                            }
                        }
                        this.View.Update(NotifyCollectionChangedAction.Add);
                    } 
                    else if(!appointments.Contains(window.EditAppointment))
                    {
                        Appointments.Add(window.EditAppointment);
                    }
                    OnAppointmentEdited(new AppointmentEditEventArgs(window.EditAppointment, EditAction.Edit));
                    this.SelectAppointment(window.EditAppointment);
                }
                else
                {
                    // With a false result, AppointmentEdited is still raised when the appointment
                    // is not in the collection, i.e. a new one that was discarded.
                    if (!appointments.Contains(window.EditAppointment))
                    {
                        OnAppointmentEdited(new AppointmentEditEventArgs(window.EditAppointment, EditAction.Edit));
                    }
                }
            }
        }

        private BitmapImage recurrenceImage;
        private BitmapImage recurrenceExceptionImage;

        /// <summary>
        /// Loads the embedded image once and caches it. A missing resource or any exception returns
        /// null without caching, so the next call tries again; the stream is always closed in
        /// finally.
        /// </summary>
        internal BitmapImage GetRecurrenceImage()
        {
            if (recurrenceImage != null)
            {
                return recurrenceImage;
            }

            Stream stream = null;
            try
            {
                Assembly currAssembly = Assembly.GetExecutingAssembly();
                stream = currAssembly.GetManifestResourceStream("RalleLio.Silverlight.Controls.Scheduler.Appointment.reccurenceImage.png");
                if (stream != null)
                {
                    BitmapImage image = new BitmapImage();
                    image.SetSource(stream);
                    this.recurrenceImage = image;
                    return image;
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Same load-once caching as GetRecurrenceImage, for the exception icon.
        /// </summary>
        internal BitmapImage GetRecurrenceExceptionImage()
        {
            if (recurrenceExceptionImage != null)
            {
                return recurrenceExceptionImage;
            }

            Stream stream = null;
            try
            {
                Assembly currAssembly = Assembly.GetExecutingAssembly();
                stream = currAssembly.GetManifestResourceStream("RalleLio.Silverlight.Controls.Scheduler.Appointment.recurrenceExceptionImage.png");
                if (stream != null)
                {
                    BitmapImage image = new BitmapImage();
                    image.SetSource(stream);
                    this.recurrenceExceptionImage = image;
                    return image;
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the appointment dialog for a new appointment.
        /// </summary>
        public void ShowAppointmentDialog()
        {
            // Null makes ShowAppointmentDialog create a new appointment and open the editor for
            // it.
            this.ShowAppointmentDialog(null);
        }

        /// <summary>
        /// The day or month area chosen by ApplyView; it is null until the template is applied.
        /// </summary>
        public SchedulerViewElement ViewElement
        {
            get
            {
                return this.schedulerViewElement;
            }
        }

        /// <summary>
        /// The four view instances created in the constructor; DisplayViewMode reuses them instead
        /// of creating new ones.
        /// </summary>
        DayView schedulerDayView;
        WeekView schedulerWeekView;
        WorkWeekView schedulerWorkWeekView;
        MonthView schedulerMonthView;
        /// <summary>
        /// Provides access to the DayView controlling the scheduler.
        /// </summary>
        /// <returns></returns>
        public DayView GetDayView()
        {
            return this.schedulerDayView;
        }
        /// <summary>
        /// Provides access to the WeekView controlling the scheduler.
        /// </summary>
        /// <returns></returns>
        public WeekView GetWeekView()
        {
            return this.schedulerWeekView;
        }
        /// <summary>
        /// Provides access to the WorkWeekView controlling the scheduler.
        /// </summary>
        /// <returns></returns>
        public WorkWeekView GetWorkWeekView()
        {
            return this.schedulerWorkWeekView;
        }
        /// <summary>
        /// Provides access to the MonthView controlling the scheudler.
        /// </summary>
        /// <returns></returns>
        public MonthView GetMonthView()
        {
            return this.schedulerMonthView;
        }
        //Gets or sets the current view mode of the Scheduler.
        public ViewMode DisplayViewMode 
        {
            get 
            {
                return this.viewMode;
            }
            set
            {
                // On a change, the mode is stored, PropertyChanged is raised (while View is still
                // the old view) and the mode is recorded in the history. Each case then positions
                // its view at the current DisplayDate, read from the old view, and assigns View,
                // which runs ApplyView.
                if (this.viewMode != value)
                {
                    this.viewMode = value;
                    this.OnPropertyChanged("DisplayViewMode");
                    viewModesHistory.Add(value);
                    switch (value)
                    {  
                        case ViewModes.ViewMode.Day:
                            if (schedulerDayView == null)
                            {
                                schedulerDayView = new DayView(this, this.DisplayDate.Value);
                            }
                            else
                            {
                                schedulerDayView.From = this.DisplayDate.Value;
                            }
                            this.View = schedulerDayView;
                            break;
                        case ViewModes.ViewMode.Week:
                            if (schedulerWeekView == null)
                            {
                                schedulerWeekView = new WeekView(this, this.DisplayDate.Value);
                            }
                            else
                            {
                                schedulerWeekView.From = this.DisplayDate.Value;
                            }
                            this.View = schedulerWeekView;
                            break;
                        case ViewModes.ViewMode.WorkWeek:
                            // Only when leaving a WeekView is the start shifted by the difference
                            // between the two views' first-day indexes. Example: week index 0 and
                            // work-week index 1 give -1, so the work week starts one day before
                            // the week's date; a missing work-week view counts as index 1.
                            int offsetDays = 0;
                            //Scheduler is in week view
                            if (this.View is WeekView)
                            {
                                //Get the selected date day of week for each view (to know if there is any offset needed for navigation)
                                int dayOfweek = schedulerWeekView.GetDayOfWeekIndex(schedulerWeekView.FirstDayOfWeek);
                                int dayOfWorkWeek = 1;
                                if (schedulerWorkWeekView == null)
                                {
                                    dayOfWorkWeek = 1;
                                }
                                else
                                {
                                    dayOfWorkWeek = schedulerWorkWeekView.GetDayOfWeekIndex(schedulerWorkWeekView.FirstDayOfWeek);
                                }
                                offsetDays = dayOfweek - dayOfWorkWeek;
                            }
                            
                            if (schedulerWorkWeekView == null)
                            {
                                schedulerWorkWeekView = new WorkWeekView(this, this.DisplayDate.Value.AddDays(offsetDays));
                            }
                            else
                            {
                                schedulerWorkWeekView.From = this.DisplayDate.Value.AddDays(offsetDays);
                            }
                            this.View = schedulerWorkWeekView;
                            break;
                        case ViewModes.ViewMode.Month:
                            if (schedulerMonthView == null)
                            {
                                schedulerMonthView = new MonthView(this, this.DisplayDate.Value);
                            }
                            else
                            {
                                schedulerMonthView.From = this.DisplayDate.Value;
                            }
                            this.View = schedulerMonthView;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fires the property change event.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Applies side effects by name before notifying listeners: Localization or Culture
            // refresh the whole view, WorkTime re-renders, View runs ApplyView, and grouping
            // changes update the resource navigator and refresh, but only when the navigator
            // exists.
            if (propertyName == "Localization" || propertyName == "Culture")
            {
                this.RefreshView();
            }
            if (propertyName == "WorkTime" && this.schedulerViewElement != null)
            {
                this.schedulerViewElement.Render();
            }
            if (propertyName == "View")
            {
                this.ApplyView();
            }
            if (propertyName == "IsResourceGroupingEnabled")
            {
                if (this.resourceNavigator != null)
                {
                    this.resourceNavigator.UpdateResources();
                    this.RefreshView();
                }
            }
            
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
 
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region NavigationStartDate


        private static void OnNavigationStartDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler scheduler = d as Scheduler;
        }
        public DateTime NavigationStartDate
        {
            // Default is DateTime.MinValue; its change callback has no effect.
            get { return (DateTime)GetValue(NavigationStartDateProperty); }
            set { SetValue(NavigationStartDateProperty, value); }
        }
        #endregion

        #region NavigationEndDate

        private static void OnNavigationEndDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scheduler scheduler = d as Scheduler;
        }
        public DateTime NavigationEndDate
        {
            get
            {
                // Default is DateTime.MaxValue, so together with the start date the default range
                // is unbounded.
                return (DateTime)GetValue(NavigationEndDateProperty);
            }
            set { SetValue(NavigationEndDateProperty, value); }
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// Every style-related property is registered with a null default and a callback that
        /// either re-raises PropertyChanged or calls UpdateStyle.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarStyleProperty = DependencyProperty.Register("VerticalScrollBarStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnVerticalScrollBarStylePropertyChanged)));
        public static readonly DependencyProperty MonthViewStyleProperty = DependencyProperty.Register("MonthViewStyle", typeof(MonthViewStyle), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnMonthViewStylePropertyChanged)));
        public static readonly DependencyProperty ContextMenuItemStyleProperty = DependencyProperty.Register("ContextMenuItemStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnContextMenuItemStylePropertyChanged)));
        public static readonly DependencyProperty NavigationArrowButtonStyleProperty = DependencyProperty.Register("NavigationArrowButtonStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnNavigationArrowButtonStylePropertyChanged)));
        public static readonly DependencyProperty DialogButtonStyleProperty = DependencyProperty.Register("DialogButtonStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogButtonStylePropertyChanged)));
        public static readonly DependencyProperty DialogCheckBoxStyleProperty = DependencyProperty.Register("DialogCheckBoxStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogCheckBoxStylePropertyChanged)));
        public static readonly DependencyProperty DialogComboBoxStyleProperty = DependencyProperty.Register("DialogComboBoxStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogComboBoxStylePropertyChanged)));
        public static readonly DependencyProperty DialogSpinEditorStyleProperty = DependencyProperty.Register("DialogSpinEditorStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogSpinEditorStylePropertyChanged)));
        public static readonly DependencyProperty DialogStyleProperty = DependencyProperty.Register("DialogStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogStylePropertyChanged)));
        public static readonly DependencyProperty DialogTitleBackgroundProperty = DependencyProperty.Register("DialogTitleBackground", typeof(Brush), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogTitleBackgroundPropertyChanged)));
        public static readonly DependencyProperty DialogRadioButtonStyleProperty = DependencyProperty.Register("DialogRadioButtonStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogRadioButtonStylePropertyChanged)));
        public static readonly DependencyProperty DialogTextBoxStyleProperty = DependencyProperty.Register("DialogTextBoxStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogTextBoxStylePropertyChanged)));
        public static readonly DependencyProperty DialogDateTimePickerStyleProperty = DependencyProperty.Register("DialogDateTimePickerStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDialogDateTimePickerStylePropertyChanged)));
        public static readonly DependencyProperty NavigationBackgroundProperty = DependencyProperty.Register("NavigationBackground", typeof(Brush), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnNavigationBackgroundPropertyChanged)));
        public static readonly DependencyProperty NavigationDropDownButtonStyleProperty = DependencyProperty.Register("NavigationDropDownButtonStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnNavigationDropDownButtonStylePropertyChanged)));
        public static readonly DependencyProperty NavigationCalendarStyleProperty = DependencyProperty.Register("NavigationCalendarStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnNavigationCalendarStylePropertyChanged)));
        public static readonly DependencyProperty ResourceNavigatorStyleProperty = DependencyProperty.Register("ResourceNavigatorStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnResourceNavigatorStylePropertyChanged)));
        public static readonly DependencyProperty NavigatorStyleProperty = DependencyProperty.Register("NavigatorStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnNavigatorStylePropertyChanged)));
        public static readonly DependencyProperty NavigationButtonStyleProperty = DependencyProperty.Register("NavigationButtonStyle", typeof(Style), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnNavigationButtonStylePropertyChanged)));
        public static readonly DependencyProperty DayViewStyleProperty = DependencyProperty.Register("DayViewStyle", typeof(DayViewStyle), typeof(Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnDayViewStylePropertyChanged)));
        /// <summary>
        /// Defaults to false, so appointment tooltips stay off until this is enabled.
        /// </summary>
        public static readonly DependencyProperty CanShowAppointmentToolTipProperty = DependencyProperty.Register("CanShowAppointmentToolTip", typeof(bool), typeof(Scheduler), new PropertyMetadata(false));
        internal static readonly DependencyProperty CellSelectionTypeProperty = DependencyProperty.Register("CellSelectionType", typeof(CellSelectionType), typeof(Scheduler), new PropertyMetadata(CellSelectionType.MultipleCells));
        public static readonly DependencyProperty DateNavigatorHeightProperty = DependencyProperty.Register("DateNavigatorHeight", typeof(double), typeof(Scheduler), new PropertyMetadata(25d, new PropertyChangedCallback(OnDateNavigatorHeightPropertyChanged)));
        /// <summary>
        /// Default slot size is HalfHour, which gives new appointments a 30-minute default length
        /// when the view's TimeslotMinutes follows it.
        /// </summary>
        public static readonly DependencyProperty TimeslotTypeProperty = DependencyProperty.Register("TimeslotType", typeof(TimeslotTypes), typeof(Scheduler), new PropertyMetadata(TimeslotTypes.HalfHour, new PropertyChangedCallback(OnTimeslotTypePropertyChanged)));
        public static readonly DependencyProperty TimeslotHeightProperty = DependencyProperty.Register("TimeslotHeight", typeof(double), typeof(Scheduler), new PropertyMetadata(25d, new PropertyChangedCallback(OnTimeslotHeightPropertyChanged)));
        /// <summary>
        /// Default width of 53 matches the offset used by the right-click geometry unless a caller
        /// changes it.
        /// </summary>
        public static readonly DependencyProperty TimeslotsPresenterWidthProperty = DependencyProperty.Register("TimeslotsPresenterWidth", typeof(double), typeof(Scheduler), new PropertyMetadata(53d, new PropertyChangedCallback(OnTimeslotsPresenterWidthPropertyChanged)));
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register("Culture", typeof(CultureInfo), typeof(Scheduler), new PropertyMetadata(CultureInfo.CurrentCulture, new PropertyChangedCallback(OnCulturePropertyChanged)));
        /// <summary>
        /// Both category containers are registered without metadata and filled by the constructor.
        /// </summary>
        public static readonly DependencyProperty AppointmentCategoriesContainerProperty = DependencyProperty.Register("AppointmentCategoriesContainer", typeof(SchedulerCategoriesContainer), typeof(Scheduler), null);
        public static readonly DependencyProperty AppointmentStatusCategoriesContainerProperty = DependencyProperty.Register("AppointmentStatusCategoriesContainer", typeof(SchedulerCategoriesContainer), typeof(Scheduler), null);
        /// <summary>
        /// Both sources default to null; their callbacks rewire the data connections and run
        /// DataBind.
        /// </summary>
        public static readonly DependencyProperty AppointmentsSourceProperty = DependencyProperty.Register("AppointmentsSource", typeof(IEnumerable), typeof(Scheduler), new PropertyMetadata(new PropertyChangedCallback(OnAppointmentsSourcePropertyChanged)));
        public static readonly DependencyProperty ResourcesSourceProperty = DependencyProperty.Register("ResourcesSource", typeof(IEnumerable), typeof(Scheduler), new PropertyMetadata(new PropertyChangedCallback(OnResourcesSourcePropertyChanged)));
        public static readonly DependencyProperty NavigationStartDateProperty = DependencyProperty.Register("NavigationStartDate", typeof(DateTime), typeof(Scheduler), new PropertyMetadata(DateTime.MinValue, new PropertyChangedCallback(OnNavigationStartDatePropertyChanged)));
        public static readonly DependencyProperty NavigationEndDateProperty = DependencyProperty.Register("NavigationEndDate", typeof(DateTime), typeof(Scheduler), new PropertyMetadata(DateTime.MaxValue, new PropertyChangedCallback(OnNavigationEndDatePropertyChanged)));

        #endregion
    }
}
