using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System;
using System.Globalization;
using RalleLio.Utilities;
using RalleLio.Silverlight.Menu;

namespace RalleLio.Silverlight.Controls.Scheduler
{
	/// <summary>
	/// The aspect of the <see cref="Scheduler"/> control which is responsible for the date and
	/// view navigation functions.
	/// </summary>
	public class NavigationElement : Control, ISchedulerElement, INotifyPropertyChanged
	{

		#region Constructor & Destructor

		#region NavigationElement()
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationElement"/> class.
		/// </summary>
		public NavigationElement()
		{
			// Lets the control pick up its default template from the theme entry keyed by this
			// type.
			DefaultStyleKey = typeof(NavigationElement);
		}
		#endregion

		#region NavigationElement(Scheduler scheduler, View view)

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationElement"/> class.
		/// </summary>
		/// <param name="scheduler"><see cref="Scheduler"/></param>
		/// <param name="view"><see cref="View"/></param>
		public NavigationElement(Scheduler scheduler, View view)
			: this()
		{
			// The view is assigned before the scheduler, so the UpdateRendering call raised by the
			// View setter returns early while the scheduler is still null.
			this.View = view;
			// This assigns the field directly, not the Scheduler property. No handler is attached
			// to the scheduler's PropertyChanged here, and ApplyStrings is not run.
			this.scheduler = scheduler;
		}

		#endregion

		#endregion		

		#region NavigationArrowButtonStyle

