using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a TimeslotsPresenterEventArgs
    /// </summary>
    public class TimeslotsPresenterEventArgs : EventArgs
    {
        bool handled;
        TimeslotsPresenter timeslotsPresenter;

        /// <summary>
        /// Determines if the event has been handled
        /// </summary>
        public bool Handled
        {
            get
            {
                return handled;
            }
            // A handler sets this to true to stop the presenter's default slot rendering; see
            // UpdateBounds.
            set
            {
                handled = value;
            }
        } // Handled

        /// <summary>
        /// Gets the <see cref="TimeslotsPresenter"/>
        /// </summary>
        public TimeslotsPresenter TimeslotsPresenter
        {
            get
            {
                return this.timeslotsPresenter;
            }
        } // TimeslotsPresenter

        /// <summary>
        /// Creates a new <see cref="TimeslotsPresenterEventArgs"/>
        /// </summary>
        /// <param name="timeslotsPresenter"></param>
        public TimeslotsPresenterEventArgs(TimeslotsPresenter timeslotsPresenter)
        {
            this.timeslotsPresenter = timeslotsPresenter;
        }
    }

    /// <summary>
    /// Represents a TimeslotsPresenter
    /// </summary>
    public class TimeslotsPresenter : System.Windows.Controls.Control, ISchedulerElement, System.ComponentModel.INotifyPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Per-slot height overrides. Keys are matched through TimeslotsPresenterItemComparer,
        /// which matters because every render replaces the items with new part instances.
        /// </summary>
        Dictionary<TimeslotPresenterPart, double> timeSlotHeights;

        #endregion

        #region Public members

        /// <summary>
        /// Represents a dependency property <see cref="ItemBorderBrushProperty"/>
        /// </summary>
        public static readonly DependencyProperty ItemBorderBrushProperty =
            DependencyProperty.Register(
                "ItemBorderBrush",
                typeof(Brush),
                typeof(TimeslotsPresenter),
                new PropertyMetadata(new SolidColorBrush(Colors.Black))
            );

        /// <summary>
        /// Gets the layout panel used to render the timeslots of this presenter
        /// </summary>
        public StackPanel PresenterLayout { get; internal set; }

        /// <summary>
        /// Gets or sets a value for the <see cref="ItemBorderBrushProperty"/> property
        /// </summary>
        public Brush ItemBorderBrush 
        {
            get
            {
                return (Brush)GetValue(ItemBorderBrushProperty);
            }
            set
            {
                // Parts take this brush only when they are created, so a new brush shows after the
                // next render.
                SetValue(ItemBorderBrushProperty, value);
            }
        } // ItemBorderBrush 

        /// <summary>
        /// Contains collection of timeslot heights
        /// </summary>
        public Dictionary<TimeslotPresenterPart, double> TimeslotHeights
        {
            get
            {
                // This is the live dictionary; adding entries does not re-render, so the new
                // heights apply only once UpdateBounds runs.
                return this.timeSlotHeights;
            }
        } // TimeslotHeights

        Scheduler scheduler;

        /// <summary>
        /// Gets or sets a value for the <see cref="Scheduler"/> property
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
            }
        } // Scheduler

        View view;

        /// <summary>
        /// Gets or sets a value for the <see cref="View"/> property
        /// </summary>
        public View View
        {
            get
            {
                return this.view;
            }
            set
            {
                // A new view only raises "View"; the slots are not rebuilt until UpdateBounds
                // runs.
                if (value != this.View)
                {
                    this.view = value;
                    OnPropertyChanged("View");
                }
            }
        } // View

        /// <summary>
        /// Gets the timeslot items
        /// </summary>
        public List<TimeslotPresenterPart> Items
        {
            get
            {
                // This is the list from the last render. Each render swaps in a new list, so a
                // reference held from before goes stale.
                return items;
            }
        } // Items

        List<TimeslotPresenterPart> items = new List<TimeslotPresenterPart>();


        #region Start hour
        /// <summary>
        /// Represents a dependency property <see cref="StartHourProperty"/>
        /// </summary>
        public static readonly DependencyProperty StartHourProperty = DependencyProperty.Register(
            "StartHour",
            typeof(int),
            typeof(TimeslotsPresenter),
            new PropertyMetadata(0, new PropertyChangedCallback(OnStartHourPropertyChanged))
            );

        /// <summary>
        /// Gets or sets a value for the <see cref="StartHourProperty"/> dependency property
        /// </summary>
        public int StartHour
        {
            get
            {
                return (int)GetValue(StartHourProperty);
            }
            set
            {
                SetValue(StartHourProperty, value);
            }
        } // StartHour

        private static void OnStartHourPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // These callbacks are registered for this owner type only, so the cast always
            // succeeds. Any change of start, end, type or height recomputes Height and re-renders.
            TimeslotsPresenter presenter = d as TimeslotsPresenter;
            presenter.UpdateBounds();
        } // OnStartHourPropertyChanged        
        #endregion

        #region End hour
        /// <summary>
        /// Represents a dependency property <see cref="EndHourProperty"/>
        /// </summary>
        public static readonly DependencyProperty EndHourProperty = DependencyProperty.Register(
            "EndHour",
            typeof(int),
            typeof(TimeslotsPresenter),
            new PropertyMetadata(24, new PropertyChangedCallback(OnEndHourPropertyChanged))
            );

        /// <summary>
        /// Gets or sets a value for the <see cref="EndHourProperty"/> dependency property
        /// </summary>
        public int EndHour
        {
            get
            {
                return (int)GetValue(EndHourProperty);
            }
            set
            {
                SetValue(EndHourProperty, value);
            }
        } // EndHour

        private static void OnEndHourPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            TimeslotsPresenter presenter = d as TimeslotsPresenter;
            presenter.UpdateBounds();
        } // OnEndHourPropertyChanged
        #endregion

        #region Timeslot Type

        /// <summary>
        /// Represents a dependency property <see cref="TimeslotTypeProperty"/>
        /// </summary>
        public static readonly DependencyProperty TimeslotTypeProperty =
            DependencyProperty.Register(
                "TimeslotType",
                typeof(TimeslotTypes),
                typeof(TimeslotsPresenter),
                new PropertyMetadata(TimeslotTypes.HalfHour, new PropertyChangedCallback(OnTimeslotTypePropertyChanged))
            );

        /// <summary>
        /// Gets or sets a value for the <see cref="TimeslotTypeProperty"/> dependency property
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
        } // TimeslotType

        private static void OnTimeslotTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            TimeslotsPresenter presenter = d as TimeslotsPresenter;
            presenter.UpdateBounds();
        } // OnTimeslotTypePropertyChanged
        #endregion

        #region Timeslot Height
        /// <summary>
        /// Represents a dependency property <see cref="TimeslotHeightProperty"/>
        /// </summary>
        public static readonly DependencyProperty TimeslotHeightProperty = DependencyProperty.Register(
            "TimeslotHeight",
            typeof(double),
            typeof(TimeslotsPresenter),
            new PropertyMetadata(25.0D, new PropertyChangedCallback(OnTimeslotHeightPropertyChanged))
            );

        /// <summary>
        /// Gets or sets a value for the <see cref="TimeslotHeightProperty"/> dependency property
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
        } // TimeslotHeight

        private static void OnTimeslotHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            TimeslotsPresenter presenter = d as TimeslotsPresenter;
            presenter.UpdateBounds();
        } // OnTimeslotHeightPropertyChanged
        #endregion


        /// <summary>
        /// Gets the number of timeslots that can fint into the viewport
        /// </summary>
        /// <returns></returns>
        public int GetTimeslotsCount()
        {
            // Example: StartHour 8, EndHour 18 and HalfHour give 10 * 2 = 20 slots. If EndHour is
            // below StartHour the count is negative, and an unlisted type gives 0.
            int range = EndHour - StartHour;
            int timeslotsCount = 0;
            switch (TimeslotType)
            {
                case TimeslotTypes.OneHour:
                    {
                        timeslotsCount = range;
                    } break;
                case TimeslotTypes.HalfHour:
                    {
                        timeslotsCount = range * 2;
                    } break;
                case TimeslotTypes.QuarterHour:
                    {
                        timeslotsCount = range * 4;
                    } break;
                case TimeslotTypes.TenMinutes:
                    {
                        timeslotsCount = range * 6;
                    } break;
                case TimeslotTypes.FiveMinutes:
                    {
                        timeslotsCount = range * 12;
                    } break;
                default:
                    break;
            } // switch
            return timeslotsCount;
        } // GetTimeslotsCount()

        /// <summary>
        /// Gets the factor of difference between the timeslot height and full size (=1 hour) height
        /// this is useful when we want to show only hour text
        /// </summary>
        /// <returns></returns>
        protected internal virtual int GetMultipleFactor()
        {
            // This is the number of slots per hour, so the first slot of each hour is where i %
            // factor == 0. OneHour and unlisted types give 1.
            int multipleFactor = 1;
            switch (TimeslotType)
            {
                case TimeslotTypes.HalfHour:
                    {
                        multipleFactor = 2;
                    } break;
                case TimeslotTypes.QuarterHour:
                    {
                        multipleFactor = 4;
                    } break;
                case TimeslotTypes.TenMinutes:
                    {
                        multipleFactor = 6;
                    } break;
                case TimeslotTypes.FiveMinutes:
                    {
                        multipleFactor = 12;
                    } break;
                default:
                    break;
            } // switch
            return multipleFactor;
        } // GetMultipleFactor()

        /// <summary>
        /// Get the height of the timeslots presenter
        /// </summary>
        /// <returns></returns>
        public double GetHeight()
        {
            double timeslotsCount = GetTimeslotsCount();
            double height = timeslotsCount * this.TimeslotHeight;
            // Once any override exists, every row is summed, and rows without one use
            // TimeslotHeight. Example: 20 slots at 25 give 500; overriding one of them to 50 gives
            // 525.
            if (TimeslotHeights.Count > 0)
            {
                height = 0;

                for (int i = 0; i < timeslotsCount; i++)
                {
                    height += GetRowHeight(i);
                } // for
            } // if
            // A negative slot count from EndHour below StartHour makes the plain product negative;
            // it is clamped to 0.
            if (height < 0)
            {
                return 0;
            } // if
            return height;
        } // GetHeight()

        public void UpdateBounds()
        {
            // Height is set before the layout check, so the control gets its size even when
            // rendering is skipped.
            this.Height = GetHeight();
            if (PresenterLayout == null)
            {
                return;
            }
            if (Scheduler != null)
            {
                TimeslotsPresenterEventArgs arg = new TimeslotsPresenterEventArgs(this);
                Scheduler.OnTimeslotsPresenterRender(arg);
                if (arg.Handled)
                {
                    return;
                }
            }
            RenderTimeslotsPresenter();
        } // UpdateBounds()

        /// <summary>
        /// This matches on hour and minute only, ignoring the day, against the parts from the last
        /// render. The first match wins, and no match gives TimeslotHeight.
        /// </summary>
        public double GetRowHeight(DateTime date)
        {
            for (int i = 0; i < items.Count; i++)
            {
                DateTime itemDate = items[i].Date;
                if (itemDate.Hour == date.Hour)
                {
                    if (Items[i].Date.Minute == date.Minute)
                    {
                        return GetRowHeight(i);
                    } // if
                } // if
            } // for
            return this.TimeslotHeight;
        } // GetRowHeight(...)

        public double GetRowHeight(int rowIndex)
        {
            // Each fallback returns TimeslotHeight: a negative index, no overrides, an index past
            // the slot count, no part yet at that index, or no override for that part.
            if (rowIndex < 0)
            {
                return this.TimeslotHeight;
            } // if
            if (TimeslotHeights.Count == 0)
            {
                return this.TimeslotHeight;
            } // if
            int tsCount = this.GetTimeslotsCount();
            // An index equal to the count passes this check; the items bound below still stops it.
            if (rowIndex > tsCount)
            {
                return this.TimeslotHeight;
            } // if
            if (items.Count > rowIndex)
            {
                TimeslotPresenterPart part = items[rowIndex];
                double height;
                bool valueFound = this.TimeslotHeights.TryGetValue(
                    part,
                    out height
                    );
                if (valueFound)
                {
                    return height;
                } // if
            } // if
            return this.TimeslotHeight;
        } // GetRowHeight(...)

        /// <summary>
        /// Renders the timeslot items of this presenter
        /// </summary>
        protected internal virtual void RenderTimeslotsPresenter()
        {
            if (PresenterLayout == null)
            {
                return;
            } // if
            // A hidden presenter returns before clearing, so it keeps its previous children.
            if (this.Visibility != Visibility.Visible)
            {
                return;
            } // if
            PresenterLayout.Children.Clear();
            // WeekView derives from DayView, so week views render here too; any other view leaves
            // the layout empty.
            DayView dayView = this.View as DayView;
            if (dayView == null)
            {
                return;
            } // if
            int timeslotMinutes = dayView.TimeslotMinutes;
            int timeslotsCount = GetTimeslotsCount();
            int multipleFactor = GetMultipleFactor();
            PresenterLayout.Children.Clear();
            // hour holds the label for the next whole-hour slot on a 12-hour clock.
            int hour = StartHour;
            items = new List<TimeslotPresenterPart>();
            DateTime startDate = dayView.From.Date.AddHours(StartHour);
            for (int i = 0; i < timeslotsCount; i++)
            {
                TimeslotPresenterPart part = new TimeslotPresenterPart();
                part.BorderBrush = ItemBorderBrush;
                // Example: From on day D, StartHour 8 and 30-minute slots make slot 3 start at
                // 09:30 on D.
                part.Date = startDate.AddMinutes(i * timeslotMinutes);
                // Tag holds the row index.
                part.Tag = i;
                items.Add(part);
                // The row height is looked up against the new part before any width or text is
                // set.
                double rowHeight = GetRowHeight(i);
                // Non-hour slots are drawn half width and right aligned, and hour slots are
                // widened to full width below. With OneHour every slot is an hour slot, so the 0
                // is always overwritten.
                if (TimeslotType != TimeslotTypes.OneHour)
                {
                    part.Width = this.Width / 2;
                }
                else
                {
                    part.Width = 0;
                } // if
                if (i % multipleFactor == 0)
                {
                    part.TimeslotA = hour.ToString();
                    part.TimeslotB = "00";
                    // Only the first hour gets "am" or "pm", and hour 0 is shown as 12. "am" and "pm" are
                    // added only when the culture has the matching designator.
                    if (i == 0)
                    {
                        int displayHour = StartHour % 12;
                        if (displayHour == 0)
                        {
                            displayHour = 12;
                        } // if
                        part.TimeslotA = displayHour.ToString();
                        if (StartHour < 12 && !string.IsNullOrEmpty(this.Scheduler.Culture.DateTimeFormat.AMDesignator))
                        {
                            part.TimeslotB = "am";
                        }
                        else if (StartHour >= 12 && !string.IsNullOrEmpty(this.Scheduler.Culture.DateTimeFormat.PMDesignator))
                        {
                            part.TimeslotB = "pm";
                        } // if
                    }
                    else if (hour == 12 && !string.IsNullOrEmpty(this.Scheduler.Culture.DateTimeFormat.PMDesignator))
                    {
                        part.TimeslotB = "pm";
                    } // if
                    // The scheduler's handlers may replace both texts, and whatever they leave is
                    // used as is.
                    TimeslotEventArgs textArgs = new TimeslotEventArgs(part.TimeslotA, part.TimeslotB);
                    this.Scheduler.OnTimeslotTextNeeded(textArgs);
                    part.TimeslotA = textArgs.HoursText;
                    part.TimeslotB = textArgs.MinutesText;
                    // Example: StartHour 8 labels 8 am, 9, 10, 11, 12 pm, then 13 wraps to 1, 2
                    // and so on.
                    hour++;
                    if (hour > 12)
                    {
                        hour -= 12;
                    } // if
                    part.Width = this.Width;
                }
                else
                {
                    part.HorizontalAlignment = HorizontalAlignment.Right;
                } // if
                part.Height = rowHeight;
                PresenterLayout.Children.Add(part);
            } // for
        } // RenderTimeslotsPresenter()

        #region Initialization

        /// <summary>
        /// Creates a new <see cref="TimeslotsPresenter"/>
        /// </summary>
        public TimeslotsPresenter()
        {
            // Lets the control find its default template in the theme by this type.
            this.DefaultStyleKey = typeof(TimeslotsPresenter);
            timeSlotHeights = new Dictionary<TimeslotPresenterPart, double>(new TimeslotsPresenterItemComparer());
        } // TimeslotsPresenter()

        /// <summary>
        /// Represents a string denoting a part name of the <see cref="PresenterLayout"/> template part
        /// </summary>
        public const string TimeslotsPresenterLayoutName = "PresenterLayout";

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no StackPanel named PresenterLayout, this stays null and
            // rendering is skipped, though Height is still set.
            PresenterLayout = this.GetTemplateChild(TimeslotsPresenterLayoutName) as StackPanel;
            UpdateBounds();
        } // OnApplyTemplate()
        #endregion
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        } // OnPropertyChanged

        #endregion

        #endregion
    }
}
