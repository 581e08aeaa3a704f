/*
 * Serves as a month view header that styles itself from scheduler style parts and lets the user
 * drag its right edge to resize its column. Moving the pointer near the edge switches the cursor
 * to horizontal resize. A left press there captures the mouse, a move of 3 pixels or more starts
 * resizing, and later moves set the column width through the parent month view until release
 * triggers a default layout. A press elsewhere can switch the scheduler to Day view on this
 * header's date. Cell headers keep their template and only restyle.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a MonthViewHeaderPart. The control is used as a column header for the month view calendar.
    /// </summary>
    public class MonthViewHeaderPart : HeaderPart, ISchedulerElement, INotifyPropertyChanged
    {
        #region Private

        const string ContentPresenterName = "ContentPresenter";

        private MonthViewHeader parentHeader;
        /// <summary>
        /// This is the press position in this control's coordinates; together with initialWidth it
        /// turns later pointer positions into a new width.
        /// </summary>
        private Point mouseDownPoint;
        /// <summary>
        /// This is true once a drag has moved at least 3 pixels; while it is set, CanResize leaves
        /// the cursor unchanged.
        /// </summary>
        private bool isResizing;
        private double initialWidth;
        /// <summary>
        /// This is set only when the press landed on the resize edge, and it is cleared on release.
        /// </summary>
        private bool isMouseDown;
        private int appointmentsCount;
        /// <summary>
        /// Cell headers keep their template: ApplyStyle passes false for them, and OnApplyTemplate
        /// styles them directly instead of asking the parent header to re-render.
        /// </summary>
        internal bool isCellHeader = false;

        #endregion

        #region Public

        public int AppointmentsCount
        {
            get
            {
                return appointmentsCount;
            }
            set
            {
                // PropertyChanged is raised on every set, even when the count is unchanged.
                appointmentsCount = value;
                OnPropertyChanged("AppointmentsCount");
            }
        }

        public MonthViewHeader ParentHeader
        {
            get
            {
                return parentHeader;
            }
            internal set
            {
                // PropertyChanged is raised only when the reference actually changes.
                if (value != parentHeader)
                {
                    parentHeader = value;
                    OnPropertyChanged("ParentHeader");
                }
            }
        }

        #endregion

        #region Override

        protected internal override void ApplyStyle()
        {
            this.ApplyStyle(!this.isCellHeader);
        }

        /// <summary>
        /// Applied the appropriate RalleLioStyle
        /// </summary>
        protected internal void ApplyStyle(bool setTemplate)
        {
            // Styling waits until the template parts exist; if any one of them is missing, the
            // whole call does nothing.
            if (this.backgroundNormal == null)
                return;
            if (this.backgroundOver == null)
                return;
            if (this.backgroundPressed == null)
                return;
            if (this.backgroundDisabled == null)
                return;
            if (this.backgroundResource == null)
                return;
            if (todayBorder == null)
                return;

            // ParentHeader is dereferenced here, so it must be set whenever RalleLioStyle is set;
            // the today border style and the header template come from the parent month view's
            // style.
            if (this.RalleLioStyle == null || this.ParentHeader.ParentMonthViewElement.RalleLioStyle == null)
                return;
            StyleBlock.ApplyStylePart(this.backgroundNormal, this.RalleLioStyle.StyleNormal);
            StyleBlock.ApplyStylePart(this.todayBorder, this.ParentHeader.ParentMonthViewElement.RalleLioStyle.TodayStyle);
            StyleBlock.ApplyStylePart(this.backgroundPressed, this.RalleLioStyle.StyleSelected);
            StyleBlock.ApplyStylePart(this.backgroundDisabled, this.RalleLioStyle.StyleDisabled);
            StyleBlock.ApplyStylePart(this.backgroundResource, this.RalleLioStyle.StyleResource);
            // Column headers take the shared header template and hide the today border; cell
            // headers keep their template and their today border.
            if (setTemplate)
            {
                this.ContentTemplate = this.ParentHeader.ParentMonthViewElement.RalleLioStyle.HeaderTemplate;
                this.todayBorder.Visibility = Visibility.Collapsed;
            }
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Column headers let the parent header refresh the whole row and return before
            // styling; cell headers style themselves without touching their template.
            if (!this.isCellHeader)
            {
                this.ParentHeader.UpdateRendering();
                return;
            }
            this.ApplyStyle(false);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The first move over the control marks it as hovered and refreshes its visual state.
            if (!this.IsMouseOver)
            {
                this.IsMouseOver = true;
                this.ChangeVisualState(true);
            }
            CanResize(e);
            if (this.Cursor == System.Windows.Input.Cursors.SizeWE && isMouseDown)
            {
                Point p = e.GetPosition(this);

                if (!isResizing)
                {
                    // The 3-pixel dead zone keeps a plain click on the edge from starting a
                    // resize; the move that crosses it only sets the flags and does not resize.
                    bool canResize = System.Math.Abs(this.mouseDownPoint.X - p.X) >= 3;
                    if (canResize)
                    {
                        isResizing = true;
                        this.ParentHeader.isResizing = true;
                        return;
                    }
                }
                else
                {
                    // The width follows the pointer's horizontal travel since the press: with
                    // initialWidth 100, a press at X 98 and the pointer now at X 130, the new
                    // width is 132.
                    double newWidth = initialWidth - mouseDownPoint.X + p.X;
                    // Widths of 20 or less are ignored, so the column keeps its last width above
                    // 20.
                    if (newWidth > 20)
                    {
                        this.ParentHeader.ParentMonthViewElement.SetColumnWidth(
                            this.ParentHeader.HeaderItems.IndexOf(this), newWidth);
                  }
                    return;
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            CanResize(e);

            // A press on the edge captures the mouse, so moves and the release still arrive if the
            // pointer leaves the header during the drag.
            if (this.Cursor == System.Windows.Input.Cursors.SizeWE)
            {
                mouseDownPoint = e.GetPosition(this);
                this.CaptureMouse();
                this.initialWidth = this.ActualWidth;
                isMouseDown = true;
            }
            // Runs only when no resize began. The date is read before the view mode changes
            // and applied afterwards.
            if (this.Cursor != System.Windows.Input.Cursors.SizeWE &&
                this.ParentHeader.ParentMonthViewElement != null &&
                this.ParentHeader.ParentMonthViewElement.IsQuickNavigationToDayEnabled)
            {
                DateTime currentDate = this.Date;

                this.Scheduler.DisplayViewMode = ViewMode.Day;
                this.Scheduler.DisplayDate = currentDate;

                // Marking the event handled stops the press from bubbling further once the view
                // has switched.
                e.Handled = true;
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Any release ends a resize and runs the month view's default layout, even when no
            // drag took place.
            isResizing = false;
            isMouseDown = false;
            this.ParentHeader.isResizing = false;

            this.ParentHeader.ParentMonthViewElement.DoDefaultLayout();
            this.ReleaseMouseCapture();

            base.OnMouseLeftButtonUp(e);
        }

        #endregion

        #region Protected

        /// <summary>
        /// Checks whether the mouse cursor can resize the column
        /// </summary>
        protected virtual void CanResize(MouseEventArgs e)
        {
            // During a drag the cursor stays as it is, even when the pointer leaves the edge zone.
            if (isResizing)
                return;

            // check if the mouse is on the border
            if (this.ParentHeader != null && this.Scheduler.EnableColumnResize)
            {
                Point p = e.GetPosition(this);
                // While the button is down, the cursor is not changed.
                if (!isMouseDown)
                {
                    // The rightmost 3 pixels form the resize grip: on a header 120 wide, X from
                    // 117 upward shows the resize cursor.
                    if (p.X >= this.ActualWidth - 3)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeWE;
                        return;
                    }
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            else if (!isResizing)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        #endregion

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonthViewHeaderPart"/> class.
        /// </summary>
        public MonthViewHeaderPart()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonthViewHeaderPart"/> class.
        /// </summary>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="view">The view.</param>
        public MonthViewHeaderPart(Scheduler scheduler, View view)
            : base(scheduler, view)
        { }
        #endregion
    }
}
