/*
 * Lays out and drives the month grid of a Silverlight scheduler. After OnApplyTemplate fetches the
 * template parts, DoDefaultLayout sizes each layer and DrawCells rebuilds cells, presenters and
 * grid lines. UpdateAppointments splits each appointment of the view into one item per grid row it
 * spans, and the layout delegate, DefaultAppointmentsLayout by default, stacks the items and
 * collapses those that overflow, marking their cells with arrows. Mouse and keyboard handlers
 * select cells or appointments, open the appointment dialog and page the view at the grid's edges.
 * Cells, presenters and items are rebuilt whenever the view's start or collection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows;
using RalleLio.Utilities;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RalleLio.Silverlight.Controls.Scheduler {
    public class MonthViewArea : SchedulerViewElement, IDisposable
    {
        #region Constants

        /// <summary>
        /// Names looked up with GetTemplateChild in OnApplyTemplate; the control template must
        /// supply parts under these exact names, since a missing part leaves its field null and
        /// several methods below dereference the fields without a check.
        /// </summary>
        private const string ContentName = "Content";
        private const string SelectionBorderName = "SelectionBorder";
        private const string ResourceBorderName = "ResourceBorder";
        private const string CellsAreaName = "CellsArea";
        private const string CellsTemplatesAreaName = "CellsTemplatesArea";
        private const string AppointmentsAreaName = "AppointmentsArea";
        private const string LayoutPresenterName = "LayoutPresenter";
        private const string DaysHeaderName = "DaysHeader";
        private const string HeadersName = "Headers";
        private const string FeedbackName = "Feedback";
        private const string TodayBorderName = "TodayBorder";
        private const string SpecialDatesName = "SpecialDatesArea";
        private const string CellsHeadersAreaName = "CellsHeadersArea";
        private const string AppointmentFeedbackName = "AppointmentFeedback";
        
        #endregion

        #region Template Parts

        /// <summary>
        /// Template parts, all null until OnApplyTemplate runs outside the design tool. The
        /// canvases are stacked layers of one area: grid lines, special-timeslot templates, cell
        /// header presenters, selection polygons, appointment items and drag feedback.
        /// </summary>
        Canvas appointmentFeedback;
        Border todayBorder;
        Canvas specialDatesArea;
        Canvas cellsTemplatesArea;
        Canvas content;
        Grid headers;
        Canvas selectionBorder;
        Border resourceBorder;
        Border feedback;
        Canvas cellsArea;
        Canvas cellsHeadersArea;
        Canvas appointmentsArea;
        Panel layoutPresenter;
        private MonthViewHeader daysHeader;

        #endregion

        #region Event handlers

        #region MouseLeftButtonDoubleClick

        /// <summary>
        /// Occurs when the user double-clicks the area.
        /// </summary>
        [Category("Action")]
        public event MouseButtonEventHandler MouseLeftButtonDoubleClick;

        #endregion

        #endregion

        #region Dependency Properties

        #region DayHeaderElementHeight

        /// <summary>
        /// Height reserved above the grid for the day-name header; defaults to 25. Every row-height
        /// and clip calculation subtracts it from ActualHeight, and ApplyVisibleDays sets it to 0
        /// for views narrower than seven columns.
        /// </summary>
        public static readonly DependencyProperty DayHeaderElementHeightProperty = DependencyProperty.Register("DayHeaderElementHeight", typeof(double), typeof(MonthViewArea), new PropertyMetadata(25d));

        #endregion

        #region RalleLioStyle

        /// <summary>
        /// Identifies the RalleLioStyle property.
        /// </summary>
        public static readonly DependencyProperty RalleLioStyleProperty = DependencyProperty.Register("RalleLioStyle", typeof(MonthViewStyle), typeof(MonthViewArea), new PropertyMetadata(null, OnRalleLioStylePropertyChanged));

        /// <summary>
        /// Runs whenever the style property value is replaced; re-applying the style also redraws
        /// the cells.
        /// </summary>
        static void OnRalleLioStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MonthViewArea area = d as MonthViewArea;
            if (area != null) {
                area.ApplyStyle();
            }
        }

        /// <summary>
        /// Pushes the style into the days header, every cell header presenter, the today marker and
        /// the feedback border, then redraws the grid. It returns early until both a style and the
        /// template (tested through selectionBorder) exist, so a call before OnApplyTemplate does
        /// nothing; OnApplyTemplate calls it again afterwards.
        /// </summary>
        protected virtual void ApplyStyle() {

            if (RalleLioStyle == null) {
                return;
            }
            if (selectionBorder == null) {
                return;
            }

            Foreground = RalleLioStyle.Foreground;
            DaysHeader.RalleLioStyle = RalleLioStyle.MonthViewHeaderAreaStyle;

            // Cell header presenters take the selected resource's style and are marked
            // resource-enabled; with no selected resource only the flag is cleared, and this loop
            // does not reset the resource style they were given earlier.
            foreach (MonthViewCellElement child in cellsHeadersArea.Children)
            {
                if(child.HeaderPart!=null)
                {
                    if (View.SelectedResource != null)
                    {
                        child.HeaderPart.RalleLioStyle.StyleResource = View.SelectedResource.Style;
                        child.HeaderPart.ApplyStyle();
                        child.HeaderPart.IsResourceEnabled = true;
                    }
                    else
                    {
                        child.HeaderPart.IsResourceEnabled = false;
                    }
                }
            }
            StyleBlock.ApplyStylePart(todayBorder, RalleLioStyle.TodayStyle);
            StyleBlock.ApplyStylePart(feedback, RalleLioStyle.FeedbackStyle);
            // The today marker keeps only its styled border; its background is forced transparent
            // so the cell content under it stays visible.
            todayBorder.Background = new SolidColorBrush(Colors.Transparent);
            // The redraw is needed because grid line brushes and cell header templates are read
            // from the style just applied.
            DrawCells();
        }

        public MonthViewStyle RalleLioStyle {
            get { return (MonthViewStyle)GetValue(RalleLioStyleProperty); }
            set { SetValue(RalleLioStyleProperty, value); }
        }

        #endregion

        /// <summary>
        /// Shows a semi-transparent copy of a dragged appointment at the cell under the pointer.
        /// One AppointmentItem is kept in appointmentFeedback across calls: the first call after
        /// hiding (opacity 0) clears the canvas and adds a fresh item, later calls reuse child 0
        /// and only move it, so the item prepared on those later calls is not added.
        /// </summary>
        internal void ShowFeedback(AppointmentItem appointment, SchedulerCell cell, TimeSpan duration)
        {
            if (appointmentFeedback.Opacity == 0)
            {
                appointmentFeedback.Children.Clear();
            }
            appointmentFeedback.Opacity = 1;
            AppointmentItem visualItem = Scheduler.PrepareVisualAppointment(appointment.Appointment, View);
            if (appointmentFeedback.Children.Count == 0)
            {
                appointmentFeedback.Children.Clear();
                appointmentFeedback.Children.Add(visualItem);
            }
            else
            {
                visualItem = appointmentFeedback.Children[0] as AppointmentItem;
            }
            visualItem.Content = appointment.Appointment;
            visualItem.Opacity = 0.8;
            // The preview spans from the target cell's date for the dragged duration, e.g. a 2-day
            // duration on the cell of the 14th gives the 14th 00:00 to the 16th 00:00.
            visualItem.From = cell.Date;
            visualItem.To = cell.Date.Add(duration);
            RectangleGeometry clip = new RectangleGeometry();
            clip.Rect = new Rect(0, 0, ActualWidth, ActualHeight);
            // Placement happens only for cells of this area; for other cells the item keeps its
            // previous position.
            if (ContainsCell(cell))
            {
                // Default bounds are computed first and then narrowed: an appointment not already
                // shown in this area gets the cell's full height, and every preview is one cell
                // wide at the cell's left edge regardless of its duration.
                SetAppointmentDefaultBounds(visualItem);
                if (!appointments.Contains(appointment))
                {
                    visualItem.Height = cell.Height;
                }
                visualItem.Width = cell.Width;
                visualItem.SetValue(Canvas.LeftProperty, cell.Bounds.Left);

                // The top is pushed below the day number header of that date's cell presenter;
                // without a presenter the offset stays 0.
                double headerHeight = 0;
                MonthViewCellElement presenter;
                monthViewCells.TryGetValue(cell.Date, out presenter);
                if (presenter != null)
                {
                    headerHeight = presenter.HeaderPart.ActualHeight;
                }
                visualItem.SetValue(Canvas.TopProperty, headerHeight + cell.Bounds.Top);
                appointmentFeedback.Clip = clip;
            }
            Scheduler.CloseOpenedToolTips();
        }

        /// <summary>
        /// Ends a drag preview. With isUndo the appointment is left unchanged and the area just
        /// redraws; otherwise the appointment takes the preview's date. Either way items are
        /// recreated and the feedback canvas is hidden by opacity 0 and emptied, which is the state
        /// ShowFeedback checks to start a new preview.
        /// </summary>
        internal void HideFeedback(AppointmentItem appointment, TimeSpan duration, bool isUndo)
        {
            if (appointmentFeedback.Children.Count > 0)
            {
                AppointmentItem visualItem = appointmentFeedback.Children[0] as AppointmentItem;
                if (isUndo)
                {
                    UpdateAppointments(true);
                    appointmentFeedback.Opacity = 0;
                    appointmentFeedback.Children.Clear();
                    return;
                }
                // Any exception while building the new TimeSpan or DateTime is ignored and the
                // redraw below still runs, leaving From possibly changed and Duration as it was.
                try
                {
                    // The new duration is the given duration rebuilt field by field; for all-day
                    // appointments one day is taken off, e.g. a duration of 2 days 0 hours becomes
                    // 1 day.
                    TimeSpan offSet = new TimeSpan(duration.Days, duration.Hours, duration.Minutes, duration.Seconds, duration.Milliseconds);
                    if (appointment.Appointment.IsAllDay)
                    {
                        offSet = new TimeSpan(duration.Days - 1, duration.Hours, duration.Minutes, duration.Seconds, duration.Milliseconds);
                    }

                    // Only the calendar date comes from the drop target; hour, minute and second
                    // are kept from the old start, e.g. 09:30 on the 3rd dropped on the 14th
                    // becomes 09:30 on the 14th. Milliseconds become 0.
                    appointment.Appointment.From = new DateTime(visualItem.From.Year, visualItem.From.Month, visualItem.From.Day,
                        appointment.Appointment.From.Hour,
                        appointment.Appointment.From.Minute,
                        appointment.Appointment.From.Second);
                    appointment.Appointment.Duration = offSet;

                }
                catch (Exception)
                {
                }
            }
            UpdateAppointments(true);
            appointmentFeedback.Opacity = 0;
            appointmentFeedback.Children.Clear();
        }

        #region IsQuickNavigationToDayProperty

        public static readonly DependencyProperty IsQuickNavigationToDayEnabledProperty = DependencyProperty.Register("IsQuickNavigationToDayEnabled", typeof(bool), typeof(MonthViewArea), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the IsQuickNavigationToDayEnabledProperty
        /// </summary>
        internal bool IsQuickNavigationToDayEnabled {
            get { return (bool)GetValue(IsQuickNavigationToDayEnabledProperty); }
            set { SetValue(IsQuickNavigationToDayEnabledProperty, value); }
        }
        #endregion
        #endregion

        #region Public methods

        /// <summary>
        /// Hides every current item and sets the flag that makes UpdateVisualAppointments return
        /// without layout; pair each call with ResumeLayout, which restores visibility and runs the
        /// layout that was skipped.
        /// </summary>
        public void SuspendLayout() {
            isLayoutSuspended = true;
            foreach (AppointmentItem item in appointments) {
                item.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the suspension flag set by SuspendLayout; UpdateVisualAppointments uses it as
        /// its guard.
        /// </summary>
        public bool IsLayoutUpdating() {
            return isLayoutSuspended;
        }

        public void ResumeLayout() {
            isLayoutSuspended = false;
            foreach (AppointmentItem item in appointments) {
                item.Visibility = System.Windows.Visibility.Visible;
            }
            UpdateVisualAppointments();
        }

        #endregion

        #region MouseLeftButtonDoubleClick Support
        /// <summary>
        /// Handles a detected double click and returns true only when it opened the appointment
        /// dialog, which makes the caller mark the event handled. In read-only mode it just raises
        /// MouseLeftButtonDoubleClick. Otherwise a hit appointment is edited, or a new all-day
        /// appointment is built whose From and To both equal the clicked cell's date (View.From
        /// without a cell) and whose ResourceId is the selected resource's.
        /// </summary>
        protected virtual bool OnMouseLeftButtonDoubleClick(MouseButtonEventArgs args) {
            if (Scheduler.IsReadOnly)
            {
                if (MouseLeftButtonDoubleClick != null) {
                    MouseLeftButtonDoubleClick(this, args);
                }
                return false;
            }

            Point point = args.GetPosition(cellsArea);
            SchedulerCell cell = HitTestCell(point);
            AppointmentItem appointment = HitTestAppointment(point);
            View view = View;
            IAppointment container = null;

            if (appointment != null) {
                container = appointment.Appointment;
            } else {
                container = Scheduler.CreateAppointment();

                if (cell != null) {
                    container.From = cell.Date;
                } else {
                    container.From = View.From;
                }
                container.IsAllDay = true;
                container.To = cell != null ? cell.Date : View.From;
                if (View.SelectedResource != null) {
                    container.ResourceId = view.SelectedResource.Id;
                }
            }
            // The dialog opens only when the point lies over a cell; a double click outside every
            // cell, even over an item, just raises the public event and the built appointment is
            // not shown.
            if (cell != null) {
                ClearCellsSelection();
                ResetSelection();
                Scheduler.ShowAppointmentDialog(container);
                return true;
            } else if (MouseLeftButtonDoubleClick != null) {
                MouseLeftButtonDoubleClick(this, args);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// The table spans the full control width; DoDefaultLayout and DrawCells size every layer
        /// and grid line from it.
        /// </summary>
        internal double GetDefaultTableWidth() {
            var result = ActualWidth;
            return result;
        }

        /// <summary>
        /// Gets  the DaysHeader
        /// </summary>
        internal MonthViewHeader DaysHeader {
            get {
                return daysHeader;
            }
        }

        /// <summary>
        /// Gets  the LayoutPresenter
        /// </summary>
        internal Panel LayoutPresenter {
            get {
                return layoutPresenter;
            }
        }

        /// <summary>
        /// Gets  the Content
        /// </summary>
        internal Canvas Content {
            get {
                return content;
            }
        }

        /// <summary>
        /// Gets  the CellsArea
        /// </summary>
        public Canvas CellsArea {
            get {
                return cellsArea;
            }
        }

        /// <summary>
        /// Number of day columns per row, or -1 when the current view is not a MonthView;
        /// NavigateRight compares against it to detect the last column.
        /// </summary>
        public int ColumnsCount {
            get {
                MonthView view = View as MonthView;
                if (view != null)
                {
                    return view.VisibleColumns;
                }
                return -1;
            }
        }

        /// <summary>
        /// Number of week rows, or -1 outside a MonthView; NavigateDown, the End key and ViewPort
        /// depend on it.
        /// </summary>
        public int RowsCount {
            get {
                var view = View as MonthView;
                if (view != null) {
                    int rows = GetMonthView().VisibleRows;
                    return rows;
                }
                return -1;
            }
        }


        /// <summary>
        /// Gets  the AppointmentsArea
        /// </summary>
        public Canvas AppointmentsArea {
            get {
                return appointmentsArea;
            }
        }

        internal Canvas SelectionBorder {
            get {
                return selectionBorder;
            }
        }

        public double DayHeaderElementHeight {
            get { return (double)GetValue(DayHeaderElementHeightProperty); }
            set { SetValue(DayHeaderElementHeightProperty, value); }
        }

        #region Private members

        /// <summary>
        /// Designer and XAML constructor: no scheduler or view is set yet, and the size handler
        /// that relays out the area is attached only outside the design tool; the two-argument
        /// constructor does not attach it.
        /// </summary>
        public MonthViewArea()
            : this(null, null) {
            if (!System.ComponentModel.DesignerProperties.IsInDesignTool) {
                this.SizeChanged += new SizeChangedEventHandler(MonthViewUIElement_SizeChanged);
            }
        }

        /// <summary>
        /// Setting View to null through the property also detaches View_PropertyChanged from the
        /// old view.
        /// </summary>
        internal void UnWireView() {
            View = null;
        }

        /// <summary>
        /// Every size change re-runs the full layout, which rebuilds the cells and grid lines for
        /// the new width and height.
        /// </summary>
        void MonthViewUIElement_SizeChanged(object sender, SizeChangedEventArgs e) {
            DoDefaultLayout();
        }

        /// <summary>
        /// Maps each visible date to its cell, filled by InitializeCells. Keys are View.From plus
        /// whole days, so a lookup finds a cell only for a date with exactly that time of day; any
        /// other time yields null.
        /// </summary>
        Dictionary<DateTime, SchedulerCell> cellsDictionary = new Dictionary<DateTime, SchedulerCell>();

        /// <summary>
        /// Read by OnMouseWheel; true by default, so the wheel pages the view unless it is turned
        /// off.
        /// </summary>
        bool isMouseWheelNavigationEnabled = true;

        /// <summary>
        /// Cell presenter (day header plus background) for each visible date, rebuilt together with
        /// cellsDictionary; used for header heights, arrow markers and special-date styling.
        /// </summary>
        Dictionary<DateTime, MonthViewCellElement> monthViewCells = new Dictionary<DateTime, MonthViewCellElement>();

        /// <summary>
        /// Anchor and current end of a mouse drag selection: fromCell is set on mouse down, toCell
        /// on each move while selecting, and ResetSelection clears both.
        /// </summary>
        SchedulerCell fromCell;
        SchedulerCell toCell;
        /// <summary>
        /// Time of the last single press, compared with the next mouse down to detect a double
        /// click within 300 ms.
        /// </summary>
        DateTime lastClick;

        /// <summary>
        /// Main constructor: sets the style key for the default template, creates the cell list and
        /// installs DefaultAppointmentsLayout as the layout delegate; because that method is
        /// virtual, the delegate calls a subclass override when one exists.
        /// </summary>
        public MonthViewArea(Scheduler scheduler, View view)
            : base(scheduler, view) {
            this.DefaultStyleKey = typeof(MonthViewArea);
            cells = new List<SchedulerCell>();
            appointmentsLayout = DefaultAppointmentsLayout;
        }

        public override Scheduler Scheduler {
            get {
                return base.Scheduler;
            }

            // Changing the scheduler passes it on to the days header; assigning the same instance
            // does nothing.
            internal set {
                if (value != base.Scheduler) {
                    base.Scheduler = value;
                    ApplyViewToChidren();

                }

            }
        }

        public override View View {
            get {
                return base.View;
            }
            // Replacing the view moves the PropertyChanged subscription from the old view to the
            // new one and hands the new view to the days header; assigning the same view does
            // nothing, so repeated sets never attach the handler twice.
            set {
                if (value != View) {
                    if (View != null) {
                        View.PropertyChanged -= new PropertyChangedEventHandler(View_PropertyChanged);
                    }

                    base.View = value;
                    ApplyViewToChidren();

                    if (View != null) {
                        View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Tints the resource layer with the selected resource's style at opacity 0.3, or hides it
        /// at opacity 0 when there is no selected resource or no template part, then re-applies the
        /// whole style so grid lines and cell headers pick up the resource brushes.
        /// </summary>
        void UpdateResourceBackground() {
            bool enabled = true;
            if (View == null) {
                enabled = false;
            }
            if (View.SelectedResource == null) {
                enabled = false;
            }
            if (resourceBorder == null) {
                enabled = false;
            }

            if (resourceBorder != null) {
                if (enabled) {
                    resourceBorder.Opacity = 0.3;

                    StyleBlock.ApplyStylePart(resourceBorder, View.SelectedResource.Style);
                } else {
                    resourceBorder.Opacity = 0;
                }
            }
            ApplyStyle();
        }
        
        /// <summary>
        /// Forgets the header height saved by ApplyVisibleDays, so the next switch to fewer than
        /// seven columns saves the height current at that moment.
        /// </summary>
        public void ResetCaches() {
            savedHeaderElementHeight = null;
        }

        /// <summary>
        /// Reacts to view notifications by property name: a new From or a changed collection
        /// rebuilds the cell grid for the current rows and columns, a collection change also
        /// recreates all items, ItemChanged only lays out the existing items again, VisibleDays
        /// toggles the header and ResourceSelectionChanged retints the area. The casts expect a
        /// MonthView.
        /// </summary>
        void View_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "From") {
                MonthView view = View as MonthView;
                int columns = view.VisibleColumns;
                InitializeCells(view.VisibleRows, columns);
            }
            if (e.PropertyName == "VisibleDays") {
                ApplyVisibleDays();
            }

            if (e.PropertyName == "ResourceSelectionChanged") {
                UpdateResourceBackground();
            }
            if (e.PropertyName == "CollectionChanged") {
                var view = View as MonthView;
                int columns = view.VisibleColumns;
                InitializeCells(view.VisibleRows, columns);
                UpdateAppointments(true);
            }
            if (e.PropertyName == "ItemChanged") {
                UpdateAppointments(false);
            }
        }

        /// <summary>
        /// Header height saved when a narrow view hides the header; null means nothing is saved.
        /// </summary>
        double? savedHeaderElementHeight = null;

        /// <summary>
        /// Hides the day-name header for fewer than seven columns by setting its height to 0,
        /// saving the old height only once, and restores it for seven or more. Example: with 25 and
        /// a 5-column view the height becomes 0 and 25 is saved; back at 7 columns it returns to
        /// 25. The saved value is kept after restoring.
        /// </summary>
        void ApplyVisibleDays() {
            if ((View as MonthView).VisibleColumns < 7) {
                if (savedHeaderElementHeight == null) {
                    savedHeaderElementHeight = DayHeaderElementHeight;
                }
                DayHeaderElementHeight = 0;
            } else {
                if (savedHeaderElementHeight != null) {
                    DayHeaderElementHeight = savedHeaderElementHeight.Value;
                }
            }
        }

        /// <summary>
        /// Rebuilds the appointments canvas from the appointments list so its children follow the
        /// list order; the items are re-added, not recreated.
        /// </summary>
        public override void RefreshAppointmentsPresenter() {
            base.RefreshAppointmentsPresenter();
            AppointmentsArea.Children.Clear();
            foreach (AppointmentItem item in appointments) {
                AppointmentsArea.Children.Add(item);
            }
        }

        /// <summary>
        /// Builds or refreshes the appointment items. With shouldRecreate every item is discarded
        /// and, unless fast navigation is running, each appointment is split into one item per grid
        /// row it spans; without it the existing items are only laid out again, or shrunk to zero
        /// size during fast navigation. Nothing happens before the template supplies the
        /// appointments canvas.
        /// </summary>
        public override void UpdateAppointments(bool shouldRecreate) {
            SchedulerAppointmentCollection appointmentsCollection = View.Appointments;
            MonthView view = View as MonthView;
            if (AppointmentsArea == null) {
                return;
            }

            if (shouldRecreate) {
                AppointmentsArea.Children.Clear();
                appointments.Clear();

                // During fast navigation no items are built; the feedback border shows the period
                // being passed and the appointment count instead, and
                // Scheduler.OnFastNavigationFeedbackContentNeeded may replace that content before
                // it is shown.
                if (IsFastNavigating) {
                    feedback.Opacity = 1;
                    Grid grid = new Grid();
                    grid.RowDefinitions.Add(new RowDefinition());
                    var resultRowDefinition = new RowDefinition();
                    resultRowDefinition.Height = new GridLength(1, GridUnitType.Auto);
                    grid.RowDefinitions.Add(resultRowDefinition);

                    var feedbackNumberOfItems = new TextBlock()
                    {
                        Text = View.Appointments.Count + " " + this.Scheduler.Localization.GetString(SchedulerLocalizationNames.FastNavigationMessageName),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    
                    feedbackNumberOfItems.SetValue(Grid.RowProperty, 1);
                    feedbackNumberOfItems.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                    // A single-column view formats the period with the short day format, any other
                    // with the month format. View.To is exclusive, so a day is taken off for the
                    // end date, e.g. a range ending at the 1st of the next month shows the last
                    // day of this month.
                    string format2 = "";
                    if (view.VisibleColumns == 1)
                    {
                        format2 = Scheduler.NavigationElement.DayViewShortFormatString;
                    } else
                    {
                        format2 = Scheduler.NavigationElement.MonthViewFormatString;
                    }
                    string s = string.Format(Scheduler.Culture, format2, View.From, View.To.AddDays(-1));
                    TextBlock period = new TextBlock()
                    {
                        Text = s,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        FontSize = 16,
                        FontWeight = FontWeights.Bold
                    };

                    grid.Children.Add(period);
                    grid.Children.Add(feedbackNumberOfItems);
                    NavigationFeedbackEventArgs args = new NavigationFeedbackEventArgs(grid);
                    Scheduler.OnFastNavigationFeedbackContentNeeded(args);
                    feedback.Child = args.Content;
                } else {
                    feedback.Opacity = 0;
                    feedback.Child = null;
                    if (appointmentsCollection.Count > 0) {
                        foreach (var ap in appointmentsCollection) {
                            // Each appointment is first clamped to the view: a start before
                            // View.From becomes View.From and an end at or after View.To becomes
                            // the day before View.To.
                            var apFrom = ap.From;
                            var apTo = ap.To;
                            if (apFrom < View.From) {
                                apFrom = View.From;
                            }
                            if (apTo >= View.To) {
                                apTo = View.To.AddDays(-1);
                            }
                            TimeSpan duration = apTo - apFrom;
                            // get start cell
                            SchedulerCell startCell = GetCell(apFrom.Date);
                            // get end cell
                            SchedulerCell endCell = GetCell(apTo.Date);
                            // Appointments whose clamped start or end date has no cell are
                            // skipped. dayCount is the number of rows spanned: end row minus start
                            // row plus one, e.g. start in row 1 and end in row 3 gives 3 items; a
                            // clamped span of at most one day always gives a single item.
                            if (startCell != null && endCell != null) {
                                int dayCount = 1 + endCell.Row - startCell.Row;
                                if (duration.TotalDays <= 1)
                                {
                                    dayCount = 1;
                                }
                                for (int i = 0; i < dayCount; i++) {
                                    // prepare visual appointment
                                    AppointmentItem item = Scheduler.PrepareVisualAppointment(ap, View);

                                    // Each item covers one row: the first starts at the
                                    // appointment's own start (at least View.From), later ones at
                                    // the date of column 0 of their row.
                                    int newCellIndex = startCell.Row + i;

                                    if (i == 0) {
                                        item.From = ap.From;
                                        if (item.From < View.From) {
                                            item.From = View.From;
                                        }
                                    }
                                    if (i > 0) {
                                        var s = GetCell(newCellIndex, 0);
                                        item.From = s.Date;
                                        if (item.From < View.From) {
                                            item.From = View.From;
                                        }
                                    }

                                    // The last item ends at the appointment's end capped at
                                    // View.To; every other item ends at the end of day of its
                                    // row's last column. With 7 columns, an appointment from row 0
                                    // column 4 to row 1 column 2 yields one item to the end of row
                                    // 0 and one from row 1 column 0 to the real end.
                                    if (i == dayCount - 1) {
                                        item.To = ap.To;
                                        if (item.To > View.To) {
                                            item.To = View.To;
                                        }
                                    }
                                    else
                                    {
                                        var lastCell = GetCell(newCellIndex, this.GetMonthView().VisibleColumns - 1);
                                        item.To = SchedulerUtilities.GetEndOfDay(lastCell.Date);
                                    }

                                    // An item whose start equals its end is added neither to the
                                    // canvas nor to the list, but the added event below still
                                    // fires for it.
                                    if (item.To != item.From) {
                                        AppointmentsArea.Children.Add(item);
                                        appointments.Add(item);
                                    }
                                    // When the scheduler allows the AppointmentItemAdded event, a
                                    // handler that marks it handled keeps the item's content from
                                    // being set to the appointment; otherwise the content is
                                    // always the appointment.
                                    if (Scheduler.CanFireAppointmentItemAdded())
                                    {
                                        // fire event
                                        AppointmentItemAddedEventArgs args = new AppointmentItemAddedEventArgs(item);
                                        Scheduler.OnAppointmentItemAdded(args);
                                        if (!args.Handled)
                                        {
                                            item.Content = ap;
                                        }
                                    }
                                    else
                                    {
                                        item.Content = ap;
                                    }
                                    // Splitting stops once an item reaches the last second before
                                    // View.To, since no later row exists.
                                    if (item.To >= View.To.AddSeconds(-1)) {
                                            break;
                                    }
                                }
                            }                            
                        }
                    }
                    // After recreating, the canvas is made visible and the new items are
                    // positioned.
                    this.AppointmentsArea.Opacity = 1;
                    UpdateVisualAppointments();
                }
            } else {
                // Without recreation during fast navigation the existing items are hidden by zero
                // size rather than removed.
                if (IsFastNavigating) {
                    foreach (AppointmentItem item in AppointmentsArea.Children) {
                        item.Width = 0;
                        item.Height = 0;
                    }
                } else {
                    this.AppointmentsArea.Opacity = 1;
                    UpdateVisualAppointments();
                }
            }
        }

        #region UpdateVisualAppointments
        /// <summary>
        /// Positions all items through the AppointmentsLayout delegate after the base update,
        /// unless SuspendLayout is in effect. Whether or not a resize is running, every branch
        /// passes the full appointments list to the delegate; the delegate comparison is by target
        /// and method, so it matches only this instance's default layout.
        /// </summary>
        public override void UpdateVisualAppointments() {

            if (IsLayoutUpdating()) {
                return;
            }

            base.UpdateVisualAppointments();
            if (ResizeInteraction.IsResizing && AppointmentsLayout == new Action<List<AppointmentItem>>(DefaultAppointmentsLayout)) {
                AppointmentItem item = ResizeInteraction.ResizedItem;
                if (item == null) {
                    AppointmentsLayout(this.appointments);
                    return;
                } else {
                    AppointmentsLayout(this.appointments);
                }
            } else {
                AppointmentsLayout(this.appointments);
            }
        }
        /// <summary>
        /// Gets or sets AppointmentItemsLayout value
        /// </summary>
        Action<List<AppointmentItem>> appointmentsLayout;
        /// <summary>
        /// Gets AppointmentItemsLayout value
        /// </summary>
        public Action<List<AppointmentItem>> AppointmentsLayout {
            get { return appointmentsLayout; }
        }

        /// <summary>
        /// Places one item on the row of its start date: top is the cell top plus the cell header
        /// height, left is the cell's left, height is the view's AppointmentHeight and width is a
        /// whole number of days times the start cell's width truncated to an integer. The range is
        /// first clamped to the view; nothing is set outside a MonthView or when the search reaches
        /// the item's end first.
        /// </summary>
        protected internal override void SetAppointmentDefaultBounds(AppointmentItem item) {
            var view = View as MonthView;
            if (view == null) {
                return;
            }

            DateTime apFrom = item.From;
            DateTime apTo = item.To;
            if (apFrom < view.From) {
                apFrom = view.From;
            }
            if (apTo > view.To) {
                apTo = view.To;
            }

            double cellHeight = view.AppointmentHeight;

            // Walks forward from the start date for at most one row's worth of days and uses the
            // first existing cell whose day contains or follows the start; usually that is the
            // first date tried.
            for (int i = 0; i < view.VisibleColumns; i++)
            {
                DateTime date = apFrom.Date.AddDays(i);
                if (date >= apTo)
                {
                    return; 
                }
                var cell = GetCell(date);
                if (cell != null)
                {
                    if (cell.Date >= apFrom || SchedulerUtilities.GetEndOfDay(cell.Date) >= apFrom)
                    {
                        // Day count comes from SchedulerUtilities.GetDaysCount, but when the span
                        // from the cell's midnight to the end has no hours or minutes the
                        // whole-day count is used, e.g. Tuesday 00:00 to Thursday 00:00 gives 2,
                        // so with cells 100.7 wide the width is 200.
                        int days = SchedulerUtilities.GetDaysCount(cell.Date, apTo);

                        var timeSpan = apTo - cell.Date;
                        if (timeSpan.Hours==0 && timeSpan.Minutes == 0)
                        {
                            days = (int) timeSpan.TotalDays;
                        }
                        double width = days * (int)cell.Bounds.Width;
                        double x = cell.Bounds.X, y = cell.Bounds.Y + GetHeaderHeight();
                        item.SetValue(Canvas.TopProperty, y);
                        item.SetValue(Canvas.LeftProperty, x);
                        item.Width = width;
                        item.Height = cellHeight;
                        item.Bounds = new Rect(x, y, width, cellHeight);
                        break;
                    }

                
                }
            }

        }

        /// <summary>
        /// True only for an overlap of positive area: rectangles that merely touch do not
        /// intersect, e.g. one spanning y 0 to 20 and one spanning 20 to 40 fail on 20 &lt; 20.
        /// DefaultAppointmentsLayout relies on this so items stacked edge to edge are not seen as
        /// colliding.
        /// </summary>
        public bool IntersectsWith(Rect sourceRect, Rect targetRect) {
            return (sourceRect.X < targetRect.X + targetRect.Width) &&
                    (targetRect.X < sourceRect.X + sourceRect.Width) &&
                    (sourceRect.Y < targetRect.Y + targetRect.Height) &&
                    (targetRect.Y < sourceRect.Y + sourceRect.Height);
        }

        /// <summary>
        /// Returns the items lying wholly inside the interval, both ends inclusive; an item
        /// starting before from or ending after end is left out, so DefaultAppointmentsLayout sees
        /// only items contained in one row.
        /// </summary>
        public List<AppointmentItem> GetAppointmentsInInterval(DateTime from, DateTime end) {
            List<AppointmentItem> appointments = new List<AppointmentItem>();
            foreach (AppointmentItem item in this.appointments) {
                if (from <= item.From && item.To <= end) {
                    appointments.Add(item);
                }
            }
            return appointments;
        }

        /// <summary>
        /// Hides the overflow arrow on every cell presenter from View.From up to, but not
        /// including, View.To, so the layout can show arrows afresh. Does nothing before any
        /// presenter exists.
        /// </summary>
        void ClearArrowStates() {
            DateTime date = View.From;
            if (monthViewCells.Count == 0) {
                return;
            }
            while (date < View.To) {

                MonthViewCellElement cellPresenter;
                monthViewCells.TryGetValue(date.Date, out cellPresenter);
                if (cellPresenter != null) {
                   cellPresenter.MonthViewCellElementArrowVisibility = System.Windows.Visibility.Collapsed;

                }

                date = date.AddDays(1);
            }
        }

        /// <summary>
        /// Default layout in three passes per row: every item first gets its default bounds on its
        /// start row; then the row's items are sorted and each is moved to the first free slot
        /// below the cell header, trying positions one item height apart; finally items whose
        /// bottom passes their start cell's bottom are collapsed to zero height and the arrow
        /// marker is shown on each cell they cover.
        /// </summary>
        public virtual void DefaultAppointmentsLayout(List<AppointmentItem> appointments) {
            MonthView view = View as MonthView;
            ClearArrowStates();
            foreach (AppointmentItem item in appointments) {
                SetAppointmentDefaultBounds(item);
                item.Bounds = new Rect(item.Bounds.X, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height);
                item.SetValue(Canvas.TopProperty, item.Y);
            }

            for (int row = 0; row < view.VisibleRows; row++)
            {
                // A row covers VisibleColumns days from View.From, e.g. row 2 of a 7-column view
                // covers day 14 to day 21 after View.From, end inclusive.
                DateTime start = View.From.AddDays(view.VisibleColumns * row);
                DateTime end = start.AddDays(view.VisibleColumns);
                List<AppointmentItem> rowAppointments = GetAppointmentsInInterval(start, end);
                // Items are ordered by FastDateTimeComparer and provisionally stacked by index,
                // one item height apart; the slot search then compares against these provisional
                // bounds for items not yet placed.
                rowAppointments.Sort(new FastDateTimeComparer());
                int iIndex = 0;
                foreach (AppointmentItem it in rowAppointments)
                {
                    it.Bounds = new Rect(it.Bounds.X, it.Bounds.Y + iIndex * it.Bounds.Height, it.Bounds.Width, it.Bounds.Height);
                    it.SetValue(Canvas.TopProperty, it.Y);
                    iIndex++;
                }

                double headerHeight = GetHeaderHeight();
                for (int i = 0; i < rowAppointments.Count; i++)
                {

                    AppointmentItem item = rowAppointments[i];
                    // Slot search: starting at the start cell's top below the header, the
                    // candidate rectangle, narrowed by 1 on each side so items in adjacent columns
                    // do not count, moves down one item height while it overlaps another item of
                    // the row, for at most as many steps as the row has items. Example: height 20,
                    // header 18, cell top 100 tries 118, 138, 158 and so on.
                    double rowY = GetCell(item.From.Date).Y + headerHeight;

                    double prevY = rowY, maxY = 0.0;
                    // Items of zero width keep their provisional position.
                    if (item.Bounds.Width != 0)
                    {
                        while (rowY < prevY + rowAppointments.Count * item.Bounds.Height)
                        {
                            var rect = new Rect(item.Bounds.X + 1, rowY, item.Bounds.Width - 2, item.Bounds.Height);
                            var prev = rowY;
                            for (int j = 0; j < rowAppointments.Count; j++)
                            {
                                if (rowAppointments[j] != item && IntersectsWith(rowAppointments[j].Bounds, rect))
                                {
                                    rowY += item.Bounds.Height;
                                    break;
                                }
                            }
                            if (prev == rowY) break;
                        }
                        item.Bounds = new Rect(item.Bounds.X, rowY, item.Bounds.Width, item.Bounds.Height);
                        item.SetValue(Canvas.TopProperty, rowY);
                        maxY = Math.Max(maxY, item.Bounds.Bottom);
                    }
                }
                
                // Overflow pass: an item whose bottom lies below the bottom of its start cell
                // cannot be shown there, so its height becomes 0 and the arrow marker is turned on
                // for every cell from its start date to its end cell.
                for (int i = 0; i < rowAppointments.Count; i++) {
                    AppointmentItem item = rowAppointments[i];
                    SchedulerCell cell = GetCell(item.From.Date);
                    double maxY = cell.Bounds.Bottom;
                    item.Bounds = new Rect(item.Bounds.X, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height);
                    if (item.Bounds.Bottom > maxY) {
                        item.Bounds = new Rect(item.Bounds.X, item.Bounds.Y, item.Bounds.Width, 0);
                        item.Height = 0;

                        // The end cell is that of the end date, or of the day before when that
                        // cell does not exist or the appointment is all-day, so an all-day item
                        // ending at midnight of the 15th marks cells only up to the 14th.
                        SchedulerCell bottomCell = GetCell(item.To.Date);
                        if (bottomCell == null || item.Appointment.IsAllDay) {
                            bottomCell = GetCell(item.To.Date.AddDays(-1));
                        }

                        if (bottomCell != null) {
                            int cellDays = 0;
                            DateTime iii = cell.Date;
                            // Marks at least the start cell, then one cell per day until the end
                            // cell's date is passed.
                            do {
                                SchedulerCell c = GetCell(cell.Date.AddDays(cellDays));
                                iii = iii.AddDays(1);
                                
                                MonthViewCellElement pres;
                                monthViewCells.TryGetValue(c.Date, out pres);
                                if (pres != null) {
                                    pres.MonthViewCellElementArrowVisibility = System.Windows.Visibility.Visible;
                                    
                                }
                                cellDays++;
                            } while (iii <= bottomCell.Date);
                        }
                    }
                }
            }
        }

        #endregion

        #region ApplyTemplate

        /// <summary>
        /// Fetches the template parts, then lays out and restyles. The parts must be assigned
        /// before DoDefaultLayout and ApplyStyle, which return early or read them; the view is
        /// asked to reset after the first layout. Handlers for Loaded, LayoutUpdated and the root
        /// visual's mouse-up are attached here and detached in Dispose.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            if (System.ComponentModel.DesignerProperties.IsInDesignTool) {
                return;
            }

            selectionBorder = GetTemplateChild(SelectionBorderName) as Canvas;
            cellsArea = GetTemplateChild(CellsAreaName) as Canvas;
            cellsTemplatesArea = GetTemplateChild(CellsTemplatesAreaName) as Canvas;
            appointmentsArea = GetTemplateChild(AppointmentsAreaName) as Canvas;
            layoutPresenter = GetTemplateChild(LayoutPresenterName) as Panel;
            daysHeader = GetTemplateChild(DaysHeaderName) as MonthViewHeader;
            headers = GetTemplateChild(HeadersName) as Grid;
            // Makes the appointments canvas the container the base class uses for visual
            // appointments.
            visualAppointmentsContainer = appointmentsArea;
            feedback = GetTemplateChild(FeedbackName) as Border;

            resourceBorder = GetTemplateChild(ResourceBorderName) as Border;
            todayBorder = GetTemplateChild(TodayBorderName) as Border;
            specialDatesArea = GetTemplateChild(SpecialDatesName) as Canvas;
            content = GetTemplateChild(ContentName) as Canvas;
            cellsHeadersArea = GetTemplateChild(CellsHeadersAreaName) as Canvas;
            appointmentFeedback = GetTemplateChild(AppointmentFeedbackName) as Canvas;

            UpdateClipRegion();
            ApplyViewToChidren();
            this.Loaded += MonthViewUIElement_Loaded;

            LayoutUpdated += MonthViewUIElement_LayoutUpdated;

            DoDefaultLayout();

            // Listening on the root visual ends a drag selection even when the button is released
            // outside this area.
            Application.Current.RootVisual.MouseLeftButtonUp += new MouseButtonEventHandler(RootVisual_MouseLeftButtonUp);

            if (View != null) {
                View.Update(NotifyCollectionChangedAction.Reset);
            }
            ApplyStyle();

            if (View != null && View.SelectedResource != null) {
                UpdateResourceBackground();
            }
            ApplyVisibleDays();
        }

        #endregion

        /// <summary>
        /// Gets the MonthView object if it the current view type, and null otherwise
        /// </summary>
        public MonthView GetMonthView()
        {
            return View as MonthView;
        }
        /// <summary>
        /// Height of one week row, with the same formula as GetRowHeight but without the clamp at
        /// 0: e.g. ActualHeight 625, header 25 and 6 rows give 100. DrawSelectionRegion steps its
        /// bands by it.
        /// </summary>
        double TimeslotHeight {
            get {
                return (ActualHeight - DayHeaderElementHeight) / (GetMonthView().VisibleRows);
            }
        }

        /// <summary>
        /// Height of the grid below the day-name header; negative when the control is shorter than
        /// the header.
        /// </summary>
        double GetHeight() {
            return ActualHeight - DayHeaderElementHeight;
        }

        public override double GetRowHeight(int rowIndex) {
            return GetRowHeight();
        }

        /// <summary>
        /// Row height shared by all rows, clamped to 0 when the control is shorter than its header.
        /// </summary>
        public double GetRowHeight() {
            double res = GetHeight() / GetMonthView().VisibleRows;
            if (res < 0) {
                res = 0;
            }
            return res;
        }

        /// <summary>
        /// Redraws the grid: rebuilds the cells and their presenters, then draws one horizontal
        /// line per row and one vertical line per column into cellsArea. Does nothing until a style
        /// is set or while the grid height is negative; the cast expects a MonthView.
        /// </summary>
        public virtual void DrawCells() {
            MonthView monthView = View as MonthView;
            if (RalleLioStyle == null) {
                return;
            }
            cellsArea.Children.Clear();
            int timeslotsCount = GetMonthView().VisibleRows;
            double width = GetDefaultTableWidth();
            int days = monthView.VisibleColumns;
            double height = GetHeight();
            if (height < 0) {
                return;
            }

            InitializeCells(timeslotsCount, days);

            DrawHorizontalCells(timeslotsCount, width);
            double x = 0;
            // Vertical lines use the same x advance as InitializeCells, the rounded day width
            // minus half the border thickness, so each line lands on a cell edge. The first line
            // gets zero width, and a selected resource's border brush replaces the style's.
            for (int i = 0; i < days; i++) {
                Rectangle rect = new Rectangle();
                rect.UseLayoutRounding = true;

                rect.Height = height;
                rect.Width = (RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left);
                rect.Fill = RalleLioStyle.CellStyle.StyleNormal.BorderBrush;
                if (View.SelectedResource != null) {
                    rect.Fill = View.SelectedResource.Style.BorderBrush;
                }
                rect.SetValue(Canvas.LeftProperty, Math.Round(x));
                x += Math.Round(DaysHeader.GetDayWidth(i) - RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left / 2);
                if (i == 0) {
                    rect.Width = 0;
                }

                cellsArea.Children.Add(rect);
            }
        }

        private void DrawHorizontalCells(int timeSlotsCount, double width) {
            DrawHorizontalCells(timeSlotsCount, width, true);
        }

        /// <summary>
        /// Draws one horizontal line per row at rounded multiples of the row height, across the
        /// full width. The fill and opacity that remain are those set after positioning: opacity 1
        /// and the resource border brush when a resource is selected. With addChildren false
        /// nothing is added and drawing stops once y passes ActualHeight.
        /// </summary>
        void DrawHorizontalCells(int timeSlotsCount, double width, bool addChildren) {
            if (width < 0) {
                return;
            }
            if (RalleLioStyle == null) {
                return;
            }
            double y = 0;

            for (int i = 0; i < timeSlotsCount; i++) {
                Rectangle cellPresenter = new Rectangle();
                cellPresenter.Tag = i;
                cellPresenter.Height = RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                cellPresenter.Width = width;
                cellPresenter.Fill = RalleLioStyle.CellStyle.StyleNormal.BorderBrush;
                cellPresenter.Opacity = 0.5;
                if (View.SelectedResource != null) {
                    cellPresenter.Fill = View.SelectedResource.Style.BorderBrush;
                    cellPresenter.Opacity = 0.35;
                }

                double rowHeight = GetRowHeight();

                cellPresenter.SetValue(Canvas.TopProperty, Math.Round(y));
                y += rowHeight;
                cellPresenter.Opacity = 1;
                cellPresenter.Height = RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                cellPresenter.Fill = RalleLioStyle.CellStyle.StyleNormal.BorderBrush;
                if (View.SelectedResource != null) {
                    cellPresenter.Fill = View.SelectedResource.Style.BorderBrush;
                    cellPresenter.Opacity = 1;
                }
                if (addChildren) {
                    cellsArea.Children.Add(cellPresenter);
                }
                if (addChildren == false) {
                    if (y > ActualHeight) {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary lookup by the exact date key; returns null for dates outside the view or with
        /// a time part different from the cells'.
        /// </summary>
        public SchedulerCell GetCell(DateTime date) {
            SchedulerCell result = null;
            cellsDictionary.TryGetValue(date, out result);
            return result;
        }

        /// <summary>
        /// Index of a day in a Monday-first week, e.g. Sunday gives 6; any value outside the seven
        /// named days gives 0.
        /// </summary>
        int GetDayOfWeekNumber(DayOfWeek day) {
            switch (day) {
                case DayOfWeek.Monday:
                    return 0;
                case DayOfWeek.Tuesday:
                    return 1;
                case DayOfWeek.Wednesday:
                    return 2;
                case DayOfWeek.Thursday:
                    return 3;
                case DayOfWeek.Friday:
                    return 4;
                case DayOfWeek.Saturday:
                    return 5;
                case DayOfWeek.Sunday:
                    return 6;
            }
            return 0;
        }


        public bool IsMouseWheelNavigationEnabled {
            get {
                return isMouseWheelNavigationEnabled;
            }
            set {
                isMouseWheelNavigationEnabled = value;
            }
        }

        /// <summary>
        /// Pages the view with the wheel: a positive delta goes back, any other delta, including 0,
        /// goes forward, and the event is marked handled.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e) {
            base.OnMouseWheel(e);
            if (IsMouseWheelNavigationEnabled) {
                if (e.Delta > 0) {
                    View.NavigateBack();
                }
                else {
                    View.NavigateForward();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds every cell and its presenter. Columns are filled outer and rows inner, so the
        /// cell at row r and column c gets View.From plus r times the column count plus c days,
        /// e.g. row 2, column 3 of a 7-column view is View.From plus 17 days. Also places the today
        /// marker and special-timeslot templates, then redraws special dates. Returns early before
        /// the template exists.
        /// </summary>
        void InitializeCells(int timeSlotsCount, int visibleDays) {
            if (cellsTemplatesArea == null) {
                return;
            }

            DateTime begin = View.From;

            double x = 0.0;
            double y = 0.0;
            this.cells.Clear();
            this.cellsDictionary.Clear();
            this.cellsTemplatesArea.Children.Clear();
            double contentHeight = 0;
            monthViewCells.Clear();
            // Special timeslots by date; two timeslots on the same date make Dictionary.Add throw.
            Dictionary<DateTime, DataTemplate> specialDates = new Dictionary<DateTime, DataTemplate>();
            foreach (var specialDate in Scheduler.SpecialTimeslots) {
                specialDates.Add(specialDate.Date, specialDate.DataTemplate);
            }
            int row = 0;
            int column = 0;
            List<int> checkedMonths = new List<int>();
            Dictionary<DateTime, MonthViewCellElement> cellPresenters = new Dictionary<DateTime, MonthViewCellElement>();
            int presenterIndex = 0;
            SchedulerCell todaySchedulerCell = null;
            // Presenters are reused when the header canvas already holds exactly one per visible
            // cell; otherwise all are discarded and recreated in the loop below.
            if (cellsHeadersArea.Children.Count != GetMonthView().VisibleColumns * GetMonthView().VisibleRows) {
                cellsHeadersArea.Children.Clear();
            }
            for (int i = 0; i < visibleDays; i++) {
                double width = 0.0;

                width = DaysHeader.GetDayWidth(i);
                if (width < 0) {
                    width = 0;
                }
                // The last column takes whatever width remains, so rounding of earlier columns
                // never leaves a gap at the right edge.
                if (i == visibleDays - 1)
                {
                    width = ActualWidth - x;
                }

                for (int j = 0; j < timeSlotsCount; j++) {
                    

                    SchedulerCell schedulerCell = new SchedulerCell(Scheduler, View, begin);

                    

                    double rowHeight = GetRowHeight();

                    Rect bounds = new Rect(x, y, width, rowHeight);
                    schedulerCell.Bounds = bounds;
                    // Today is found by comparing each cell date with DateTime.Now, so the marker
                    // follows the local clock.
                    if (begin.Date.Equals(DateTime.Now.Date)) {
                        todaySchedulerCell = schedulerCell;
                    }
                    MonthViewCellElement cellPresenter = new MonthViewCellElement(this.Scheduler, this.View);

                    // compute what height we should use...
                    int monthCells = GetMonthView().VisibleColumns * GetMonthView().VisibleRows;

                    // Presenters are created, or reused by index, in the same column-major order,
                    // so a reused presenter keeps its grid position; during creation the count
                    // check stays true until the last one is added.
                    if (cellsHeadersArea.Children.Count != monthCells) {
                        cellPresenters.Add(begin, cellPresenter);
                        InitCellsPresenter(x, y, width, rowHeight, cellPresenter);
                        cellsHeadersArea.Children.Add(cellPresenter);
                        cellPresenter.HeaderPart.ApplyStyle(false);
                    } else {
                        cellPresenter = cellsHeadersArea.Children[presenterIndex] as MonthViewCellElement;
                        InitCellsPresenter(x, y, width, rowHeight, cellPresenter);
                        presenterIndex++;
                        cellPresenters.Add(begin, cellPresenter);
                    }


                    // Both dictionaries use Add, so two cells with the same date would throw.
                    monthViewCells.Add(schedulerCell.Date, cellPresenter);
                    cellPresenter.Tag = schedulerCell;


                    cellPresenter.HeaderPart.Date = begin;
                    cellPresenter.HeaderPart.UpdateContent();

                    DataTemplate template;
                    // A special timeslot on this date gets a bordered template presenter placed 1
                    // inside the cell and below its header; its size is set only when the cell is
                    // larger than 2 in both directions.
                    if (specialDates.TryGetValue(begin, out template)) {
                        SpecialTimeslotInfo info = this.Scheduler.GetCellTemplateInfo(begin);
                        template = specialDates[begin];
                        Border border = new Border();
                        if (info.Style != null) {
                            border.Background = info.Style.Background;
                            border.BorderBrush = info.Style.BorderBrush;
                            border.BorderThickness = info.Style.BorderThickness;
                        }
                        ContentPresenter presenter = new ContentPresenter();
                        border.Child = presenter;
                        presenter.ContentTemplate = template;
                        if (info != null) {
                            presenter.DataContext = info.DataContext;
                            presenter.Content = info.DataContext;
                        }

                        cellsTemplatesArea.Children.Add(border);

                        border.SetValue(Canvas.LeftProperty, bounds.Left + 1);
                        border.SetValue(Canvas.TopProperty, bounds.Top + 1 + cellPresenter.HeaderPart.ActualHeight);
                        if (bounds.Width > 2 && bounds.Height > 2) {
                            border.Width = bounds.Width - 2;
                            border.Height = bounds.Height - 1 - cellPresenter.HeaderPart.ActualHeight;
                        }
                    }



                    // Row and column come from the loop counters; each cell's duration is one view
                    // timeslot.
                    schedulerCell.Column = column;
                    schedulerCell.Row = row;
                    schedulerCell.Duration = new TimeSpan(0, View.TimeslotMinutes, 0);

                    row++;

                    cells.Add(schedulerCell);
                    cellsDictionary.Add(schedulerCell.Date, schedulerCell);
                    y += rowHeight;
                    contentHeight = Math.Max(contentHeight, bounds.Bottom);
                    // The next row of the same column is one row's worth of days later.
                    begin = begin.AddDays(visibleDays);
                }

                column++;
                row = 0;
                // The next column restarts at View.From plus its index; x advances by the rounded
                // width minus half the border thickness so adjacent cells share their border line.
                begin = View.From.AddDays(i + 1);
                x += Math.Round(width - RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left / 2);
                y = 0.0;

            }

            // Header templates and backgrounds are assigned in date order: the first cell seen of
            // each month gets the other-month header template, later cells of that month the
            // normal one. Even-numbered months such as February get the other-month background and
            // odd ones a transparent one, so consecutive months alternate.
            for (int j = 0; j < timeSlotsCount; j++) {
                for (int i = 0; i < visibleDays; i++) {
                    var cell = GetCell(j, i);
                    var dateCell = cell.Date;
                    var cellPresenter = cellPresenters[dateCell];
                    if (!checkedMonths.Contains(dateCell.Month)) {
                        checkedMonths.Add(dateCell.Month);
                        cellPresenter.HeaderPart.ContentTemplate = RalleLioStyle.OtherMonthCellHeaderTemplate;
                    } else {
                        cellPresenter.HeaderPart.ContentTemplate = RalleLioStyle.CellHeaderTemplate;
                    }


                    if ((dateCell.Month % 2) == 0) {
                        cellPresenter.Background = RalleLioStyle.OtherMonthCellBackground;
                    }
                    else {
                        cellPresenter.Background = new SolidColorBrush(Colors.Transparent);
                    }

                }
            }
            // The today marker sits 1 inside today's cell; when the cell reaches the right edge
            // its width is cut to ActualWidth minus the cell's x minus 1. With no today cell in
            // view the marker shrinks to zero size.
            if (todaySchedulerCell != null) {
                todayBorder.SetValue(Canvas.LeftProperty, todaySchedulerCell.X + 1);
                todayBorder.SetValue(Canvas.TopProperty, todaySchedulerCell.Y + 1);
                if (todaySchedulerCell.Width > 0 && todaySchedulerCell.Height > 0) {
                    todayBorder.Height = todaySchedulerCell.Height - 1;
                    todayBorder.Width = todaySchedulerCell.Width - 1;
                }

                if (todaySchedulerCell.Bounds.Right >= ActualWidth) {
                    double todayBorderWidth = todaySchedulerCell.Bounds.Width - todaySchedulerCell.Bounds.Right + ActualWidth - 1;
                    if (todayBorderWidth > 0) {
                        todayBorder.Width = todayBorderWidth;
                    }
                }
            } else {
                todayBorder.Width = 0;
                todayBorder.Height = 0;
            }
            // The special-dates layer spans the full width and the total cell height and is
            // emptied before DrawSpecialDays refills it.
            specialDatesArea.SetValue(Canvas.LeftProperty, 0d);
            specialDatesArea.Height = contentHeight;
            specialDatesArea.Width = ActualWidth;
            specialDatesArea.Children.Clear();
            DrawSpecialDays();
        }

        /// <summary>
        /// Sizes and places one presenter over its cell, links its header to the days header,
        /// applies the cell style and hides its special-date strip, which DrawSpecialDays shows
        /// again for special dates.
        /// </summary>
        void InitCellsPresenter(double cellX, double cellY, double calculatedDayWidth, double cellHeight, MonthViewCellElement cellPresenter) {
            cellPresenter.HeaderPart.ParentHeader = DaysHeader;
            cellPresenter.HeaderPart.isCellHeader = true;
            cellPresenter.Width = calculatedDayWidth;
            cellPresenter.Height = cellHeight;
            cellPresenter.SetValue(Canvas.LeftProperty, cellX);
            cellPresenter.SetValue(Canvas.TopProperty, cellY);
            cellPresenter.HeaderPart.RalleLioStyle = RalleLioStyle.CellStyle;
            if (cellPresenter.HeaderPart.specialDatesArea != null) {
                cellPresenter.HeaderPart.specialDatesArea.Opacity = 0;
            }
        }

        void cellPresenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

        }

        /// <summary>
        /// Outlines each valid, visible special date inside the view with a border 1 inside its
        /// cell, trimmed at the right edge like the today marker, and gives the cell's header strip
        /// the date's background, top border and optional header template. Drawn only once the area
        /// has a width; the cell lookup uses the special date's full DateTime.
        /// </summary>
        void DrawSpecialDays() {
            if (ActualWidth > 0) {
                List<int> done = new List<int>();
                for (int i = 0; i < Scheduler.SpecialDates.Count; i++)
                {
                    SpecialDateInfo specialDate = Scheduler.SpecialDates[i];
                    if (specialDate.IsValid && specialDate.IsVisible && View.From <= specialDate.Date.Date &&
                        specialDate.Date.Date < View.To) {
                        SchedulerCell cell = GetCell(specialDate.Date);
                        if (cell != null && cell.Width > 0) {
                            Border border = new Border();
                            border.BorderThickness = new System.Windows.Thickness(specialDate.Style.BorderThickness.Left,
                                specialDate.Style.BorderThickness.Top, specialDate.Style.BorderThickness.Right, specialDate.Style.BorderThickness.Bottom);
                            border.BorderBrush = specialDate.Style.BorderBrush;

                            border.SetValue(Canvas.LeftProperty, cell.Location.X + 1);
                            border.SetValue(Canvas.TopProperty, cell.Location.Y + 1);
                            border.Height = cell.Height - 1;
                            border.Width = cell.Width - 1;

                            if (cell.Bounds.Right >= ActualWidth) {
                                border.Width = cell.Bounds.Width - cell.Bounds.Right + ActualWidth - 1;
                            }

                            if (monthViewCells.ContainsKey(cell.Date)) {
                                var pres = monthViewCells[cell.Date];
                                if (pres.HeaderPart != null && pres.HeaderPart.specialDatesArea != null) {
                                    pres.HeaderPart.specialDatesArea.Opacity = 1;
                                    pres.HeaderPart.specialDatesArea.Background = specialDate.Style.Background;
                                    pres.HeaderPart.specialDatesArea.BorderThickness = new System.Windows.Thickness(0, specialDate.Style.BorderThickness.Top, 0, 0);
                                    pres.HeaderPart.specialDatesArea.BorderBrush = specialDate.Style.BorderBrush;
                                    if (specialDate.DataTemplate != null) {
                                        pres.HeaderPart.ContentTemplate = specialDate.DataTemplate;
                                    }
                                }
                            }
                            specialDatesArea.Children.Add(border);
                            done.Add(cell.Column);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Rounds a time down to the start of its timeslot. Example with 30-minute timeslots:
        /// 10:47:15 is 17 minutes over, so it becomes 10:30:00. A time already on a slot boundary
        /// is returned unchanged, seconds included, and a TimeslotMinutes of 0 makes the modulo
        /// throw DivideByZeroException.
        /// </summary>
        public DateTime DateTimeToView(DateTime value) {
            DateTime result = value;
            if (value.Minute % View.TimeslotMinutes != 0) {
                int dif = value.Minute % View.TimeslotMinutes;
                result = value.AddMinutes(-dif);
                result = new DateTime(result.Year, result.Month, result.Day, result.Hour, result.Minute, 0, 0);
            }
            return result;
        }

        /// <summary>
        /// Clips are refreshed after each layout pass because they depend on ActualWidth and
        /// ActualHeight.
        /// </summary>
        void MonthViewUIElement_LayoutUpdated(object sender, EventArgs e) {
            UpdateClipRegion();
        }

        /// <summary>
        /// Clips the cell content to the grid below the header and the header grid to the header
        /// height, both clamped at 0; the headers part is expected whenever content exists.
        /// </summary>
        protected virtual void UpdateClipRegion() {
            if (content != null) {
                RectangleGeometry clip = new RectangleGeometry();
                var cellsAreaHeight = Math.Max(0, ActualHeight - DayHeaderElementHeight);
                clip.Rect = new Rect(0, 0, ActualWidth, cellsAreaHeight);

                RectangleGeometry headersClip = new RectangleGeometry();
                var headerHeight = Math.Max(0, DayHeaderElementHeight);
                var headerWidth = ActualWidth;
                if (headerWidth < 0)
                {
                    headerWidth = 0;
                }
                headersClip.Rect = new Rect(0, 0,  ActualWidth, headerHeight);
                content.Clip= clip;
                headers.Clip = headersClip;
            }
        }

        /// <summary>
        /// Clips the grid lines canvas 3 shorter than the grid height, never below 0.
        /// </summary>
        protected virtual void UpdateCellsAreaClipRegion() {
            if (CellsArea != null) {
                RectangleGeometry clip = new RectangleGeometry();
                var cellsAreaHeight = Math.Max(0, ActualHeight - 3 - DayHeaderElementHeight);
                clip.Rect = new Rect(0, 0, ActualWidth, cellsAreaHeight);
                CellsArea.Clip = clip;
            }
        }

        /// <summary>
        /// Returns the first enabled item in list order whose bounds contain the point, or null;
        /// disabled items are never hit.
        /// </summary>
        public override AppointmentItem HitTestAppointment(Point point) {
            foreach (AppointmentItem item in appointments) {
                if (item.IsEnabled) {
                    if (item.Bounds.Contains(point)) {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first cell whose own hit test accepts the point, or null.
        /// </summary>
        public override SchedulerCell HitTestCell(Point point) {
            foreach (SchedulerCell cell in cells) {
                if (cell.HitTest(point)) {
                    return cell;
                }
            }
            return null;
        }




        /// <summary>
        /// Selects every existing cell from the earlier to the later of the two dates, day by day,
        /// whatever order they were given in, replacing any previous selection. Nothing is selected
        /// unless the earlier cell belongs to this area's cells.
        /// </summary>
        public void SelectCells(SchedulerCell fromCell, SchedulerCell toCell) {
            if (fromCell == null || toCell == null) {
                return;
            }

            SchedulerCell firstCell = fromCell.Date < toCell.Date ? fromCell : toCell;
            SchedulerCell lastCell = fromCell.Date < toCell.Date ? toCell : fromCell;

            ClearCellsSelection();

            int fromIndex = cells.IndexOf(firstCell);
            int toIndex = cells.IndexOf(lastCell);

            if (fromIndex >= 0) {
                for (DateTime iterator = firstCell.Date, last = lastCell.Date; iterator <= last; iterator = iterator.AddDays(1)) {
                    var schedulerCell = GetCell(iterator);
                    if (schedulerCell != null) {
                        if (!selectedCells.Contains(schedulerCell)) {
                            schedulerCell.IsSelected = true;
                            selectedCells.Add(schedulerCell);
                        }
                    }
                }
            }
            DrawSelectionRegion();
        }

        /// <summary>
        /// Stores a new width for one header column, replacing any earlier one, then lays out the
        /// grid, selection and items again; an index beyond the header items is ignored.
        /// </summary>
        internal override void SetColumnWidth(int columnIndex, double columnWidth) {
            base.SetColumnWidth(columnIndex, columnWidth);

            if (DaysHeader != null) {
                if (DaysHeader.HeaderItems.Count > columnIndex) {
                    MonthViewHeaderPart part = DaysHeader.HeaderItems[columnIndex];
                    if (DaysHeader.DayWidths.ContainsKey(part)) {
                        DaysHeader.DayWidths.Remove(part);
                    }
                    DaysHeader.DayWidths.Add(part, columnWidth);
                    DaysHeader.UpdateBounds();
                    DoDefaultLayout();
                    DrawSelectionRegion();
                    AppointmentsLayout(this.appointments);
                }
            }
        }

        /// <summary>
        /// Latest selected date, starting from View.From, so an empty selection gives View.From.
        /// </summary>
        public DateTime GetMaxCellDateInSelection() {
            DateTime res = View.From;
            foreach (SchedulerCell cell in selectedCells) {
                if (cell.Date > res) {
                    res = cell.Date;
                }
            }
            return res;
        }

        /// <summary>
        /// Earliest selected date, starting from View.To, so an empty selection gives View.To;
        /// Enter and Space pair it with the latest date to build an all-day appointment.
        /// </summary>
        public DateTime GetMinCellDateInSelection() {

            DateTime res = View.To;
            foreach (SchedulerCell cell in selectedCells) {
                if (cell.Date < res) {
                    res = cell.Date;
                }
            }
            return res;
        }

        /// <summary>
        /// Adds the cell without clearing others, but only if the cell belongs to this area.
        /// </summary>
        public override bool SelectCell(SchedulerCell cell) {
            if (ContainsCell(cell)) {
                bool res = SelectCell(cell, false);
                return res;
            }
            return false;
        }

        /// <summary>
        /// Adds one cell to the selection and redraws it; returns false before the template exists,
        /// for null, or when the cell is already selected.
        /// </summary>
        public bool SelectCell(SchedulerCell cell, bool clearSelection) {
            if (SelectionBorder == null) {
                return false;
            }
            if (cell == null) {
                return false;
            }
            if (clearSelection) {
                ClearCellsSelection();
            }
            if (selectedCells.Contains(cell)) {
                return false;
            }
            cell.IsSelected = true;
            selectedCells.Add(cell);
            DrawSelectionRegion();

            return true;

        }

        /// <summary>
        /// Linear search by row and column; null for positions outside the grid.
        /// </summary>
        public SchedulerCell GetCell(int row, int column) {
            SchedulerCell result = null;
            for (int i = 0; i < cells.Count; i++) {
                result = cells[i];
                if (result.Row == row && result.Column == column) {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes one cell from the selection and redraws; false when it was not selected or the
        /// template is missing.
        /// </summary>
        public override bool UnSelectCell(SchedulerCell cell) {
            if (SelectionBorder == null) {
                return false;
            }
            if (cell == null) {
                return false;
            }
            if (!selectedCells.Contains(cell)) {
                return false;
            }
            cell.IsSelected = false;
            selectedCells.Remove(cell);
            DrawSelectionRegion();
            return true;

        }

        /// <summary>
        /// Replaces the selection list, clears every cell's flag and removes all polygons; the NaN
        /// sizes return the selection canvas to automatic sizing.
        /// </summary>
        public void ClearCellsSelection() {
            if (SelectionBorder == null) {
                return;
            }
            selectedCells = new List<SchedulerCell>();
            foreach (SchedulerCell cell in cells) {
                cell.IsSelected = false;
            }
            SelectionBorder.Children.Clear();
            SelectionBorder.Width = double.NaN;
            SelectionBorder.Height = double.NaN;
        }

        /// <summary>
        /// Height of a cell's day number header, read from the first presenter after forcing its
        /// layout so ActualHeight is current; 0 before any presenter exists. All presenters are
        /// treated as having this height.
        /// </summary>
        private double GetHeaderHeight()
        {
            double backupHeaderHeight = 0;
            if (cellsHeadersArea.Children.Count > 0)
            {
                MonthViewCellElement cellPresenter = cellsHeadersArea.Children[0] as MonthViewCellElement;
                cellPresenter.UpdateLayout();
                backupHeaderHeight = cellPresenter.HeaderPart.ActualHeight;

            }
            return backupHeaderHeight;
        }

        /// <summary>
        /// Draws the selection as polygons, with the top edge pushed down by the header height so
        /// the day number stays uncovered. A selection within one row is a single rectangle from
        /// its leftmost cell to the right edge of the last selected cell; one over several rows is
        /// drawn as one band per row.
        /// </summary>
        public virtual void DrawSelectionRegion() {
            if (SelectionBorder == null) {
                return;
            }
            if (selectedCells.Count == 0) {
                return;
            }

            var headerHeight = GetHeaderHeight();

            MonthView view = (MonthView)View;
            double x = double.MaxValue;
            double y = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double height = double.MaxValue;
            double width = double.MaxValue;
            SelectionBorder.Children.Clear();
            foreach (SchedulerCell cell in selectedCells) {
                if (cell.IsSelected) {
                    x = Math.Min(x, cell.Bounds.X);
                    y = Math.Min(y, cell.Bounds.Y);
                    maxX = Math.Max(maxX, cell.Bounds.X);
                    maxY = Math.Max(maxY, cell.Bounds.Y);
                    height = cell.Bounds.Bottom;
                    width = cell.Bounds.Right;
                }
            }
            double width2 = 0;
            double step = TimeslotHeight;
            // Without a drag, as after keyboard selection, the anchors default to the first and
            // last selected cells.
            if (fromCell == null) {
                fromCell = SelectedCells[0];
            }
            if (toCell == null) {
                toCell = SelectedCells[SelectedCells.Length - 1];
            }
            // Different top values mean several rows are selected. Example with 7 columns: row 1
            // column 4 to row 3 column 2 gives three bands, the first from column 4 to the right
            // edge, the second full width, the third from 0 to the end of the last cell.
            if (y != maxY) {

                SchedulerCell firstCell = fromCell.Date < toCell.Date ? fromCell : toCell;
                SchedulerCell lastCell = fromCell.Date < toCell.Date ? toCell : fromCell;

                x = firstCell.X;
                y = firstCell.Y;

                maxX = lastCell.X;
                maxY = lastCell.Y;


                double fullHeight = GetHeight();
                double fullWidth = ActualWidth;

                double days = (lastCell.Row - firstCell.Row + 1);

                days = Math.Ceiling(days);
                for (int i = 0; i < days; i++) {
                    Point a = new Point(0, 0), b = new Point(0, 0), c = new Point(0, 0), d = new Point(0, 0);

                    width2 = DaysHeader.GetDayWidth(firstCell.Column + i);
                    double startLineY = y;
                    // Each band's top is the first row's top plus one TimeslotHeight per row
                    // passed.
                    for (int j = firstCell.Row; j < i + firstCell.Row; j++) {
                        startLineY += step;
                    }
                    if (i == 0) {
                        a = new Point(x, y);
                        b = new Point(fullWidth, y);
                        c = new Point(fullWidth, y + step);
                        d = new Point(x, y + step);
                    } else if (i + 1 == days) {
                        var maxWidth = maxX + width2;
                        // A last band ending within VisibleColumns units of the right edge is
                        // stretched to it, absorbing rounding of the column widths.
                        if (Math.Abs(maxWidth - ActualWidth) < view.VisibleColumns) {
                            maxWidth = ActualWidth;
                        }
                        a = new Point(0, maxY);
                        b = new Point(maxWidth, maxY);
                        c = new Point(maxWidth, maxY + step);
                        d = new Point(0, maxY + step);
                    } else {
                        a = new Point(0, startLineY);
                        b = new Point(fullWidth, startLineY);
                        c = new Point(fullWidth, startLineY + step);
                        d = new Point(0, startLineY + step);
                    }
                    Polygon p = new Polygon();
                    p.Fill = RalleLioStyle.CellStyle.StyleSelected.Background;
                    p.Stroke = RalleLioStyle.CellStyle.StyleSelected.BorderBrush;
                    // Only the top corners are shifted by the header height; the bottom corners
                    // stay at the row's bottom.
                    a = new Point(a.X, a.Y + headerHeight);
                    b = new Point(b.X, b.Y + headerHeight);
                    SelectionBorder.Children.Add(p);
                    p.Points.Add(a);
                    p.Points.Add(d);
                    p.Points.Add(c);
                    p.Points.Add(b);
                    p.Width = ActualWidth;
                    p.Height = ActualHeight;
                }
                SelectionBorder.Width = ActualWidth;
                SelectionBorder.Height = fullHeight;

            } else {
                Point a = new Point(x, y);
                Point b = new Point(width, y);
                Point c = new Point(width, height);
                Point d = new Point(x, height);
                Polygon p = new Polygon();
                a = new Point(a.X, a.Y + headerHeight);
                b = new Point(b.X, b.Y + headerHeight);

                p.Fill = RalleLioStyle.CellStyle.StyleSelected.Background;
                p.Stroke = RalleLioStyle.CellStyle.StyleSelected.BorderBrush;
                SelectionBorder.Children.Add(p);
                p.Points.Add(a);
                p.Points.Add(b);
                p.Points.Add(c);
                p.Points.Add(d);
                p.Width = ActualWidth;
                p.Height = ActualHeight;

                SelectionBorder.Width = width;
                SelectionBorder.Height = height;
            }

        }

        public override void ClearAppointmentsSelection() {
            foreach (AppointmentItem item in appointments) {
                item.IsSelected = false;
                item.IsMouseOver = false;
            }
        }

        /// <summary>
        /// Returns the appointment of the first selected item; every item before it also loses its
        /// mouse-over state, and all of them do when none is selected.
        /// </summary>
        public override IAppointment GetSelectedAppointment() {
            foreach (AppointmentItem item in appointments) {
                item.IsMouseOver = false;
                if (item.IsSelected) {
                    return item.Appointment;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects every item of the given appointment, so all row segments of a multi-row
        /// appointment are highlighted together.
        /// </summary>
        public override void SelectAppointment(IAppointment appointment) {
            foreach (AppointmentItem item in appointments) {
                if (item.Appointment.Equals(appointment)) {
                    item.IsSelected = true;
                }
            }
        }

        #region Mouse & Keyboard

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            
            RalleLio.Silverlight.Utilities.Licensing.LICheck(Scheduler);
            
            // The base class sees the press only when this handler did not mark it handled.
            HandleMouseLeftButtonDown(this, e);
            if (!e.Handled) {
                base.OnMouseLeftButtonDown(e);
            }
        }
        /// <summary>
        /// Starts a double click, an appointment interaction or a cell drag selection. A second
        /// press within 300 ms of the last counts as a double click; if that opens the dialog
        /// nothing else happens and lastClick is left unchanged. Otherwise the mouse is captured so
        /// moves outside the area keep extending the selection, and isSelecting stays true until
        /// the button is released.
        /// </summary>
        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (ResizeInteraction.IsResizing) {
                return;
            }



            // Only the time between presses is checked, not whether both hit the same place.
            TimeSpan ti = DateTime.Now - lastClick;
            if (ti.TotalMilliseconds < 300) {
                bool handled = OnMouseLeftButtonDoubleClick(e);
                if(handled) {
                    e.Handled = true;
                    return;
                }
            }
            lastClick = DateTime.Now;
                
            CaptureMouse();
            Focus();
            ClearCellsSelection();
            isSelecting = true;

            Point point = e.GetPosition(cellsArea);

            ClearAppointmentsSelection();
            
          
            // In editable mode a press on an item selects its appointment, raises the item's mouse
            // down, starts a resize when the cursor shows the horizontal resize shape, and stops
            // here if the appointment allows selection; otherwise handling falls through to the
            // cell under the point.
            if (!Scheduler.IsReadOnly) {
                AppointmentItem item = HitTestAppointment(point);
                if (item != null) {
                    SelectAppointment(item.Appointment);
                    isSelecting = false;

                    item.RaiseMouseDown(item, e);

                    if (Cursor == Cursors.SizeWE) {
                        ResizeInteraction.TryBeginResize(e);
                    }

                    if ((item.Appointment.Interaction & Interaction.CanSelect) == Interaction.CanSelect) {
                        return;
                    }
                }
            }


            // The pressed cell becomes the drag anchor; the cell mouse-down event is raised only
            // when no item lies at the point.
            SchedulerCell cell = HitTestCell(point);
            fromCell = cell;

            AppointmentItem existingAppointment = HitTestAppointment(point);
            if (existingAppointment == null) {
                Scheduler.OnCellMouseDown(new SchedulerCellMouseEventArgs(cell, e));
            }

            SelectCell(cell);
        }

        /// <summary>
        /// Forgets the drag anchors so the next selection starts fresh.
        /// </summary>
        void ResetSelection() {
            fromCell = null;
            toCell = null;
            isSelecting = false;
        }
        /// <summary>
        /// Ends a drag selection and raises click events: over empty space the cell mouse-up fires,
        /// with a null cell outside the grid, and the click only over a cell; over an item its own
        /// mouse-up is raised instead. During a resize everything is left to the base class.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            if (ResizeInteraction.IsResizing) {
                base.OnMouseLeftButtonUp(e);
                return;
            }

            ReleaseMouseCapture();
            isSelecting = false;
            Point point = e.GetPosition(cellsArea);
            SchedulerCell cell = HitTestCell(point);
            AppointmentItem appointment = HitTestAppointment(point);
            if (appointment == null) {
                Scheduler.OnCellMouseUp(new SchedulerCellMouseEventArgs(cell, e));
                if (cell != null) {
                    Scheduler.OnCellMouseClick(new SchedulerCellMouseEventArgs(cell, e));

                }
            } else {
                appointment.RaiseMouseUp(appointment, e);
            }
            base.OnMouseLeftButtonUp(e);
            
        }

        void RootVisual_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            isSelecting = false;
        }

        /// <summary>
        /// Key up ends the navigation that NavigateUp and NavigateDown start with BeginNavigation
        /// when paging.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e) {
            isKeyDown = false;
            Scheduler.EndNavigation();
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Set by OnKeyDown and cleared by OnKeyUp.
        /// </summary>
        bool isKeyDown = false;

        /// <summary>
        /// Keyboard dispatcher: Tab, Enter and Space are handled first. With no selected cell the
        /// arrow keys act on the selected appointment, moving the selection to a cell next to it;
        /// with selected cells the first one is the reference for arrows, Home, End and the page
        /// keys, and the selection is cleared before moving.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e) {
            IAppointment selectedAppointment = null;
            SchedulerCell cell = null;
            HandleTabNavigation(e, ref selectedAppointment, ref cell);
            SchedulerCell newCell = null;

            if (SelectedCells.Length == 0) {
                selectedAppointment = GetSelectedAppointment();
                if (selectedAppointment != null) {
                    // Left and Right select the cell a day before or after the appointment's
                    // start, or its start cell when that neighbour is outside the view; for
                    // appointments of a day or more the appointment selection is cleared first.
                    // The lookup uses the full start time, so only starts at the cells' time of
                    // day find a cell.
                    switch (e.Key) {
                        case Key.Left:
                            var timeLeft = selectedAppointment.Duration;
                            if (timeLeft.TotalDays < 1) {
                                newCell = GetCell(selectedAppointment.From.AddDays(-1));
                                if (newCell != null) {
                                    SelectCell(newCell);
                                } else {
                                    newCell = GetCell(selectedAppointment.From);
                                    if (newCell != null) {
                                        SelectCell(newCell);
                                    }
                                }
                            } else {
                                newCell = GetCell(selectedAppointment.From.AddDays(-1));
                                if (newCell != null) {
                                    ClearAppointmentsSelection();
                                    SelectCell(newCell);
                                } else {
                                    newCell = GetCell(selectedAppointment.From);
                                    if (newCell != null) {
                                        ClearAppointmentsSelection();
                                        SelectCell(newCell);
                                    }
                                }

                            }
                            break;
                        case Key.Right:
                            var timeRight = selectedAppointment.Duration;
                            if (timeRight.TotalDays < 1) {
                                newCell = GetCell(selectedAppointment.From.AddDays(1));
                                if (newCell != null) {
                                    SelectCell(newCell);
                                } else {
                                    newCell = GetCell(selectedAppointment.From);
                                    if (newCell != null) {
                                        SelectCell(newCell);
                                    }
                                }
                            } else {
                                newCell = GetCell(selectedAppointment.From.AddDays(1));
                                if (newCell != null) {
                                    ClearAppointmentsSelection();
                                    SelectCell(newCell);
                                } else {
                                    newCell = GetCell(selectedAppointment.From);
                                    if (newCell != null) {
                                        ClearAppointmentsSelection();
                                        SelectCell(newCell);
                                    }
                                }
                            }
                            break;
                        // Up and Down look for the cell one timeslot before the start or after the
                        // end for short appointments, and for the start date's cell for longer
                        // ones; any exception is ignored and leaves the selection as it was.
                        case Key.Up:
                            try {
                                var timeUp = selectedAppointment.Duration;
                                if (timeUp.TotalDays < 1) {
                                    int timeSlotMinutes = view != null ? view.TimeslotMinutes : 60;
                                    newCell = GetCell(selectedAppointment.From.AddMinutes(-timeSlotMinutes));
                                    if (newCell != null) {
                                        SelectCell(newCell);
                                    }
                                } else {
                                    newCell = GetCell(selectedAppointment.From.Date);
                                    if (newCell != null) {
                                        ClearAppointmentsSelection();
                                        SelectCell(newCell);
                                    }
                                }
                            } catch (Exception) {

                            }

                            break;

                        case Key.Down:
                            try {
                                if (selectedAppointment.Duration.TotalDays < 1) {
                                    int timeSlotMinutes = view != null ? view.TimeslotMinutes : 60;
                                    newCell = GetCell(selectedAppointment.To.AddMinutes(timeSlotMinutes));
                                    if (newCell != null) {
                                        SelectCell(newCell);
                                    }
                                } else {
                                    newCell = GetCell(selectedAppointment.From.Date);
                                    if (newCell != null) {
                                        ClearAppointmentsSelection();
                                        SelectCell(newCell);
                                    }
                                }
                            } catch (Exception) {

                            }

                            break;

                    }
                }
                return;
            }
            cell = SelectedCells[0];

            if (IsNavigationKey(e.Key)) {
                ClearCellsSelection();
            }

            switch (e.Key) {
                case Key.Left: {
                        NavigateLeft(cell);
                    }
                    break;
                case Key.Right: {
                        NavigateRight(cell);
                    }
                    break;
                case Key.Up: {
                        NavigateUp(cell);
                    }
                    break;
                case Key.Down: {
                        NavigateDown(cell);
                    }
                    break;
                // Home and End jump to the first or last row of the same column; PageDown and
                // PageUp hit-test one control height below or above, clamped to the viewport
                // bottom or to 0.
                case Key.Home: {
                        newCell = GetCell(0, cell.Column);
                        SelectCell(newCell);

                    }
                    break;
                case Key.End: {
                        newCell = GetCell(RowsCount - 1, cell.Column);
                        SelectCell(newCell);
                    }
                    break;
                case Key.PageDown: {
                        Point p = new Point(cell.Bounds.Left + 1, Math.Min(ViewPort.Bottom, cell.Bounds.Top + ActualHeight));
                        newCell = HitTestCell(p);
                        SelectCell(newCell);
                    }
                    break;
                case Key.PageUp: {
                        Point p = new Point(cell.Bounds.Left + 1, Math.Max(0, cell.Bounds.Top - ActualHeight));
                        newCell = HitTestCell(p);
                        SelectCell(newCell);
                    }
                    break;
            }
        }
        /// <summary>
        /// Keys that move the cell selection and so clear it first.
        /// </summary>
        bool IsNavigationKey(Key key)
        {
            switch (key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                case Key.PageDown:
                case Key.PageUp:
                case Key.Home:
                case Key.End:
                    return true;
              default:
                    break;
            }
            return false;
        }


        /// <summary>
        /// Tab moves to the next enabled and visible appointment of the view, Shift+Tab to the
        /// previous one; with none selected it picks the first such appointment. Shift+Tab from the
        /// first appointment and Tab from the last find nothing and leave the selection. Enter or
        /// Space creates an all-day appointment over the selected dates, or opens the selected
        /// appointment when no cell is selected.
        /// </summary>
        private void HandleTabNavigation(KeyEventArgs e, ref IAppointment selectedAppointment, ref SchedulerCell cell) {
            switch (e.Key) {

                case Key.Tab: {
                        selectedAppointment = GetSelectedAppointment();
                        if (selectedAppointment != null) {
                            int index = View.Appointments.IndexOf(selectedAppointment);
                            // Only Shift alone counts; Shift together with another modifier moves
                            // forward.
                            if (Keyboard.Modifiers == ModifierKeys.Shift) {
                                index--;
                                selectedAppointment = GetSelectionAppointment(0, index);
                            } else {
                                index++;
                                selectedAppointment = GetSelectionAppointment(index);
                            }
                            if (selectedAppointment != null) {
                                ClearAppointmentsSelection();
                                if (index < View.Appointments.Count) {
                                    ClearCellsSelection();
                                    ResetSelection();
                                    SelectAppointment(selectedAppointment);
                                    e.Handled = true;
                                    return;
                                }
                            }
                        } else {
                            selectedAppointment = GetSelectionAppointment();
                            if (selectedAppointment != null) {
                                ClearAppointmentsSelection();
                                ClearCellsSelection();
                                ResetSelection();
                                SelectAppointment(selectedAppointment);
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                    break;
                case Key.Enter:
                case Key.Space:
                        {
                            // With selected cells the new appointment runs from the earliest to
                            // the latest selected date, e.g. a drag from the 3rd to the 5th gives
                            // an all-day appointment from the 3rd to the 5th.
                            if (SelectedCells.Length > 0) {
                                cell = SelectedCells[0];
                            }
                            if (cell != null) {
                                DateTime from = GetMinCellDateInSelection();
                                DateTime to = GetMaxCellDateInSelection();

                                ClearCellsSelection();
                                ResetSelection();
                                var appContainer = Scheduler.CreateAppointment();
                                appContainer.From = from;
                                appContainer.To = to;
                                appContainer.IsAllDay = true;
                                if (View.SelectedResource != null) {
                                    appContainer.ResourceId = View.SelectedResource.Id;
                                }

                                Scheduler.ShowAppointmentDialog(appContainer);
                                break;
                            } else {
                                selectedAppointment = GetSelectedAppointment();
                                if (selectedAppointment != null) {
                                    Scheduler.ShowAppointmentDialog(selectedAppointment);
                                }
                            }
                        }
                    break;
            }
        }

        /// <summary>
        /// Moves the selection one row up; from the top row the view is paged back and the cell at
        /// the same row and column of the grid as it stands afterwards is selected. The paging path
        /// returns true, the others the result of SelectCell.
        /// </summary>
        public override bool NavigateUp(SchedulerCell cell) {
            if (SelectionBorder == null) {
                return false;
            }
            if (cell == null) {
                return false;
            }
            SchedulerCell prevSchedulerCell = null;
            if (cell.Row == 0) {
                Scheduler.BeginNavigation();
                var monthView = View as MonthView;
                monthView.NavigateBack();
                prevSchedulerCell = GetCell(cell.Row, cell.Column);
                if (prevSchedulerCell != null) {
                    SelectCell(prevSchedulerCell, true);
                }
                return true;
            }
            prevSchedulerCell = GetCell(cell.Row - 1, cell.Column);
            bool res = SelectCell(prevSchedulerCell, true);
            return res;
        }

        /// <summary>
        /// Moves one column left, wrapping from column 0 to the last column of the previous row;
        /// from the top row it delegates to NavigateUp on this row's last column, which pages back,
        /// and returns false.
        /// </summary>
        public override bool NavigateLeft(SchedulerCell cell) {
            if (SelectionBorder == null) {
                return false;
            }
            if (cell == null) {
                return false;
            }

            if (cell.Column == 0) {

                var monthView = View as MonthView;
                var nextSchedulerCell = GetCell(cell.Row - 1, monthView.VisibleColumns - 1);
                if (nextSchedulerCell != null) {
                    SelectCell(nextSchedulerCell, true);
                    return true;
                }
                else {
                    NavigateUp(GetCell(cell.Row, monthView.VisibleColumns - 1));
                    return false;
                }
            }
            SchedulerCell prevSchedulerCell = GetCell(cell.Row, cell.Column - 1);
            bool res = SelectCell(prevSchedulerCell, true);
            return res;
        }

        /// <summary>
        /// Moves one column right, wrapping from the last column to column 0 of the next row, or
        /// paging forward through NavigateDown from the bottom row, and returns true in both wrap
        /// cases. The wrap adds the cell without clearing, relying on HandleKeyDown having cleared
        /// the selection for navigation keys.
        /// </summary>
        public override bool NavigateRight(SchedulerCell cell) {
            if (SelectionBorder == null) {
                return false;
            }
            if (cell == null) {
                return false;
            }

            if (cell.Column == ColumnsCount - 1) {
                var nextSchedulerCell = GetCell(cell.Row + 1, 0);
                if (nextSchedulerCell != null) {
                    SelectCell(nextSchedulerCell);
                }
                else {
                    NavigateDown(GetCell(cell.Row, 0));
                }
                return true;

            }
            SchedulerCell nextcell = GetCell(cell.Row, cell.Column + 1);
            bool res = SelectCell(nextcell, true);
            return res;
        }


        /// <summary>
        /// Moves one row down; from the bottom row it pages the view forward, selects the same
        /// position in the new grid and returns false.
        /// </summary>
        public override bool NavigateDown(SchedulerCell cell) {
            if (SelectionBorder == null) {
                return false;
            }
            if (cell == null) {
                return false;
            }
            if (cell.Row == RowsCount - 1) {
                Scheduler.BeginNavigation();
                var monthView = View as MonthView;
                monthView.NavigateForward();

                SchedulerCell nextcell = GetCell(cell.Row, cell.Column);
                if (nextcell != null) {
                    SelectCell(nextcell, true);
                }
                return false;
            }
            SchedulerCell schedulerCell = GetCell(cell.Row + 1, cell.Column);
            bool res = SelectCell(schedulerCell, true);
            return res;
        }

        private IAppointment GetSelectionAppointment() {
            return GetSelectionAppointment(0);
        }

        /// <summary>
        /// First enabled and visible appointment at or after startIndex; a start at or past the end
        /// gives null.
        /// </summary>
        private IAppointment GetSelectionAppointment(int startIndex) {
            for (int i = startIndex; i < View.Appointments.Count; i++) {
                var app = View.Appointments[i];

                if (app.IsEnabled && app.IsVisible) {
                    return app;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches backward from endIndex down to startIndex; an endIndex below startIndex, such
        /// as -1 from the first appointment, gives null.
        /// </summary>
        private IAppointment GetSelectionAppointment(int startIndex, int endIndex) {
            for (int i = endIndex; i >= startIndex; i--) {
                var app = View.Appointments[i];

                if (app.IsEnabled && app.IsVisible) {
                    return app;
                }
            }
            return null;
        }

        /// <summary>
        /// Grid extent built from column 0's width and the shared row height; PageDown clamps to
        /// its bottom.
        /// </summary>
        public Rect ViewPort {
            get {
                Rect result = new Rect(0, 0, ColumnsCount * GetColumnWidth(0), RowsCount * GetRowHeight(0));
                return result;
            }
        }

        /// <summary>
        /// Base handlers run first; HandleKeyDown only sees keys they left unhandled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);

            isKeyDown = true;
            if (e.Handled) {
                return;
            }
            HandleKeyDown(this, e);
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            base.OnMouseLeave(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e) {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// While the button is held, each move over a cell extends the selection from the anchor to
        /// that cell; during a resize the base class takes the move.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            if (ResizeInteraction.IsResizing) {
                base.OnMouseMove(e);
                return;
            }

            Point point = e.GetPosition(cellsArea);
            SchedulerCell cell = HitTestCell(point);

            if (isSelecting && cell != null) {
                toCell = cell;
                SelectCells(fromCell, toCell);
            }
            base.OnMouseMove(e);
        }

        #endregion

        /// <summary>
        /// The template parts that layout needs; DoDefaultLayout stops when any is missing.
        /// </summary>
        protected virtual bool ValidateChildren() {
            if (selectionBorder == null) {
                return false;
            }
            if (cellsArea == null) {
                return false;
            }
            if (layoutPresenter == null) {
                return false;
            }
            if (daysHeader == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Full refresh of a visible area: hands the scheduler and view to the header, refreshes
        /// its elements, recreates all items and lays out the grid again. A hidden area skips it
        /// entirely.
        /// </summary>
        public override void Render() {
            if (Visibility != System.Windows.Visibility.Visible) {
                return;
            }
            base.Render();
            ApplyViewToChidren();
            if (DaysHeader != null) {
                DaysHeader.UpdateElements();
            }
            UpdateAppointments(true);
            DoDefaultLayout();
        }

        /// <summary>
        /// Sizes every layer to the grid (full width, height below the header, both clamped at 0)
        /// and the header strip to the header height, then redraws the cells. Skipped while hidden
        /// or before the template parts exist.
        /// </summary>
        public virtual void DoDefaultLayout() {
            if (Visibility != System.Windows.Visibility.Visible) {
                return;
            }
            bool isValid = ValidateChildren();
            if (!isValid) {
                return;
            }

            double tableWidth = GetDefaultTableWidth();
            if (tableWidth < 0) {
                tableWidth = 0;
            }

            double tableHeight = GetHeight();
            if (tableHeight < 0) {
                tableHeight = 0;
            }
            
            cellsHeadersArea.Width = tableWidth;
            cellsHeadersArea.Height = tableHeight;
            selectionBorder.Width = tableWidth;
            selectionBorder.Height = tableHeight;
            cellsArea.Width = tableWidth;
            cellsArea.Height = tableHeight;
            resourceBorder.Width = tableWidth;
            resourceBorder.Height = tableHeight;
            cellsTemplatesArea.Width = tableWidth;
            cellsTemplatesArea.Height = tableHeight;
            content.Width = tableWidth;
            content.Height = tableHeight;
            headers.Height = DayHeaderElementHeight;
            headers.Width = tableWidth;
            
            AppointmentsArea.Width = tableWidth;
            AppointmentsArea.Height = tableHeight;
            DrawCells();
        }

        /// <summary>
        /// After loading, all items are recreated, special dates redrawn when any exist and the
        /// clips refreshed.
        /// </summary>
        void MonthViewUIElement_Loaded(object sender, RoutedEventArgs e) {
            UpdateAppointments(true);
            if (Scheduler.SpecialDates.Count > 0) {
                DrawSpecialDays();
            }
            UpdateClipRegion();
        }

        /// <summary>
        /// Gives the days header the current scheduler and view and a reference back to this area;
        /// does nothing until the template supplies the header.
        /// </summary>
        void ApplyViewToChidren() {
            if (daysHeader != null) {
                daysHeader.Scheduler = Scheduler;
                daysHeader.View = View;
                daysHeader.parentMonthViewUIElement = this;
            }
        }


        /// <summary>
        /// Detaches the handlers attached in the constructor and OnApplyTemplate, empties the
        /// appointments canvas, disposes the days header and stops listening to the view. Removing
        /// a handler with a new delegate works because delegates compare by target and method.
        /// </summary>
        public void Dispose() {
            this.Loaded -= new RoutedEventHandler(MonthViewUIElement_Loaded);
            this.LayoutUpdated -= new EventHandler(MonthViewUIElement_LayoutUpdated);
            this.SizeChanged -= new SizeChangedEventHandler(MonthViewUIElement_SizeChanged);


            if (this.appointmentsArea != null) {
                this.appointmentsArea.Children.Clear();

            }

            if (Application.Current.RootVisual != null) {
                Application.Current.RootVisual.MouseLeftButtonUp -= new MouseButtonEventHandler(RootVisual_MouseLeftButtonUp);
            }

            if (this.DaysHeader != null) {
                this.DaysHeader.Dispose();
            }

            if (View != null) {
                View.PropertyChanged -= new PropertyChangedEventHandler(View_PropertyChanged);
            }
        }
        #endregion
    }
}
