/*
 * Shows appointments lasting at least 24 hours in a strip above a day view's time grid, with one
 * column per visible day; short appointments and the grid itself belong to the parent DayViewArea.
 * When the template is applied, the size changes or the view reports a change, InitializeCells
 * rebuilds the per-day SchedulerCell list and a date-keyed dictionary from the days header's
 * column widths. UpdateAppointments then creates AppointmentItem controls, and the layout delegate
 * places each item from those cells, stacks colliding items into rows and reports the height it
 * needs back to the parent. Cells must exist before layout runs, because item bounds come from
 * GetCell lookups. Mouse and keyboard handlers share fromCell, toCell, the selected-cell list and
 * the selection polygon, and they pass short appointments and downward navigation to the parent
 * area.
 */
namespace RalleLio.Silverlight.Controls.Scheduler
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Represents the DayView all day area in which appointments marked with All day event
    /// are presented.
    /// </summary>
    public class DayViewAllDayArea : SchedulerViewElement, IDisposable
    {
        /// <summary>
        /// Identifies the <see cref="RalleLioStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RalleLioStyleProperty =
            DependencyProperty.Register(
                "RalleLioStyle",
                typeof(StyleBlock),
                typeof(DayViewAllDayArea),
                new PropertyMetadata(new StyleBlock(), new PropertyChangedCallback(OnRalleLioStylePropertyChanged)));

        /// <summary>
        /// Represents the name of AppointmentsArea element inside template
        /// </summary>
        private const string AppointmentsAreaName = "AppointmentsArea";

        /// <summary>
        /// Represents the name of SelectionBorder element inside template
        /// </summary>
        private const string SelectionBorderName = "SelectionBorder";

        /// <summary>
        /// Represents the name of ResourceBorder element inside template
        /// </summary>
        private const string ResourceBorderName = "ResourceBorder";

        /// <summary>
        /// Represents the name of LinesArea element inside template
        /// </summary>
        private const string LinesAreaName = "LinesArea";

        /// <summary>
        /// Represents the name of TodayBorder element inside template
        /// </summary>
        private const string TodayBorderName = "TodayBorder";

        /// <summary>
        /// Represents the name of SpecialDates element inside template
        /// </summary>
        private const string SpecialDatesName = "SpecialDatesArea";

        /// <summary>
        /// Represents the today indication border.
        /// </summary>
        private Border todayBorder;

        /// <summary>
        /// Represents the last used scroll offset.
        /// </summary>
        protected internal double scrollOffset;        

        /// <summary>
        /// Represents the appintments area.
        /// </summary>
        private Canvas appointmentsArea;

        /// <summary>
        /// Represents the special dates area.
        /// </summary>
        private Canvas specialDatesArea;

        /// <summary>
        /// Represents the local appointments layout delegate.
        /// </summary>
        private Action<List<AppointmentItem>> appointmentsLayout;

        /// <summary>
        /// Represents the parent day view.
        /// </summary>
        internal DayViewArea parentDayViewUIElement;

        /// <summary>
        /// Contains all cells indexed by their Date.
        /// </summary>
        private Dictionary<DateTime, SchedulerCell> cellsDictionary;

        /// <summary>
        /// Represents the SchedulerCell at the selection from.
        /// </summary>
        private SchedulerCell fromCell;

        /// <summary>
        /// Represents the SchedulerCell at the selection to.
        /// </summary>
        private SchedulerCell toCell;

        /// <summary>
        /// Represents selection daw region.
        /// </summary>
        private Polygon selectionBorder;

        /// <summary>
        /// Represents the last mouse click time.
        /// </summary>
        private DateTime lastClick;

        /// <summary>
        /// Represents the resource border element.
        /// </summary>
        private Border resourceBorder;

        /// <summary>
        /// Represents the day lines area.
        /// </summary>
        private Canvas linesArea;

        /// <summary>
        /// Indicates whether a key is currently pressed.
        /// </summary>
        private bool isKeyDown;

        /// <summary>
        /// Represents the style of this element.
        /// </summary>
        public StyleBlock RalleLioStyle
        {
            // Until a value is set, this returns the StyleBlock given as the default in the
            // property metadata.
            get { return (StyleBlock)GetValue(RalleLioStyleProperty); }
            // Setting a different value runs OnRalleLioStylePropertyChanged, which reapplies the
            // style to the template parts.
            set { SetValue(RalleLioStyleProperty, value); }
        }

        /// <summary>
        /// The event which is fired when the user double clicks the element.
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event MouseButtonEventHandler MouseLeftButtonDoubleClick;

        /// <summary>
        /// Gets the selection polygon.
        /// </summary>
        public Polygon SelectionBorder
        {
            get
            {
                // Null until OnApplyTemplate finds the template part; the selection and navigation
                // methods return early while it is null.
                return this.selectionBorder;
            }
        }
        
        /// <summary>
        /// Returns all selected cells.
        /// </summary>
        public SchedulerCell[] SelectedCells
        {
            get
            {
                // Returns a copy, so a caller can keep the array while the selection list is
                // replaced or changed.
                return this.selectedCells.ToArray();
            }
        }

        public Canvas AppointmentsArea
        {
            get
            {
                // This is the same canvas that OnApplyTemplate sets as the visual appointments
                // container; mouse positions are taken relative to it for hit testing.
                return this.appointmentsArea;
            }
        }

        public SchedulerCell GetCell(DateTime date)
        {
            // The lookup uses the exact DateTime, including the time of day, so it only matches
            // View.From plus a whole number of days as built in InitializeCells; any other value
            // gives null.
            SchedulerCell cell = null;
            this.cellsDictionary.TryGetValue(date, out cell);
            return cell;
        }

        public DayViewArea ParentDayViewElement
        {
            get
            {
                // Stays null until the internal field is assigned; ApplyStyle and InitializeCells
                // do nothing while it is null.
                return this.parentDayViewUIElement;
            }
        }

        /// <summary>
        /// Chains to the two-argument constructor with no scheduler or view, then adds the
        /// SizeChanged handler; the two-argument constructor does not subscribe to SizeChanged
        /// itself.
        /// </summary>
        public DayViewAllDayArea() : this(null, null)
        {
            this.SizeChanged += new SizeChangedEventHandler(DayViewUIElement_SizeChanged);
        }

        internal void UnWireView()
        {
            // Goes through the View setter, so the PropertyChanged handler on the old view is
            // removed.
            this.View = null;
        }

        public override View View
        {
            get
            {
                return base.View;
            }
            set
            {
                // Assigning the view already held does nothing, which keeps the PropertyChanged
                // handler from being attached twice.
                if (value != this.View)
                {
                    if (this.View != null)
                    {
                        // Removing with a new delegate instance works because delegates compare
                        // equal when their target and method match.
                        this.View.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(View_PropertyChanged);
                    }

                    base.View = value;

                    if (this.View != null)
                    {
                        // Cells are rebuilt before subscribing; InitializeCells does nothing until
                        // the template parts and the parent style exist.
                        this.DoDefaultLayout();
                        this.View.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(View_PropertyChanged);
                    }
                }
            }
        }

        private void DayViewUIElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A new size changes the header's day widths, so the cells are rebuilt before the
            // appointments are placed against them.
            this.DoDefaultLayout();
            this.UpdateVisualAppointments();
        }

        public DayViewAllDayArea(Scheduler scheduler, View view)
            : base(scheduler, view)
        {
            // Lets the platform find this control's default template by its type.
            this.DefaultStyleKey = typeof(DayViewAllDayArea);
            this.cells = new List<SchedulerCell>();
            // The layout delegate defaults to DefaultAppointmentsLayout; AppointmentsLayout only
            // exposes it for reading, so derived classes change placement by overriding
            // DefaultAppointmentsLayout.
            this.appointmentsLayout = this.DefaultAppointmentsLayout;
            this.cellsDictionary = new Dictionary<DateTime, SchedulerCell>();
        }

        public override void UpdateAppointments(bool shouldRecreate)
        {
            SchedulerAppointmentCollection collection = this.View.Appointments;

            DayView view = this.View as DayView;

            // Without the appointments canvas there is nowhere to put items, so nothing changes
            // until OnApplyTemplate has found it.
            if (this.AppointmentsArea == null)
            {
                return;
            }

            // True discards every existing item and builds them again from the view; false keeps
            // the items and only runs the layout again.
            if (shouldRecreate)
            {
                this.AppointmentsArea.Children.Clear();
                this.appointments.Clear();

                // During fast navigation the area is left empty after clearing.
                if (this.IsFastNavigating)
                {
                    return;
                }

                if (collection.Count > 0)
                {
                    foreach (IAppointment appointment in collection)
                    {
                        DateTime from = appointment.From;
                        DateTime to = appointment.To;

                        TimeSpan span = to.Subtract(from);

                        int daysCount = SchedulerUtilities.GetDaysCount(from, to);

                        // Only appointments lasting at least 24 hours belong in this area,
                        // whatever IsAllDay says. Example: 09:00 Monday to 09:00 Tuesday is
                        // exactly 24 hours and is shown, while 09:00 to 08:00 the next day is
                        // skipped.
                        if (span.TotalHours >= 24)
                        {
                            // When the all-day area is hidden no items are created, and the layout
                            // then sets the parent's all-day height to zero.
                            if (view.VisibleAllDayArea)
                            {
                                // The scheduler builds the item; it goes into both the canvas and
                                // the appointments list, which layout and hit testing read.
                                AppointmentItem visualAppointment = this.Scheduler.PrepareVisualAppointment(appointment, this.View);

                                this.AppointmentsArea.Children.Add(visualAppointment);
                                this.appointments.Add(visualAppointment);

                                // From and To are copied onto the item because
                                // SetAppointmentDefaultBounds reads the range from the item, not
                                // from the appointment.
                                visualAppointment.From = appointment.From;
                                visualAppointment.To = appointment.To;

                                // A handler that sets Handled takes over the item's content;
                                // otherwise, and when no event is raised, the appointment itself
                                // becomes the content.
                                if (this.Scheduler.CanFireAppointmentItemAdded())
                                {
                                    AppointmentItemAddedEventArgs args = new AppointmentItemAddedEventArgs(visualAppointment);
                                    this.Scheduler.OnAppointmentItemAdded(args);
                                    if (!args.Handled)
                                    {
                                        visualAppointment.Content = appointment;
                                    }
                                }
                                else
                                {
                                    visualAppointment.Content = appointment;
                                }
                            }
                        }
                    }

                    // Opacity is reset to 1 in both branches, so an empty view still leaves the
                    // area visible and still runs the layout, which recomputes the parent's
                    // height.
                    this.AppointmentsArea.Opacity = 1;
                    this.UpdateVisualAppointments();
                }
                else
                {
                    this.AppointmentsArea.Opacity = 1;
                    this.UpdateVisualAppointments();
                }
            }
            else
            {
                this.UpdateVisualAppointments();
            }
        }

        public void SuspendLayout()
        {
            // While the flag is set, UpdateVisualAppointments returns at once, so any number of
            // changes cause no layout until ResumeLayout.
            isLayoutSuspended = true;
            foreach (AppointmentItem item in this.appointments)
            {
                // Items are collapsed rather than removed, so ResumeLayout can show the same items
                // again.
                item.Visibility = Visibility.Collapsed;
            }
        }

        public bool IsLayoutUpdating()
        {
            // Despite its name, this returns true while layout is suspended.
            return this.isLayoutSuspended;
        }

        public void ResumeLayout()
        {
            this.isLayoutSuspended = false;
            foreach (AppointmentItem item in this.appointments)
            {
                item.Visibility = Visibility.Visible;
            }
            // A single layout pass covers every change made while layout was suspended.
            UpdateVisualAppointments();
        }

        public override void UpdateVisualAppointments()
        {
            if (this.IsLayoutUpdating())
            {
                return;
            }
            base.UpdateVisualAppointments();

            View view = this.View;

            if (this.AppointmentsLayout != null)
            {
                // The delegate positions every item in the shared appointments list and updates
                // the parent's all-day height.
                this.AppointmentsLayout(this.appointments);
            }
        }

        /// <summary>
        /// Template application event handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part, or a part of another type, leaves its field null through the as
            // cast.
            this.specialDatesArea = this.GetTemplateChild(SpecialDatesName) as Canvas;
            this.todayBorder = this.GetTemplateChild(TodayBorderName) as Border;
            this.linesArea = this.GetTemplateChild(LinesAreaName) as Canvas;
            this.appointmentsArea = this.GetTemplateChild(AppointmentsAreaName) as Canvas;
            this.selectionBorder = this.GetTemplateChild(SelectionBorderName) as Polygon;
            // Appointment items live on the same canvas that mouse positions are measured against.
            this.visualAppointmentsContainer = this.appointmentsArea;
            this.resourceBorder = this.GetTemplateChild(ResourceBorderName) as Border;

            // Loaded triggers another cell rebuild and layout once the element is in the tree and
            // has real sizes.
            this.Loaded += new RoutedEventHandler(DayViewAllDayArea_Loaded);

            DayView view = this.View as DayView;
            int visibleDays = view.VisibleDays;

            // Cells are built before the appointments because SetAppointmentDefaultBounds looks up
            // cells by date.
            this.InitializeCells(visibleDays);
            this.UpdateAppointments(true);

            // Resource styling is applied here only when the view already has a selected resource;
            // later changes arrive through View_PropertyChanged.
            if (this.View.SelectedResource != null)
            {
                this.UpdateResourceBackground();
            }

            this.ApplyStyle();
        }

        void DayViewAllDayArea_Loaded(object sender, RoutedEventArgs e)
        {
            this.DoDefaultLayout();
            this.UpdateVisualAppointments();
        }

        /// <summary>
        /// The delegate that will be used to layout the appointments.
        /// </summary>
        public Action<List<AppointmentItem>> AppointmentsLayout
        {
            get
            {
                return this.appointmentsLayout;
            }
        }

        private static void OnRalleLioStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback receives any DependencyObject, so the cast skips objects of
            // other types.
            DayViewAllDayArea dayViewAllDayArea = d as DayViewAllDayArea;
            if (dayViewAllDayArea != null)
            {
                dayViewAllDayArea.ApplyStyle();
            }
        }

        /// <summary>
        /// Applies the current style
        /// </summary>
        protected virtual void ApplyStyle()
        {
            // Styling needs all three template parts and the parent's style; if any of them is
            // missing nothing changes, and a later call after the template is applied does the
            // work.
            if (this.SelectionBorder == null)
            {
                return;
            }

            if (this.resourceBorder == null)
            {
                return;
            }

            if (this.todayBorder == null)
            {
                return;
            }

            if (this.ParentDayViewElement == null)
            {
                return;
            }

            if (this.RalleLioStyle == null ||
                this.ParentDayViewElement.RalleLioStyle == null)
            {
                return;
            }
            
            this.Background = this.RalleLioStyle.StyleNormal.Background;
            this.BorderBrush = this.RalleLioStyle.StyleNormal.BorderBrush;

            // The selection polygon uses the selected style's top border thickness as its stroke
            // width.
            this.SelectionBorder.Stroke = this.RalleLioStyle.StyleSelected.BorderBrush;
            this.SelectionBorder.Fill = this.RalleLioStyle.StyleSelected.Background;
            this.SelectionBorder.StrokeThickness = this.RalleLioStyle.StyleSelected.BorderThickness.Top;

            StyleBlock.ApplyStylePart(this.resourceBorder, this.RalleLioStyle.StyleResource);
            // The today marker takes its look from the parent day view's TodayStyle, so it matches
            // the time grid below.
            StyleBlock.ApplyStylePart(this.todayBorder, this.ParentDayViewElement.RalleLioStyle.TodayStyle);

            // The fill is cleared after the style part is applied, so the marker shows only its
            // border over the today column.
            this.todayBorder.Background = new SolidColorBrush(Colors.Transparent);

            // Grid lines are redrawn because their width and brush come from the style just
            // applied.
            DrawCells();
        }

        /// <summary>
        /// Updates the background of this element when the currently selected resource has changed
        /// </summary>
        private void UpdateResourceBackground()
        {
            // All checks run before any change; when condition is false the border is hidden and
            // no resource style is copied.
            bool condition = true;
            if (this.View == null)
            {
                condition = false;
            }

            if (this.View.SelectedResource == null)
            {
                condition = false;
            }

            if (this.resourceBorder == null)
            {
                condition = false;
            }

            if (condition)
            {
                this.resourceBorder.Opacity = 1;
                // Copies the resource's style into this element's StyleResource; the ApplyStyle
                // call below then applies it to resourceBorder.
                this.RalleLioStyle.StyleResource = this.View.SelectedResource.Style;
            }
            else
            {
                this.resourceBorder.Opacity = 0;
            }

            this.ApplyStyle();
        }

        /// <summary>
        /// Rerenderes the entire control
        /// </summary>
        public override void Render()
        {
            base.Render();
            DoDefaultLayout();
            // A full render rebuilds the cells first and then recreates every appointment item.
            UpdateAppointments(true);
        }

        /// <summary>
        /// The View.PropertyChanged handler.
        /// </summary>
        private void View_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names are compared as plain strings: a resource change restyles, a collection change
            // rebuilds cells and items, and an item change only runs the layout again on the
            // existing items.
            if (e.PropertyName == "ResourceSelectionChanged")
            {
                UpdateResourceBackground();
            }

            if (e.PropertyName == "CollectionChanged")
            {
                DayView view = this.View as DayView;
                int visibleDays = view.VisibleDays;

                this.InitializeCells(visibleDays);
                this.UpdateAppointments(true);
            }

            if (e.PropertyName == "ItemChanged")
            {
                this.UpdateAppointments(false);
            }
        }

        /// <summary>
        /// Applies the default time progression layout
        /// </summary>
        public virtual void DoDefaultLayout()
        {
            DayView view = this.View as DayView;
            if (this.View != null)
            {
                // Rebuilds only the day cells for the current number of visible days; it places no
                // appointments, so callers follow it with UpdateVisualAppointments or
                // UpdateAppointments.
                this.InitializeCells(view.VisibleDays);
            }
        }

        private void InitializeCells(int visibleDays)
        {
            // Cells are not built until the style, the parent element and the today part all
            // exist; before the first successful build the cell list is empty, so GetCell finds
            // nothing and layout leaves items unplaced.
            if (this.RalleLioStyle == null)
            {
                return;
            }

            if (this.ParentDayViewElement == null)
            {
                return;
            }

            if (this.ParentDayViewElement.RalleLioStyle == null)
            {
                return;
            }

            if (this.todayBorder == null)
            {
                return;
            }

            // The strip takes the parent's content width so its columns line up with the day
            // columns below.
            this.Width = this.ParentDayViewElement.Content.ActualWidth;

            DateTime currentCellDate = this.View.From;
            double x = 0;
            double y = 0;

            this.cells.Clear();
            this.cellsDictionary.Clear();

            int currentCell = 0;
            // Every cell gets the parent's maximum all-day height, not the height actually in use.
            double cellHeight = this.ParentDayViewElement.AllDayElementMaxHeight;

            // The marker is hidden first and shown again only if one of the visible days is today.
            this.todayBorder.Opacity = 0;

            for (int i = 0; i < visibleDays; i++)
            {
                // Column widths come from the days header, so each cell sits over its header
                // column.
                double cellWidth = this.ParentDayViewElement.DaysHeader.GetDayWidth(i);
                

                // A negative width from the header is clamped to zero, because a Rect with a
                // negative width cannot be constructed.
                if (cellWidth < 0)
                {
                    cellWidth = 0;
                }

                SchedulerCell cell = new SchedulerCell(this.Scheduler, this.View, currentCellDate);
                Rect rectangle = new Rect(x, y, cellWidth, cellHeight);
                cell.Bounds = rectangle;

                if (this.todayBorder != null)
                {
                    // Compares calendar dates only, so the marker follows the local date of
                    // DateTime.Now.
                    if (currentCellDate.Date.Equals(DateTime.Now.Date))
                    {
                        this.todayBorder.Opacity = 1;

                        this.todayBorder.Width = rectangle.Width;
                        this.todayBorder.Height = rectangle.Height;

                        // The marker is placed by its left margin at this cell's x offset within
                        // the strip.
                        this.todayBorder.Margin = new Thickness(x, 0, 0, 0);
                    }
                }

                cell.Column = i;
                cell.Row = 0;
                // Each cell spans one whole day.
                cell.Duration = new TimeSpan(1, 0, 0, 0,0);

                this.cells.Add(cell);
                // Dictionary.Add throws on a duplicate key; the dates here are distinct because
                // each is View.From plus a different number of days.
                this.cellsDictionary.Add(cell.Date, cell);


                currentCell++;
                // The next cell starts one left-border thickness before this one ends, so
                // neighbouring cells share a border line. Example: widths 100 and 100 with a left
                // thickness of 1 give x = 0, 99 and 198.
                x +=cellWidth - this.ParentDayViewElement.RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                y = 0;

                // Each date is computed from View.From rather than by adding a day to the previous
                // date.
                currentCellDate = this.View.From.AddDays(i + 1);
            }

            // Special-day bands and grid lines depend on the new cell geometry, so they are
            // redrawn last.
            DrawSpecialDays(cellHeight);
            DrawCells();
        }

        private void DrawSpecialDays(double cellHeight)
        {
            this.specialDatesArea.Height = cellHeight;
            this.specialDatesArea.Width = this.ActualWidth;

            // The markers are rebuilt from scratch each time the cells change.
            this.specialDatesArea.Children.Clear();

            // Holds the columns already marked in this pass; it is used to avoid doubling the
            // border between neighbouring special days.
            List<int> handledCells = new List<int>();

            for (int i = 0; i < this.Scheduler.SpecialDates.Count; i++)
            {
                SpecialDateInfo item = this.Scheduler.SpecialDates[i];
                if (!item.IsValid)
                {
                    continue;
                }

                if (!item.IsVisible)
                {
                    continue;
                }

                // Keeps only dates in the half-open range from View.From up to, but not including,
                // View.To.
                if (this.View.From > item.Date.Date)
                {
                    continue;
                }

                if (item.Date.Date >= this.View.To)
                {
                    continue;
                }

                // Passes the special date's full DateTime, so a date whose time of day differs
                // from that of View.From finds no cell and is skipped.
                SchedulerCell schedulerCell = this.GetCell(item.Date);

                if (schedulerCell == null)
                {
                    continue;
                }

                Border border = new Border();
                border.Width = schedulerCell.Width;

                // Only the left and right sides of the special date's border are drawn, which
                // gives a vertical band over the column.
                border.BorderThickness = new Thickness(
                    item.Style.BorderThickness.Left, 0, 
                    item.Style.BorderThickness.Right, 0);

                // When the column to the left was marked earlier in this loop, the left side is
                // dropped so the two bands share one line. Example: marks in columns 2 and 3,
                // handled in that order, give column 3 a zero left border; handled in the other
                // order, both keep it.
                if (handledCells.Contains(schedulerCell.Column - 1))
                {
                    border.BorderThickness = new Thickness(
                        0, 0,
                        item.Style.BorderThickness.Right, 0);
                }

                border.BorderBrush = item.Style.BorderBrush;

                border.SetValue(Canvas.LeftProperty, schedulerCell.Location.X);

                border.Height = cellHeight;

                this.specialDatesArea.Children.Add(border);

                handledCells.Add(schedulerCell.Column);
            }
        }

        /// <summary>
        /// Applies the time progression cell layout
        /// </summary>
        private void DrawCells()
        {
            DayView view = this.View as DayView;

            if (this.View == null)
            {
                return;
            }

            int visibleDays = view.VisibleDays;

            double cellHeight = this.ParentDayViewElement.AllDayElementMaxHeight;

            // Without the lines part no grid is drawn.
            if (this.linesArea != null)
            {
                this.linesArea.Children.Clear();

                double x = 0;

                // Uses <= so there is one more line than there are days, closing the right edge of
                // the last column. Example: 3 visible days draw 4 lines.
                for (int i = 0; i <= visibleDays; i++)
                {
                    Rectangle line = new Rectangle();

                    line.Height = cellHeight;
                    // The line's width is the normal style's top border thickness.
                    line.Width = this.RalleLioStyle.StyleNormal.BorderThickness.Top;
                    line.Fill = this.RalleLioStyle.StyleNormal.BorderBrush;

                    // A selected resource's border brush replaces the normal brush for every line.
                    if (this.View.SelectedResource != null)
                    {
                        line.Fill = this.View.SelectedResource.Style.BorderBrush;
                    }

                    line.SetValue(Canvas.LeftProperty, x);

                    // Advances by the same amount as InitializeCells, so each line lands on a
                    // cell's left edge.
                    x += this.ParentDayViewElement.DaysHeader.GetDayWidth(i) - this.RalleLioStyle.StyleNormal.BorderThickness.Left;

                    this.linesArea.Children.Add(line);
                }
            }
        }

        protected internal override void SetAppointmentDefaultBounds(AppointmentItem item)
        {
            // Sets an item's canvas position and size from the cells: its range is clipped to the
            // view, the first day cell inside it is found, and width and left are derived from
            // that cell's width.
            DayView view = this.View as DayView;

            if (view == null)
            {
                return;
            }

            DateTime from = item.From;
            DateTime to = item.To;

            // The range is clipped to the view, so an appointment starting before or ending after
            // the visible days still covers only visible columns.
            if (from < view.From)
            {
                from = view.From;
            }
            if (to > view.To)
            {
                to = view.To;
            }

            // Item height comes from the view's AllDayAppointmentHeight, not from the cell height.
            double cellHeight = view.AllDayAppointmentHeight;

            for (int i = 0; i < view.VisibleDays; i++)
            { 
                // Walks day by day from the start date; the loop stops when a day reaches the
                // clipped end, and the item's bounds stay unchanged if no cell was found.
                DateTime dateToCheck = from.Date.AddDays(i);

                if (dateToCheck >= to) break;

                SchedulerCell cell = this.GetCell(dateToCheck);

                if (cell == null)
                {
                    continue;
                }

                if (cell.Date < from && SchedulerUtilities.GetEndOfDay(cell.Date) < from)
                {
                    continue;
                }

                int cellsToCover = SchedulerUtilities.GetDaysCount(cell.Date, to);
                TimeSpan cellsToCoverSpan = to - cell.Date;
                
                // When the remaining span has zero hours and minutes, the day count is taken from
                // the span instead. Example: a cell at Monday 00:00 and To at Wednesday 00:00 give
                // 2 days, so the item covers Monday and Tuesday.
                if (cellsToCoverSpan.Hours == 0 && cellsToCoverSpan.Minutes == 0)
                {
                    cellsToCover = (int)cellsToCoverSpan.TotalDays;
                }
               
                TimeSpan startOffset = cell.Date - this.View.From;

                // Width uses the integer part of this cell's width for every covered column and
                // subtracts one pixel per column. Example: width 100.6 and 2 columns give -2 + 2 *
                // 100 = 198.
                double visualWidth = -cellsToCover + cellsToCover * (int) cell.Bounds.Width;
                if (visualWidth < 0)
                {
                    visualWidth = 0;
                }

                // Left is worked out the same way from the whole days since View.From. Example: 1
                // day in with width 100 gives -1 + 100 = 99, which matches InitializeCells when
                // all widths are equal and the left border thickness is 1.
                double visualLeft = -(int)startOffset.TotalDays + (int)cell.Bounds.Width * (int)startOffset.TotalDays;

                // Top comes from the cell; DefaultAppointmentsLayout later replaces it with the
                // stacking row.
                item.SetValue(Canvas.TopProperty, cell.Y);
                item.SetValue(Canvas.LeftProperty, visualLeft);
                item.Width = visualWidth;
                item.Height = cellHeight;

                item.Bounds = new Rect(visualLeft, cell.Y, visualWidth, cellHeight);

                // Only the first matching cell is used; the item is one rectangle that starts
                // there.
                return;
            }
        }

        /// <summary>
        /// Determines whether two rectangles intersect.
        /// </summary>
        /// <param name="sourceRect">Source Rectangle.</param>
        /// <param name="targetRect">Target Rectangle.</param>
        /// <returns>True if there is an intersection or false otherwise.</returns>
        public bool IntersectsWith(Rect sourceRect, Rect targetRect)
        {
            // The strict comparisons mean rectangles that only touch do not intersect. Example:
            // one at X 0 with width 100 and one at X 100 share an edge and give false.
            return (sourceRect.X < targetRect.X + targetRect.Width)
                && (targetRect.X < sourceRect.X + sourceRect.Width)
                && (sourceRect.Y < targetRect.Y + targetRect.Height)
                && (targetRect.Y < sourceRect.Y + sourceRect.Height);
        }

        /// <summary>
        /// Applies the default appointments layout
        /// </summary>
        /// <param name="appointments">The appointments to arrange.</param>
        public virtual void DefaultAppointmentsLayout(List<AppointmentItem> appointments)
        {
            // Tracks the lowest bottom edge reached, which becomes the height the strip asks for.
            double height = 0;
            DayView view = this.View as DayView;

            if (this.View == null)
            {
                return;
            }
            int cols = view.TimeslotMinutes;


            // Sorts the shared list in place, so later readers of the appointments list see this
            // order.
            appointments.Sort(new FastDateTimeComparer());
            int index = 0; 
            foreach (AppointmentItem appointment in appointments)
            {
                // First pass: each item gets its cell-based bounds and is moved down by its index,
                // so items start on distinct rows before the collision checks.
                this.SetAppointmentDefaultBounds(appointment);
                appointment.Bounds = new Rect(appointment.Bounds.X, appointment.Bounds.Y + index * appointment.Bounds.Height, appointment.Bounds.Width, appointment.Bounds.Height);
                appointment.SetValue(Canvas.TopProperty, appointment.Y);
                index++;
            }

            // Check for appointments intersection and change their Ys
            for (int i = 0; i < appointments.Count; i++)
            {
                AppointmentItem currentItem = appointments[i];
                double newY = 0;

                // Items with zero width are left where they are and add nothing to the height.
                if (currentItem.Bounds.Width == 0) continue;

                // Searches downward, one item height at a time, for the first row where the item
                // does not overlap another item's current bounds.
                while (true)
                {
                    // The test rectangle is narrowed by one pixel on each side, so neighbours that
                    // overlap by the one-pixel column adjustment do not count as collisions.
                    Rect rect = new Rect(currentItem.Bounds.X + 1, newY, currentItem.Bounds.Width - 2, currentItem.Bounds.Height);
                    double y = newY;

                    for (int j = 0; j < appointments.Count; j++)
                    {
                        if (appointments[j] != currentItem && 
                            this.IntersectsWith(appointments[j].Bounds, rect))
                        {
                            // Earlier items already hold their final rows, while later items still
                            // hold the index offsets from the first pass. Example: A covers Monday
                            // to Tuesday at row 0 and B covers Tuesday to Wednesday; B collides at
                            // 0 and, with height 20, is placed at 20.
                            newY += currentItem.Bounds.Height;
                            break;
                        }
                    }

                    // Stops when a pass finds no collision, or when the row reaches the item count
                    // times the height, which caps the search. Example: with 3 items of height 20,
                    // no item is placed lower than 60.
                    if (y == newY || newY >= appointments.Count * currentItem.Bounds.Height)
                    {
                        break;
                    }
                }

                currentItem.Bounds = new Rect(currentItem.Bounds.X, newY, currentItem.Bounds.Width, currentItem.Bounds.Height);
                // The canvas position subtracts scrollOffset so rows scroll with the header
                // scrollbar; Bounds keep the unscrolled value until the next loop.
                currentItem.SetValue(Canvas.TopProperty, newY - scrollOffset);
                height = Math.Max(height, currentItem.Bounds.Bottom);
            }


            // Apply the scroll offset to the appointments bounds.
            for (int i = 0; i < appointments.Count; i++)
            {
                // Bounds are shifted by the same offset, so hit tests at the visible position find
                // the item.
                AppointmentItem appItem = appointments[i];

                appItem.Bounds = new Rect(appItem.Bounds.X, appItem.Bounds.Y - scrollOffset, appItem.Bounds.Width, appItem.Bounds.Height);
            }

            // The scrollbar maximum is the overflow beyond the parent's maximum all-day height; it
            // is negative when everything fits.
            double maxScrollHeight = height - this.ParentDayViewElement.AllDayElementMaxHeight;
            this.ParentDayViewElement.HeaderVScrollBar.Maximum = maxScrollHeight;

            // The strip never asks for more than that maximum; the rest is reached by scrolling.
            if (height > this.ParentDayViewElement.AllDayElementMaxHeight)
            {
                height = this.ParentDayViewElement.AllDayElementMaxHeight;
            }

            if (view.VisibleAllDayArea)
            {
                // A visible strip is at least 25 high, even with no items; a hidden one collapses
                // to zero.
                this.ParentDayViewElement.AllDayElementHeight = Math.Max(25, height);
            }
            else
            {
                this.ParentDayViewElement.AllDayElementHeight = 0;
            }
            // The parent lays out its parts again using the new all-day height.
            this.ParentDayViewElement.DoDefaultLayout();
        }
        #region Appointments interaction

        /// <summary>
        /// Supports logic when the user double clicks on a cell.
        /// </summary>
        protected virtual bool OnMouseLeftButtonDoubleClick(MouseButtonEventArgs args)
        {
            // In read-only mode no dialog opens; only the public double-click event is raised, and
            // false lets the press go on as a normal click.
            if (this.Scheduler.IsReadOnly == true)
            {
                if (this.MouseLeftButtonDoubleClick != null)
                {
                    this.MouseLeftButtonDoubleClick(this, args);
                }
                return false;
            }
            
            Point point = args.GetPosition(this.AppointmentsArea) ;

            SchedulerCell cell = this.HitTestCell(point);
            AppointmentItem selectedItem = this.HitTestAppointment(point);
            
            View view = this.View;
            IAppointment appointment = null;

            // A hit appointment is edited; otherwise a new all-day appointment is prepared that
            // starts and ends at the clicked cell's date, or at View.From when no cell is hit.
            if (selectedItem != null)
            {
                appointment = selectedItem.Appointment;
            }
            else
            {
                appointment = this.Scheduler.CreateAppointment();

                if (cell != null)
                {
                    appointment.From = cell.Date;
                }
                else
                {
                    appointment.From = this.View.From;
                }

                appointment.IsAllDay = true;

                appointment.To = appointment.From;
            }

            // The dialog opens only when the point is over a cell; otherwise the prepared
            // appointment is dropped and the public event is raised instead.
            if (cell != null)
            {
                this.UnSelectAllCells();
                this.ResetSelection();

                if (this.View.SelectedResource != null)
                {
                    // New or existing, the appointment is given the selected resource's Id before
                    // the dialog opens.
                    appointment.ResourceId = this.View.SelectedResource.Id;
                }

                this.Scheduler.ShowAppointmentDialog(appointment);
                // True tells OnMouseLeftButtonDown to mark the event handled and stop.
                return true;
            }

            if (this.MouseLeftButtonDoubleClick != null)
            {
                this.MouseLeftButtonDoubleClick(this, args);
            }

            return false;
        }

        /// <summary>
        /// Resets the selection.
        /// </summary>
        private void ResetSelection()
        {
            // Clearing fromCell stops drag selection until the next press sets it again.
            this.fromCell = null;
            this.toCell = null;
            this.isSelecting = false;
        }

        /// <summary>
        /// Performs appointments hit testing.
        /// </summary>
        /// <param name="point">A <see cref="Point"/> to test.</param>
        /// <returns>A <see cref="AppointmentItem"/> representing the appointment on the
        /// <strong>point</strong>.</returns>
        public override AppointmentItem HitTestAppointment(Point point)
        {
            // A linear scan in list order where the first item whose bounds contain the point
            // wins; the bounds already include the scroll offset from layout.
            foreach (AppointmentItem item in this.appointments)
            {
                Rect bounds = item.Bounds;
                Rect rect = new Rect(bounds.X, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height);
                if (rect.Contains(point))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Performs cells hit testing.
        /// </summary>
        /// <param name="point">A <see cref="Point"/> to test.</param>
        /// <returns>A <see cref="SchedulerCell"/> representing the cell on the
        /// <strong>point</strong>.</returns>
        public override SchedulerCell HitTestCell(Point point)
        {
            // Returns the first cell whose HitTest accepts the point, or null.
            foreach (SchedulerCell cell in this.cells)
            {
                if (cell.HitTest(point))
                {
                    return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Supports logic when the user releases a key.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            this.isKeyDown = false;
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Returns the first enabled and visible appointment.
        /// </summary>
        /// <returns>The first enabled and visible appointment.</returns>
        private IAppointment GetSelectionAppointment()
        {
            // Scans the view's appointments in collection order, skipping disabled or hidden ones;
            // gives null when none qualify.
            for (int i = 0; i < this.View.Appointments.Count; i++)
            {
                IAppointment app = this.View.Appointments[i];

                if (!app.IsEnabled)
                {
                    continue;
                }

                if (!app.IsVisible)
                {
                    continue;
                }

                return app;
            }
            return null;
        }

        /// <summary>
        /// Returns the first enabled and visible appointment starting from the specified index.
        /// </summary>
        /// <returns>The first enabled and visible appointment.</returns>
        private IAppointment GetSelectionAppointment(int startIndex)
        {
            // A startIndex at or beyond the count returns null without reading the collection.
            for (int i = startIndex; i < this.View.Appointments.Count; i++)
            {
                IAppointment app = this.View.Appointments[i];

                if (!app.IsEnabled)
                {
                    continue;
                }

                if (!app.IsVisible)
                {
                    continue;
                }

                return app;
            }
            return null;
        }

        /// <summary>
        /// Returns the last enabled and visible appointment between the specified indexes.
        /// </summary>
        /// <returns>The last enabled and visible appointment.</returns>
        private IAppointment GetSelectionAppointment(int startIndex, int endIndex)
        {
            // Scans backward from endIndex; an endIndex below startIndex makes the loop run zero
            // times and return null.
            for (int i = endIndex; i >= startIndex ; i--)
            {
                IAppointment app = this.View.Appointments[i];

                if (!app.IsEnabled)
                {
                    continue;
                }

                if (!app.IsVisible)
                {
                    continue;
                }

                return app;
            }
            return null;
        }

        /// <summary>
        /// Gets the selected appointment.
        /// </summary>
        /// <returns>Selected appointment</returns>
        public override IAppointment GetSelectedAppointment()
        {
            // Clears IsMouseOver on each item it scans and stops at the first selected item; the
            // parent area's items are checked only when no item here is selected.
            foreach (AppointmentItem item in this.appointments)
            {
                item.IsMouseOver = false;
                if (item.IsSelected)
                {
                    return item.Appointment;
                }
            }

            foreach (AppointmentItem item in this.ParentDayViewElement.VisualAppointments)
            {
                item.IsMouseOver = false;
                if (item.IsSelected)
                {
                    return item.Appointment;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the maximum cell date in selection.
        /// </summary>
        /// <returns>The maximum DateTime</returns>
        public DateTime GetMaxCellDateInSelection()
        {
            // Seeded with View.From, so an empty selection returns View.From.
            DateTime retVal = this.View.From;

            foreach (SchedulerCell cell in this.selectedCells)
            {
                if (cell.Date > retVal)
                {
                    retVal = cell.Date;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the minimum cell date in selection.
        /// </summary>
        /// <returns>The minimum cell date</returns>
        public DateTime GetMinCellDateInSelection()
        {
            // Seeded with View.To, so an empty selection returns View.To.
            DateTime retVal = this.View.To;

            foreach (SchedulerCell cell in this.selectedCells)
            {
                if (cell.Date < retVal)
                {
                    retVal = cell.Date;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Supports logic when the user press a key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base handler runs first; if it marked the event handled, no key is processed
            // here.
            base.OnKeyDown(e);
            this.isKeyDown = true;
            IAppointment visibleAppointment = null;
            SchedulerCell selectedCell = null;

            int index;

            IAppointment selectionAppointment = null;

            if (e.Handled)
            {
                return;
            }

            switch (e.Key)
            {
                // Tab moves the selection through the view's appointments in collection order, and
                // Shift+Tab moves it backward; with nothing selected, Tab picks the first enabled,
                // visible appointment.
                case Key.Tab:
              
                    visibleAppointment = GetSelectedAppointment();

                    if (visibleAppointment != null)
                    {
                        // IndexOf gives -1 when the selected appointment is not in the view, so
                        // Tab then starts from index 0 and Shift+Tab finds nothing.
                        index = this.View.Appointments.IndexOf(visibleAppointment);

                        // Requires Shift alone; Shift together with another modifier counts as
                        // forward.
                        if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                        {
                            index--;

                            selectionAppointment = GetSelectionAppointment(0, index);
                        }
                        else
                        {
                            index++;
                            selectionAppointment = GetSelectionAppointment(index);
                        }

                        if (selectionAppointment != null)
                        {
                            ClearAppointmentsSelection();

                            if (index < this.View.Appointments.Count)
                            {
                                this.UnSelectAllCells();
                                this.ResetSelection();
                                this.SelectAppointment(selectionAppointment);
                            }
                        }
                    }
                    else
                    {
                        selectionAppointment = GetSelectionAppointment();
                        if (selectionAppointment != null)
                        {
                            ClearAppointmentsSelection();
                            this.UnSelectAllCells();
                            this.ResetSelection();
                            this.SelectAppointment(selectionAppointment);
                        }
                    }
                    // Tab is marked handled whether or not the selection moved.
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Space:
                    
                    // Enter or Space with selected cells opens a dialog for a new all-day
                    // appointment over the selected dates; with no selected cells it opens the
                    // selected appointment.
                    if (this.SelectedCells.Length > 0)
                    {
                        selectedCell = this.SelectedCells[0];
                    }

                    if (selectedCell != null)
                    {
                        // Min and max are read before UnSelectAllCells empties the list. Example:
                        // cells for Tuesday through Thursday give From Tuesday and To Thursday,
                        // both at midnight.
                        DateTime minDate = this.GetMinCellDateInSelection();
                        DateTime maxDate = this.GetMaxCellDateInSelection();
                        this.UnSelectAllCells();
                        this.ResetSelection();
                        if (view != null)
                        {
                            int timeSlots = view.TimeslotMinutes;
                        }
                        IAppointment appointment = this.Scheduler.CreateAppointment(); 
                        appointment.From = minDate.Date;
                        appointment.To = maxDate.Date;

                        if (this.View.SelectedResource != null)
                        {
                            appointment.ResourceId = this.View.SelectedResource.Id;
                        }

                        appointment.IsAllDay = true;
                        this.Scheduler.ShowAppointmentDialog(appointment);
                    }
                    else
                    {
                        visibleAppointment = GetSelectedAppointment();
                        if (visibleAppointment != null)
                        {
                            this.Scheduler.ShowAppointmentDialog(visibleAppointment);
                        }
                    }
                    break;
            }

            // Arrow keys act only while cells are selected, and they move from the first selected
            // cell.
            if (this.SelectedCells.Length == 0)
            {
                return;
            }

            selectedCell = this.SelectedCells[0];

            switch (e.Key)
            {
                case Key.Left:
                    this.NavigateLeft(selectedCell);
                    break;
                case Key.Right:
                    this.NavigateRight(selectedCell);
                    break;
                case Key.Up:
                    this.NavigateUp(selectedCell);
                    break;
                case Key.Down:
                    this.NavigateDown(selectedCell);
                    break;
            }

            // Reached only when a cell is selected, and then every key is marked handled, whether
            // it is an arrow or not.
            e.Handled = true;
        }

        /// <summary>
        /// Navigates to the cell down from the specified cell
        /// </summary>
        /// <param name="cell">Cell to be navigated</param>
        /// <returns>True if navigated to the next cell</returns>
        public override bool NavigateDown(SchedulerCell cell)
        {
            if (this.SelectionBorder == null)
            {
                return false;
            }

            if (cell == null)
            {
                return false;
            }

            // Down leaves this strip: the cell in row 0 of the same column in the parent area is
            // selected, and the parent takes focus.
            SchedulerCell newCell = this.ParentDayViewElement.GetCell(0, cell.Column);

            if (newCell != null)
            {
                this.UnSelectAllCells();
                this.ParentDayViewElement.SelectCell(newCell);
                this.ParentDayViewElement.Focus();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Navigates to the left from the specified cell
        /// </summary>
        /// <param name="cell">Cell to be navigated</param>
        /// <returns>True if navigated to the next cell</returns>
        public override bool NavigateLeft(SchedulerCell cell)
        {
            if (this.SelectionBorder == null)
            {
                return false;
            }

            if (cell == null)
            {
                return false;
            }

            // At the first column the same cell is selected again on its own, and the view moves
            // back.
            if (cell.Column == 0)
            {
                DayView view = this.View as DayView;
                
                SchedulerCell temp = GetCell(cell.Row, cell.Column);
                if (temp!=null)
                {
                    this.SelectCell(temp, true);
                }

                view.NavigateBack();
                return true;
            }

            // Otherwise the cell one column to the left replaces the selection; the result is
            // false when there is no such cell.
            SchedulerCell newCell = this.GetCell(cell.Row, cell.Column - 1);
            bool retVal = this.SelectCell(newCell, true);

            return retVal;
        }

        /// <summary>
        /// Gets a cell from the Cells list.
        /// </summary>
        /// <param name="row">Cell row index</param>
        /// <param name="column">Cell column index</param>
        /// <returns>Cell at specified indexes or null</returns>
        public SchedulerCell GetCell(int row, int column)
        {
            SchedulerCell retVal = null;
            // A linear search over the cells; every cell built here is in row 0.
            for (int i = 0; i < this.cells.Count; i++)
            {
                retVal = this.cells[i];
                if (retVal.Row == row && retVal.Column == column)
                {
                    return retVal;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the amount of the dates that can fit in the current DayView scheduler
        /// </summary>
        public int ColumnsCount
        {
            get
            {
                // Gives -1 when the view is not a DayView, so the last-column check in
                // NavigateRight never matches.
                DayView dayView = this.View as DayView;
                if (dayView != null)
                {
                    int retVal = dayView.VisibleDays;
                    return retVal;
                }

                return -1;
            }
        }

        /// <summary>
        /// Navigates to the cell right from the specified cell
        /// </summary>
        /// <param name="cell">Cell to be navigated</param>
        /// <returns>True if navigated to the next cell</returns>
        public override bool NavigateRight(SchedulerCell cell)
        {
            if (this.SelectionBorder == null)
            {
                return false;
            }

            if (cell == null)
            {
                return false;
            }

            // At the last column the view moves forward and the selection is left as it was.
            if (cell.Column == this.ColumnsCount - 1)
            {
                DayView view = this.View as DayView;
                view.NavigateForward();
                return true;
            }

            SchedulerCell newCell = this.GetCell(cell.Row, cell.Column + 1);
            bool retVal = this.SelectCell(newCell, true);

            return retVal;
        }

        /// <summary>
        /// Supports logic when the user presses the left mouse button.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Presses are ignored while a resize or a move is in progress.
            if (this.ResizeInteraction.IsResizing)
            {
                return;
            }

            if (this.MoveInteraction.IsMoving)
            {
                return;
            }

            DateTime now = DateTime.Now;

            TimeSpan diff = now - this.lastClick;

            // A second press within 300 ms of the last recorded press counts as a double-click;
            // lastClick starts at DateTime's default value, so the first press never qualifies.
            if (diff.TotalMilliseconds < 300)
            {
                bool result = OnMouseLeftButtonDoubleClick(e);
                // When the double-click opened a dialog, the press ends here and lastClick is not
                // updated.
                if (result)
                {
                    e.Handled = true;
                    return;
                }
            }

            this.lastClick = DateTime.Now;

            this.Focus();

            // Clears cell and appointment selection in both this strip and the parent area, so
            // only one selection exists across them.
            this.UnSelectAllCells();        
            this.ParentDayViewElement.ClearCellsSelection();

            this.ClearAppointmentsSelection();
            this.ParentDayViewElement.ClearAppointmentsSelection();

            // Starts drag selection; OnMouseMove extends it while the flag is set.
            this.isSelecting = true;
            Point point = e.GetPosition(this.AppointmentsArea);

            this.ClearAppointmentsSelection();
            {
                // Appointments are hit-tested only when the scheduler is not read-only.
                if (!this.Scheduler.IsReadOnly)
                {
                    AppointmentItem visualAppointment = this.HitTestAppointment(point);
                    if (visualAppointment != null)
                    {
                        this.SelectAppointment(visualAppointment.Appointment);
                        this.isSelecting = false;

                        visualAppointment.RaiseMouseDown(visualAppointment, e);

                        // When the cursor is SizeWE at this moment, a resize is attempted.
                        if (this.Cursor == Cursors.SizeWE)
                        {
                            this.ResizeInteraction.TryBeginResize(e);
                        }

                        base.OnMouseLeftButtonDown(e);

                        // Items that allow selection end the press here; for other items the press
                        // goes on to select the cell under the point.
                        if ((visualAppointment.Appointment.Interaction & Interaction.CanSelect) == Interaction.CanSelect)
                        {
                            return;
                        }
                    }
                }
            }

            SchedulerCell cell = this.HitTestCell(point);
            // fromCell anchors drag selection; a press outside any cell leaves it null, and
            // dragging then selects nothing.
            this.fromCell = cell;
            
            SelectCell(cell);

            AppointmentItem item = this.HitTestAppointment(point);

            // Cell mouse-down is raised only when no item is under the point.
            if (item == null)
            {
                this.Scheduler.OnCellMouseDown(new SchedulerCellMouseEventArgs(cell, e));
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Selects an appintment.
        /// </summary>
        /// <param name="appointment">The appointment to select.</param>
        public override void SelectAppointment(IAppointment appointment)
        {
            // Appointments shorter than a day are shown in the parent's time grid, so their
            // selection is passed there.
            if (appointment.Duration.TotalDays < 1)
            {
                this.ParentDayViewElement.SelectAppointment(appointment);
                return;
            }
            
            // Every item whose appointment equals the argument is marked, so an appointment with
            // several items has all of them selected.
            foreach (AppointmentItem item in appointments)
            {
                if (item.Appointment.Equals (appointment))
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Selects a SchedulerCell.This method preserves previously selected cells.
        /// </summary>
        /// <param name="cell">A cell to select</param>
        /// <returns>True if success</returns>
        public override bool SelectCell(SchedulerCell cell)
        {
            // Adds the cell to the current selection without clearing it.
            bool retVal = this.SelectCell(cell, false);
            return retVal;
        }

        /// <summary>
        /// Selects a SchedulerCell.
        /// </summary>
        /// <param name="cell">A cell to select</param>
        /// <param name="clearSelection">True if selection clearing befor adding selection is needed</param>
        /// <returns>True if success</returns>
        public bool SelectCell(SchedulerCell cell, bool clearSelection)
        {
            if (this.SelectionBorder == null)
            {
                return false;
            }

            if (cell == null)
            {
                return false;
            }

            if (clearSelection)
            {
                this.UnSelectAllCells();
            }

            // A cell already in the list is not added a second time, and the result is false.
            if (this.selectedCells.Contains(cell))
            {
                return false;
            }

            cell.IsSelected = true;
            this.selectedCells.Add(cell);
            // Redraws the selection polygon around the new set of cells.
            this.DrawSelectionRegion();

            return true;
        }

        /// <summary>
        /// Unselects a cell.This method preserves previously selected cells.
        /// </summary>
        /// <param name="cell">A cell to unselect selection from</param>
        /// <returns>True if success</returns>
        public override bool UnSelectCell(SchedulerCell cell)
        {
            if (this.SelectionBorder == null)
            {
                return false;
            }

            if (cell == null)
            {
                return false;
            }

            if (!this.selectedCells.Contains(cell))
            {
                return false;
            }

            cell.IsSelected = false;
            this.selectedCells.Remove(cell);
            // Redraws the polygon around the cells that remain selected.
            this.DrawSelectionRegion();

            return true;
        }

        /// <summary>
        /// Unselects all cells from selection
        /// </summary>
        public void UnSelectAllCells()
        {
            if (this.SelectionBorder == null)
            {
                return;
            }
            // A new list is assigned rather than the old one being cleared, so arrays from
            // SelectedCells and any other reference to the old list are left unchanged.
            this.selectedCells = new List<SchedulerCell>();

            foreach (SchedulerCell item in this.cells)
            {
                item.IsSelected = false;
            }

            this.SelectionBorder.Points.Clear();
            // NaN width and height return the polygon to automatic sizing before it is collapsed.
            this.SelectionBorder.Width = double.NaN;
            this.SelectionBorder.Height = double.NaN;
            this.SelectionBorder.Visibility = Visibility.Collapsed;
        }

        public override void ClearAppointmentsSelection()
        {
            foreach (AppointmentItem item in this.appointments)
            {
                item.IsSelected = false;
                item.IsMouseOver = false;
            }

            // Also clears the parent area's items, because a selection can sit in either place.
            foreach (AppointmentItem item in this.ParentDayViewElement.VisualAppointments)
            {
                item.IsSelected = false;
                item.IsMouseOver = false;
            }
        }

        /// <summary>
        /// Draws selection region.
        /// </summary>
        public virtual void DrawSelectionRegion()
        {
            if (this.SelectionBorder == null)
            {
                return;
            }

            // With no selected cells the polygon keeps its current state; UnSelectAllCells is what
            // hides it.
            if (this.selectedCells.Count == 0)
            {
                return;
            }

            this.SelectionBorder.Visibility = Visibility.Visible;

            DayView view = (DayView)this.View;

            double minx = Double.MaxValue;
            double miny = Double.MaxValue;

            double maxx = Double.MinValue;
            double maxy = Double.MinValue;

            double maxheight = Double.MaxValue;
            double maxWidth = Double.MaxValue;

            this.SelectionBorder.Points.Clear();

            // The left and top edges are minimums over the selected cells, while the right and
            // bottom edges come from the last selected cell in list order. Example: cells at x 0
            // and 99, each 100 wide and selected in that order, give a rectangle from 0 to 199.
            foreach (SchedulerCell cell in this.selectedCells)
            {
                if (cell.IsSelected)
                {
                    minx = Math.Min(minx, cell.Bounds.X);
                    miny = Math.Min(miny, cell.Bounds.Y);

                    maxx = Math.Max(maxx, cell.Bounds.X);
                    maxy = Math.Max(maxy, cell.Bounds.Y);

                    maxheight = cell.Bounds.Bottom;
                    maxWidth = cell.Bounds.Right;
                }
            }

            int visibleDays = view.VisibleDays;
            
            double height = this.ActualHeight;
            
            double width = this.ParentDayViewElement.DaysHeader.GetDayWidth(this.SelectedCells[0].Column);

            Point topleft = new Point(minx, miny);
            Point topRight = new Point(maxWidth, miny);
            Point bottomRight = new Point(maxWidth, maxheight);
            Point bottomLeft = new Point(minx, maxheight);

            this.SelectionBorder.Points.Add(topleft);
            this.SelectionBorder.Points.Add(topRight);
            this.SelectionBorder.Points.Add(bottomRight);
            this.SelectionBorder.Points.Add(bottomLeft);

            // Height is set to the bottom edge, so the polygon's height covers its points measured
            // from the top of the strip.
            this.SelectionBorder.Height = maxheight;
        }
        
        /// <summary>
        /// Supports logic when the user releases the left mouse button.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A resize in progress takes the release; only the base handler sees it.
            if (this.ResizeInteraction.IsResizing)
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }

            // Ends drag selection.
            this.isSelecting = false;
            Point point = e.GetPosition(this.AppointmentsArea);

            SchedulerCell cell = this.HitTestCell(point);
            AppointmentItem appointment = this.HitTestAppointment(point);

            // A release over empty space raises cell mouse-up, with a null cell when no cell is
            // hit, and raises a click only over a cell; a release over an item goes to that item.
            if (appointment == null)
            {
                this.Scheduler.OnCellMouseUp(new SchedulerCellMouseEventArgs(cell, e));
                if (cell != null)
                {
                    this.Scheduler.OnCellMouseClick(new SchedulerCellMouseEventArgs(cell, e));
                }
            }
            else
            {
                appointment.RaiseMouseUp(appointment, e);
            }

            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Supports logic when the mouse leaves the control.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving or entering resets drag selection, so a drag does not carry on after the
            // pointer comes back.
            this.isSelecting = false;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Supports logic when the mouse enters the control.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Entering resets drag selection for the same reason as leaving.
            this.isSelecting = false;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Supports logic when the mouse moves above the control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.ResizeInteraction.IsResizing)
            {
                base.OnMouseMove(e);
                return;
            }

            if (this.MoveInteraction.IsMoving)
            {
                base.OnMouseMove(e);
                return;
            }

            // While dragging, each move selects the range again from the anchor cell to the cell
            // under the pointer.
            if (this.isSelecting)
            {
                Point point = e.GetPosition(this.AppointmentsArea);

                SchedulerCell cell = this.HitTestCell(point);

                if (cell != null)
                {
                    this.toCell = cell;
                    this.SelectCells(this.fromCell, this.toCell);
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Selects cells.
        /// </summary>
        /// <param name="fromCell">The first cell of the range.</param>
        /// <param name="toCell">The last cell of the range.</param>
        public void SelectCells(SchedulerCell fromCell, SchedulerCell toCell)
        {
            if (fromCell == null || toCell == null)
            {
                return;
            }

            // Orders the two ends by date, so dragging left works the same way as dragging right.
            SchedulerCell min = fromCell.Date < toCell.Date ? fromCell : toCell;
            SchedulerCell max = fromCell.Date < toCell.Date ? toCell : fromCell;

            this.UnSelectAllCells();

            int minIndex = this.cells.IndexOf(min);
            int maxIndex = this.cells.IndexOf(max);

            // Selects the run of cells between the two ends by list position, which is date order
            // as built in InitializeCells. Example: an anchor at column 3 and the pointer at
            // column 1 select columns 1, 2 and 3.
            for (int i = minIndex; i <= maxIndex; i++)
            {
                SchedulerCell cell = this.cells[i];

                if (!this.selectedCells.Contains(cell))
                {
                    cell.IsSelected = true;
                    this.selectedCells.Add(cell);
                }
            }

            this.DrawSelectionRegion();
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the element.
        /// </summary>
        public void Dispose()
        {
            // Removes the handlers added in the constructor and in OnApplyTemplate; delegates
            // compare by target and method, so new instances remove them.
            this.Loaded -= new RoutedEventHandler(DayViewAllDayArea_Loaded);
            this.SizeChanged -= new SizeChangedEventHandler(DayViewUIElement_SizeChanged);

            if (this.appointmentsArea != null)
            {
                this.appointmentsArea.Children.Clear();
            }

            if (this.View != null)
            {
                // Detaches from the view's PropertyChanged event without clearing View, so the
                // property still returns the view after disposal.
                this.View.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(View_PropertyChanged);
            }
        }

        #endregion
    }
}
