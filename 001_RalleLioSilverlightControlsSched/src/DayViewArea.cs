/*
 * Draws and drives a scheduler day view: a grid of timeslot cells per visible day, appointment
 * items placed side by side where they overlap, a selection polygon, work-time and special-date
 * overlays, and the scroll bars that move them. OnApplyTemplate fetches the named template parts,
 * and DoDefaultLayout positions and sizes them and ends in DrawCells, which rebuilds the cell list
 * and the date-to-cell dictionary that hit testing, selection and appointment placement all read.
 * UpdateAppointments turns each view appointment into one AppointmentItem per day it covers, and
 * UpdateVisualAppointments runs the AppointmentsLayout delegate over those items. Vertical
 * scrolling is held in scrollOffset and applied as a negative Canvas.Top to every scrolled layer.
 * Mouse, keyboard and drag-feedback handlers share selectedCells, fromCell, toCell and
 * isSelecting.
 */
using System;
using RalleLio.Utilities;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Text;
using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
	/// <summary>
	/// Represents a UI element that provides the client response interface for 
	/// displaying scheduler in a day view.
	/// </summary>
	public class DayViewArea : SchedulerViewElement, IDisposable
	{
		#region DPs

        /// <summary>
        /// Identifies the <see cref="RalleLioStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RalleLioStyleProperty = DependencyProperty.Register(
            "RalleLioStyle", typeof(DayViewStyle), typeof(DayViewArea), new PropertyMetadata(
            null, new PropertyChangedCallback(OnRalleLioStylePropertyChanged)));

        /// <summary>
        /// Applies the current style to the template parts.
        /// </summary>
        protected virtual void ApplyStyle()
        {
            // ApplyStyle returns quietly until a style and the template parts are all present. It
            // is called from the RalleLioStyle change callback, from OnApplyTemplate and from
            // UpdateResourceBackground, so whichever of these runs last with everything in place
            // applies the style.
            if (RalleLioStyle == null)
            {
                return;
            }

            if (workTimeBorder == null)
            {
                return;
            }

            if (selectionBorder == null)
            {
                return;
            }

            if (timeslotsPresenter == null)
            {
                return;
            }

            if (contentBorder == null)
            {
                return;
            }

            if (TimeslotsPresenter == null)
            {
                return;
            }

            // The selection polygon takes only the left component of the selected-cell
            // BorderThickness as its stroke width, because a Polygon has a single StrokeThickness
            // rather than four sides.
            contentBorder.Background = RalleLioStyle.CellStyle.StyleNormal.Background;
            SelectionBorder.Fill = RalleLioStyle.CellStyle.StyleSelected.Background;
            SelectionBorder.Stroke = RalleLioStyle.CellStyle.StyleSelected.BorderBrush;
            SelectionBorder.StrokeThickness = RalleLioStyle.CellStyle.StyleSelected.BorderThickness.Left;
            TimeslotsPresenter.ItemBorderBrush = RalleLioStyle.TimeslotsPresenterStyle.BorderBrush;
            Foreground = RalleLioStyle.Foreground;
            TimeslotsPresenter.Background = RalleLioStyle.TimeslotsPresenterStyle.Background;
            TimeslotsPresenter.BorderBrush = RalleLioStyle.TimeslotsPresenterStyle.BorderBrush;
            TimeslotsPresenter.BorderThickness = RalleLioStyle.TimeslotsPresenterStyle.BorderThickness;

            // The all-day area and the day header receive their own sub-styles through their
            // RalleLioStyle properties, so restyling this element also restyles those two
            // children.
            DayViewAllDayArea.RalleLioStyle = RalleLioStyle.DayViewAllDayAreaStyle;
            DaysHeader.RalleLioStyle = RalleLioStyle.DayViewHeaderAreaStyle;
            StyleBlock.ApplyStylePart(this.todayBorder, RalleLioStyle.TodayStyle);
            StyleBlock.ApplyStylePart(this.feedback, RalleLioStyle.FeedbackStyle);
            // This assignment must come after ApplyStylePart for the today border. It overrides
            // any background from TodayStyle, so only the border of the today marker shows over
            // the cells.
            this.todayBorder.Background = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Identifies the <see cref="VerticalScrollBarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarStyleProperty = DependencyProperty.Register(
            "VerticalScrollBarStyle", typeof(Style), typeof(DayViewArea), new PropertyMetadata(
            (PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the vertical ScrollBar style.
        /// </summary>
        public Style VerticalScrollBarStyle
        {
            get { return (Style)GetValue(VerticalScrollBarStyleProperty); }
            set { SetValue(VerticalScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DayHeaderElementHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DayHeaderElementHeightProperty = DependencyProperty.Register(
            "DayHeaderElementHeight", typeof(double), typeof(DayViewArea), new PropertyMetadata(25d));

        #endregion

        #region DPs

        /// <summary>
        /// Gets or sets the DayViewStyle for all UI elements of the <see cref="DayViewArea"/>.
        /// </summary>
        public DayViewStyle RalleLioStyle
        {
            get { return (DayViewStyle)GetValue(RalleLioStyleProperty); }
            set { SetValue(RalleLioStyleProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="AllDayElementHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllDayElementHeightProperty = DependencyProperty.Register(
            "AllDayElementHeight", typeof(double), typeof(DayViewArea), new PropertyMetadata(25d));

        /// <summary>
        /// Stop layout updates.
        /// </summary>
        public void SuspendLayout()
        {
            // While suspended, every current item is collapsed and UpdateVisualAppointments
            // returns at once. Items that UpdateAppointments creates during suspension are not
            // collapsed by this loop.
            this.isLayoutSuspended = true;
            foreach (AppointmentItem item in this.appointments)
            {
                item.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets whether the layout is currently suspended.
        /// </summary>
        /// <returns></returns>
        public bool IsLayoutUpdating()
        {
            // This returns the suspension flag, so it is true while layout is suspended.
            // UpdateVisualAppointments uses it to skip layout.
            return this.isLayoutSuspended;
        }

        /// <summary>
        /// Resume layout updates.
        /// </summary>
        public void ResumeLayout()
        {
            // The items are made visible before the layout pass, so that the single
            // UpdateVisualAppointments call can position everything that changed during
            // suspension.
            this.isLayoutSuspended = false;
            foreach (AppointmentItem item in this.appointments)
            {
                item.Visibility = Visibility.Visible;
            }
            this.UpdateVisualAppointments();
        }

        internal DayViewAllDayArea DayViewAllDayArea
        {
            get
            {
                return this.allDayElement;
            }
        }

        /// <summary>
        /// Gets the left bottom part of the control.
        /// </summary>
        private Border BottomLeftEdgePart
        {
            get
            {
                return bottomLeftEdgePart;
            }
        }

        /// <summary>
        /// Gets a delegate that performs the actual layout.
        /// By default the layout is performed by <see cref="DayViewArea.DefaultAppointmentsLayout( List<AppointmentItem> )"/>.
        /// </summary>
        public Action<List<AppointmentItem>> AppointmentsLayout
        {
            get
            {
                return this.appointmentsLayout;
            }
        }


        /// <summary>
        /// Handles a double click of the left mouse button.
        /// </summary>
        /// <param name="args"></param>
        protected virtual bool OnMouseLeftButtonDoubleClick(MouseButtonEventArgs args)
        {
            // In read-only mode nothing is opened or created. Subscribers of
            // MouseLeftButtonDoubleClick are still told, and returning false lets
            // OnMouseLeftButtonDown carry on with normal click handling.
            if (Scheduler.IsReadOnly)
            {
                if (MouseDoubleClickHandler != null)
                {
                    MouseDoubleClickHandler(this, args);
                }
                return false;
            }
            // The point is taken relative to cellsArea because cell and item Bounds are expressed
            // in that same space.
            Point point = args.GetPosition(cellsArea);
            SchedulerCell cell = HitTestCell(point);
            AppointmentItem appItem = HitTestAppointment(point);
            DayView view = this.View as DayView;
            IAppointment appointment = null;
            if (appItem != null)
            {
                appointment = appItem.Appointment;
            }
            else
            {
                // A double click on empty space builds a new appointment. It starts at the clicked
                // cell's date, or at View.From if no cell was hit, and lasts one timeslot. For
                // example, with TimeslotMinutes 30 the duration is 0:30; when the view is not a
                // DayView the duration is 60 minutes.
                appointment = this.Scheduler.CreateAppointment();
                if (cell != null)
                {
                    appointment.From = cell.Date;
                }
                else
                {
                    appointment.From = this.View.From;
                }

                int num = view != null ? view.TimeslotMinutes : 60;//one hour by default

                appointment.Duration = new TimeSpan(0, 0, num, 0);
                // A new appointment is tied to the view's selected resource, so it shows under the
                // resource the user is looking at.
                if (this.View.SelectedResource != null)
                {
                    appointment.ResourceId = this.View.SelectedResource.Id;
                }
            }

            // The dialog opens only when a cell was hit. A double click outside the grid goes to
            // the event subscribers, and a new appointment built above is then dropped. Returning
            // true makes the caller mark the mouse event handled.
            if (cell != null)
            {
                ClearCellsSelection();
                ResetSelection();
                Scheduler.ShowAppointmentDialog(appointment);
                return true;
            }
            else
            {
                if (MouseDoubleClickHandler != null)
                {
                    MouseDoubleClickHandler(this, args);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the DaysHeader UI element.
        /// </summary>
        internal DayViewHeader DaysHeader
        {
            get
            {
                return daysHeader;
            }
        }

        /// <summary>
        /// Gets HeaderVScrollBar.
        /// </summary>
        public ScrollBar HeaderVScrollBar
        {
            get
            {
                return headerVScrollBar;
            }
        }

        /// <summary>
        /// Gets VScrollBar.
        /// </summary>
        public ScrollBar VScrollBar
        {
            get
            {
                return vScrollBar;
            }
        }

        /// <summary>
        /// Gets HScrollBar.
        /// </summary>
        public ScrollBar HScrollBar
        {
            get
            {
                return hScrollBar;
            }
        }

        /// <summary>
        /// Gets AllDayElement.
        /// </summary>
        internal Border AllDayBorder
        {
            get
            {
                return allDayBorder;
            }
        }

        /// <summary>
        /// Gets the LayoutPresenter.
        /// </summary>
        internal Panel LayoutPresenter
        {
            get
            {
                return layoutPresenter;
            }
        }

        /// <summary>
        /// Gets Content.
        /// </summary>
        internal Canvas Content
        {
            get
            {
                return content;
            }
        }



        /// <summary>
        /// Gets the cells area.
        /// </summary>
        public Canvas CellsArea
        {
            get
            {
                return cellsArea;
            }
        }

        /// <summary>
        /// Gets the number of the columns in the table. This information will be the same as VisibleDays in <see cref="DayView"/>.
        /// </summary>
        public int ColumnsCount
        {
            get
            {
                // ColumnsCount returns -1 when the view is not a DayView. Callers such as
                // NavigateRight compare against ColumnsCount - 1.
                DayView view = this.View as DayView;
                if (view != null)
                {
                    return view.VisibleDays;
                }
                return -1;

            }
        }

        /// <summary>
        /// Gets the number of rows in the table. 
        /// </summary>
        public int RowsCount
        {
            get
            {
                DayView view = this.View as DayView;
                if (view != null)
                {
                    // The row count is the presenter's hour range times its GetMultipleFactor
                    // result. For example, StartHour 8, EndHour 18 and a factor of 2 give 20 rows.
                    // It is computed, not counted from the cells list.
                    int hourCount = TimeslotsPresenter.EndHour - TimeslotsPresenter.StartHour;
                    int count = hourCount * TimeslotsPresenter.GetMultipleFactor();
                    return count;
                }
                return -1;
            }
        }


        /// <summary>
        /// Gets AppointmentsArea.
        /// </summary>
        public Canvas AppointmentsArea
        {
            get
            {
                return appointmentsArea;
            }
        }

        /// <summary>
        /// Gets the WorkTimeBorder.
        /// </summary>
        internal Canvas WorkTimeBorder
        {
            get
            {
                return workTimeBorder;
            }
        }

        /// <summary>
        /// Gets the SelectionBorder.
        /// </summary>
        internal Polygon SelectionBorder
        {
            get
            {
                return selectionBorder;
            }
        }

        /// <summary>
        /// Gets the TimeslotsPresenter.
        /// </summary>
        internal TimeslotsPresenter TimeslotsPresenter
        {
            get
            {
                return timeslotsPresenter;
            }
        }

        /// <summary>
        /// Gets or sets the DayHeaderElementHeight.
        /// </summary>
        public double DayHeaderElementHeight
        {
            get
            {
                return (double)GetValue(DayHeaderElementHeightProperty);
            }
            set
            {
                SetValue(DayHeaderElementHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the AllDayElementHeight.
        /// </summary>
        public double AllDayElementHeight
        {
            get
            {
                return (double)GetValue(AllDayElementHeightProperty);
            }
            set
            {
                SetValue(AllDayElementHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="AllDayElementMaxHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllDayElementMaxHeightProperty = DependencyProperty.Register(
            "AllDayElementMaxHeight", typeof(double), typeof(DayViewArea), new PropertyMetadata(100d));

        /// <summary>
        /// Gets or sets the AllDayElementMaxHeight.
        /// </summary>
        public double AllDayElementMaxHeight
        {
            get
            {
                return (double)GetValue(AllDayElementMaxHeightProperty);
            }
            set
            {
                SetValue(AllDayElementMaxHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollBarWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarWidthProperty = DependencyProperty.Register(
            "ScrollBarWidth", typeof(double), typeof(DayViewArea), new PropertyMetadata(18d));

        /// <summary>
        /// Gets or sets the ScrollBarWidth.
        /// </summary>
        public double ScrollBarWidth
        {
            get
            {
                return (double)GetValue(ScrollBarWidthProperty);
            }
            set
            {
                SetValue(ScrollBarWidthProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollBarHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarHeightProperty = DependencyProperty.Register(
            "ScrollBarHeight", typeof(double), typeof(DayViewArea), new PropertyMetadata(18d));

        /// <summary>
        /// Gets or sets the ScrollBarHeight.
        /// </summary>
        public double ScrollBarHeight
        {
            get
            {
                return (double)GetValue(ScrollBarHeightProperty);
            }
            set
            {
                SetValue(ScrollBarHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="TimeslotType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeslotTypeProperty = DependencyProperty.Register(
            "TimeslotType", typeof(TimeslotTypes), typeof(DayViewArea), new PropertyMetadata(TimeslotTypes.HalfHour));

        /// <summary>
        /// Gets or sets the TimeslotType.
        /// </summary>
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
        /// Identifies the <see cref="TimeslotHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeslotHeightProperty = DependencyProperty.Register(
            "TimeslotHeight", typeof(double), typeof(DayViewArea), new PropertyMetadata(25d));

        /// <summary>
        /// Gets or sets the TimeslotHeight.
        /// </summary>
        public double TimeslotHeight
        {
            get
            {
                return (double)GetValue(TimeslotHeightProperty);
            }
            set
            {
                SetValue(TimeslotHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="TimeslotsPresenterWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeslotsPresenterWidthProperty = DependencyProperty.Register(
            "TimeslotsPresenterWidth", typeof(double), typeof(DayViewArea), new PropertyMetadata(53d));

        /// <summary>
        /// Gets or sets the TimeslotsPresenterWidth.
        /// </summary>
        public double TimeslotsPresenterWidth
        {
            get
            {
                return (double)GetValue(TimeslotsPresenterWidthProperty);
            }
            set
            {
                SetValue(TimeslotsPresenterWidthProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Initializes an instance of a <see cref="DayViewArea"/> control. 
        /// </summary>
		public DayViewArea() : this(null, null)
        { }

        /// <summary>
        /// Assigning null goes through the View setter. That detaches View_PropertyChanged from the
        /// old view and pushes the null view down to the child elements.
        /// </summary>
        internal void UnWireView()
        {
            this.View = null;
        }

        #region Internal Members

        /// <summary>
        /// Any size change repositions and redraws the parts, including the cells, and then lays
        /// the appointments out again against the new cell bounds.
        /// </summary>
        private void DayViewUIElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DoDefaultLayout();
            UpdateVisualAppointments();
        }

        #endregion

        #region Constants

        /// <summary>
        /// These strings must match x:Name values in the control template. OnApplyTemplate looks up
        /// each one, and a missing part leaves its field null.
        /// </summary>
        private const string TimeslotsPresenterName = "TimeslotsPresenter";
        private const string ContentName = "Content";
        private const string ContentBorderName = "ContentBorder";
        private const string WorkTimeBorderName = "WorkTimeBorder";
        private const string SelectionBorderName = "SelectionBorder";
        private const string ResourceBorderName = "ResourceBorder";
        private const string CellsAreaName = "CellsArea";
        private const string CellsTemplatesAreaName = "CellsTemplatesArea";
        private const string AppointmentsAreaName = "AppointmentsArea";
        private const string AllDayElementName = "AllDayElement";
        private const string LayoutPresenterName = "LayoutPresenter";
        private const string HeaderScrollBarName = "AllDayVScrollBar";
        private const string ScrollBarName = "VScrollBar";
        private const string HScrollBarName = "HScrollBar";
        private const string AllDayBorderName = "AllDayBorder";
        private const string DaysHeaderName = "DaysHeader";
        private const string HeadersName = "Headers";
        private const string BottomLeftEdgeName = "BottomLeftEdgePart";
        private const string FeedbackName = "Feedback";
        private const string TodayBorderName = "TodayBorder";
        private const string SpecialDatesName = "SpecialDatesArea";
        private const string AppointmentFeedbackName = "AppointmentFeedback";
        #endregion

        private TimeslotsPresenter timeslotsPresenter;
        /// <summary>
        /// scrollOffset is the vertical scroll position in pixels, copied from vScrollBar. Scrolled
        /// layers are placed at Canvas.Top = -scrollOffset.
        /// </summary>
        private double scrollOffset = 0d;
        /// <summary>
        /// lastClick is the time of the last left-button press that fell through to normal
        /// handling. OnMouseLeftButtonDown treats a press within 300 ms of it as a double click.
        /// </summary>
        private DateTime lastClick;
        private Canvas appointmentFeedback = null;
        private Border todayBorder = null;
        private Border contentBorder = null;
        private Canvas specialDatesArea = null;
        private Canvas cellsTemplatesArea = null;
        private Canvas content = null;
        private Grid headers = null;
        private Canvas workTimeBorder;
        private Polygon selectionBorder = null;
        private Border bottomLeftEdgePart = null;
        private Border allDayBorder = null;
        private Border resourceBorder = null;
        private Border feedback = null;
        private Canvas cellsArea = null;
        private Canvas appointmentsArea = null;
        private Panel layoutPresenter = null;
        private ScrollBar headerVScrollBar = null;
        private ScrollBar vScrollBar = null;
        private ScrollBar hScrollBar = null;
        private DayViewHeader daysHeader = null;
        /// <summary>
        /// fromCell and toCell are the anchor and the moving end of a mouse drag selection.
        /// OnMouseLeftButtonDown and OnMouseMove set them, ResetSelection clears them, and
        /// DrawSelectionRegion reads them when a selection spans several days.
        /// </summary>
        private SchedulerCell fromCell = null;
        private SchedulerCell toCell = null;
        /// <summary>
        /// appointmentsLayout is the delegate that UpdateVisualAppointments, SetColumnWidth and the
        /// horizontal scroll handler run over the items. The constructor sets it to
        /// DefaultAppointmentsLayout.
        /// </summary>
        private Action<List<AppointmentItem>> appointmentsLayout;
        private DayViewAllDayArea allDayElement = null;
        /// <summary>
        /// hScrollOffset is the horizontal scroll position. UpdateHScrollOffset refreshes it from
        /// hScrollBar and subtracts it from the left positions of the grid layers and headers.
        /// </summary>
        private double hScrollOffset;
        /// <summary>
        /// This is the backing delegate for MouseLeftButtonDoubleClick.
        /// OnMouseLeftButtonDoubleClick invokes it directly.
        /// </summary>
        private MouseButtonEventHandler MouseDoubleClickHandler;
        private bool isKeyDown = false;

        /// <summary>
        /// Occurrs when a mouse-button presses twice on an empty space in the appointments area.
        /// </summary>
        [Category("Action")]
        public event MouseButtonEventHandler MouseLeftButtonDoubleClick
        {
            // Both accessors use a compare-and-swap loop. The combined delegate is stored only if
            // the field still holds the value that was read; otherwise the loop retries with the
            // value another thread stored in the meantime, so concurrent subscriptions and
            // removals are not lost.
            add
            {
                MouseButtonEventHandler currentHandler;
                MouseButtonEventHandler oldHandler = MouseDoubleClickHandler;
                do
                {
                    currentHandler = oldHandler;
                    MouseButtonEventHandler newHandler = (MouseButtonEventHandler)Delegate.Combine(currentHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref MouseDoubleClickHandler, newHandler, currentHandler);
                } while (oldHandler != currentHandler);
            }
            remove
            {
                MouseButtonEventHandler currentHandler;
                MouseButtonEventHandler oldHandler = MouseDoubleClickHandler;
                do
                {
                    currentHandler = oldHandler;
                    MouseButtonEventHandler newHandler = (MouseButtonEventHandler)Delegate.Remove(currentHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref MouseDoubleClickHandler, newHandler, currentHandler);
                } while (oldHandler != currentHandler);
            }
        }

        /// <summary>
        /// Occurs when the RalleLioStyle property has been changed.
        /// </summary>
        /// <param name="d">The DependencyObject, the property value of which has been changed.</param>
        /// <param name="e">Arguments that are send along with the event.</param>
        private static void OnRalleLioStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This static callback forwards style changes to the instance. The instance then
            // reapplies the style only if the template parts already exist.
            DayViewArea schedulerView = d as DayViewArea;
            if (schedulerView != null)
            {
                schedulerView.ApplyStyle();
            }
        }

        /// <summary>
        /// cellsDictionary maps each cell's start date to the cell, for GetCell(DateTime).
        /// InitializeCells rebuilds it together with the cells list, and two cells with the same
        /// date would make Dictionary.Add throw.
        /// </summary>
        private Dictionary<DateTime, SchedulerCell> cellsDictionary = new Dictionary<DateTime, SchedulerCell>();
        /// <summary>
        /// dragTimer scrolls the grid while appointment feedback is dragged near the top or bottom
        /// edge. ShowFeedback starts it, and it stops and unsubscribes itself once no move is in
        /// progress.
        /// </summary>
        private DispatcherTimer dragTimer = new DispatcherTimer();
        private bool isMouseWheelNavigationEnabled = true;
        /// <summary>
        /// When there are more appointment items than this limit, items outside the visible band
        /// are collapsed after scrolling, and the whole appointments layer is hidden while the
        /// thumb is dragged.
        /// </summary>
        private int autoEnableFastRenderingAppointmentsLimit = 30;
        /// <summary>
		/// Initialize an instance of the <see cref="DayViewArea"/> control. 
		/// </summary>
		/// <param name="scheduler">The <see cref="Scheduler"/> instance that owns this element.</param>
		/// <param name="view">THe <see cref="View"/> instance that owns this element.</param>
		public DayViewArea(Scheduler scheduler, View view)
			: base(scheduler, view)
		{
			// DefaultStyleKey selects the default template for this type. The base cells list is
			// created here because InitializeCells and the hit tests use it before any template
			// exists.
			this.DefaultStyleKey = typeof(DayViewArea);
			cells = new List<SchedulerCell>();
            // The layout delegate is set in the constructor, so AppointmentsLayout is never null
            // unless a subclass or other code replaces it.
            appointmentsLayout = DefaultAppointmentsLayout;
		}

        /// <summary>
        /// Gets Scheduler.
        /// </summary>
        public override Scheduler Scheduler
        {
            get
            {
                return base.Scheduler;
            }
            internal set
            {
                // Scheduler and view are pushed to the child elements only when the scheduler
                // actually changes.
                if (value != base.Scheduler)
                {
                    base.Scheduler = value;
                    ApplyViewToChidren();
                }
            }
        }

        /// <summary>
        /// Gets View.
        /// </summary>
        public override View View
        {
            get
            {
                return base.View;
            }
            set
            {
                // The order matters here. The old view's PropertyChanged handler is removed first,
                // so it stops driving this element. TimeslotType is then copied from a DayView, so
                // GetTimeslotDuration matches the view. The children are updated next, and only
                // then is the new view subscribed.
                if (value != View)
                {
                    if (View != null)
                    {
                        View.PropertyChanged -= View_PropertyChanged;
                    }
                    base.View = value;
                    DayView dayView = value as DayView;
                    if (dayView != null)
                    {
                        TimeslotType = dayView.TimeslotType;
                    }
                    ApplyViewToChidren();
                    if (View != null)
                    {
                        View.PropertyChanged += View_PropertyChanged;
                    }
                }
            }
        }

        private void UpdateResourceBackground()
		{
			// The resource tint is shown only when a view, a selected resource and the
			// ResourceBorder part all exist. It is drawn at 0.3 opacity with the resource's style;
			// otherwise it is hidden with opacity 0 rather than collapsed.
			bool visibility = true;
			if (View == null || View.SelectedResource == null || resourceBorder == null)
			{
				visibility = false;
			}

			if (resourceBorder != null)
			{
				if (visibility)
				{
					resourceBorder.Opacity = 0.3;
					StyleBlock.ApplyStylePart(resourceBorder, View.SelectedResource.Style);
				}
				else
				{
					resourceBorder.Opacity = 0;
				}
			}
            ApplyStyle();
        }

        private void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // View notifications are dispatched by PropertyName string. "CollectionChanged"
            // rebuilds the cells and recreates every item, while "ItemChanged" only lays out the
            // existing items again.
            if (e.PropertyName == "ResourceSelectionChanged")
            {
                UpdateResourceBackground();
            }
            if (e.PropertyName == "CollectionChanged")
            {
                DayView dayView = this.View as DayView;
                if (this.TimeslotsPresenter != null)
                {
                    // Cells are rebuilt before the items are recreated, because
                    // SetAppointmentDefaultBounds finds each item's cell through GetCell. Fast
                    // rendering then hides items outside the visible band.
                    int timeslotsCount = this.TimeslotsPresenter.GetTimeslotsCount();
                    int colCount = dayView.VisibleDays;
                    InitializeCells(timeslotsCount, colCount);
                    UpdateAppointments(true);                 
                    ApplyFastRenderingToAppointments();
                }              
            }

            if (e.PropertyName == "ItemChanged")
            {
                UpdateAppointments(false);
            }
        }

        public override void RefreshAppointmentsPresenter()
        {
            // The canvas children are rebuilt in list order from the tracked items, so the
            // appointments layer matches the appointments list again.
            base.RefreshAppointmentsPresenter();
            this.AppointmentsArea.Children.Clear();
            foreach(AppointmentItem appointment in appointments)
            {
                this.AppointmentsArea.Children.Add(appointment);
            }
        }

        /// <summary>
        /// Updates the appointments.
        /// </summary>
        /// <param name="shouldRecreate">Specifies whether all appointments should be recreated.</param>
        public override void UpdateAppointments(bool shouldRecreate)
		{
			// No items are built at design time, or when there is no view or AppointmentsArea
			// part.
			if (DesignerProperties.IsInDesignTool)
			{
				return;
			}
			if (View == null)
			{
				return;
			}

            SchedulerAppointmentCollection appointments = View.Appointments;
            DayView dayView = this.View as DayView;
            if (this.AppointmentsArea == null)
			{
			  return;
			}
			// The recreate path clears both the canvas children and the tracking list, so the two
			// stay in step as items are added back in pairs.
			if (shouldRecreate)
			{
				this.AppointmentsArea.Children.Clear();
				this.appointments.Clear();
				// During fast navigation no items are built. Instead the feedback border shows a
				// bold date range above a count-plus-message line. The scheduler's
				// OnFastNavigationFeedbackContentNeeded handlers may replace that grid before
				// args.Content is assigned.
				if (IsFastNavigating)
				{
					this.feedback.Opacity = 1;
					Grid gr = new Grid();
					gr.RowDefinitions.Add(new RowDefinition());
					RowDefinition strainRow = new RowDefinition();
					strainRow.Height = new GridLength(1d, GridUnitType.Auto);
					gr.RowDefinitions.Add(strainRow);
					
					TextBlock tb = new TextBlock();
					tb.Text = View.Appointments.Count.ToString() + " "
						+ Scheduler.Localization.GetString(SchedulerLocalizationNames.FastNavigationMessageName);
					tb.HorizontalAlignment = HorizontalAlignment.Center;
					tb.SetValue(Grid.RowProperty, 1);
					tb.VerticalAlignment = VerticalAlignment.Bottom;
					// One-day views use the short format string. The end of the shown range is
					// View.To minus one day, so View.To is treated as the day after the last
					// visible day.
					string frm = "";
					if (dayView.VisibleDays == 1)
					{
						frm = Scheduler.NavigationElement.DayViewShortFormatString;
                    }
					else
					{
						frm = Scheduler.NavigationElement.DayViewFormatString;
                    }
					string fm = string.Format(Scheduler.Culture, frm, View.From, View.To.AddDays(-1));
					TextBlock datesLabel = new TextBlock();
					datesLabel.Text = fm;
					datesLabel.HorizontalAlignment = HorizontalAlignment.Center;
					datesLabel.FontSize = 16;
					datesLabel.FontWeight = FontWeights.Bold;					
					gr.Children.Add(datesLabel);
					gr.Children.Add(tb);
					NavigationFeedbackEventArgs args = new NavigationFeedbackEventArgs(gr);
                    Scheduler.OnFastNavigationFeedbackContentNeeded(args);
					feedback.Child = args.Content;
				}
				else
				{
					this.feedback.Opacity = 0;
					feedback.Child = null;
					if (appointments.Count > 0)
					{
						foreach (IAppointment appointment in appointments)
						{
							// Each appointment is clamped to View.From and View.To before its days
							// are counted, so only the visible part is split into items.
							DateTime appointmentFrom = appointment.From;
							DateTime appointmentTo = appointment.To;
							if (appointmentFrom < View.From)
							{
								appointmentFrom = View.From;
							}
							if (appointmentTo > View.To)
							{
								appointmentTo = View.To;
							}
							int daysCount = SchedulerUtilities.GetDaysCount(appointmentFrom, appointmentTo);
							// Appointments of 24 hours or more belong to the all-day area and are
							// skipped here. When the view hides the all-day area, they are split
							// into per-day items in this grid instead.
							if (!(appointment.Duration.TotalHours >= 24) || !dayView.VisibleAllDayArea)
							{
								// One item is made per covered day. The first piece starts at the
								// real start and later pieces start at midnight of their day;
								// every piece ends at end of day except the last, which ends at
								// the real end, all clamped to the view. For example, Monday 22:00
								// to Tuesday 02:00, if GetDaysCount reports two days, gives Monday
								// 22:00 to end of day and Tuesday 00:00 to 02:00.
								for (int i = 0; i < daysCount; i++)
								{
									AppointmentItem cloned = Scheduler.PrepareVisualAppointment(appointment, View);
									AppointmentsArea.Children.Add(cloned);
									this.appointments.Add(cloned);

									if (i == 0)
									{
										cloned.From = appointment.From;
										if (cloned.From < View.From)
										{
											cloned.From = View.From;
										}
									}

									if (i > 0)
									{
										cloned.From = appointmentFrom.Date.AddDays(i);
										if (cloned.From < View.From)
										{
											cloned.From = View.From;
										}
									}

									if (i == daysCount - 1)
									{
										cloned.To = appointment.To;
										if (cloned.To > View.To)
										{
											cloned.To = View.To;
										}
									}
									else
									{
										DateTime endOfDay = SchedulerUtilities.GetEndOfDay(appointmentFrom.Date.AddDays(i));

										cloned.To = endOfDay;
									}

                                    // The item shows the appointment as its Content, unless an
                                    // AppointmentItemAdded handler marks the event handled and so
                                    // provides the content itself.
                                    if (Scheduler.CanFireAppointmentItemAdded())
                                    {
                                        AppointmentItemAddedEventArgs eventArgs = new AppointmentItemAddedEventArgs(cloned);
                                        Scheduler.OnAppointmentItemAdded(eventArgs);
                                        if (!eventArgs.Handled)
                                        {
                                            cloned.Content = appointment;
                                        }
                                    }
                                    else
                                    {
                                        cloned.Content = appointment;
                                    }
								   
									// Splitting stops as soon as a piece reaches the last second
									// of the view, so no piece is made past View.To.
									if (cloned.To >= View.To.AddSeconds(-1))
									{
										break;
									}

								}
							}
						}
						AppointmentsArea.Opacity = 1;
                    
						// Layout runs only after all pieces exist, because the column pass
						// compares items against each other.
						UpdateVisualAppointments();
					}
				}
			}
			else
			{
				// When not recreating during fast navigation, items are shrunk to zero size
				// instead of being removed. They stay in the canvas and in the list.
				if (IsFastNavigating)
				{
					foreach (AppointmentItem cloned in AppointmentsArea.Children)
					{
						cloned.Width = 0;
						cloned.Height = 0;
					}
				}
				else
				{
					AppointmentsArea.Opacity = 1;
                    
                    UpdateVisualAppointments();
				}
			}
		}

        public override void UpdateVisualAppointments()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            if (this.IsLayoutUpdating())
            {
                return;
            }
            base.UpdateVisualAppointments();
            DayView dayView = this.View as DayView;
            // While the default layout is resizing an item, only the day holding that item is laid
            // out again. The day is found by matching the day of month of the item's start against
            // each visible day, and if no day matches nothing is laid out. With no resized item,
            // the whole layout runs.
            if (this.ResizeInteraction.IsResizing && this.AppointmentsLayout == DefaultAppointmentsLayout)
            {
                AppointmentItem resizedItem = this.ResizeInteraction.ResizedItem;
                if (resizedItem == null)
                {
                    this.AppointmentsLayout(this.appointments);
                    return;
                }
                for (int i = 0; i < dayView.VisibleDays; i++)
                {
                    DateTime d = resizedItem.From;
                    if (d.Day == dayView.From.AddDays(i).Day)
                    {
                        this.PerformLayoutInDay(this.appointments, i);
                        return;
                    }
                }
            }
            else
            {
                this.AppointmentsLayout(this.appointments);
            }
        }

        /// <summary>
        /// This is the default appointment layout. 
        /// It will first set the size and position and then will ensure that appointment's the appointments are not colliding.
        /// </summary>
        /// <param name="appointments">The collection of the appointments. </param>
        public virtual void DefaultAppointmentsLayout(List<AppointmentItem> appointments)
        {
            DayView dayView = this.View as DayView;
            if (this.View == null)
            {
                return;
            }
            // Every item first gets its default bounds: height from the timeslots, and top, left
            // and width from its start cell. Each day's pass then narrows the overlapping items
            // and shifts them right.
            foreach (AppointmentItem item in appointments)
            {
                SetAppointmentDefaultBounds(item);
            }
            for (int i = 0; i < dayView.VisibleDays; i++)
            {
                LayoutAppointmentsInDay(appointments, dayView, i);
            }
        }

        /// <summary>
        /// Performs the layout for the appointments in the specified day.
        /// </summary>
        /// <param name="appointments"></param>
        /// <param name="day"></param>
        public virtual void PerformLayoutInDay( List<AppointmentItem> appointments, int day )
        {
            DayView dayView = this.View as DayView;
          
            // Only items that start between midnight of the given day and that day's end are laid
            // out again, and their column data is reset first. Items starting on other days keep
            // their positions.
            List<AppointmentItem> appointmentsClone = new List<AppointmentItem>();
            DateTime d = dayView.From;
            DateTime fromDate = d.Date.AddDays(day);
            DateTime toDate = SchedulerUtilities.GetEndOfDay(fromDate);
            DateTimePeriod visibleDateRange = new DateTimePeriod(fromDate, toDate);
            foreach (AppointmentItem item in appointments)
            {
                item.column = -1;
                item.columnSpan = 1;
                if (visibleDateRange.Contains(item.From))
                {
                    appointmentsClone.Add(item);
                }
            }

            foreach (AppointmentItem item in appointmentsClone)
            {
                SetAppointmentDefaultBounds(item);
            }

            LayoutAppointmentsInDay(appointmentsClone, dayView, day);
        }

        /// <summary>
        /// For one day, the column pass works in four stages. It picks the items that start that
        /// day and sorts them. It counts the most items that overlap any one timeslot and uses that
        /// as the column count. It gives each item the first column no item in its collision set
        /// holds, then works out how far right each item can span. Finally it turns columns into
        /// pixel widths and lefts.
        /// </summary>
        private void LayoutAppointmentsInDay(List<AppointmentItem> appointmentsClone, DayView view, int i)
        {
            List<AppointmentItem> proceed = new List<AppointmentItem>();
            DateTime d = view.From;
            DateTime fromDate = d.Date.AddDays(i);
            DateTime toDate = SchedulerUtilities.GetEndOfDay(fromDate);
            DateTimePeriod visibleDateRange = new DateTimePeriod(fromDate, toDate);
            foreach (AppointmentItem item in appointmentsClone)
            {
                item.column = -1;
                item.columnSpan = 1;
                if (visibleDateRange.Contains(item.From))
                {
                    proceed.Add(item);
                }
            }
            // The items are sorted with FastDateTimeComparer before columns are handed out, so the
            // column an item gets depends on this order.
            proceed.Sort(new FastDateTimeComparer());
            int maxColumns = 1;
            double dayWitdth = DaysHeader.GetDayWidth(i);
            maxColumns = this.GetMaxColumnsInADay(proceed);
            // For example, a day 120 pixels wide with three items overlapping in one timeslot
            // gives maxColumns 3 and 40-pixel columns. A negative width stops the pass before any
            // item is moved.
            double columnWidth = dayWitdth / maxColumns;
            if (columnWidth < 0)
            {
                return;
            }

            #region Arrange the columns so that there are not collisions
            for (int j = 0; j < proceed.Count; j++)
            {
                AppointmentItem apointment = proceed[j];
                apointment.column = -1;
                // Each item's collision set is sorted the same way. Columns are reset from this
                // item's position onward, so the item and the ones after it are placed again
                // around earlier assignments.
                List<AppointmentItem> coliding = this.GetCollisionAppointments(apointment, proceed);
                coliding.Sort(new FastDateTimeComparer());
                int index = coliding.IndexOf(apointment);
                if (index >= 0)
                {
                    for (int it = index; it < coliding.Count; it++)
                    {
                        coliding[it].column = -1;
                    }
                }

                // Columns are tried from left to right, and an unassigned item in the set takes
                // the first column nobody in the set holds. Its columnsCount is capped by the
                // set's own maximum overlap, so two overlapping items use halves even if three
                // items overlap elsewhere that day.
                for (int column = 0; column < maxColumns; column++)
                {
                    int currentColumn = column; //first column has index 0, second has 1, etc...
                    foreach (AppointmentItem item in coliding)
                    {
                        if (item.column == -1 && !isBusyColumn(currentColumn, coliding))
                        {
                            item.column = currentColumn;
                            int columnsCount = maxColumns;
                            int maxColumnsForColliding = GetMaxColumnsInADay(coliding);
                            if (columnsCount > maxColumnsForColliding)
                            {
                                columnsCount = maxColumnsForColliding;
                            }
                            item.columnsCount = columnsCount;
                        }
                    }
                }
            }
            #endregion

            #region Calculate column span

            for (int index = 0; index < proceed.Count; index++)
            {
                AppointmentItem item = proceed[index];
                List<AppointmentItem> colliding = this.GetCollisionAppointments(item, proceed);
                colliding.Sort(new FastDateTimeComparer());

                //this fix the problem that colliding are containig different columns count - that is not possible
                int maxCount = 1;
                // All items in one collision set are raised to the largest columnsCount among
                // them, so overlapping items share a single column grid and equal widths.
                foreach (AppointmentItem itm in colliding)
                {
                    maxCount = Math.Max(maxCount, itm.columnsCount);
                }
                foreach (AppointmentItem itm in colliding)
                {
                    itm.columnsCount = maxCount;
                }

                // An item whose collision set holds only one entry spans all of its columns and
                // gets the full day width.
                if (colliding.Count == 1)
                {
                    item.columnSpan = maxCount;
                }
                else
                {
                    // Otherwise the span counts columns from the item's own column rightward until
                    // a column held by another item in the set. For example, with three columns
                    // and a neighbour in column 2, an item in column 0 counts columns 0 and 1 and
                    // gets span 2.
                    int columnSpan = 0;
                    bool busyColumn = true;
                    for (int index2 = item.column; index2 < maxCount; index2++)
                    {
                        foreach (AppointmentItem other in colliding)
                        {
                            if ((!object.ReferenceEquals(other, item)) && other.column == index2)
                            {
                                busyColumn = false;
                            }
                        }
                        if (busyColumn == false)
                        {
                            break;
                        }
                        columnSpan++;
                    }
                    item.columnSpan = columnSpan;
                }
            }
            #endregion
            double offsetLeft = 0;
            // A day's left offset is the sum of the widths of the days before it, so days of
            // different widths line up with the header.
            for (int col = 0; col < i; col++)
            {
                offsetLeft += DaysHeader.GetDayWidth(col);
            }
            for (int apIndex = 0; apIndex < proceed.Count; apIndex++)
            {
                // The slot width is the day width divided by the item's columnsCount. The item
                // width is that times columnSpan, and its left is the day offset plus the slot
                // width times its column, minus the day index. For example, in day 1 at offset
                // 120, with 40-pixel slots and column 1, left is 120 + 40 - 1 = 159.
                double width = dayWitdth / proceed[apIndex].columnsCount;
                AppointmentItem app = proceed[apIndex];
                app.Width =  width * app.columnSpan;
                double left = -i + offsetLeft + width * app.column;

                // Bounds are updated along with Canvas.Left because HitTestAppointment and the
                // fast-rendering check read Bounds, not the attached properties.
                app.Bounds = new Rect(left, app.Bounds.Y, app.Width, app.Height);
                app.SetValue(Canvas.LeftProperty, left);
            }
        }

        protected internal override void SetAppointmentDefaultBounds(AppointmentItem item)
        {
            // The height adds one row height for each timeslot step from the start until the end
            // is reached, so a part-used last slot counts in full. For example, with 30-minute
            // rows of 25 pixels, 09:00 to 10:15 loops at 09:00, 09:30 and 10:00, giving 75 pixels.
            int timeslotDuration = view.TimeslotMinutes;
            double height = 0;
            DateTime dateFrom = item.From;
            DateTime dateTo = item.To;
            while (dateFrom < dateTo)
            {
                height += this.TimeslotsPresenter.GetRowHeight(dateFrom);
                dateFrom = dateFrom.AddMinutes(timeslotDuration);
            }
            item.Height = height;

            // GetCell matches only exact cell start times. An item that starts between slot
            // boundaries therefore also keeps its earlier position and width; only its height
            // changes.
            SchedulerCell cell = GetCell(item.From);
            //the cell can not be fond for appointments which starts in another day visible in the current DayView
            if (cell != null)
            {
                item.SetValue(Canvas.TopProperty, cell.Y);
                item.SetValue(Canvas.LeftProperty, cell.X);
                item.Width = cell.Bounds.Width;
                item.Bounds = new Rect(cell.X, cell.Y, cell.Bounds.Width, height);
            }
        }

        /// <summary>
        /// A column counts as busy if any item in the list has been given that column. Unassigned
        /// items hold -1 and never match.
        /// </summary>
        private bool isBusyColumn(int column, List<AppointmentItem> appointments)
        {
            foreach (AppointmentItem app in appointments)
            {
                if (app.column == column)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A window the size of one timeslot slides from the first item's start to the end of that
        /// day, counting the items that intersect each window. The largest count, at least 1,
        /// becomes the column count; an empty list gives 1.
        /// </summary>
        private int GetMaxColumnsInADay(List<AppointmentItem> appointments)
        {
            if (appointments.Count == 0)
            {
                return 1;
            }
            int maxColumns = 1;
            DateTime fromDate = appointments[0].From;
            DateTime toDate = (fromDate).AddMinutes(View.TimeslotMinutes);
            DateTime dayEnd = SchedulerUtilities.GetEndOfDay(fromDate);
            while (fromDate < dayEnd)
            {
                DateTimePeriod currentTimeslot = new DateTimePeriod(fromDate, toDate);
                int appCounter = 0;
                foreach (AppointmentItem app in appointments)
                {
                    DateTimePeriod toCheck = new DateTimePeriod(app.From, app.To);
                    if (toCheck.IsIntersecting(currentTimeslot))
                    {
                        appCounter++;
                    }
                }
                maxColumns = Math.Max(appCounter, maxColumns);
                fromDate = fromDate.AddMinutes(View.TimeslotMinutes);
                toDate = (fromDate).AddMinutes(View.TimeslotMinutes);
            }
            return maxColumns;
        }

        /// <summary>
        /// This returns, in list order, every item whose From–To period IsIntersecting reports as
        /// overlapping the given appointment's period.
        /// </summary>
        private List<AppointmentItem> GetCollisionAppointments(AppointmentItem appointment, List<AppointmentItem> appointments)
        {
            List<AppointmentItem> items = new List<AppointmentItem>();
            DateTimePeriod p1 = new DateTimePeriod(appointment.From, appointment.To);
            foreach (AppointmentItem item in appointments)
            {
                DateTimePeriod p2 = new DateTimePeriod(item.From, item.To);
                if (p1.IsIntersecting(p2))
                {
                    items.Add(item);
                }
            }
            return items;
        }


        /// <summary>
        /// Occurs when the control template is changed. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each part is fetched with an as cast, so a missing or differently typed part becomes
            // null. ValidateChildren then makes the layout methods return early. The base
            // visualAppointmentsContainer is pointed at the appointments canvas.
            base.OnApplyTemplate();
            this.contentBorder = this.GetTemplateChild(ContentBorderName) as Border;
            this.timeslotsPresenter = this.GetTemplateChild(TimeslotsPresenterName) as TimeslotsPresenter;
            this.content = this.GetTemplateChild(ContentName) as Canvas;
            this.workTimeBorder = this.GetTemplateChild(WorkTimeBorderName) as Canvas;
            this.selectionBorder = this.GetTemplateChild(SelectionBorderName) as Polygon;
            this.allDayBorder = this.GetTemplateChild(AllDayBorderName) as Border;
            this.cellsArea = this.GetTemplateChild(CellsAreaName) as Canvas;
            this.cellsTemplatesArea = this.GetTemplateChild(CellsTemplatesAreaName) as Canvas;
            this.appointmentsArea = this.GetTemplateChild(AppointmentsAreaName) as Canvas;
            this.layoutPresenter = this.GetTemplateChild(LayoutPresenterName) as Panel;
            this.vScrollBar = this.GetTemplateChild(ScrollBarName) as ScrollBar;
            this.headerVScrollBar = this.GetTemplateChild(HeaderScrollBarName) as ScrollBar;
            this.hScrollBar = this.GetTemplateChild(HScrollBarName) as ScrollBar;
            this.daysHeader = this.GetTemplateChild(DaysHeaderName) as DayViewHeader;
            this.headers = this.GetTemplateChild(HeadersName) as Grid;
            this.bottomLeftEdgePart = this.GetTemplateChild(BottomLeftEdgeName) as Border;
            this.allDayElement = this.GetTemplateChild(AllDayElementName) as DayViewAllDayArea;
            this.visualAppointmentsContainer = this.appointmentsArea;
            this.feedback = this.GetTemplateChild(FeedbackName) as Border;
            this.resourceBorder = this.GetTemplateChild(ResourceBorderName) as Border;
            this.todayBorder = this.GetTemplateChild(TodayBorderName) as Border;
            this.specialDatesArea = this.GetTemplateChild(SpecialDatesName) as Canvas;
            this.appointmentFeedback = this.GetTemplateChild(AppointmentFeedbackName) as Canvas;
            this.UpdateClipRegion();
            ApplyViewToChidren();
            DoDefaultLayout();
            // Loaded recreates the items and refreshes the clip, and every LayoutUpdated refreshes
            // the clip. Dispose removes both handlers.
            this.Loaded += DayViewUIElement_Loaded;
            this.LayoutUpdated += new EventHandler(DayViewUIElement_LayoutUpdated);
            if (!DesignerProperties.IsInDesignTool)
            {
                // Listening on the root visual clears isSelecting even when the button is released
                // outside this control. The KeyDown handler is registered with handledEventsToo
                // true, so focus is pulled back even after a child has handled the key.
                Application.Current.RootVisual.MouseLeftButtonUp += RootVisual_MouseLeftButtonUp;
                this.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(SetFocusFromKeyBoard), true);
                if (View != null)
                {
                    // A Reset notification makes the view rebuild its state once the template is
                    // ready.
                    View.Update(NotifyCollectionChangedAction.Reset);
                }
            }

            this.SizeChanged += DayViewUIElement_SizeChanged;

            if (this.View != null && this.View.SelectedResource != null)
            {
                this.UpdateResourceBackground();
            }
            this.ApplyStyle();
        }

        /// <summary>
        /// A translucent copy of the dragged appointment is shown at the target cell inside
        /// appointmentFeedback. The copy made on the first call is reused for later calls, and old
        /// children are cleared only when the feedback was hidden, that is at opacity 0.
        /// </summary>
        internal void ShowFeedback(AppointmentItem appointment, SchedulerCell cell, TimeSpan duration)
        {
            if (this.appointmentFeedback.Opacity == 0)
            {
                this.appointmentFeedback.Children.Clear();
            }
            this.appointmentFeedback.Opacity = 1;
            AppointmentItem feedbackApp = Scheduler.PrepareVisualAppointment(appointment.Appointment, View);
            if (this.appointmentFeedback.Children.Count == 0)
            {
                this.appointmentFeedback.Children.Clear();
                this.appointmentFeedback.Children.Add(feedbackApp);
            }
            else
            {
                feedbackApp = this.appointmentFeedback.Children[0] as AppointmentItem;
            }
            feedbackApp.Content = appointment.Appointment;
            feedbackApp.Opacity = 0.8;
            feedbackApp.From = cell.Date;
            feedbackApp.To = cell.Date.Add(duration);
            RectangleGeometry clip = new RectangleGeometry();
            clip.Rect = new Rect(0, 0, ActualWidth, ActualHeight);
            // For a cell of this grid, the copy sits in the scrolled time grid: its top is the
            // cell top plus the header height minus scrollOffset, it is clipped below the headers,
            // and its Tag "Day" marks a timed drop for HideFeedback. Any other cell is handled as
            // an all-day cell: the copy sits under the day header, is clipped to the header band,
            // and its Tag is null.
            if (this.ContainsCell(cell))
            {
                // The auto-scroll timer starts only when it is not already running. The handler is
                // removed before it is added, so it is subscribed exactly once.
                if (!dragTimer.IsEnabled)
                {
                    dragTimer.Start();
                    dragTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
                    dragTimer.Tick -= dragTimer_Tick;
                    dragTimer.Tick += dragTimer_Tick;
                }

                this.SetAppointmentDefaultBounds(feedbackApp);
                // When the dragged item is not one of this grid's items, such as one dragged from
                // the all-day area, the copy is one cell tall instead of its computed duration
                // height.
                if (!this.appointments.Contains(appointment))
                {
                    feedbackApp.Height = cell.Height;
                }
                feedbackApp.Tag = "Day";
                feedbackApp.Width = cell.Width;
                feedbackApp.SetValue(Canvas.LeftProperty, cell.Bounds.Left);
                double stickyH = this.headers.ActualHeight;
                feedbackApp.SetValue(Canvas.TopProperty, cell.Bounds.Top + stickyH - this.scrollOffset);
                clip.Rect = new Rect(0, this.headers.ActualHeight, this.ActualWidth, this.ActualHeight - this.headers.ActualHeight);
                this.appointmentFeedback.Clip = clip;
            }
            else
            {
                feedbackApp.Tag = null;
                this.DayViewAllDayArea.SetAppointmentDefaultBounds(feedbackApp);
                feedbackApp.Width = cell.Width;
                feedbackApp.SetValue(Canvas.LeftProperty, cell.Bounds.Left);
                feedbackApp.SetValue(Canvas.TopProperty, this.DayHeaderElementHeight);
                clip.Rect = new Rect(0, 0, this.ActualWidth, this.headers.ActualHeight);
                this.appointmentFeedback.Clip = clip;
            }
            Scheduler.CloseOpenedToolTips();
        }

        /// <summary>
        /// On each tick during a move in either area, the grid scrolls by half of the first row's
        /// height. It scrolls down when the copy's bottom, with its height capped at half the
        /// control height, passes the bottom edge, and up when its top is above the headers. For
        /// example, 25-pixel rows give a 12.5-pixel step per tick, clamped to the scrollbar range.
        /// </summary>
        private void dragTimer_Tick(object sender, EventArgs e)
        {
            if (this.DayViewAllDayArea.MoveInteraction.IsMoving || this.MoveInteraction.IsMoving)
            {
                if (this.appointmentFeedback.Children.Count > 0)
                {
                    AppointmentItem item = this.appointmentFeedback.Children[0] as AppointmentItem;
                    double top = (double)item.GetValue(Canvas.TopProperty);
                    double step = this.GetCell(0,0).Bounds.Height;
                    step /= 2;
                    double appH = item.ActualHeight;
                    if (appH > this.ActualHeight / 2)
                    {
                        appH = this.ActualHeight / 2;
                    }
                    if (top + appH > this.ActualHeight)
                    {
                        if (this.vScrollBar.Value + step <= this.vScrollBar.Maximum)
                        {
                            this.vScrollBar.Value += step;
                        }
                    }
                    else
                    {
                        if (top < this.headers.ActualHeight)
                        {
                            if (this.vScrollBar.Value - step >= this.vScrollBar.Minimum)
                            {
                                this.vScrollBar.Value -= step;
                            }
                        }
                    }
                }
                else
                {
                    // With no feedback shown, the timer stops and unsubscribes; ShowFeedback
                    // restarts it on the next drag.
                    dragTimer.Stop();
                    dragTimer.Tick -= dragTimer_Tick;
                }
            }
            else
            {           
                dragTimer.Stop();
                dragTimer.Tick -= dragTimer_Tick;
            }
        }

        /// <summary>
        /// HideFeedback commits or cancels a drop. An undo rebuilds both areas and leaves the
        /// appointment unchanged. Otherwise From takes the copy's start. A drop in the time grid
        /// sets the duration, and an all-day or day-long appointment becomes a timed one lasting
        /// one timeslot. A drop in the all-day area sets From and To to midnight and marks it
        /// all-day.
        /// </summary>
        internal void HideFeedback(AppointmentItem appointment, TimeSpan duration, bool isUndo)
        {
            if (this.appointmentFeedback.Children.Count > 0)
            {
                AppointmentItem feedbackApp = this.appointmentFeedback.Children[0] as AppointmentItem;
                if (isUndo)
                {
                    this.UpdateAppointments(true);
                    this.DayViewAllDayArea.UpdateAppointments(true);
                    this.appointmentFeedback.Opacity = 0;
                    this.appointmentFeedback.Children.Clear();
                    return;
                }
                DateTime newDate = feedbackApp.From;
                appointment.Appointment.From = newDate;
                if (feedbackApp.Tag != null)
                {
                    appointment.Appointment.Duration = duration;

                    if (appointment.Appointment.IsAllDay || duration.TotalDays >= 1)
                    {
                        appointment.Appointment.IsAllDay = false;
                        appointment.Appointment.Duration = new TimeSpan(0, 0, view.TimeslotMinutes, 0, 0);
                    }
                }
                else
                {
                    appointment.Appointment.From = newDate.Date;
                    appointment.Appointment.To = newDate.Date;
                    appointment.Appointment.IsAllDay = true;
                }

            }
            // Both areas are rebuilt after the change because the appointment may have moved
            // between them.
            this.UpdateAppointments(true);
            this.DayViewAllDayArea.UpdateAppointments(true);
            this.appointmentFeedback.Opacity = 0;
            this.appointmentFeedback.Children.Clear();
        }

        /// <summary>
        /// Each all-day item is moved up by the new scroll value from its layout top. Its
        /// scrollOffset is zeroed before Canvas.Top changes and set to the new value afterwards.
        /// </summary>
        private void headerVScrollBar_ValueChanged(object sender
            , RoutedPropertyChangedEventArgs<double> e)
        {
            foreach (AppointmentItem appointment in this.DayViewAllDayArea.VisualAppointments)
            {
                appointment.scrollOffset = 0;
                appointment.SetValue(Canvas.TopProperty, appointment.Bounds.Top - e.NewValue);
                appointment.scrollOffset = e.NewValue;
            }
        }

        /// <summary>
        /// DrawCells clears cellsArea, draws one horizontal line per timeslot and VisibleDays + 1
        /// vertical day lines, then rebuilds the cell objects. It does nothing without a view or a
        /// style, so a style must be set before any cells exist.
        /// </summary>
        public virtual void DrawCells()
        {
            DayView dayView = this.View as DayView;
            if (this.View == null)
            {
                return;
            }
            if (RalleLioStyle == null)
            {
                return;
            }
            this.cellsArea.Children.Clear();
            int timeSlotsCount = this.TimeslotsPresenter.GetTimeslotsCount();
            double width = GetTableWidth();
            int visibleDays = dayView.VisibleDays;
            double tableHeight = this.TimeslotsPresenter.GetHeight();

            DrawHorizontalCells(timeSlotsCount, width);

            double left = 0;
            //vertical lines
            for (int row = 0; row <= visibleDays; row++)
            {
                Rectangle rWidth = new Rectangle();
                rWidth.UseLayoutRounding = true;
                rWidth.Height = tableHeight;
                rWidth.Width = RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Top;
                rWidth.Fill = RalleLioStyle.CellStyle.StyleNormal.BorderBrush;
                if (this.View.SelectedResource != null)
                {
                    rWidth.Fill = this.View.SelectedResource.Style.BorderBrush;
                }
                rWidth.SetValue(Canvas.LeftProperty, left);
                left += this.DaysHeader.GetDayWidth(row)
                    - RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                this.cellsArea.Children.Add(rWidth);
            }
            InitializeCells(timeSlotsCount, visibleDays);
        }

        private void DrawHorizontalCells(int timeSlotsCount, double width)
        {
            DrawHorizontalCells(timeSlotsCount, width, true);
        }

        /// <summary>
        /// With addChildren false the lines are only computed, never added, and the loop stops once
        /// top passes ActualHeight. With true, every timeslot line is added to cellsArea.
        /// </summary>
        private void DrawHorizontalCells(int timeSlotsCount, double width, bool addChildren)
        {
            if (width < 0)
            {
                return;
            }
            if (RalleLioStyle == null)
            {
                return;
            }
            int timeslotDuration = 0;

            double top = 0;
            int mod = timeslotsPresenter.GetMultipleFactor();
            for (int i = 0; i < timeSlotsCount; i++)
            {
                Rectangle rectHeight = new Rectangle();
                rectHeight.Tag = i;
                rectHeight.Height = RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                rectHeight.Width = width;
                rectHeight.Fill = RalleLioStyle.CellStyle.StyleNormal.BorderBrush;
                rectHeight.Opacity = 0.5;
                if (this.View.SelectedResource != null)
                {
                    rectHeight.Fill = this.View.SelectedResource.Style.BorderBrush;
                    rectHeight.Opacity = 0.35;
                }

                double rowH = this.TimeslotsPresenter.GetRowHeight(i);
                rectHeight.SetValue(Canvas.TopProperty, top);
                top +=  rowH;

                if ((i + timeslotDuration) % mod == 0)
                {
                    rectHeight.Opacity = 1;
                    rectHeight.Height = RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                    rectHeight.Fill = RalleLioStyle.CellStyle.StyleNormal.BorderBrush;
                    if (this.View.SelectedResource != null)
                    {
                        rectHeight.Fill = this.View.SelectedResource.Style.BorderBrush;
                        rectHeight.Opacity = 1;
                    }
                }
                else
                {
                    rectHeight.Height = RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                }

                if (addChildren)
                {
                    this.cellsArea.Children.Add(rectHeight);
                }

                if (!addChildren && top > this.ActualHeight)
                {
                    return;
                }
                
            }
        }

        /// <summary>
        /// The lookup is an exact dictionary match on the cell start date; any other DateTime,
        /// including one with seconds, returns null.
        /// </summary>
        public SchedulerCell GetCell(DateTime date)
        {
            SchedulerCell result = null;
            cellsDictionary.TryGetValue(date, out result);
            return result;
        }

        /// <summary>
        /// Monday maps to 0 and Sunday to 6, so the work-week range checks treat Monday as the
        /// first day. For example, Monday to Friday gives 0 to 4, and a Saturday (5) falls outside.
        /// </summary>
        private int GetDayOfWeekNumber(DayOfWeek day)
        {
            DayOfWeek number = day;
            switch (number)
            {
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

        /// <summary>
        /// The cells are built column by column, then row by row. Each column starts at top 0, and
        /// columns step right by their width minus the left border thickness. Along the way the
        /// method collects today's column position, the work-time extents and the special-timeslot
        /// templates, then places the overlays that depend on them.
        /// </summary>
        private void InitializeCells(int timeSlotsCount, int visibleDays)
        {
            DateTime datePointer = this.View.From;
            double left = 0;
            double top = 0;
            int timeslotDuration = this.GetTimeslotDuration();
            cells.Clear();
            cellsDictionary.Clear();
            this.cellsTemplatesArea.Children.Clear();
            double minx = int.MaxValue;
            double miny = int.MaxValue;
            double maxx = 0;
            double maxy = 0;
            double minyToday = int.MaxValue;
            double maxyToday = 0;
            int startDay = GetDayOfWeekNumber(Scheduler.WorkTime.StartDayOfWorkWeek);
            int endDay = GetDayOfWeekNumber(Scheduler.WorkTime.EndDayOfWorkWeek);
            // Templates are keyed by exact timeslot date; two SpecialTimeslots entries with the
            // same date would make Add throw.
            Dictionary<DateTime, DataTemplate> templates = new Dictionary<DateTime, DataTemplate>();
            foreach (SpecialTimeslotInfo st in Scheduler.SpecialTimeslots)
            {
                templates.Add(st.Date, st.DataTemplate);
            }

            List<double> columnLines = new List<double>();
            for (int currentColumn = 0; currentColumn < visibleDays; currentColumn++)
            {
                double width = DaysHeader.GetDayWidth(currentColumn);
                if (width < 0)
                {
                    width = 0;
                }
                for (int currentRow = 0; currentRow < timeSlotsCount; currentRow++)
                {
                    SchedulerCell cell = new SchedulerCell(Scheduler, View, datePointer);
                    double settimeslotheight = this.TimeslotsPresenter.GetRowHeight(currentRow);
                    Rect r = new Rect(left, top, width, settimeslotheight);
                    cell.Bounds = r;
                    // minyToday, despite its name, collects the X of today's cells and is used to
                    // place todayBorder horizontally. If today is not visible it stays
                    // int.MaxValue.
                    if (datePointer.Date.Equals(DateTime.Now.Date))
                    {
                        minyToday = Math.Min(minyToday, r.X);
                    }
                    int dayOfWeekNumber = GetDayOfWeekNumber(datePointer.DayOfWeek);
                    // Cells at or after StartHour set the left and top of the work-time area, and
                    // cells at or before EndHour set its right and bottom. Only work-week days
                    // count horizontally, and each work-week column's left is recorded once in
                    // columnLines.
                    if (datePointer.Hour >= this.Scheduler.WorkTime.StartHour)
                    {
                        if (dayOfWeekNumber >= startDay && dayOfWeekNumber <= endDay)
                        {
                            minx = Math.Min(minx, r.X);
                            if (!columnLines.Contains(r.X))
                            {
                                columnLines.Add(r.X);
                            }
                        }
                        miny = Math.Min(miny, r.Y);
                    }
                    if (datePointer.Hour <= this.Scheduler.WorkTime.EndHour)
                    {
                        if (dayOfWeekNumber >= startDay && dayOfWeekNumber <= endDay)
                        {
                            maxx = Math.Max(maxx, r.Right);
                        }
                        maxy = Math.Max(maxy, r.Bottom);
                    }

                    DataTemplate dt;
                    // A cell whose exact date has a special template gets a Border holding a
                    // ContentPresenter, inset by one pixel. It is sized only when the cell is more
                    // than 2 pixels each way.
                    if (templates.TryGetValue(datePointer, out dt))
                    {
                        SpecialTimeslotInfo specialTimeslotInfo = this.Scheduler.GetCellTemplateInfo(datePointer);
                        dt = templates[datePointer];
                        Border b=new Border();
                        if ( specialTimeslotInfo.Style != null )
                        {
                            b.Background = specialTimeslotInfo.Style.Background;
                            b.BorderBrush = specialTimeslotInfo.Style.BorderBrush;
                            b.BorderThickness = specialTimeslotInfo.Style.BorderThickness;
                        }
                        ContentPresenter cp = new ContentPresenter();
                        b.Child = cp;
                        cp.ContentTemplate = dt;
                        if (specialTimeslotInfo != null)
                        {
                            cp.DataContext = specialTimeslotInfo.DataContext;
                            cp.Content = specialTimeslotInfo.DataContext;
                        }
                        this.cellsTemplatesArea.Children.Add(b);
                        b.SetValue(Canvas.LeftProperty, r.Left + 1);
                        b.SetValue(Canvas.TopProperty, r.Top +1);
                        if (r.Width > 2 && r.Height > 2)
                        {
                            b.Width = r.Width - 2;
                            b.Height = r.Height - 1;
                        }
                    }

                    cell.Column = currentColumn;
                    cell.Row = currentRow;
                    cell.Duration = new TimeSpan(0, this.View.TimeslotMinutes, 0);
                    cells.Add(cell);
                    // Each cell is added to both the list and the dictionary. The list order is
                    // column-major, which SelectCells and HitTestCell depend on.
                    cellsDictionary.Add(cell.Date, cell);
                    top += settimeslotheight;
                    maxyToday = Math.Max(maxyToday, r.Bottom);
                    // The date pointer advances by the duration for TimeslotType. After each
                    // column it resets to View.From plus the next day count. For example, with
                    // From Monday 00:00, 30-minute slots and 48 rows, the first column runs 00:00
                    // to 23:30 and the next starts Tuesday 00:00.
                    datePointer = datePointer.AddMinutes(timeslotDuration);
                }
                left += width - RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                top = 0;
                datePointer = this.View.From.AddDays(currentColumn + 1);
            }
            // The today marker is shifted right by the timeslot presenter width because it lives
            // outside cellsArea. It is as tall as the last column built.
            this.todayBorder.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth + minyToday);
            this.todayBorder.Width = this.DaysHeader.GetDayWidth(0);
            this.todayBorder.Height = maxyToday;
            this.specialDatesArea.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth);
            this.specialDatesArea.Height = maxyToday;
            this.specialDatesArea.Width = GetTableWidth();
            this.specialDatesArea.Children.Clear();
            DrawSpecialDays(maxyToday);

            // The Tag holds the work area's top-left, so UpdateHScrollOffset and
            // UpdateScrollOffset can reposition it later. UpdateScrollOffset reads it as a Point,
            // so InitializeCells must have run first.
            this.WorkTimeBorder.Tag = new Point(minx, miny);
            this.WorkTimeBorder.SetValue(Canvas.LeftProperty, TimeslotsPresenterWidth);
            int iter = 0;
            this.WorkTimeBorder.SetValue(Canvas.TopProperty, miny - scrollOffset);
            double wDiff = maxx - minx;
            if (wDiff < 0)
            {
                wDiff = 0;
            }
            double hDiff = maxy - miny;
            if (hDiff < 0)
            {
                hDiff = 0;
            }
            this.WorkTimeBorder.Width = wDiff;
            this.WorkTimeBorder.Height = hDiff;

            #region Canvas
            // Existing per-day borders are reused, after being shrunk to zero size, when their
            // count equals VisibleDays; otherwise they are cleared and rebuilt. One border is
            // styled and placed per recorded work-week column, each as wide as day 0.
            if (this.WorkTimeBorder.Children.Count != visibleDays)
            {
                this.WorkTimeBorder.Children.Clear();
            }
            else
            {
                foreach (Border b in this.WorkTimeBorder.Children)
                {
                    b.Width = 0;
                    b.Height = 0;
                }
            }
            while (iter < columnLines.Count)
            {
                Border workTime = new Border();
                if (this.WorkTimeBorder.Children.Count != visibleDays)
                {
                    this.WorkTimeBorder.Children.Add(workTime);
                }
                else
                {
                    workTime = this.WorkTimeBorder.Children[iter] as Border;
                }

                StyleBlock.ApplyStylePart(workTime, RalleLioStyle.WorkTimeStyle);
                workTime.Width = this.DaysHeader.GetDayWidth(0);
                workTime.Height = this.WorkTimeBorder.Height;
                workTime.SetValue(Canvas.LeftProperty, columnLines[iter]);
                iter++;
            }
            #endregion
        }

        /// <summary>
        /// Every valid, visible special date inside View.From to View.To whose exact date matches a
        /// cell gets a full-height stripe with left and right borders. When the previous column
        /// already has a stripe, the left border is dropped so that neighbouring stripes do not
        /// double up. Nothing is drawn while ActualWidth is 0.
        /// </summary>
        private void DrawSpecialDays(double height)
        {
            if (ActualWidth > 0)
            {
                List<int> columnsWithSpecialDays = new List<int>();
                for (int i = 0; i < this.Scheduler.SpecialDates.Count; i++)
                {
                    SpecialDateInfo sp = Scheduler.SpecialDates[i];
                    if (sp.IsValid && sp.IsVisible)
                    {
                        if (View.From <= sp.Date.Date && sp.Date.Date < View.To)
                        {
                            SchedulerCell cell = GetCell(sp.Date);
                            if (cell != null && cell.Width > 0)
                            {
                                Border b = new Border();
                                b.Width = cell.Width;
                                b.BorderThickness = new Thickness(sp.Style.BorderThickness.Left, 0,
                                    sp.Style.BorderThickness.Right, 0);
                                if (columnsWithSpecialDays.Contains(cell.Column - 1))
                                {
                                    b.BorderThickness = new Thickness(0, 0,
                                    sp.Style.BorderThickness.Right, 0);
                                }
                                b.BorderBrush = sp.Style.BorderBrush;
                                b.SetValue(Canvas.LeftProperty, cell.Location.X);
                                b.Height = height;
                                this.specialDatesArea.Children.Add(b);
                                columnsWithSpecialDays.Add(cell.Column);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The time is placed on View.From's date, snapped down to a slot start, and scrolled to.
        /// The method returns false when no cell has that date, such as a time outside the
        /// presenter's hours.
        /// </summary>
        public bool ScrollToTime(TimeSpan time)
        {
            DateTime d = View.From;
            DateTime date = new DateTime(d.Year, View.From.Month, View.From.Day, 
                time.Hours, time.Minutes, 0);
            date = DateTimeToView(date);
            SchedulerCell cell = GetCell(date);
            if (cell == null)
            {
                return false;
            }
            return ScrollToCell(cell);
        }

        /// <summary>
        /// The method scrolls so that the cell's top is at the scroll position. It returns false
        /// for cells that do not belong to this grid.
        /// </summary>
        public bool ScrollToCell(SchedulerCell cell)
        {
            if (ContainsCell(cell))
            {
                this.vScrollBar.Value = cell.Bounds.Top;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Only the minute is snapped down. For example, 10:47 with 15-minute slots gives 10:45:00,
        /// and with 60-minute slots it gives 10:00. A value already on a boundary is returned
        /// unchanged, seconds included.
        /// </summary>
        public DateTime DateTimeToView(DateTime value)
        {
            DateTime result = value;
            if (value.Minute % View.TimeslotMinutes != 0)
            {
                int delatM = value.Minute % View.TimeslotMinutes;
                result = value.AddMinutes(-delatM);
                result = new DateTime(result.Year, result.Month, result.Day, result.Hour, result.Minute, 0, 0);
            }
            return result;
        }

        private void DayViewUIElement_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateClipRegion();
        }

        /// <summary>
        /// A hidden element gets empty clips. Otherwise the content is clipped to the control
        /// height minus the all-day border, the day header and 3 pixels. For example, 600 - 40 - 3
        /// - 25 gives 532. The headers are clipped to the larger of AllDayElementHeight and the
        /// all-day border height, plus the header height.
        /// </summary>
        protected virtual void UpdateClipRegion()
        {
            if (this.Visibility != Visibility.Visible)
            {
                this.content.Clip = new RectangleGeometry();
                this.headers.Clip = new RectangleGeometry();
                return;
            }
            if (this.content != null && this.allDayBorder != null)
            {
                RectangleGeometry g = new RectangleGeometry();
                double height1 = Math.Max(0, this.ActualHeight - this.AllDayBorder.ActualHeight
                    - 3 - this.DayHeaderElementHeight);
                g.Rect = new Rect(0, 0, this.ActualWidth, height1);

                RectangleGeometry g1 = new RectangleGeometry();
                double maxHeight = Math.Max(this.AllDayElementHeight,
                           this.AllDayBorder.ActualHeight);
                double height2 = Math.Max(0, maxHeight + this.DayHeaderElementHeight);

                g1.Rect = new Rect(0, 0, this.ActualWidth, height2);
                this.content.Clip = g;
                this.headers.Clip = g1;
            }
        }

        /// <summary>
        /// This uses the same height as the content clip, but starts after the timeslot presenter
        /// width so the time labels column is excluded.
        /// </summary>
        protected virtual void UpdateCellsAreaClipRegion()
        {
            if (this.CellsArea != null && this.allDayBorder != null)
            {
                RectangleGeometry g = new RectangleGeometry();
                double height1 = Math.Max(0, this.ActualHeight - this.AllDayBorder.ActualHeight
                    - 3 - this.DayHeaderElementHeight);
                g.Rect = new Rect(this.TimeslotsPresenterWidth, 0, this.ActualWidth - this.TimeslotsPresenterWidth,
                    height1);
                this.CellsArea.Clip = g;
            }
        }

        /// <summary>
        /// The first enabled item in list order whose Bounds contain the point wins. Disabled items
        /// are never hit, and where items overlap, the earlier one in the list is returned.
        /// </summary>
        public override AppointmentItem HitTestAppointment(Point point)
		{
			foreach (AppointmentItem item in this.appointments)
			{
				if (item.IsEnabled)
				{
                    Rect r = item.Bounds;
				    if (r.Contains(point))
				    {
					    return item;
				    }
				}
			}
			return null;
		}

		/// <summary>
		/// Return a result from the UI tree based on a given point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override SchedulerCell HitTestCell(Point point)
		{
			// This is a linear scan in list order, returning the first cell whose HitTest accepts
			// the point, or null.
			foreach (SchedulerCell cell in cells)
			{
				if (cell.HitTest(point))
				{
					return cell;
				}
			}
			return null;
		}

		public int GetTimeslotDuration()
		{
			int res = 0;
			// Each TimeslotType maps to minutes; a value not listed returns 0.
			switch (TimeslotType)
			{
                case TimeslotTypes.OneHour:
					res = 60;
					break;
                case TimeslotTypes.HalfHour:
					res = 30;
					break;
				case TimeslotTypes.QuarterHour:
					res = 15;
					break;
				case TimeslotTypes.TenMinutes:
					res = 10;
					break;
				case TimeslotTypes.FiveMinutes:
					res = 5;
					break;
			}

			return res;
		}

        /// <summary>
        /// The two ends are ordered by date, and every cell between their list indices is selected.
        /// Since the list is column-major, a range over several days takes the rest of the first
        /// day, all of any middle days and the start of the last day. If the end cell is not in the
        /// list, its index is -1 and nothing is selected.
        /// </summary>
        public void SelectCells(SchedulerCell fromCell, SchedulerCell toCell)
		{
			if (fromCell == null || toCell == null)
			{
				return;
			}
			SchedulerCell start = fromCell.Date < toCell.Date ? fromCell : toCell;
			SchedulerCell end = fromCell.Date < toCell.Date ? toCell : fromCell;
			ClearCellsSelection();
			int start_index = cells.IndexOf(start);
			int end_index = cells.IndexOf(end);
			if (start_index >= 0)
			{
				for (int i = start_index; i <= end_index; i++)
				{
					SchedulerCell cell = cells[i];
					if (!selectedCells.Contains(cell))
					{
						cell.IsSelected = true;
						selectedCells.Add(cell);
					}
				}
			}
			DrawSelectionRegion();
		}

		/// <summary>
		/// In the first column, the view navigates one step back and the cell at the same row and
		/// column of the rebuilt grid is selected. Otherwise the cell to the left is selected.
		/// BeginNavigation is paired with EndNavigation in OnKeyUp.
		/// </summary>
		public override bool NavigateLeft(SchedulerCell cell)
		{
			if (SelectionBorder == null)
			{
				return false;
			}
            if (cell == null)
			{
				return false;
			}
			DayView view;
			if (cell.Column == 0)
			{
				Scheduler.BeginNavigation();
				view = this.View as DayView;
				view.NavigateBack();
				SchedulerCell found = GetCell(cell.Row, cell.Column);
				if (found != null)
				{
					SelectCell(found, true);
				}
				return true;
			}
            SchedulerCell cellToSelect = GetCell(cell.Row, cell.Column - 1);
            bool result = SelectCell(cellToSelect, true);

			return result;
		}

		public override bool NavigateRight(SchedulerCell cell)
		{
			if (SelectionBorder == null)
			{
				return false;
			}
            if (cell == null)
			{
				return false;
			}

			DayView view;
			// In the last column, the view navigates forward and the same row and column is
			// selected without clearing the selection first. Otherwise the cell to the right is
			// selected.
			if (cell.Column == ColumnsCount - 1)
			{
				Scheduler.BeginNavigation();
				view = this.View as DayView;
				view.NavigateForward();
				SchedulerCell found = GetCell(cell.Row, cell.Column);
				SelectCell(found);
				return true;
			}
            SchedulerCell cellToSelect = GetCell(cell.Row, cell.Column + 1);
            bool result = SelectCell(cellToSelect, true);
            
			return result;
			
		}

        public bool IsMouseWheelNavigationEnabled
        {
            get
            {
                return this.isMouseWheelNavigationEnabled;
            }
            set
            {
                this.isMouseWheelNavigationEnabled = value;
            }
        }

        /// <summary>
        /// The wheel scrolls by the first row's height and clamps to the scrollbar range; a
        /// negative Delta scrolls down. The event is marked handled so that it does not also scroll
        /// a parent.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsMouseWheelNavigationEnabled)
            {


                double step = this.GetRowHeight(0);
                if (e.Delta < 0)
                {
                    if (this.vScrollBar.Value + step < this.vScrollBar.Maximum)
                    {
                        this.vScrollBar.Value += step;
                    }
                    else
                    {
                        this.vScrollBar.Value = this.vScrollBar.Maximum;
                    }
                }
                else
                {
                    if (this.vScrollBar.Value - step > this.vScrollBar.Minimum)
                    {
                        this.vScrollBar.Value -= step;
                    }
                    else
                    {
                        this.vScrollBar.Value = this.vScrollBar.Minimum;
                    }
                }
                e.Handled = true;
            }
        }

		public override bool NavigateUp(SchedulerCell cell)
		{
			if (SelectionBorder == null)
			{
				return false;
			}
			if (cell == null)
			{
				return false;
			}
			SchedulerCell cellToSelect;
			// From the top row, selection moves into the all-day area's cell in the same column
			// and that area takes focus. The method returns false because the selection has left
			// this grid.
			if (cell.Row == 0)
			{
				cellToSelect = DayViewAllDayArea.GetCell(0, cell.Column);
				if (cellToSelect != null)
				{
					ClearCellsSelection();
					DayViewAllDayArea.SelectCell(cellToSelect);
					DayViewAllDayArea.Focus();
				}
				return false;
			}

			cellToSelect = GetCell(cell.Row - 1, cell.Column);
			bool result = SelectCell(cellToSelect, true);
			EnsureCellVisible(cellToSelect);
			return result;
		}

		public override bool NavigateDown(SchedulerCell cell)
		{
			if (SelectionBorder == null)
			{
				return false;
			}
			if (cell == null)
			{
				return false;
			}
			// On the bottom row the cell is selected again and false is returned, so Down does not
			// move past the last timeslot.
			if (cell.Row == RowsCount - 1)
			{
				SelectCell(cell);
				return false;
			}
			SchedulerCell cellToSelect = GetCell(cell.Row + 1, cell.Column);
			bool result = SelectCell(cellToSelect, true);
			EnsureCellVisible(cellToSelect);
			return result;
		}

        /// <summary>
        /// The stored width for the header part is removed and added again, because Dictionary.Add
        /// throws on an existing key. The header bounds, the cell layout, the selection and the
        /// appointment columns then follow the new width. An out-of-range index changes nothing
        /// here.
        /// </summary>
        internal override void SetColumnWidth(int columnIndex, double columnWidth)
        {
            base.SetColumnWidth(columnIndex, columnWidth);
            if (this.DaysHeader != null && this.DaysHeader.HeaderItems.Count > columnIndex)
            {
                DayViewHeaderPart part = this.DaysHeader.HeaderItems[columnIndex];
                if (this.DaysHeader.DayWidths.ContainsKey(part))
                {
                    this.DaysHeader.DayWidths.Remove(part);
                }
                this.DaysHeader.DayWidths.Add(part, columnWidth);
                this.DaysHeader.UpdateBounds();
                this.DoDefaultLayout();
                this.DrawSelectionRegion();
                this.AppointmentsLayout(this.appointments);
            }
        }

        /// <summary>
        /// The stored height for the timeslot part is replaced the same way. The presenter, cells
        /// and selection are then refreshed, so items and lines follow the new row height.
        /// </summary>
        internal override void SetRowHeight(int rowIndex, double rowHeight)
        {
            base.SetRowHeight(rowIndex, rowHeight);
            if (this.TimeslotsPresenter != null && TimeslotsPresenter.Items.Count > rowIndex)
            {
                TimeslotPresenterPart part = this.TimeslotsPresenter.Items[rowIndex];
                if (this.TimeslotsPresenter.TimeslotHeights.ContainsKey(part))
                {
                    this.TimeslotsPresenter.TimeslotHeights.Remove(part);
                }
                this.TimeslotsPresenter.TimeslotHeights.Add(part, rowHeight);
                this.TimeslotsPresenter.UpdateBounds();
                this.DoDefaultLayout();
                this.DrawCells();
                this.DrawSelectionRegion();
            }
        }

        /// <summary>
        /// The maximum starts at View.From and the minimum at View.To, so with no selection the two
        /// return the view bounds.
        /// </summary>
        public DateTime GetMaxCellDateInSelection()
        {
            DateTime result = this.View.From;
            foreach (SchedulerCell cell in selectedCells)
            {
                if (cell.Date > result)
                {
                    result = cell.Date;
                }
            }
            return result;
        }

        public DateTime GetMinCellDateInSelection()
        {
            DateTime result = this.View.To;
            foreach (SchedulerCell cell in selectedCells)
            {
                if (cell.Date < result)
                {
                    result = cell.Date;
                }
            }
            return result;
        }


        /// <summary>
        /// A cell that is not part of this grid is handed to the all-day area, so callers can
        /// select in either area through this element.
        /// </summary>
        public override bool SelectCell(SchedulerCell cell)
        {
            if (ContainsCell(cell))
            {
                bool result = SelectCell(cell, false);
                return result;
            }
            return this.DayViewAllDayArea.SelectCell(cell);
        }

        public bool SelectCell(SchedulerCell cell, bool clearSelection)
        {
            if (SelectionBorder == null)
            {
                return false;
            }
            if (cell == null)
            {
                return false;
            }
            if (clearSelection)
            {
                ClearCellsSelection();
            }
            // Selecting an already selected cell returns false without redrawing; a new cell is
            // added and the polygon is redrawn.
            if (selectedCells.Contains(cell))
            {
                return false;
            }
            cell.IsSelected = true;
            selectedCells.Add(cell);
            DrawSelectionRegion();
            return true;
        }

        public SchedulerCell GetCell(int row, int column)
        {
            SchedulerCell res = null;

            // This is a linear scan; it returns null when no cell has that row and column, for
            // example a row past the end.
            for (int i = 0; i < cells.Count; i++)
            {
                res = cells[i];
                if (res.Row == row && res.Column == column)
                {
                    return res;
                }
            }
            return null;
        }

		public override bool UnSelectCell(SchedulerCell cell)
		{
			if (SelectionBorder == null)
			{
				return false;
			}
			if (cell == null)
			{
				return false;
			}
			if (!selectedCells.Contains(cell))
			{
				return false;
			}
			cell.IsSelected = false;
			selectedCells.Remove(cell);
			DrawSelectionRegion();
			return true;
		}

		/// <summary>
		/// selectedCells is replaced by a new list rather than cleared. The polygon points are
		/// dropped, and its size is reset to NaN so that it sizes automatically.
		/// </summary>
		public void ClearCellsSelection()
		{
			if (SelectionBorder == null)
			{
				return;
			}
			selectedCells = new List<SchedulerCell>();
			foreach (SchedulerCell cell in cells)
			{
				cell.IsSelected = false;
			}
			SelectionBorder.Points.Clear();
			SelectionBorder.Width = double.NaN;
			SelectionBorder.Height = double.NaN;
		}

		/// <summary>
		/// With all selected cells in one column, the polygon is a rectangle from the smallest
		/// top-left to the right and bottom of the last selected cell in list order. Across several
		/// columns it is built from fromCell and toCell: the first column runs from the start to
		/// the table bottom, middle columns are full height, and the last runs from the top to the
		/// end cell's bottom. The multi-column path therefore needs a drag selection.
		/// </summary>
		public virtual void DrawSelectionRegion()
		{
			if (SelectionBorder == null)
			{
				return;
			}
			if (selectedCells.Count == 0)
			{
				return;
			}
			double minx = double.MaxValue;
			double miny = double.MaxValue;
			double maxx = double.MinValue;
			double maxy = double.MinValue;
			double bottom = double.MaxValue;
			double right = double.MaxValue;
			SelectionBorder.Points.Clear();

			foreach (SchedulerCell cell in selectedCells)
			{
				if (cell.IsSelected)
				{
					minx = Math.Min(minx, cell.Bounds.X);
					miny = Math.Min(miny, cell.Bounds.Y);
					maxx = Math.Max(maxx, cell.Bounds.X);
					maxy = Math.Max(maxy, cell.Bounds.Y);

					bottom = cell.Bounds.Bottom;
					right = cell.Bounds.Right;
				}
			}

			double cellWidth = 0;

			if (minx != maxx) //selection spans several days (columns)
			{
				SchedulerCell startFrom1 = fromCell.Date < toCell.Date ? fromCell : toCell;
				SchedulerCell startFrom = fromCell.Date < toCell.Date ? toCell : fromCell;
				minx = startFrom1.X;
				miny = startFrom1.Y;
				maxx = startFrom.X;
				maxy = startFrom.Y;
				double theHeight = this.TimeslotsPresenter.GetHeight();
				DateTime s = startFrom1.Date;
				DateTime e = startFrom.Date;
				// The column count steps day by day from the start date and adds one while the day
				// of month differs from the end's. For example, Monday 14:00 to Wednesday 10:00
				// steps Monday and Tuesday, giving 3.
				int todiv = 1;
				for (; s < e; s = s.AddDays(1))
				{
					if (s.Day != e.Day)
					{
						todiv++;
					}
				}

				PointCollection upperArr = new PointCollection();
				PointCollection lowerArr = new PointCollection();

				for (int i = 0; i < todiv; i++)
				{
					Point p1 = new Point(0, 0);
					Point p2 = new Point(0, 0);
					Point p3 = new Point(0, 0);
					Point p4 = new Point(0, 0);

					cellWidth = DaysHeader.GetDayWidth(startFrom1.Column + i);
					double width = 0;
					for (int j = startFrom1.Column; j < i + startFrom1.Column; j++)
					{
						width += DaysHeader.GetDayWidth(j);
					}
					
					if (i == 0)
					{
						p1 = new Point(minx, miny);
						p2.X = minx + cellWidth;
						p2.Y = miny;
						p3.X = minx + cellWidth;
						p3.Y = theHeight;
						p4.X = minx;
						p4.Y = theHeight;
					}
					else if (i + 1 == todiv)
					{
						p1 = new Point(maxx, 0);
						p2 = new Point(right, 0);
						p3 = new Point(right, bottom);
						p4 = new Point(maxx, bottom);
					}
					else
					{
						p1 = new Point(minx + width, 0);
						p2 = new Point(minx + width + cellWidth, 0);
						p3 = new Point(minx + width + cellWidth, theHeight);
						p4 = new Point(minx + width, theHeight);
					}
					upperArr.Add(p1);
					upperArr.Add(p2);
					lowerArr.Add(p4);
					lowerArr.Add(p3);
				}
				// The top points are added left to right and the bottom points in reverse, so the
				// outline goes around the shape without crossing itself.
				for (int i = 0; i < upperArr.Count; i++)
				{
					SelectionBorder.Points.Add(upperArr[i]);
				}
				for (int i = 0; i < lowerArr.Count; i++)
				{
					SelectionBorder.Points.Add(lowerArr[lowerArr.Count - i -1]);
				}
				SelectionBorder.Width = GetTableWidth();
				SelectionBorder.Height = theHeight;
			}
			else
			{
				cellWidth = DaysHeader.GetDayWidth(SelectedCells[0].Column);
				Point p1 = new Point(minx, miny);
				Point p2 = new Point(right, miny);
				Point p3 = new Point(right, bottom);
				Point p4 = new Point(minx, bottom);
				SelectionBorder.Points.Add(p1);
				SelectionBorder.Points.Add(p2);
				SelectionBorder.Points.Add(p3);
				SelectionBorder.Points.Add(p4);
				SelectionBorder.Width = right;
				SelectionBorder.Height = bottom;
			}
		}

		/// <summary>
		/// Selection and hover are cleared in both this grid and the all-day area, so a newly
		/// selected item is the only one marked.
		/// </summary>
		public override void ClearAppointmentsSelection()
		{
			foreach (AppointmentItem item in appointments)
			{
				item.IsSelected = false;
				item.IsMouseOver = false;
			}
            if (DayViewAllDayArea == null)
            {
                return;
            }
			foreach (AppointmentItem item in DayViewAllDayArea.VisualAppointments)
			{
				item.IsSelected = false;
				item.IsMouseOver = false;
			}
		}

		/// <summary>
		/// This grid is searched before the all-day area, and the first selected item wins.
		/// IsMouseOver is cleared on every item passed along the way. It returns null when nothing
		/// is selected.
		/// </summary>
		public override IAppointment GetSelectedAppointment()
		{
			foreach (AppointmentItem item in appointments)
			{
				item.IsMouseOver = false;
				if (item.IsSelected)
				{
					return item.Appointment;
				}
			}
			foreach (AppointmentItem item in DayViewAllDayArea.VisualAppointments)
			{
				item.IsMouseOver = false;
				if (item.IsSelected)
				{
					return item.Appointment;
				}
			}
			return null;
		}

		public override void SelectAppointment(IAppointment appointment)
		{
			// Appointments of a day or longer are selected in the all-day area. Otherwise every
			// item whose Appointment equals the given one is selected, so all pieces of a split
			// appointment light up. Other selections are not cleared here.
			if (appointment.Duration.TotalDays >= 1)
			{
				DayViewAllDayArea.SelectAppointment(appointment);
			}
			else
			{
				foreach (AppointmentItem item in appointments)
				{
					item.IsMouseOver = false;
					if (item.Appointment.Equals(appointment))
					{
						item.IsSelected = true;
					}
				}
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
            RalleLio.Silverlight.Utilities.Licensing.LICheck(this.Scheduler);
			// The all-day band is tested in the all-day area's own coordinates. A press there with
			// the Arrow cursor is left to the all-day area.
			Rect allDayBorder = new Rect(0, 0, ActualWidth, this.DayViewAllDayArea.ActualHeight);
			Point allDayPoint = e.GetPosition(this.DayViewAllDayArea);
			if (allDayBorder.Contains(allDayPoint))
			{
				if (this.Cursor == Cursors.Arrow)
				{
					return;
				}
			}
			if (ResizeInteraction.IsResizing)
			{
				return;
			}
			if (this.MoveInteraction.IsMoving)
			{
				return;
			}
			// For example, a second press 200 ms after the first is treated as a double click. If
			// the double click handler returns true, the event is marked handled and no selection
			// starts.
			TimeSpan timeSpan = DateTime.Now - lastClick;
			if (timeSpan.TotalMilliseconds < 300)
			{
				bool res = OnMouseLeftButtonDoubleClick(e);
				if (res)
				{
					e.Handled = true;
					return;
				}
			}
			base.OnMouseLeftButtonDown(e);
			lastClick = DateTime.Now;
			// The mouse is captured so that moves outside the control keep extending the drag
			// selection. OnMouseLeftButtonUp releases the capture.
			CaptureMouse();
			Focus();
			ClearCellsSelection();
			DayViewAllDayArea.UnSelectAllCells();
			DayViewAllDayArea.ClearAppointmentsSelection();
			isSelecting = true;

			Point point = e.GetPosition(cellsArea);
			ClearAppointmentsSelection();
            if (!this.Scheduler.IsReadOnly)
            {
                // When the grid is editable, a press on an item selects it, forwards the press and
                // starts a resize if the cursor is SizeNS. An item whose Interaction includes
                // CanSelect ends handling here, so no cell is selected under it.
                AppointmentItem appointment = HitTestAppointment(point);
                if (appointment != null)
                {
                    SelectAppointment(appointment.Appointment);
                    isSelecting = false;
                    appointment.RaiseMouseDown(appointment, e);
                    if (this.Cursor == Cursors.SizeNS)
                    {
                        ResizeInteraction.TryBeginResize(e);
                    }
					if ((appointment.Appointment.Interaction & Interaction.CanSelect) == Interaction.CanSelect)
					{
						return;
					}
                }
            }
			SchedulerCell cell = HitTestCell(point);
            // The hit cell becomes the drag anchor. The cell mouse-down event is raised only when
            // no item covers the point, and the cell is then selected.
            fromCell = cell;
            AppointmentItem app = HitTestAppointment(point);
            if (app == null)
            {
                this.Scheduler.OnCellMouseDown(new SchedulerCellMouseEventArgs(cell, e));
            }
            SelectCell(cell);
		}

        private void ResetSelection()
        {
            this.fromCell = null;
            this.toCell = null;
            this.isSelecting = false;
        }

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// In the all-day band the release is forwarded only while a move is in progress, so
			// the move can finish. During a resize the base class finishes it.
			Rect allDayBorder = new Rect(0, 0, ActualWidth, this.DayViewAllDayArea.ActualHeight);
			Point allDayPoint = e.GetPosition(this.DayViewAllDayArea);
			if (allDayBorder.Contains(allDayPoint))
			{
				if (MoveInteraction.IsMoving)
				{
                    base.OnMouseLeftButtonUp(e);
                }

				return;
			}
			if (ResizeInteraction.IsResizing)
			{
				base.OnMouseLeftButtonUp(e);
				return;
			}
			
			// The drag selection ends here. Cell up and click events are raised only when no item
			// is under the point; otherwise the item gets the release.
			ReleaseMouseCapture();
			isSelecting = false;

			Point point = e.GetPosition(cellsArea);
			SchedulerCell currentCell = HitTestCell(point);
			AppointmentItem appointment = HitTestAppointment(point);
            if (appointment == null)
            {
                this.Scheduler.OnCellMouseUp(new SchedulerCellMouseEventArgs(currentCell, e));
                if (currentCell != null)
                {
                    this.Scheduler.OnCellMouseClick(new SchedulerCellMouseEventArgs(currentCell, e));
                }
            }
            else
            {
                appointment.RaiseMouseUp(appointment, e);
            }
			base.OnMouseLeftButtonUp(e);
		}

		private void RootVisual_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			isSelecting = false;
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Key release ends the navigation batch that NavigateLeft and NavigateRight begin.
			isKeyDown = false;
			Scheduler.EndNavigation();
			base.OnKeyUp(e);
		}

        private IAppointment GetSelectionAppointment()
		{
            return GetSelectionAppointment(0);
        }

        /// <summary>
        /// The search runs forward from startIndex for the first enabled and visible appointment in
        /// View.Appointments, and returns null past the end.
        /// </summary>
        private IAppointment GetSelectionAppointment(int startIndex)
        {
            for (int i = startIndex; i < this.View.Appointments.Count; i++)
            {
                IAppointment app = this.View.Appointments[i];
                if (app.IsEnabled && app.IsVisible)
                {
                    return app;
                }
            }
            return null;
        }
         

        /// <summary>
        /// The search runs backward from endIndex down to startIndex. An endIndex of -1 means the
        /// loop does not run and null is returned.
        /// </summary>
        private IAppointment GetSelectionAppointment(int startIndex, int endIndex)
        {
            for (int i = endIndex; i >= startIndex; i--)
            {
                IAppointment app = this.View.Appointments[i];
                if (app.IsEnabled && app.IsVisible)
                {
                    return app;
                }
            }
            return null;
        }
    

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			isKeyDown = true;
			// Keys already handled by the base class are skipped. Escape during an all-day move
			// undoes that move before the general handling runs.
			if (e.Handled)
			{
				return;
			}
			if (e.Key == Key.Escape)
			{
				if ((this.DayViewAllDayArea != null) && (this.DayViewAllDayArea.MoveInteraction.IsMoving))
				{
					this.DayViewAllDayArea.MoveInteraction.EndMoveAndUndoChanges();
				}
			}
			HandleKeyDown(this, e);
		}

		private void SetFocusFromKeyBoard(object sender, KeyEventArgs e)
		{
			object focused = FocusManager.GetFocusedElement();
			if (focused != null)
			{
				// Focus is taken whenever the focused element's exact type is neither of these
				// two. A subclass of either type therefore counts as somewhere else.
				if (focused.GetType() != typeof(DayViewAllDayArea) && focused.GetType() != typeof(DayViewArea))
				{
					this.Focus();
				}
			}
		}

		/// <summary>
		/// Tab, Enter and Space are handled first. With no selected cell, the arrow keys move from
		/// the selected appointment onto a cell. With selected cells, navigation starts from the
		/// first selected cell.
		/// </summary>
		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			IAppointment selectedAppointment = null;
			SchedulerCell cell = null;
			HandleTabNavigation(e, ref selectedAppointment, ref cell);

			SchedulerCell currentCell = null;
			SchedulerCell cellToSelect = null;
			if (SelectedCells.Length == 0)
			{
				selectedAppointment = GetSelectedAppointment();
				if (selectedAppointment != null)
				{
					Key key = e.Key;

					switch (key)
					{
						case Key.Left:
							TimeSpan timeSpan = selectedAppointment.Duration;
							if (timeSpan.TotalDays < 1.0)
							{
								// Left from a timed appointment selects the cell at the same time
								// on the previous day, and falls back to the appointment's own
								// start cell. Day-long appointments do the same with the all-day
								// area's cells.
								cellToSelect = GetCell(selectedAppointment.From.AddDays(-1));
								if (cellToSelect != null)
								{
									SelectCellAndEnsureVisible(cellToSelect);
									break;
								}
								cellToSelect = GetCell(selectedAppointment.From);
								if (cellToSelect != null)
								{
									SelectCellAndEnsureVisible(cellToSelect);
									break;
								}
							}
							else
							{
								cellToSelect = DayViewAllDayArea.GetCell(selectedAppointment.From.AddDays(-1));
								if (cellToSelect != null)
								{
									ClearAppointmentsSelection();
									DayViewAllDayArea.SelectCell(cellToSelect);
									break;
								}
								cellToSelect = DayViewAllDayArea.GetCell(selectedAppointment.From);
								if (cellToSelect != null)
								{
									ClearAppointmentsSelection();
									DayViewAllDayArea.SelectCell(cellToSelect);
								}
							}
							break;
						case Key.Right:
							{
								TimeSpan timeSpan2 = selectedAppointment.Duration;
								if (timeSpan2.TotalDays < 1.0)
								{
									cellToSelect = GetCell(selectedAppointment.From.AddDays(1));
									if (cellToSelect != null)
									{
										SelectCellAndEnsureVisible(cellToSelect);
										break;
									}
									cellToSelect = GetCell(selectedAppointment.From);
									if (cellToSelect != null)
									{
										SelectCellAndEnsureVisible(cellToSelect);
										break;
									}
								}
								else
								{
									cellToSelect = DayViewAllDayArea.GetCell(selectedAppointment.From.AddDays(1));
									if (cellToSelect != null)
									{
										ClearAppointmentsSelection();
										DayViewAllDayArea.SelectCell(cellToSelect);
										break;
									}
									cellToSelect = DayViewAllDayArea.GetCell(selectedAppointment.From);
									if (cellToSelect != null)
									{
										ClearAppointmentsSelection();
										DayViewAllDayArea.SelectCell(cellToSelect);
									}
								}
								break;
							}
						case Key.Up:
							try
							{
								TimeSpan timeSpan3 = selectedAppointment.Duration;
								if (timeSpan3.TotalDays < 1.0)
								{
									// Up selects the cell one timeslot before the start; for
									// example, a start of 10:00 with 30-minute slots selects
									// 09:30. The 60-minute fallback applies when the view field is
									// null.
									int num = (view != null) ? view.TimeslotMinutes : 60;
									cellToSelect = GetCell(selectedAppointment.From.AddMinutes((double)(-num)));
									if (cellToSelect != null)
									{
										SelectCellAndEnsureVisible(cellToSelect);
									}
									break;
								}
								cellToSelect = DayViewAllDayArea.GetCell(selectedAppointment.From.Date);
								if (cellToSelect != null)
								{
									ClearAppointmentsSelection();
									DayViewAllDayArea.SelectCell(cellToSelect);
								}
								break;
							}
							catch (Exception)
							{
								break;
							}
						case Key.Down:
							try
							{
								TimeSpan timeSpan4 = selectedAppointment.Duration;
								if (timeSpan4.TotalDays < 1.0)
								{
									// Down selects the cell at the appointment's end time, which
									// is the slot just after it, provided the end falls on a slot
									// boundary.
									cellToSelect = GetCell(selectedAppointment.To);
									if (cellToSelect != null)
									{
										SelectCellAndEnsureVisible(cellToSelect);
									}
									break;
								}
								// For a day-long appointment, Down selects this grid's cell at
								// midnight of its start date, if the grid has one.
								cellToSelect = GetCell(selectedAppointment.From.Date);
								if (cellToSelect != null)
								{
									ClearAppointmentsSelection();
									SelectCellAndEnsureVisible(cellToSelect);
								}
								break;
							}
							catch (Exception)
							{
								break;
							}
					}
				}
				return;
			}
			// The first selected cell is the reference point. For navigation keys, both areas are
			// cleared first so that the Navigate methods start from an empty selection.
			currentCell = SelectedCells[0];
			if (IsNavigationKey(e.Key))
			{
				DayViewAllDayArea.UnSelectAllCells();
				ClearCellsSelection();
			}
			switch (e.Key)
			{
			case Key.Left:
				NavigateLeft(currentCell);
				break;
			case Key.Right:
				NavigateRight(currentCell);
				break;
			case Key.Up:
				NavigateUp(currentCell);
				break;
			case Key.Down:
				NavigateDown(currentCell);
				break;
			case Key.Home:
				cellToSelect = GetCell(0, currentCell.Column);
				SelectCellAndEnsureVisible(cellToSelect);
				break;
			case Key.End:
				cellToSelect = GetCell(this.RowsCount - 1, currentCell.Column);
				SelectCellAndEnsureVisible(cellToSelect);
				break;
			case Key.PageDown:
				{
					// PageDown aims one control height below the current cell's top, capped at
					// ViewPort.Bottom, one pixel inside the cell's left edge. PageUp aims the same
					// distance up, capped at 0. A point with no cell gives null, and nothing is
					// selected.
					Point p1 = new Point(currentCell.Bounds.Left + 1d
						, Math.Min(ViewPort.Bottom, currentCell.Bounds.Top + this.ActualHeight));
					cellToSelect = HitTestCell(p1);
					SelectCellAndEnsureVisible(cellToSelect);
					break;
				}
			case Key.PageUp:
				{
					Point p2 = new Point(currentCell.Bounds.Left + 1d
						, Math.Max(0, currentCell.Bounds.Top - this.ActualHeight));
					cellToSelect = HitTestCell(p2);
					SelectCellAndEnsureVisible(cellToSelect);
					break;
				}
			}
		}

		private bool IsNavigationKey(Key key)
		{
			switch (key)
			{
			case Key.Left:
			case Key.Right:
			case Key.Up:
			case Key.Down:
			case Key.Home:
			case Key.End:
			case Key.PageDown:
			case Key.PageUp:
				return true;
			default:
				return false;
			}
		}

		private void HandleTabNavigation(KeyEventArgs e, ref IAppointment selectedAppointment, ref SchedulerCell cell)
		{
			// Tab moves to the next enabled, visible appointment in View.Appointments order, and
			// Shift+Tab moves to the previous one. With nothing selected, the first one is chosen.
			// Enter and Space fall through to the code below, and every other key returns.
			switch (e.Key)
			{
			case Key.Tab:
				{
					selectedAppointment = GetSelectedAppointment();
					if (selectedAppointment != null)
					{
						int index = View.Appointments.IndexOf(selectedAppointment);

						if (Keyboard.Modifiers == ModifierKeys.Shift)
						{
							index--;
                            selectedAppointment = GetSelectionAppointment(0, index);
						}
						else
						{
							index++;
                            selectedAppointment = GetSelectionAppointment(index);
						}
						if (selectedAppointment != null)
						{
							ClearAppointmentsSelection();
							// The selection changes only while the moved index is still inside the
							// collection, so Tab at the last appointment leaves the current
							// selection cleared.
							if (index < View.Appointments.Count)
							{
								ClearCellsSelection();
                                ResetSelection();
								SelectAppointment(selectedAppointment);
								e.Handled = true;
							}
						}
					}
					else
					{
                        selectedAppointment = GetSelectionAppointment();
						if (selectedAppointment != null)
						{
							ClearAppointmentsSelection();
							ClearCellsSelection();
                            ResetSelection();
							SelectAppointment(selectedAppointment);
							e.Handled = true;
						}
					}
					return;
				}
			case Key.Enter:
			case Key.Space:
				break;
			default:
				return;
			}
			if (SelectedCells.Length > 0)
			{
				cell = SelectedCells[0];
			}
			if (cell != null)
			{
				// With cells selected, a new appointment covers the earliest to the latest
				// selected cell plus one slot. For example, selecting 09:00 and 09:30 with
				// 30-minute slots gives 09:00 to 10:00. Without cells, the selected appointment's
				// dialog opens.
				DateTime minDate = GetMinCellDateInSelection();
				DateTime maxDate = GetMaxCellDateInSelection();
				ClearCellsSelection();
                ResetSelection();
				int num = (view != null) ? view.TimeslotMinutes : 60;
				IAppointment appointment = Scheduler.CreateAppointment();
				appointment.From = minDate;
				appointment.To = maxDate.AddMinutes((double)num);
				if (View.SelectedResource != null)
				{
					appointment.ResourceId = View.SelectedResource.Id;
				}
				Scheduler.ShowAppointmentDialog(appointment);
			}
			else
			{
				selectedAppointment = GetSelectedAppointment();
				if (selectedAppointment != null)
				{
					Scheduler.ShowAppointmentDialog(selectedAppointment);
				}
			}
		}

		private void SelectCellAndEnsureVisible(SchedulerCell cellToSelect)
		{
			// The method does nothing for a null cell, so callers can pass a hit test result
			// directly. The grid scrolls so that the newly selected cell is fully visible.
			if (cellToSelect != null)
			{
				ClearAppointmentsSelection();
				ClearCellsSelection();
                ResetSelection();
				SelectCell(cellToSelect);
				EnsureCellVisible(cellToSelect);
			}
		}

		public Rect ViewPort
		{
			get
			{
				// The viewport multiplies the first column's width and the first row's height by
				// the counts, so it matches the real table only when all columns and rows are the
				// same size.
				Rect result = new Rect(0, 0, ColumnsCount * GetColumnWidth(0), RowsCount * GetRowHeight(0));
				return result;
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (ResizeInteraction.IsResizing)
			{
				base.OnMouseMove(e);
				return;
			}

			Point point = e.GetPosition(cellsArea);
			SchedulerCell cell = HitTestCell(point);
			// While a drag selection is active, each move over a cell makes that cell the moving
			// end and reselects the whole range from the anchor.
			if (isSelecting)
			{
				if (cell != null)
				{
					toCell = cell;
					SelectCells(fromCell, toCell);
				}
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// These parts are the ones DoDefaultLayout, the horizontal scroll handler and
		/// UpdateScrollOffset need. Any null makes those methods return without changing anything.
		/// </summary>
		protected virtual bool ValidateChildren()
		{
			if (content == null)
			{
				return false;
			}
			
			if (timeslotsPresenter == null)
			{
				return false;
			}

			if (workTimeBorder == null)
			{
				return false;
			}

			if (selectionBorder == null)
			{
				return false;
			}

			if (cellsArea == null)
			{
				return false;
			}

			if (layoutPresenter == null)
			{
				return false;
			}

			if (vScrollBar == null)
			{
				return false;
			}

			if (daysHeader == null)
			{
				return false;
			}

			if (allDayBorder == null)
			{
				return false;
			}

            if (appointmentFeedback == null)
			{
				return false;
			}

			if (feedback == null)
			{
				return false;
			}

			if (headers == null)
			{
				return false;
			}
			return true;
		}

		public override void Render()
		{
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }
			DayView dayView = this.View as DayView;
			// TimeslotType is copied from the view before rendering, so the cells are rebuilt with
			// the view's current slot length.
			TimeslotType = dayView.TimeslotType;
			base.Render();
			ApplyViewToChidren();
			if (DaysHeader != null)
			{
				DaysHeader.UpdateElements();
			}
			DoDefaultLayout();
			UpdateAppointments(true);
			if (this.DayViewAllDayArea != null)
			{
                this.DayViewAllDayArea.Render();
			}
		}

		/// <summary>
		/// Layout is skipped when the element is hidden, when a required part is missing, or when
		/// the size is zero or not finite. Otherwise the layers are placed at the presenter width
		/// and at -scrollOffset, sized to the table, the scroll bars are set up, and the method
		/// ends with the all-day layout, the horizontal offset and DrawCells.
		/// </summary>
		public virtual void DoDefaultLayout()
		{
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }
			bool isValid = ValidateChildren();
			if (!isValid)
			{
				return;
			}
            this.timeslotsPresenter.SetValue(Canvas.LeftProperty, 0d);
            this.timeslotsPresenter.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.workTimeBorder.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.resourceBorder.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth);
            this.resourceBorder.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.SelectionBorder.SetValue(Canvas.LeftProperty, TimeslotsPresenterWidth);
            this.SelectionBorder.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.cellsArea.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth);
            this.cellsArea.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.feedback.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth);
            this.cellsTemplatesArea.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth);
            this.cellsTemplatesArea.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.appointmentsArea.SetValue(Canvas.LeftProperty, this.TimeslotsPresenterWidth);
            this.appointmentsArea.SetValue(Canvas.TopProperty, -this.scrollOffset);
            this.allDayBorder.SetValue(Canvas.TopProperty, this.DayHeaderElementHeight);
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            if (double.IsNaN(this.ActualWidth) || double.IsInfinity(this.ActualWidth) 
                || this.ActualWidth < 0)
            {
                width = 0;
            }
            if (double.IsNaN(this.ActualHeight) || double.IsInfinity(this.ActualHeight) 
                || this.ActualHeight < 0)
            {
                height = 0;
            }

            if (height == 0 || width == 0)
            {
                return;
            }
            // The vertical scrollbar's left is the width minus the scrollbar width minus the
            // presenter width. For example, 800 - 18 - 53 gives 729, and negative results become
            // 0.
            double hLeft = width - this.ScrollBarWidth - this.TimeslotsPresenterWidth;
            if (hLeft < 0)
            {
                hLeft = 0;
            }
            this.vScrollBar.SetValue(Canvas.LeftProperty, hLeft);
            this.vScrollBar.SetValue(Canvas.TopProperty, 0d);
            double tableHeight = this.TimeslotsPresenter.GetHeight();
            double tableWidth = GetDefaultTableWidth();
            if (tableHeight < 0)
            {
                return;
            }
            if (tableWidth < 0)
            {
                return;
            }
            this.cellsArea.Width = tableWidth;
            this.cellsArea.Height = tableHeight;
            this.resourceBorder.Width = tableWidth;
            this.resourceBorder.Height = tableHeight;
            this.cellsTemplatesArea.Width = tableWidth;
            this.cellsTemplatesArea.Height = tableHeight;
            this.appointmentFeedback.Width = tableWidth;
            this.appointmentFeedback.Height = height;
            this.appointmentFeedback.Margin = new Thickness(this.TimeslotsPresenterWidth, 0, 0, 0);
            this.headers.Height = this.AllDayElementHeight + this.DayHeaderElementHeight;
            
            this.headerVScrollBar.Height = this.headers.Height;
            this.AppointmentsArea.Width = tableWidth;
            this.AppointmentsArea.Height = tableHeight;

            // When the table is taller than the control, Maximum is the table height minus the
            // control height plus the two header heights. For example, 1200 - 500 + 25 + 25 gives
            // 750. Otherwise the scroll position returns to 0 and the bar is hidden.
            if (tableHeight > height)
            {
                this.vScrollBar.Visibility = Visibility.Visible;
                this.vScrollBar.Minimum = 0;
                this.vScrollBar.SmallChange = this.TimeslotHeight;
                this.vScrollBar.Maximum = tableHeight - height
                    + this.AllDayElementHeight + this.DayHeaderElementHeight;
                this.vScrollBar.LargeChange = this.TimeslotHeight;
            }
            else
            {
                this.vScrollBar.Value = 0;
                this.vScrollBar.Visibility = Visibility.Collapsed;
            }
            this.HScrollBar.Visibility = Visibility.Collapsed;
            this.BottomLeftEdgePart.Visibility = Visibility.Collapsed;

            // Handlers are removed before they are added, so repeated layouts keep exactly one
            // subscription each.
            this.vScrollBar.ValueChanged -= vScrollBar_ValueChanged;
            this.vScrollBar.ValueChanged += vScrollBar_ValueChanged;
            // The Scroll handler is hooked only when the item count is over the limit at layout
            // time, and once hooked it stays.
            if (appointments.Count > AutoEnableFastRenderingAppointmentsLimit)
            {
                vScrollBar.Scroll -= vScrollBar_Scroll;
                vScrollBar.Scroll += vScrollBar_Scroll;
            }
            this.headerVScrollBar.ValueChanged -= headerVScrollBar_ValueChanged;
            this.headerVScrollBar.ValueChanged += headerVScrollBar_ValueChanged;
            this.DayViewAllDayArea.DoDefaultLayout();
            this.UpdateHScrollOffset();
            this.DrawCells();
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Dragging the thumb hides the whole appointments layer, and EndScroll shows it again.
            if (e.ScrollEventType == ScrollEventType.EndScroll)
            {
                this.SetAppointmentsVisibility(Visibility.Visible);
                return;
            }
            if (e.ScrollEventType == ScrollEventType.ThumbPosition ||
                e.ScrollEventType == ScrollEventType.ThumbTrack)
            {
                this.SetAppointmentsVisibility(Visibility.Collapsed);
                return;
            }
        }
        
        private void SetAppointmentsVisibility(Visibility visibility)
        {
            this.appointmentsArea.Visibility = visibility;
       }

        private void hScrollBar_ValueChanged(object sender
            , RoutedPropertyChangedEventArgs<double> e)
        {
            bool isValid = ValidateChildren();
            if (!isValid)
            {
                return;
            }
            this.UpdateHScrollOffset();
            this.AppointmentsLayout(this.appointments);
        }

        public virtual void UpdateHScrollOffset()
        {
            // The grid layers are shifted left by the horizontal scroll value, starting at the
            // presenter width. The work-time border adds its stored X from InitializeCells, and
            // the headers move by the raw offset.
            this.hScrollOffset =  this.hScrollBar.Value;
            double diff = (this.TimeslotsPresenterWidth - hScrollOffset);
            object tagValue = workTimeBorder.Tag;
            Point workTimePoint = new Point(0, 0);
            if (tagValue != null)
            {
                workTimePoint = (Point)tagValue;
            }
            this.WorkTimeBorder.SetValue(Canvas.LeftProperty, workTimePoint.X + diff);
            this.SelectionBorder.SetValue(Canvas.LeftProperty, diff);
            this.cellsArea.SetValue(Canvas.LeftProperty, diff);
            this.appointmentsArea.SetValue(Canvas.LeftProperty, diff);
            this.allDayBorder.SetValue(Canvas.LeftProperty, -hScrollOffset);
            this.daysHeader.SetValue(Canvas.LeftProperty, -hScrollOffset);
            this.daysHeader.Margin = new Thickness(-hScrollOffset, this.daysHeader.Margin.Top,
               this.daysHeader.Margin.Right, this.daysHeader.Margin.Bottom);
        }

		public void UpdateScrollOffset()
		{
			bool isValid = ValidateChildren();

			if (!isValid)
			{
				return;
			}

			// A negative offset is raised to 0 before it is applied, so layers never move below
			// their resting position.
			if (scrollOffset < 0)
			{
				scrollOffset = 0;
			}
            Point workTimeOffest = (Point)this.WorkTimeBorder.Tag;
			this.timeslotsPresenter.SetValue(Canvas.TopProperty, -scrollOffset);
            this.workTimeBorder.SetValue(Canvas.TopProperty, workTimeOffest.Y - scrollOffset);
			this.SelectionBorder.SetValue(Canvas.TopProperty, -scrollOffset);
			this.cellsArea.SetValue(Canvas.TopProperty, -scrollOffset);
            this.cellsTemplatesArea.SetValue(Canvas.TopProperty, -scrollOffset);
			UpdateTimeslotsLinesHeight();
			this.appointmentsArea.SetValue(Canvas.TopProperty, -scrollOffset);
			// When custom row heights exist, the horizontal lines are computed again without being
			// added to the canvas.
			if (this.timeslotsPresenter.TimeslotHeights.Count > 0)
			{
				int timeSlotsCount = this.TimeslotsPresenter.GetTimeslotsCount();
				double width = GetTableWidth();
				DrawHorizontalCells(timeSlotsCount, width, false);
			}
		}

		public double GetDefaultTableWidth()
		{
			View view = this.View;
			if (view == null)
			{
				return 0;
			}

			// The default width is what is left after the presenter's actual width and the
			// scrollbar width, with a minimum of 0. It returns 0 without a view.
			double res = ActualWidth - timeslotsPresenter.ActualWidth - ScrollBarWidth;
			if (res < 0)
			{
				res = 0;
			}

			return res;
		}
        
        private double GetTableWidth()
        {
            // Once any day width has been set by SetColumnWidth, the table width is the header's
            // total width instead of the space left over.
            if (this.DaysHeader.DayWidths.Count > 0)
            {
                return this.DaysHeader.GetWidth();
            }
            double w = this.GetDefaultTableWidth();
            return w;
        }

        public bool EnsureCellVisible(SchedulerCell cell)
        {
            if (cell == null)
            {
                return false;
            }
            if (this.vScrollBar == null)
            {
                return false;
            }

            // The visible height excludes the all-day border and the days header. A cell above the
            // scroll position is scrolled to its top, and a cell whose bottom reaches past the
            // visible band is scrolled so its bottom aligns. For example, a value of 100, a
            // visible height of 400 and a bottom at 520 give 120.
            double allDayHeight = this.AllDayBorder.ActualHeight;
            double daysHeaderHeight = this.DaysHeader.ActualHeight;
            double heightPossible = this.ActualHeight - allDayHeight - daysHeaderHeight;
            if (this.vScrollBar.Value > cell.Bounds.Top)
            {
                this.vScrollBar.Value = cell.Bounds.Top;
            }
            else
            {
                Rect r = cell.Bounds;
                if (r.Bottom >= this.vScrollBar.Value + heightPossible)
                {
                    this.vScrollBar.Value = cell.Bounds.Bottom - heightPossible;
                }
            }
            return true;
        }

        public int GetCurrentRow()
        {
            if (this.TimeslotsPresenter == null)
            {
                return -1;
            }
            if (this.timeslotsPresenter.TimeslotHeights.Count == 0)
            {
                // With uniform rows, the row is the offset divided by the row height, rounded; for
                // example, 130 / 25 gives 5. With custom heights it is the first row whose running
                // top reaches the offset, or -1 when the offset is past the last row.
                int res = (int)Math.Round(this.scrollOffset / this.TimeslotHeight);
                return res;
            }

            double height = 0;
            int count = this.timeslotsPresenter.GetTimeslotsCount();
            for (int i = 0; i < count; i++)
            {
                if (height >= this.scrollOffset)
                {
                    return i;
                }
                height += this.TimeslotsPresenter.GetRowHeight(i);
            }
            return -1;
        }

        public override double GetRowHeight(int rowIndex)
        {
            return this.TimeslotsPresenter.GetRowHeight(rowIndex);
        }

		private void UpdateTimeslotsLinesHeight()
		{
			
		}

        public int AutoEnableFastRenderingAppointmentsLimit
        {
            get
            {
                return this.autoEnableFastRenderingAppointmentsLimit;
            }
            set
            {
                this.autoEnableFastRenderingAppointmentsLimit = value;
            }
        }

		private void vScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Each scroll step stores the new offset, moves the layers, and then decides which
			// items stay visible.
			scrollOffset = e.NewValue;
            UpdateScrollOffset();
            ApplyFastRenderingToAppointments();         
		}

        private void ApplyFastRenderingToAppointments()
        {
            // Over the limit, items that end above the scroll position, or start at or below it
            // plus the content height, are collapsed. All other items are made visible.
            if (this.appointments.Count > AutoEnableFastRenderingAppointmentsLimit)
            {
                double h = this.Content.ActualHeight;
                foreach (AppointmentItem item in appointments)
                {
                    Visibility vis = Visibility.Visible;
                    Rect b = item.Bounds;
                    if (b.Bottom < this.vScrollBar.Value)
                    {
                        vis = Visibility.Collapsed;
                    }
                    else
                    {
                        if (item.Bounds.Top >= this.vScrollBar.Value + h)
                        {
                            vis = Visibility.Collapsed;
                        }
                    }
                    item.Visibility = vis;
                }
            }
        }

		/// <summary>
		/// Once loaded, the items are built and the clip is set, because ActualWidth and
		/// ActualHeight now have real values.
		/// </summary>
		private void DayViewUIElement_Loaded(object sender, RoutedEventArgs e)
		{
			UpdateAppointments(true);
			UpdateClipRegion();
		}

		private void ApplyViewToChidren()
		{
			// Each child gets the same scheduler and view. The header and the all-day area also
			// get a reference back to this element.
			if (timeslotsPresenter != null)
			{
				timeslotsPresenter.Scheduler = Scheduler;
				timeslotsPresenter.View = View;
			}
			if (daysHeader != null)
			{
				daysHeader.Scheduler = Scheduler;
				daysHeader.View = View;
				daysHeader.parentDayViewUIElement = this;
			}
			if (allDayElement != null)
			{
				allDayElement.Scheduler = Scheduler;
				allDayElement.View = View;
				allDayElement.parentDayViewUIElement = this;
			}
		}
		public void Dispose()
		{
            // Dispose detaches the handlers added in OnApplyTemplate and DoDefaultLayout, disposes
            // the header and all-day children, and stops the drag timer. The timer field is null
            // afterwards, so ShowFeedback must not run after Dispose.
            this.Loaded -= DayViewUIElement_Loaded;
			this.LayoutUpdated -= DayViewUIElement_LayoutUpdated;
			if (appointmentsArea != null)
			{
			   this.appointmentsArea.Children.Clear();
			}
			if (Application.Current.RootVisual != null)
			{
			   Application.Current.RootVisual.MouseLeftButtonUp -= RootVisual_MouseLeftButtonUp;
			}
			if (vScrollBar != null)
			{
				vScrollBar.ValueChanged -= vScrollBar_ValueChanged;
			}
			if (headerVScrollBar != null)
			{
				headerVScrollBar.ValueChanged -= headerVScrollBar_ValueChanged;
			}
			if (DaysHeader != null)
			{
				DaysHeader.Dispose();
			}
			if (this.DayViewAllDayArea != null)
			{
				this.DayViewAllDayArea.Dispose();
			}
            // RemoveHandler with a new delegate for the same method and target removes the earlier
            // registration, because delegates compare equal by target and method.
            this.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(SetFocusFromKeyBoard));
            this.SizeChanged -= DayViewUIElement_SizeChanged;
            this.dragTimer.Tick -= dragTimer_Tick;
            this.dragTimer.Stop();
            this.dragTimer = null;
            if (View != null)
            {
                this.View.PropertyChanged -= View_PropertyChanged;
            }
		}
    }
}
