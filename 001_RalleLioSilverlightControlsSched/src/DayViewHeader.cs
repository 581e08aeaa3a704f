using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents area that for dates headers within the week view
    /// </summary>
    public class DayViewHeader : Control, ISchedulerElement, INotifyPropertyChanged
    {
        private const string LinesAreaName = "LinesArea";
        public const string HorizontalLayoutName = "HorizontalLayout";
        private Canvas linesArea;
        private Scheduler scheduler;
        private View view;
        private Canvas panel;
        internal DayViewArea parentDayViewUIElement;
        private Dictionary<DayViewHeaderPart, double> dayWidths;
        private List<DayViewHeaderPart> headerItems;
        internal bool isResizing = false;
        internal bool IsResizing 
        {
            get { return isResizing; }
        }
        /// <summary>
        /// A list with the widths of the day columns in the WeekView
        /// </summary>
        public Dictionary<DayViewHeaderPart, double> DayWidths
        {
            get { return dayWidths; }
        }
        /// <summary>
        /// Dates of the days drawn as special in the current DrawCells pass; cleared at the start
        /// of each pass.
        /// </summary>
        private List<DateTime> specialDaysColumns = new List<DateTime>();

        /// <summary>
        /// Creates a new instance of DaysHeader
        /// </summary>
        public DayViewHeader()
        {
            DefaultStyleKey = typeof(DayViewHeader);
            // Keys are matched by Tag, the day index, so a part rebuilt with the same index finds
            // the width stored for the part it replaced.
            dayWidths = new Dictionary<DayViewHeaderPart, double>(new DaysHeaderItemComparer());
            headerItems = new List<DayViewHeaderPart>();
        }
        /// <summary>
        /// Creates a new instance of DaysHeader
        /// </summary>
        /// <param name="scheduler">Scheduler instance</param>
        /// <param name="view">View instance</param>
        public DayViewHeader(Scheduler scheduler, View view)
            : this()
        {
            View = view;
            this.scheduler = scheduler;
        }
        /// <summary>
        /// Gets the parent DayViewArea instance associated with the header
        /// </summary>
        public DayViewArea ParentDayViewElement
        {
            get
            {
                return parentDayViewUIElement;
            }
            internal set
            {
                parentDayViewUIElement = value;
            }
        }
        /// <summary>
        /// Gets the DaysHeader horizontal layout that contained the DaysHeaderItem instances.
        /// </summary>
        public Canvas HorizontalLayout
        {
            get
            {
                return panel;
            }
        }
        /// <summary>
        /// Gets the Scheduler instance associated with the header
        /// </summary>
        public Scheduler Scheduler
        {
            get { return scheduler; }
            internal set { scheduler = value; }
        }
        /// <summary>
        /// Gets or sets a View instance associated with the header.
        /// </summary>
        public View View
        {
            get { return view; }
            set
            {
                // Only a different View triggers the rewiring below.
                if (value != View)
                {
                    // Detaches from the old view before replacing it, so the old view's changes no
                    // longer reach this header.
                    Unwire();
                    view = value;
                    Wire();
                    if (view != null)
                    {
                        // UpdateElements still returns early unless the View is a DayView and the
                        // template has been applied.
                        UpdateElements();
                    }
                    OnPropertyChanged("View");
                }
            }
        }
        /// <summary>
        /// Removes the event handlers from the element
        /// </summary>
        private void Unwire()
        {
            if (view != null)
            {
                view.PropertyChanged -= new PropertyChangedEventHandler(value_PropertyChanged);
            }
            // Wire does not attach Loaded again; only OnApplyTemplate does.
            this.Loaded -= new RoutedEventHandler(DaysHeader_Loaded);
        }
        /// <summary>
        /// Adds event handlers to the element
        /// </summary>
        private void Wire()
        {
            if (view != null)
            {
                view.PropertyChanged += new PropertyChangedEventHandler(value_PropertyChanged);
            }
        }
        /// <summary>
        /// Raised when the a View property is changed
        /// </summary>
        private void value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "From")
            {
                // A date change relabels the existing parts; they are not rebuilt and keep their
                // sizes and positions.
                UpdateRendering();
            }
            if (e.PropertyName == "ResourceSelectionChanged")
            {
                UpdateBackground();
            }
        }
        /// <summary>
        /// Raised when the RalleLio Style instance is changed
        /// </summary>
        private static void OnRalleLioStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = d as DayViewHeader;
            if (o != null)
            {
                o.ApplyStyle();
            }
        }
        /// <summary>
        /// Applies the RalleLioStyle on the control
        /// </summary>
        protected virtual void ApplyStyle()
        {
            foreach (DayViewHeaderPart headerItem in headerItems)
            {
                // After this assignment every part shares this header's StyleBlock instance.
                headerItem.RalleLioStyle = RalleLioStyle;
                headerItem.ApplyStyle();
            }
            Background = RalleLioStyle.StyleNormal.Background;
            UpdateBackground();
        }
        public static readonly DependencyProperty RalleLioStyleProperty =
                DependencyProperty.Register("RalleLioStyle", typeof(StyleBlock), typeof(DayViewHeader),
                new PropertyMetadata(new StyleBlock(), OnRalleLioStylePropertyChanged));
        /// <summary>
        /// A StyleBlock instance that determines the apperance of the element
        /// </summary>
        public StyleBlock RalleLioStyle
        {
            get { return (StyleBlock)GetValue(RalleLioStyleProperty); }
            set { SetValue(RalleLioStyleProperty, value); }
        }
        /// <summary>
        /// Draws the background depending on the currently selected resource
        /// </summary>
        protected virtual void UpdateBackground()
        {
            // DrawCells draws nothing unless the View is a DayView.
            if (View == null)
            {
                return;
            }
            // At most one resource can be selected, so this count is only ever 0 or 1.
            int selectedResourcesCount = View.SelectedResource != null ? 1 : 0;
            bool isResourceSelected = selectedResourcesCount > 0;
            foreach (DayViewHeaderPart headerItem in headerItems)
            {
                if (isResourceSelected)
                {
                    // Because the parts share one StyleBlock, this write also changes the header's
                    // own style.
                    headerItem.RalleLioStyle.StyleResource = View.SelectedResource.Style;
                    headerItem.ApplyStyle();
                }
                headerItem.IsResourceEnabled = isResourceSelected;
            }
            // Redrawn so the separator lines take the selected resource's brush.
            DrawCells();
        }
        /// <summary>
        /// Raised when the Template property is applied to the element
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Read before the DayView check, so panel is set even when the View is not a DayView.
            panel = GetTemplateChild(HorizontalLayoutName) as Canvas;
            this.Loaded += new RoutedEventHandler(DaysHeader_Loaded);
            DayView weekView = View as DayView;
            if (weekView == null)
            {
                return;
            }
            linesArea = GetTemplateChild(LinesAreaName) as Canvas;
            // These parts exist so ApplyStyle and DrawCells have one part per day before the first
            // layout; UpdateElements replaces them.
            for (int i = 0; i < weekView.VisibleDays; i++)
            {
                var headerItem = new DayViewHeaderPart(this.Scheduler, this.View);
                headerItem.Tag = i;
                headerItems.Add(headerItem);
            }
            ApplyStyle();
            // Hooked only when the View is a DayView, so other views never resize the header.
            this.SizeChanged += new SizeChangedEventHandler(DayViewHeader_SizeChanged);
        }
        /// <summary>
        /// Disposes the element
        /// </summary>
        public void Dispose()
        {
            this.SizeChanged -= new SizeChangedEventHandler(DayViewHeader_SizeChanged);
            this.Loaded -= new RoutedEventHandler(DaysHeader_Loaded);
            Unwire();
        }
        /// <summary>
        /// Raised when the controls bounds are changed
        /// </summary>
        void DayViewHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateElements();
        }
        /// <summary>
        /// Raised when the control is loaded
        /// </summary>
        void DaysHeader_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateElements();
        }
        /// <summary>
        /// Raised when a property is changed within the instance
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the PropertyChanged event when a property is changed
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Paints the day headers and the background
        /// </summary>
        public void UpdateElements()
        {
            DayView dayView = View as DayView;
            if (dayView == null)
            {
                return;
            }
            if (panel == null)
            {
                return;
            }

            // Requires ParentDayViewElement to be set, as GetDefaultDayWidth and the sizing below
            // read it.
            double defaultDayWidth = GetDefaultDayWidth();
            panel.Width = ActualWidth;
            panel.Height = ActualHeight;

            double xPosition = 0.0;
            // Every call discards the old parts and builds new ones; widths stored in DayWidths
            // survive because they are keyed by day index.
            headerItems.Clear();
            panel.Children.Clear();
            for (int i = 0; i < dayView.VisibleDays; i++)
            {
                DateTime dayDate = dayView.From.AddDays(i);
                DayViewHeaderPart headerColumnItem = new DayViewHeaderPart(this.Scheduler, this.View);
                headerColumnItem.Tag = i;
                headerColumnItem.ParentHeader = this;
                double width = defaultDayWidth;
                if (width < 0)
                {
                    width = 0;
                }
                if (dayWidths.ContainsKey(headerColumnItem))
                {
                    double pvalue;
                    bool val = dayWidths.TryGetValue(headerColumnItem, out pvalue);
                    if (val)
                    {
                        width = pvalue;
                    }
                }
                // Before layout the default width can be 0 or less; the parts then get a date but
                // no size or position.
                if (defaultDayWidth > 0)
                {
                    // Each column is one left border narrower than its day width, so
                    // neighbours share that border. With a default width of 100 and a border of 1,
                    // parts are 99 wide at lefts 0, 99, 198 and so on.
                    headerColumnItem.Width = width - ParentDayViewElement.RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                    headerColumnItem.Height = this.ActualHeight;
                    headerColumnItem.SetValue(Canvas.LeftProperty, xPosition);
                    xPosition = xPosition + width - ParentDayViewElement.RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                }
                headerColumnItem.Date = dayDate;
                headerItems.Add(headerColumnItem);
            }

            // Added in reverse, so day 0 is the last child and draws above later days.
            for (int i = headerItems.Count - 1; i >= 0; i--)
            {
                panel.Children.Add(headerItems[i]);
            }
            // The style is applied only after the new parts exist, so they receive it; DrawCells
            // then redraws the lines.
            ApplyStyle();
            DrawCells();
        }
        /// <summary>
        /// Updates the bounds of the DaysHeader element
        /// </summary>
        public void UpdateBounds()
        {
            DayView dayView = View as DayView;
            if (dayView == null)
            {
                return;
            }
            // Requires at least VisibleDays parts in HeaderItems.
            for (int i = 0; i < dayView.VisibleDays; i++)
            {
                DayViewHeaderPart headerColumnItem =
                    HeaderItems[i];
                double day = GetDayWidth(i);
                headerColumnItem.Width = day;
                headerColumnItem.Height = this.ActualHeight;
            }
            Width = ParentDayViewElement.Content.ActualWidth;
        }
        /// <summary>
        /// Draws the day headers and lines separating them
        /// </summary>
        private void DrawCells()
        {
            // Returns without drawing unless the View is a DayView.
            DayView dayView = View as DayView;
            if (dayView == null)
            {
                return;
            }
            int visibleDays = dayView.VisibleDays;
            // Skips drawing until the parts match the current VisibleDays, for example after
            // VisibleDays changes and before the next UpdateElements.
            if (visibleDays != headerItems.Count)
            {
                return;
            }
            double height = this.ActualHeight;
            specialDaysColumns.Clear();
            if (linesArea != null)
            {
                linesArea.Children.Clear();
                double xPosition = 0.0;
                // One line more than there are days; the last one closes the right edge of the
                // final day.
                for (int i = 0; i <= visibleDays; i++)
                {
                    Rectangle verticalLine = new Rectangle();
                    verticalLine.Height = height;
                    verticalLine.Width = RalleLioStyle.StyleNormal.BorderThickness.Top;
                    verticalLine.Fill = RalleLioStyle.StyleNormal.BorderBrush;
                    // Brush priority grows down this loop: style border, then selected resource,
                    // then special date, then today.
                    if (View.SelectedResource != null)
                    {
                        verticalLine.Fill = View.SelectedResource.Style.BorderBrush;
                    }
                    DrawSpecialDates(i, verticalLine);
                    bool isToday = false;
                    if (i < headerItems.Count)
                    {
                        DateTime date = headerItems[i].Date;
                        if (date.Date.Equals(DateTime.Now.Date))
                        {
                            verticalLine.Fill = ParentDayViewElement.RalleLioStyle.TodayStyle.BorderBrush;
                            isToday = true;
                        }
                    }
                    // Line i is also the right edge of day i-1, so both edges of today take the
                    // today brush.
                    if (!isToday && headerItems.Count > 0 && i > 0)
                    {
                        DateTime prevDate = headerItems[i - 1].Date;
                        if (prevDate.Date.Equals(DateTime.Now.Date))
                        {
                            verticalLine.Fill = ParentDayViewElement.RalleLioStyle.TodayStyle.BorderBrush;
                        }
                    }
                    verticalLine.SetValue(Canvas.LeftProperty, xPosition);
                    // Uses the same one-border overlap as UpdateElements, so lines fall on the
                    // parts' left edges (0, 99, 198 for width 100 and border 1). For the closing
                    // line, i equals VisibleDays, which is out of range, so GetDayWidth returns
                    // the default width.
                    xPosition = xPosition + ParentDayViewElement.DaysHeader.GetDayWidth(i) - ParentDayViewElement.RalleLioStyle.CellStyle.StyleNormal.BorderThickness.Left;
                    linesArea.Children.Add(verticalLine);
                }
            }
        }
        /// <summary>
        /// Draws special dates and days columns in the view area
        /// </summary>
        /// <param name="i">Itteration index</param>
        /// <param name="verticalLine">Rectangle</param>
        private void DrawSpecialDates(int i, Rectangle verticalLine)
        {
            if (Scheduler.SpecialDates.Count > 0)
            {
                int index = i;
                // The closing line, where i equals Count, is handled with the last day's part.
                if (headerItems.Count <= i)
                {
                    index = index - 1;
                }
                // The area is null until the part's template has been applied; such a part is left
                // unchanged.
                if (headerItems[index].specialDatesArea != null)
                {
                    // Resets the template and hides the area on every pass, so a day that stopped
                    // being special loses its highlight.
                    headerItems[index].ContentTemplate = ParentDayViewElement.RalleLioStyle.HeaderTemplate;
                    headerItems[index].specialDatesArea.Opacity = 0;

                    DateTime oldDate = headerItems[index].Date.Date;
                    // The loop does not stop at the first match, so the last matching special date
                    // in the list wins.
                    for (int j = 0; j < Scheduler.SpecialDates.Count; j++)
                    {
                        var specialDate = Scheduler.SpecialDates[j];
                        if (specialDate.IsVisible && specialDate.IsValid)
                        { 
                            if (oldDate.Equals(specialDate.Date))
                            {
                                headerItems[index].specialDatesArea.Opacity = 1;
                                headerItems[index].specialDatesArea.Background = specialDate.Style.Background;
                                headerItems[index].specialDatesArea.BorderThickness = new Thickness(0, specialDate.Style.BorderThickness.Top, 0, 0);
                                headerItems[index].specialDatesArea.BorderBrush = specialDate.Style.BorderBrush;
                                if (!specialDaysColumns.Contains(oldDate.AddDays(-1)))
                                {
                                    verticalLine.Fill = specialDate.Style.BorderBrush;
                                    verticalLine.Width = specialDate.Style.BorderThickness.Left;
                                }
                                else
                                {
                                    verticalLine.Fill = specialDate.Style.BorderBrush;
                                    verticalLine.Width = specialDate.Style.BorderThickness.Left;
                                }
                                if (specialDate.DataTemplate != null)
                                {
                                    headerItems[index].ContentTemplate = specialDate.DataTemplate;
                                }
                                // Records the date as special for the current pass.
                                specialDaysColumns.Add(oldDate);
                            }
                            else if(headerItems.Count > 0 && i > 0)
                            {
                                var prevDate = headerItems[i - 1].Date;
                                if (prevDate.Date.Equals(specialDate.Date))
                                {
                                    verticalLine.Fill = specialDate.Style.BorderBrush;
                                    verticalLine.Width = specialDate.Style.BorderThickness.Left;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Determines a width in pixels that the header element occupies when scrolled at 0
        /// </summary>
        /// <returns>The width in pixels</returns>
        public double GetWidth()
        {
            DayView weekView = View as DayView;
            // Returns 0 until the header is attached to a DayViewArea.
            if (ParentDayViewElement == null)
            {
                return 0;
            }
            if (weekView == null)
            {
                return ParentDayViewElement.GetDefaultTableWidth();
            }
            double toRet = 0;
            // The sum of the per-day widths, so custom widths in DayWidths are counted.
            for (int i = 0; i < weekView.VisibleDays; i++)
            {
                double width = GetDayWidth(i);
                toRet += width;
            }
            
            return toRet;
        }
        /// <summary>
        /// Updates the header's dates labels and tooltips
        /// when the dates collection within the View has changed
        /// </summary>
        public void UpdateRendering()
        {
            DayView dayView = View as DayView;
            if (dayView == null)
            {
                return;
            }
            if (panel == null)
            {
                return;
            }
            // Only existing parts are relabelled; missing ones are built by the next UpdateElements.
            if (HeaderItems.Count > 0)
            {
                for (int i = 0; i < dayView.VisibleDays && i < HeaderItems.Count; i++)
                {
                    DateTime dayDateTime = dayView.From.AddDays(i);
                    DayViewHeaderPart headerItem =
                        HeaderItems[i];
                    headerItem.Tag = i;
                    headerItem.Date = dayDateTime;
                }
            }
            ApplyStyle();
        }
        /// <summary>
        /// Gets a collection with all headers
        /// </summary>
        public List<DayViewHeaderPart> HeaderItems
        {
            get
            {
                return headerItems;
            }
        }
        /// <summary>
        /// Determines the default width of a day in the header
        /// </summary>
        /// <returns>Default day width</returns>
        public double GetDefaultDayWidth()
        {
            DayView weekView = View as DayView;
            double defaultTableWidth = ParentDayViewElement.GetDefaultTableWidth();
            // Rounded up, so the columns can total up to VisibleDays pixels more than the table.
            // For example, 701 / 7 = 100.14 becomes 101. A VisibleDays of 0 gives infinity or NaN.
            double defaultDayWidth = Math.Ceiling(defaultTableWidth / weekView.VisibleDays);
            return defaultDayWidth;
        }
        /// <summary>
        /// Gets a day width at a given day index.
        /// </summary>
        /// <param name="day">The day index to get width for</param>
        /// <returns>Day width</returns>
        public double GetDayWidth(int day)
        {
            DayView weekView = View as DayView;
            double defaultDayWidth = GetDefaultDayWidth();
            if (weekView == null)
            {
                return defaultDayWidth;
            }
            // The early returns above and below give the raw default width; only a day that falls
            // through gets the negative, NaN and infinity check, which maps those values to 0.
            if (day < 0 || day >= weekView.VisibleDays)
            {
                return defaultDayWidth;
            }
            if (headerItems.Count == 0)
            {
                return defaultDayWidth;
            }
            DayViewHeaderPart headerColumn =
                headerItems[day];
            // A width stored in DayWidths for this day index takes priority over the default.
            if (dayWidths.Count > 0 && dayWidths.ContainsKey(headerColumn))
            {
                double pvalue;
                bool val = dayWidths.TryGetValue(headerColumn, out pvalue);
                if (val)
                {
                    return pvalue;
                }
            }
            if (defaultDayWidth < 0 || double.IsNaN(defaultDayWidth) || double.IsInfinity(defaultDayWidth))
            {
                return 0;
            }
            return defaultDayWidth;
        }
    }
    /// <summary>
    /// Class which compares DaysHeaderItems instances based on their Tags
    /// </summary>
    public class DaysHeaderItemComparer : IEqualityComparer<DayViewHeaderPart>
    {
        /// <summary>
        /// Compares the tags of two DaysHeaderItem instances
        /// </summary>
        /// <param name="x">First DaysHeaderItem</param>
        /// <param name="y">Second DaysHeaderItem</param>
        public bool Equals(DayViewHeaderPart x, DayViewHeaderPart y)
        {
            // A null on either side is never equal, not even to another null.
            if (x == null || y == null)
            {
                return false;
            }
            // Parts are equal when their Tags are equal. The Tag is the day index, so parts from
            // different rebuilds match.
            if (x.Tag.Equals(y.Tag))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the hash code of a given element
        /// </summary>
        /// <param name="obj">Element to get hash code for</param>
        public int GetHashCode(DayViewHeaderPart obj)
        {
            if (obj == null)
            {
                return -1;
            }
            // Only 0 or -1 is ever returned, so every key lands in one of two hash buckets, and
            // lookups are decided by Equals, that is, by Tag.
            if (GetHashCode() == obj.GetHashCode())
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }
}
