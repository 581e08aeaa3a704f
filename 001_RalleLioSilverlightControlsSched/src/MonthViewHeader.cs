/*
 * Builds and draws the day header row above a month grid. For each visible column of a MonthView
 * it creates one MonthViewHeaderPart, places it on the HorizontalLayout canvas at a running left
 * offset, and draws one vertical separator per column on the LinesArea canvas. A column's width is
 * taken from DayWidths when that holds an entry for the column's index, and otherwise from the
 * parent's table width split evenly. Parts are rebuilt on Loaded, on SizeChanged and when View
 * changes. A change of the view's From only re-dates the existing parts, and
 * "ResourceSelectionChanged" only restyles them. Nothing is built until OnApplyTemplate has found
 * the HorizontalLayout part.
 */
#region using
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using RalleLio.Utilities;
using System.Windows.Shapes;
using RalleLio.Silverlight.Menu;
using RalleLio.Silverlight.Menu.Primitives;
#endregion

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides the structure of the days header when when the Scheduler's 
    /// View is of type MonthView
    /// </summary>
    public class MonthViewHeader : Control, ISchedulerElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Template part name of the separator canvas; OnApplyTemplate looks it up only when View
        /// is a MonthView at that moment.
        /// </summary>
        private const string LinesAreaName = "LinesArea";

        /// <summary>
        /// Indicates that MonthViewHeader should be resized
        /// </summary>
        internal bool isResizing = false;

        /// <summary>
        /// Indicates that MonthViewHeader is in resizing state
        /// </summary>
        internal bool IsResizing
        {
            get { return isResizing; }
        }

        /// <summary>
        /// Stays null when the template has no LinesArea part, and DrawCells then draws nothing.
        /// </summary>
        private Canvas linesArea;
        public const string HorizontalLayoutName = "HorizontalLayout";
        /// <summary>
        /// The default StyleBlock is created once, when the property is registered. Every
        /// assignment goes through OnRalleLioStylePropertyChanged, which calls ApplyStyle to push
        /// the block to the parts.
        /// </summary>
        public static readonly DependencyProperty RalleLioStyleProperty = DependencyProperty.Register("RalleLioStyle", typeof(StyleBlock), typeof(MonthViewHeader), new PropertyMetadata(new StyleBlock(), new PropertyChangedCallback(OnRalleLioStylePropertyChanged)));

        private Scheduler scheduler;
        private View view;
        private Canvas panel;
        /// <summary>
        /// Set by the owning MonthViewArea. GetDefaultDayWidth, DrawCells, UpdateBounds and
        /// GetWidth all dereference it, so it must be set before any of them runs.
        /// </summary>
        internal MonthViewArea parentMonthViewUIElement;

        /// <summary>
        /// The comparer matches keys on Tag, which holds the column index, so a freshly built part
        /// for column i finds the width stored for column i. Its hash code does not tell columns
        /// apart, so lookups rely on the Tag comparison.
        /// </summary>
        private Dictionary<MonthViewHeaderPart, double> dayWidths;
        /// <summary>
        /// Parts are kept in column order, so entry i is column i; GetDayWidth, UpdateBounds and
        /// UpdateRendering index it that way.
        /// </summary>
        private List<MonthViewHeaderPart> headerItems;

        public Dictionary<MonthViewHeaderPart, double> DayWidths
        {
            get { return dayWidths; }
        }

        /// <summary>
        /// Initialize new instance of the MonthViewHeader class
        /// </summary>
        public MonthViewHeader()
        {
            // Selects the default template, which must supply the HorizontalLayout and LinesArea
            // parts.
            this.DefaultStyleKey = typeof(MonthViewHeader);

            // Built with MonthViewDaysHeaderItemComparer so that width entries survive the parts
            // being rebuilt as new instances.
            this.dayWidths = new Dictionary<MonthViewHeaderPart, double>(new MonthViewDaysHeaderItemComparer());
            this.headerItems = new List<MonthViewHeaderPart>();
        }

        /// <summary>
        /// Initialize new instance of the MonthViewHeader class
        /// </summary>
        /// <param name="scheduler">The scheduler object</param>
        /// <param name="view">The view object</param>
        public MonthViewHeader(Scheduler scheduler, View view)
            : this()
        {
            // View is assigned before scheduler. The View setter's call to UpdateElements returns
            // early here, because the template has not been applied and panel is still null.
            this.View = view;
            this.scheduler = scheduler;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the MonthViewArea parent element
        /// </summary>
        public MonthViewArea ParentMonthViewElement
        {
            get
            {
                return this.parentMonthViewUIElement;
            }
            internal set
            {
                this.parentMonthViewUIElement = value;
            }
        }

        /// <summary>
        /// Provides access to the HorizontalLayout the template part of the MonthViewDaysHeader.
        /// </summary>
        public Canvas HorizontalLayout
        {
            get { return this.panel; }
        }
        /// <summary>
        /// Gets or sets the scheduler object
        /// </summary>
        public Scheduler Scheduler
        {
            get { return this.scheduler; }
            internal set { this.scheduler = value; }
        }

        /// <summary>
        /// Gets or sets the View object containing info(time settings for example) for an header 
        /// </summary>
        public View View
        {
            get { return this.view; }
            set
            {
                // Assigning the same view again does nothing. Otherwise the PropertyChanged
                // handler is moved from the old view to the new one.
                if (value != this.View)
                {
                    // Unwire also removes the Loaded handler, so after a view change a Loaded
                    // event triggers no rebuild until OnApplyTemplate subscribes it again.
                    this.Unwire();

                    this.view = value;

                    this.Wire();

                    if (this.view != null)
                    {
                        // UpdateElements checks itself whether the view is a MonthView and the
                        // template is ready.
                        this.UpdateElements();
                    }

                    this.OnPropertyChanged("View");
                }
            }
        }

        #region Wiring and Unwiring

        private void Unwire()
        {
            if (view != null)
            {
                // A fresh delegate for the same method and target is equal to the subscribed one,
                // so this removes it.
                view.PropertyChanged -= new PropertyChangedEventHandler(value_PropertyChanged);
            }

            this.Loaded -= new RoutedEventHandler(DaysHeader_Loaded);
        }

        private void Wire()
        {
            if (view != null)
            {
                view.PropertyChanged += new PropertyChangedEventHandler(value_PropertyChanged);
            }
        }

        private void value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only dates are refreshed here. A change in the number or width of columns needs
            // UpdateElements.
            if (e.PropertyName == "From")
            {
                this.UpdateRendering();
            }

            // This name is matched literally and leads to restyling and redrawing the separators.
            if (e.PropertyName == "ResourceSelectionChanged")
            {
                this.UpdateBackground();
            }
        }
        #endregion Wiring and Unwiring

        private static void OnRalleLioStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewHeader monthViewDaysHeader = d as MonthViewHeader;

            if (monthViewDaysHeader != null)
            {
                monthViewDaysHeader.ApplyStyle();
            }
        }
        /// <summary>
        /// Procedure for appliyng the style to the panel elements.
        /// </summary>
        protected virtual void ApplyStyle()
        {

            // Every part receives the same StyleBlock instance as the header.
            foreach (MonthViewHeaderPart monthViewPartHeader in this.headerItems)
            {
                monthViewPartHeader.RalleLioStyle = this.RalleLioStyle;
                monthViewPartHeader.ApplyStyle();
            }

            // The header's own background comes from StyleNormal. UpdateBackground then layers the
            // resource style on top and redraws the lines.
            this.Background = this.RalleLioStyle.StyleNormal.Background;

            this.UpdateBackground();
        }

        public StyleBlock RalleLioStyle
        {
            get
            {
                return (StyleBlock)this.GetValue(RalleLioStyleProperty);
            }
            set
            {
                this.SetValue(RalleLioStyleProperty, value);
            }
        }

        /// <summary>
        /// Updates the background of the cells depending on whether the scheduler view is grouped
        /// or normal.
        /// </summary>
        protected virtual void UpdateBackground()
        {
            // The header counts as grouped when the view has a selected resource. View must be
            // non-null when this runs.
            bool resource = (this.View.SelectedResource != null);

            foreach (MonthViewHeaderPart child in this.headerItems)
            {
                if (resource)
                {
                    // After ApplyStyle, child.RalleLioStyle is the header's StyleBlock, so this
                    // assignment changes StyleResource on that shared block.
                    child.RalleLioStyle.StyleResource = this.View.SelectedResource.Style;
                    child.ApplyStyle();
                }

                // Set on every part, so parts drop the resource look when the selection is
                // cleared.
                child.IsResourceEnabled = resource;
            }

            // Redrawn because the separator fill also depends on the selected resource.
            this.DrawCells();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes 
        /// (such as a rebuilding layout pass) call Silverlight.ApplyTemplate(). In simplest terms,
        /// this method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //Attach the template parts to the object model
            panel = base.GetTemplateChild(HorizontalLayoutName) as Canvas;

            // Subscribed again on every template application, and Unwire removes it.
            this.Loaded += new RoutedEventHandler(DaysHeader_Loaded);

            // For any other kind of view no parts are created and the separator canvas is not
            // looked up.
            MonthView view = this.View as MonthView;
            if (view == null)
            {
                return;
            }

            this.linesArea = base.GetTemplateChild(LinesAreaName) as Canvas;

            // Creates placeholder parts tagged 0…n-1, so DrawCells finds the expected count before
            // the first UpdateElements replaces them with positioned, dated parts.
            for (int i = 0; i < view.VisibleColumns; i++)
            {
                MonthViewHeaderPart monthViewDaysHeaderPart = new MonthViewHeaderPart(this.Scheduler, this.View);
                monthViewDaysHeaderPart.Tag = i;
                this.headerItems.Add(monthViewDaysHeaderPart);
            }

            this.ApplyStyle();
            // Resizing rebuilds all parts, and Dispose removes this handler.
            this.SizeChanged += new SizeChangedEventHandler(MonthViewHeader_SizeChanged);
        }

       
        /// <summary>
        /// Perform all neccessary operations during the dispose period.The main goal
        /// is to unregister all attached events.
        /// </summary>
        public void Dispose()
        {
            this.SizeChanged -= new SizeChangedEventHandler(MonthViewHeader_SizeChanged);
            this.Unwire();
        }

        private void MonthViewHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateElements();
        }

        private void DaysHeader_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateElements();
        }
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires the PropertyChanged event of the MonthViewHeader
        /// </summary>
        /// <param name="propertyName">The name of the changed property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Update header items acording with current scheduler day groups 
        /// </summary>
        public void UpdateElements()
        {
            MonthView view = this.View as MonthView;
            if (view == null)
            {
                return;
            }

            if (panel == null)
            {
                return;
            }

            // Computed once for all columns. For example, a table 700 wide with 7 columns gives
            // 100 per column.
            double widthspart = GetDefaultDayWidth();

            panel.Width = ActualWidth;
            panel.Height = ActualHeight;

            double left = 0;

            // Parts are rebuilt from scratch each time, and stored widths still apply because they
            // are keyed by Tag.
            headerItems.Clear();
            panel.Children.Clear();

            for (int i = 0; i < view.VisibleColumns; i++)
            {
                DateTime date = view.From.AddDays(i);

                MonthViewHeaderPart monthViewHeaderPart = new MonthViewHeaderPart(this.Scheduler, this.View);

                monthViewHeaderPart.Tag = i;

                double widthcount = widthspart;

                // A negative default width is clamped to 0 before any stored width is considered.
                if (widthcount < 0)
                {
                    widthcount = 0;
                }

                double dayWidths = 0;
                bool fond = false;

                // A stored width for this column replaces the default.
                if (DayWidths.ContainsKey(monthViewHeaderPart))
                {
                    fond = DayWidths.TryGetValue(monthViewHeaderPart, out dayWidths);
                    if (fond)
                    {
                        widthcount = dayWidths;
                    }
                }

                monthViewHeaderPart.ParentHeader = this;
                monthViewHeaderPart.Width = widthcount;
                monthViewHeaderPart.Height = this.ActualHeight;

                // Offsets accumulate the unrounded widths and are rounded only when placed. For
                // example, widths of 100 give 0, 100, 200.
                monthViewHeaderPart.SetValue(Canvas.LeftProperty, Math.Round(left));

                left += widthcount;
                monthViewHeaderPart.Date = date;
                this.headerItems.Add(monthViewHeaderPart);

                this.panel.Children.Add(monthViewHeaderPart);
            }

            this.ApplyStyle();
            this.DrawCells();
        }

        /// <summary>
        /// Updates the positions of the cell items
        /// </summary>
        public void UpdateBounds()
        {
            MonthView monthView = this.View as MonthView;
            if (monthView == null)
            {
                return;
            }

            for (int i = 0; i < monthView.VisibleColumns; i++)
            {
                // Requires HeaderItems to hold at least VisibleColumns parts; otherwise the
                // indexer throws.
                MonthViewHeaderPart item = HeaderItems[i];

                double widths = GetDayWidth(i);
                item.Width = widths;
                item.Height = this.ActualHeight;
            }

            // The header's width follows the parent's content width rather than the sum of the
            // columns.
            this.Width = ParentMonthViewElement.Content.ActualWidth;
        }

        /// <summary>
        /// Draw lines that represent the periods 
        /// </summary>
        private void DrawCells()
        {
            MonthView view = this.View as MonthView;
            if (view == null)
            {
                return;
            }

            int columnsCount = view.VisibleColumns;
            // A mismatch means the columns changed before the parts were rebuilt. Drawing is
            // skipped until the counts agree again.
            if (columnsCount != headerItems.Count)
            {
                return;
            }

            double height = this.ActualHeight;

            if (linesArea != null)
            {
                linesArea.Children.Clear();

                double left = 0;

                for (int i = 0; i < columnsCount; i++)
                {
                    Rectangle border = new Rectangle();

                    border.Height = height;
                    // Line thickness comes from the top border thickness of StyleNormal.
                    border.Width = this.RalleLioStyle.StyleNormal.BorderThickness.Top;
                    border.Fill = this.RalleLioStyle.StyleNormal.BorderBrush;

                    if (this.View.SelectedResource != null)
                    {
                        // A selected resource's border brush replaces the normal one.
                        border.Fill = this.View.SelectedResource.Style.BorderBrush;
                    }

                    border.SetValue(Canvas.LeftProperty, Math.Round(left));

                    // The next line is placed at the column width minus half the border thickness,
                    // rounded, and the widths are read from the parent's DaysHeader. For example,
                    // width 100 and thickness 2 give 99, so lines fall at 0, 99 and 198.
                    left += Math.Round(this.ParentMonthViewElement.DaysHeader.GetDayWidth(i) - this.ParentMonthViewElement.DaysHeader.RalleLioStyle.StyleNormal.BorderThickness.Top / 2d);

                    if (i == 0)
                    {
                        // The first line has zero width, so no line is drawn at the left edge.
                        border.Width = 0;
                    }

                    this.linesArea.Children.Add(border);
                }
            }
        }

        /// <summary>
        /// Gets the MonthViewHeader width
        /// </summary>
        /// <returns>Width</returns>
        public double GetWidth()
        {
            MonthView view = this.View as MonthView;
            if (view == null)
            {
                // For a non-month view the parent's default table width is used.
                return ParentMonthViewElement.GetDefaultTableWidth();
            }

            double width = 0;

            // The width is the sum of every column's width, stored or default.
            for (int i = 0; i < view.VisibleColumns; i++)
            {
                double partwidth = this.GetDayWidth(i);

                width += partwidth;
            }

            return width;
        }

        public void UpdateRendering()
        {
            MonthView monthView = this.View as MonthView;
            if (monthView == null)
            {
                return;
            }

            if (panel == null)
            {
                return;
            }

            // Reuses existing parts and assumes there is one for each visible column.
            if (HeaderItems.Count > 0)
            {
                for (int i = 0; i < monthView.VisibleColumns; i++)
                {
                    // For example, a From on a Monday with 7 columns dates the parts Monday
                    // through Sunday.
                    DateTime date = monthView.From.AddDays(i);

                    MonthViewHeaderPart monthViewDaysHeaderPart = HeaderItems[i];
                    monthViewDaysHeaderPart.Tag = i;
                    monthViewDaysHeaderPart.Date = date;
                }
            }

            this.ApplyStyle();
        }

        public List<MonthViewHeaderPart> HeaderItems
        {
            get
            {
                return this.headerItems;
            }
        }


        /// <summary>
        /// Gets the default width of the MonthViewDaysHeader
        /// </summary>
        /// <returns>Width of the MonthViewDaysHeader</returns>
        public double GetDefaultDayWidth()
        {
            MonthView view = this.View as MonthView;

            double width = ParentMonthViewElement.GetDefaultTableWidth();

            // View must be a MonthView here, and VisibleColumns is at least 1. For example, 705 /
            // 7 = 100.71 rounds to 101.
            double result = Math.Round(width / view.VisibleColumns);

            return result;
        }
        /// <summary>
        /// Gets the width for a day column
        /// </summary>
        /// <param name="day">Day number index</param>
        /// <returns>Width</returns>
        public double GetDayWidth(int day)
        {
            MonthView view = this.View as MonthView;
            double defaultWidth = this.GetDefaultDayWidth();

            if (view == null)
            {
                return defaultWidth;
            }

            // An out-of-range column index gets the default width instead of an exception.
            if (day < 0 || day >= view.VisibleColumns)
            {
                return defaultWidth;
            }

            if (this.headerItems.Count == 0)
            {
                return defaultWidth;
            }

            MonthViewHeaderPart item = this.headerItems[day];

            // A stored width wins over the default.
            if (dayWidths.Count > 0 && this.dayWidths.ContainsKey(item))
            {
                double dayWidth;
                bool fond = this.dayWidths.TryGetValue(item, out dayWidth);

                if (fond)
                {
                    return dayWidth;
                }
            }

            // A negative, NaN or infinite default width, for example from a NaN table width,
            // yields 0.
            if (defaultWidth < 0 || double.IsNaN(defaultWidth) || double.IsInfinity(defaultWidth))
            {
                return 0;
            }

            return defaultWidth;
        }
        #endregion Properties
    }
}