		/// <summary>
		/// Gets/Sets a <see cref="Style"/> used by back and forward navigation arrow buttons.
		/// </summary>
		public Style NavigationArrowButtonStyle
		{
			get
			{
				return (Style)GetValue(NavigationArrowButtonStyleProperty);
			}
			set
			{
				SetValue(NavigationArrowButtonStyleProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="NavigationArrowButtonStyle"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NavigationArrowButtonStyleProperty =
			DependencyProperty.Register("NavigationArrowButtonStyle",
			 typeof(Style),
			 typeof(NavigationElement),
			 new PropertyMetadata(null, OnNavigationArrowButtonStylePropertyChanged));

		private static void OnNavigationArrowButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			
		}

		#endregion

		#region NavigationCalendarStyle

		/// <summary>
		/// Gets/Sets a <see cref="Style"/> used by the navigation calendar.
		/// </summary>
		public Style NavigationCalendarStyle
		{
			get
			{
				return (Style)GetValue(NavigationCalendarStyleProperty);
			}
			set
			{
				SetValue(NavigationCalendarStyleProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="NavigationCalendarStyle"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NavigationCalendarStyleProperty =
			DependencyProperty.Register("NavigationCalendarStyle",
			 typeof(Style),
			 typeof(NavigationElement),
			 new PropertyMetadata(null, OnNavigationCalendarStylePropertyChanged));

		private static void OnNavigationCalendarStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			
		}

		#endregion

		#region NavigationDropDownButtonStyle

		/// <summary>
		/// Gets/Sets a <see cref="Style"/> used by the navigation drop down button.
		/// </summary>
		public Style NavigationDropDownButtonStyle
		{
			get
			{
				return (Style)GetValue(NavigationDropDownButtonStyleProperty);
			}
			set
			{
				SetValue(NavigationDropDownButtonStyleProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="NavigationDropDownButtonStyle"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NavigationDropDownButtonStyleProperty =
			DependencyProperty.Register("NavigationDropDownButtonStyle",
			 typeof(Style),
			 typeof(NavigationElement),
			 new PropertyMetadata(null, OnNavigationDropDownButtonStylePropertyChanged));

		private static void OnNavigationDropDownButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{

		}

		#endregion
		
		#region NavigationButtonStyle

		/// <summary>
		/// Gets/Sets a <see cref="Style"/> used by Day,Week,Month and Work Week Buttons.
		/// </summary>
		public Style NavigationButtonStyle
		{
			get
			{
				return (Style)GetValue(NavigationButtonStyleProperty);
			}
			set
			{
				SetValue(NavigationButtonStyleProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="NavigationButtonStyle"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NavigationButtonStyleProperty =
			DependencyProperty.Register("NavigationButtonStyle",
			 typeof(Style),
			 typeof(NavigationElement),
			 new PropertyMetadata(null, OnNavigationButtonStylePropertyChanged));

		private static void OnNavigationButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{

		}

		
		#endregion
		
		#region Scheduler
		private Scheduler scheduler;

		/// <summary>
		/// Gets the <see cref="Scheduler"/>.
		/// </summary>
		public Scheduler Scheduler
		{
			get
			{
				return scheduler;
			}
			internal set
			{
				scheduler = value;
				// The value must not be null, or this line throws. The subscription forwards
				// view-mode, localization and culture changes from the scheduler to this bar.
				scheduler.PropertyChanged += new PropertyChangedEventHandler(scheduler_PropertyChanged);
				// Before OnApplyTemplate the buttons are still null and this sets nothing, which
				// is why OnApplyTemplate calls ApplyStrings again.
				ApplyStrings();
			}
		}

		void scheduler_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DisplayViewMode")
			{
				// viewMode holds the mode this bar last switched to through a Check method. When
				// the scheduler reports that same mode, the toggles already match and nothing is
				// redone.
				if (viewMode == Scheduler.DisplayViewMode)
				{
					return;
				}
				// Modes other than these four leave the toggle buttons as they are.
				switch (Scheduler.DisplayViewMode)
				{
					case ViewMode.Week:
						CheckWeekButton();
						break;
					case ViewMode.WorkWeek:
						CheckWorkWeekButton();
						break;
					case ViewMode.Month:
						CheckMonthButton();
						break;
					case ViewMode.Day:
						CheckDayButton();
						break;
				}
			}
			else if (e.PropertyName == "Localization" || e.PropertyName == "Culture")
			{
				// Button captions come from Localization and the header text is formatted with
				// Scheduler.Culture, so a change to either needs both refreshed.
				ApplyStrings();
				UpdateRendering();
			}
		}
		#endregion

		#region View

		private View view;
		private ViewMode viewMode;

		/// <summary>
		/// Gets/Sets the current <see cref="View"/>
		/// </summary>
		public View View
		{
			get { return view; }
			set
			{
				// Assigning the view that is already set does nothing, so its handler is never
				// attached twice.
				if (value != View)
				{
					// Unwire must run while the field still refers to the old view, so that view's
					// handler is removed before the field is overwritten.
					Unwire();
					view = value;					
					Wire();
					OnPropertyChanged("View");
				}
			}
		}

		private void Unwire()
		{
			if (view != null)
			{
				view.PropertyChanged -= value_PropertyChanged;
			}
		}

		private void Wire()
		{
			if (view != null)
			{
				view.PropertyChanged += new PropertyChangedEventHandler(value_PropertyChanged);
			}
		}

		void value_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change of From redraws the header text.
			if (e.PropertyName == "From")
			{
				UpdateRendering();
			}
		}
		#endregion
		
		#region MonthViewFormatString,DayViewShortFormatString,DayViewFormatString,WeekViewFormatString

		/// <summary>
		/// Identifies the <see cref="MonthButtonVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MonthButtonVisibilityProperty =
			DependencyProperty.Register("MonthButtonVisibility",
			 typeof(Visibility),
			 typeof(NavigationElement),
			 new PropertyMetadata(Visibility.Visible, OnButtonVisibilityPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="DayButtonVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty DayButtonVisibilityProperty =
			DependencyProperty.Register("DayButtonVisibility",
			 typeof(Visibility),
			 typeof(NavigationElement),
			 new PropertyMetadata(Visibility.Visible, OnButtonVisibilityPropertyChanged));


		/// <summary>
		/// Identifies the <see cref="WeekButtonVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty WeekButtonVisibilityProperty =
			DependencyProperty.Register("WeekButtonVisibility",
			 typeof(Visibility),
			 typeof(NavigationElement),
			 new PropertyMetadata(Visibility.Visible, OnButtonVisibilityPropertyChanged));


		/// <summary>
		/// Identifies the <see cref="WorkWeekButtonVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty WorkWeekButtonVisibilityProperty =
			DependencyProperty.Register("WorkWeekButtonVisibility",
			 typeof(Visibility),
			 typeof(NavigationElement),
			 new PropertyMetadata(Visibility.Visible, OnButtonVisibilityPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="NavigationButtonsVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NavigationButtonsVisibilityProperty =
			DependencyProperty.Register("NavigationButtonsVisibility",
			 typeof(Visibility),
			 typeof(NavigationElement),
			 new PropertyMetadata(Visibility.Visible, OnButtonVisibilityPropertyChanged));


		/// <summary>
		/// Gets/Sets the Month Button visibility
		/// </summary>
		public Visibility MonthButtonVisibility
		{
			get
			{
				return (Visibility)GetValue(MonthButtonVisibilityProperty);
			}
			set
			{
				SetValue(MonthButtonVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets/Sets the Day Button visibility
		/// </summary>
		public Visibility DayButtonVisibility
		{
			get
			{
				return (Visibility)GetValue(DayButtonVisibilityProperty);
			}
			set
			{
				SetValue(DayButtonVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets/Sets the Week Button visibility
		/// </summary>
		public Visibility WeekButtonVisibility
		{
			get
			{
				return (Visibility)GetValue(WeekButtonVisibilityProperty);
			}
			set
			{
				SetValue(WeekButtonVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets/Sets the Work Week Button visibility
		/// </summary>
		public Visibility WorkWeekButtonVisibility
		{
			get
			{
				return (Visibility)GetValue(WorkWeekButtonVisibilityProperty);
			}
			set
			{
				SetValue(WorkWeekButtonVisibilityProperty, value);
			}
		}
		
		/// <summary>
		/// Gets/Sets the Navigation Buttons visibility
		/// </summary>
		public Visibility NavigationButtonsVisibility
		{
			get
			{
				return (Visibility)GetValue(NavigationButtonsVisibilityProperty);
			}
			set
			{
				SetValue(NavigationButtonsVisibilityProperty, value);
			}
		}

		private static void OnButtonVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NavigationElement navigationElement = d as NavigationElement;
		}

		#region WeekViewFormatString
		/// <summary>
		/// With From on the 3rd and To on the 10th of a month, the header reads "&lt;month&gt; 03 -
		/// 09, &lt;year&gt;", because UpdateRendering passes To minus one day.
		/// </summary>
		private string weekViewFormatString = "{0:MMMM dd} - {1:dd, yyyy}";

		/// <summary>
		/// Gets/Sets the format string used to display the day.
		/// </summary>
		public string WeekViewFormatString
		{
			get
			{
				return weekViewFormatString;
			}
			set
			{
				if (value != weekViewFormatString)
				{
					weekViewFormatString = value;
					OnPropertyChanged("WeekViewFormatString");
				}
			}
		}
		#endregion

		#region MonthViewFormatString

		/// <summary>
		/// Both dates carry month and year, since a month view can span a month or year boundary.
		/// </summary>
		private string monthViewFormatString = "{0:MMMM dd, yyyy} - {1:MMMM dd, yyyy}";

		/// <summary>
		/// Gets/Sets the format string used to display the day.
		/// </summary>
		public string MonthViewFormatString
		{
			get
			{
				return monthViewFormatString;
			}
			set
			{
				if (value != monthViewFormatString)
				{
					monthViewFormatString = value;
					OnPropertyChanged("MonthViewFormatString");
				}
			}
		}
		#endregion

		#region DayViewShortFormatString
		/// <summary>
		/// This format replaces DayViewFormatString when a day view shows exactly one day. It has
		/// no {1}, and String.Format ignores the unused second argument.
		/// </summary>
		private string dayViewShortFormatString = "{0:MMMM dd, yyyy}";

		/// <summary>
		/// Gets/Sets the format string used to display a single Day when the <see cref="DayView.VisibleDays"/> property is 1.
		/// </summary>
		public string DayViewShortFormatString
		{
			get
			{
				return dayViewShortFormatString;
			}
			set
			{
				if (value != dayViewShortFormatString)
				{
					dayViewShortFormatString = value;
					OnPropertyChanged("DayViewFormatString");
				}
			}
		}
		#endregion
		
		#region DayViewFormatString
		private string dayViewFormatString = "{0:MMMM dd} - {1:dd, yyyy}";

		/// <summary>
		/// Gets/Sets the format string used to display the day.
		/// </summary>
		public string DayViewFormatString
		{
			get
			{
				return dayViewFormatString;
			}
			set
			{
				if (value != dayViewFormatString)
				{
					dayViewFormatString = value;
					OnPropertyChanged("DayViewFormatString");
				}
			}
		}
		#endregion
		
		#endregion

		#region MonthButton

		/// <summary>
		/// Identifies the element in the visual tree with name "MonthButton" Content Element.
		/// </summary>
		private const string MonthButtonName = "MonthButton";

		/// <summary>
		/// Gets a reference to the Month View control <see cref="ToggleButton"/>
		/// </summary>
		public ToggleButton MonthButton
		{
			get
			{
				return monthButton;
			}
		}
		#endregion

		#region ResourcesPanel

		/// <summary>
		/// Identifies the element in the visual tree with name "ResourcesPanel".
		/// </summary>
		private const string ResourcesPanelName = "ResourcesPanel";

		#endregion

		#region DropDownButton

		/// <summary>
		/// Identifies the element in the visual tree with name "PopupCalendar" Content element.
		/// </summary>
		private const string DropDownButtonName = "PopupCalendar";

		/// <summary>
		/// Gets a reference to the DropDown <see cref="DropDownButton"/> control.
		/// </summary>
		public DropDownButton DropDownButton
		{
			get
			{
				return dropDownButton;
			}
		}
		#endregion

		#region Calendar

		/// <summary>
		/// Idetifies the element in the visual tree with name "SchedulerCalendar" Content Element.
		/// </summary>
		private const string CalendarName = "SchedulerCalendar";

		/// <summary>
		/// Gets a refecence to the <see cref="Calendar"/> control.
		/// </summary>
		public Calendar Calendar
		{
			get
			{
				return calendar;
			}
		}
		#endregion

		#region WeekButton

		/// <summary>
		/// Identifies the element in the visual tree with name "WeekButton" Content element.
		/// </summary>
		private const string WeekButtonName = "WeekButton";

		/// <summary>
		/// Gets a reference to the Week View <see cref="ToggleButton"/> control.
		/// </summary>
		public ToggleButton WeekButton
		{
			get
			{
				return weekButton;
			}
		}
		#endregion

		#region WorkWeekButton

		/// <summary>
		/// Identifies the element in the visual tree with name "WorkWeekButton" Content element.
		/// </summary>
		private const string WorkWeekButtonName = "WorkWeekButton";

		/// <summary>
		/// Gets a reference to the Work Week View <see cref="ToggleButton"/> control.
		/// </summary>
		public ToggleButton WorkWeekButton
		{
			get
			{
				return workWeekButton;
			}
		}
		#endregion

		#region DayButton

		/// <summary>
		/// Identifies the element in the visual tree with name "DayButton" Content Element.
		/// </summary>
		private const string DayButtonName = "DayButton";

		/// <summary>
		/// Gets a reference to the Day View <see cref="ToggleButton"/> control.
		/// </summary>
		public ToggleButton DayButton
		{
			get
			{
				return dayButton;
			}
		}
		#endregion

		#region TextBlock

		/// <summary>
		/// Identifies the element in the visual tree with name "TextBlock" Content Element.
		/// </summary>
		private const string TextBlockName = "TextBlock";

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.Controls.TextBlock"/> control which display the navigation text.
		/// </summary>
		public TextBlock TextBlock
		{
			get
			{
				return textBlock;
			}
		}
		#endregion

		#region LeftNavigationButton

		/// <summary>
		/// Identifies the element in the visual tree with name "LeftNavigationButton" Content Element.
		/// </summary>
		private const string LeftNavigationButtonName = "LeftNavigationButton";

		/// <summary>
		/// Gets a reference to the <see cref="RepeatButton"/> control defined for navigation to the left.
		/// </summary>
		public RepeatButton BackNavigationButton
		{
			get
			{
				return leftButton;
			}
		}

		#endregion

		#region RightNavigationButton

		/// <summary>
		/// Identifies the element in the visual tree with name "RightNavigationButton" Content Element.
		/// </summary>
		private const string RightNavigationButtonName = "RightNavigationButton";

		/// <summary>
		/// Gets a reference to the <see cref="RepeatButton"/> control defined for navigation to the right.
		/// </summary>
		public RepeatButton ForwardNavigationButton
		{
			get
			{
				return rightButton;
			}
		}
		#endregion

		/// <summary>
		/// These fields are filled in OnApplyTemplate. They stay null until the template is
		/// applied, or when the template lacks the named part or it has another type.
		/// </summary>
		private RepeatButton leftButton;
		private RepeatButton rightButton;
		private ToggleButton dayButton;
		private ToggleButton monthButton;
		private ToggleButton weekButton;
		private ToggleButton workWeekButton;
		private Calendar calendar;
		private DropDownButton dropDownButton;
		private TextBlock textBlock;

		#region PropertyChanged Event

		/// <summary>
		/// Occurs when a <see cref="NavigationElement"/> property is changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called on every property change.
		/// </summary>
		/// <param name="propertyName">The property which has changed</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// A new view redraws the header before listeners are told of the change.
			if (propertyName == "View")
			{
				UpdateRendering();
			}
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region UpdateRendering

		/// <summary>
		/// Checks for changes in properties.
		/// </summary>
		public void UpdateRendering()
		{
			// The header needs Scheduler.Culture and Scheduler.DisplayViewMode, so this does
			// nothing until a scheduler is assigned.
			if (Scheduler == null)
			{
				return;
			}

			if (textBlock != null)
			{
				// The format is chosen in order of precedence. A checked week button wins over a
				// checked month button. A day view showing one day overrides both with the short
				// format. Anything else, including work week, falls back to DayViewFormatString.
				string formatString = DayViewFormatString;
				string text;
				bool weekChecked = false;
				if (WeekButton != null)
				{
					// IsChecked is a nullable bool, and the indeterminate state (null) counts as
					// unchecked.
					if (WeekButton.IsChecked != null && WeekButton.IsChecked.Value == true)
					{
						formatString = WeekViewFormatString;
						weekChecked = true;
					}
				}
				if (MonthButton != null && !weekChecked)
				{
					if (MonthButton.IsChecked != null && MonthButton.IsChecked.Value == true)
					{
						formatString = MonthViewFormatString;
					}
				}
				if (Scheduler.DisplayViewMode == ViewMode.Day)
				{
					if (Scheduler.View is DayView)
					{
						if ((Scheduler.View as DayView).VisibleDays == 1)
						{
							formatString = DayViewShortFormatString;
						}
					}
				}
				// View must not be null here. The second argument is the day before View.To, so it
				// names the last shown day. For example, To on the 10th prints the 9th.
				text = String.Format(Scheduler.Culture, formatString, View.From, View.To.AddDays(-1));
				textBlock.Text = text;
			}
		}
		#endregion

		#region OnApplyTemplate

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes
		/// (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element displays in an application.
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// In a design tool no parts are looked up or wired, and the bare template is shown.
			if (DesignerProperties.IsInDesignTool)
			{
				return;
			}
			

			// GetTemplateChild returns null for a missing name, and the "as" cast gives null for a
			// part of another type.
			dayButton = GetTemplateChild(DayButtonName) as ToggleButton;
			weekButton = GetTemplateChild(WeekButtonName) as ToggleButton;
			monthButton = GetTemplateChild(MonthButtonName) as ToggleButton;
			leftButton = GetTemplateChild(LeftNavigationButtonName) as RepeatButton;
			rightButton = GetTemplateChild(RightNavigationButtonName) as RepeatButton;
			textBlock = GetTemplateChild(TextBlockName) as TextBlock;
			dropDownButton = GetTemplateChild(DropDownButtonName) as DropDownButton;
			calendar = GetTemplateChild(CalendarName) as Calendar;
			workWeekButton = GetTemplateChild(WorkWeekButtonName) as ToggleButton;
			// The template must supply DayButton, WeekButton, MonthButton and WorkWeekButton as
			// ToggleButtons. From here on they are used without null checks.
			dayButton.CanExecuteOnToggle = false;
			weekButton.CanExecuteOnToggle = false;
			monthButton.CanExecuteOnToggle = false;
			weekButton.CanExecuteOnToggle = false;

			// The calendar, the drop-down and the two arrow buttons are optional parts. Each is
			// wired only when present.
			if (calendar != null)
			{
				calendar.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(calendar_SelectedDatesChanged);
			}

			if (dropDownButton != null)
			{
				dropDownButton.DropDownOpened += new EventHandler(dropDownButton_DropDownOpened);
			}
			if (leftButton != null)
			{
				// Click calls BeginNavigation and steps the view. Releasing the left mouse button
				// calls EndNavigation.
				leftButton.ClickMode = ClickMode.Release;
				leftButton.MouseLeftButtonReleased += new MouseButtonEventHandler(leftButton_MouseLeftButtonUp);
				leftButton.Click += new RoutedEventHandler(leftButton_Click);
			}
			if (rightButton != null)
			{
				rightButton.ClickMode = ClickMode.Release;
				rightButton.MouseLeftButtonReleased += new MouseButtonEventHandler(rightButton_MouseLeftButtonUp);
				rightButton.Click += new RoutedEventHandler(rightButton_Click);
			}
			weekButton.Click += new RoutedEventHandler(weekButton_Click);

			monthButton.Click += new RoutedEventHandler(monthButton_Click);

			dayButton.Click += new RoutedEventHandler(dayButton_Click);

			workWeekButton.Click += new RoutedEventHandler(workWeekButton_Click);
			// Captions are applied again now that the buttons exist.
			ApplyStrings();
			if (View != null)
			{
				// Reset tells the view to treat its whole resource set as changed.
				View.UpdateResources(NotifyCollectionChangedAction.Reset);

				// Each Check method also sets Scheduler.DisplayViewMode and viewMode, so the
				// scheduler follows the view's mode from the start.
				switch (View.ViewMode)
				{
					case ViewMode.Day:
						CheckDayButton();
						break;
					case ViewMode.Month:
						CheckMonthButton();
						break;
					case ViewMode.Week:
						CheckWeekButton();
						break;
					case ViewMode.WorkWeek:
						CheckWorkWeekButton();
						break;
				}
			}
			// This runs after the toggles are set, so the format choice sees the right IsChecked
			// values.
			UpdateRendering();
			
		}

		void dropDownButton_DropDownOpened(object sender, EventArgs e)
		{
			// Both calendar and View must be non-null when the drop-down opens. The calendar opens
			// on the first visible day.
			calendar.DisplayDate = View.From;
		}

		void rightButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Scheduler.EndNavigation();
		}

		void leftButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Scheduler.EndNavigation();
		}

		

		/// <summary>
		/// SelectedDate is a nullable DateTime and is passed on unchanged. The popup is closed
		/// before EndNavigation ends the navigation.
		/// </summary>
		void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
		{
			if (calendar != null && DropDownButton != null)
			{
				Scheduler.DisplayDate = calendar.SelectedDate;
				DropDownButton.Close();
				Scheduler.EndNavigation();
			}
		}

		void workWeekButton_Click(object sender, RoutedEventArgs e)
		{
			CheckWorkWeekButton();
		}

		/// <summary>
		/// Unchecks the other three toggles and checks this one, keeping exactly one checked. The
		/// mode is then pushed to the scheduler and recorded in viewMode for the check in
		/// scheduler_PropertyChanged.
		/// </summary>
		private void CheckWorkWeekButton()
		{
			if (monthButton != null && dayButton != null && weekButton != null)
			{
				dayButton.IsChecked = false;
				weekButton.IsChecked = false;
				monthButton.IsChecked = false;
				workWeekButton.IsChecked = true;
				Scheduler.DisplayViewMode = ViewMode.WorkWeek;
				viewMode = ViewMode.WorkWeek;
			}
		}

		void weekButton_Click(object sender, RoutedEventArgs e)
		{
			CheckWeekButton();
		}

		/// <summary>
		/// Same pattern as CheckWorkWeekButton, for the week view.
		/// </summary>
		private void CheckWeekButton()
		{
			if (monthButton != null && dayButton != null && workWeekButton != null)
			{
				monthButton.IsChecked = false;
				dayButton.IsChecked = false;
				workWeekButton.IsChecked = false;
				weekButton.IsChecked = true;
				Scheduler.DisplayViewMode = ViewMode.Week;
				viewMode = ViewMode.Week;
			}
		}

		void dayButton_Click(object sender, RoutedEventArgs e)
		{
			CheckDayButton();
		}

		/// <summary>
		/// Same pattern as CheckWorkWeekButton, for the day view.
		/// </summary>
		private void CheckDayButton()
		{
			if (monthButton != null && weekButton != null && workWeekButton != null)
			{
				monthButton.IsChecked = false;
				weekButton.IsChecked = false;
				workWeekButton.IsChecked = false;
				dayButton.IsChecked = true;
				Scheduler.DisplayViewMode = ViewMode.Day;
				viewMode = ViewMode.Day;
			}
		}

		void monthButton_Click(object sender, RoutedEventArgs e)
		{
			CheckMonthButton();
		}

		/// <summary>
		/// Same pattern as CheckWorkWeekButton, for the month view.
		/// </summary>
		private void CheckMonthButton()
		{
			if (dayButton != null && weekButton != null && workWeekButton != null)
			{
				dayButton.IsChecked = false;
				weekButton.IsChecked = false;
				monthButton.IsChecked = true;
				workWeekButton.IsChecked = false;
				Scheduler.DisplayViewMode = ViewMode.Month;
				viewMode = ViewMode.Month;
			}
		}

		void rightButton_Click(object sender, RoutedEventArgs e)
		{
			// Without a view the click does nothing. With one, BeginNavigation is called before
			// the view steps.
			if (View != null)
			{
				Scheduler.BeginNavigation();
				View.NavigateForward();
			}
		}

		void leftButton_Click(object sender, RoutedEventArgs e)
		{
			if (View != null)
			{
				Scheduler.BeginNavigation();
				View.NavigateBack();
			}
		}

		/// <summary>
		/// This may run before the template is applied or before a scheduler is set. Each caption
		/// is set only when both its button and the scheduler exist.
		/// </summary>
		private void ApplyStrings()
		{
			if (dayButton != null && scheduler != null)
			{
				dayButton.Content = Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigatorDayButtonName);
			}
			if (weekButton != null && scheduler != null)
			{
				weekButton.Content = Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigatorWeekButtonName);
			}
			if (monthButton != null && scheduler != null)
			{
				monthButton.Content = Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigatorMonthButtonName);
			}
			if (workWeekButton != null && scheduler != null)
			{
				workWeekButton.Content = Scheduler.Localization.GetString(SchedulerLocalizationNames.NavigatorWorkWeekButtonName);
			}
		}
		#endregion
	}
}
