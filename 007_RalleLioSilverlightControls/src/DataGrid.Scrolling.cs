/*
 * Keeps the grid's two scroll bars in step with the size of the scrollable content, and turns bar
 * movement into scroll offsets for the cell area and the row and column headers.
 * SynchronizeScrollBars works out each bar's visibility, size, range and step sizes. A change in a
 * bar's value goes through UpdateTargetScrollOffsets, which can hold it back on the
 * deferred-scroll timer before setting a target offset. The target setters call AnimateScroller,
 * which either jumps VerticalScroll or HorizontalScroll straight to the target or runs a
 * storyboard on the scroll position dependency properties. Keyboard input closes or opens cell
 * editors, handles the clipboard shortcuts, and hands other keys to the navigation routine for the
 * current selection mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RalleLio.Utilities;
using RalleLio.Silverlight.Menu;
using RalleLio.Silverlight;
namespace RalleLio.Silverlight.Controls
{
    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Compares scrollableAreaSize with GetHeight() and GetWidth() to decide which bars show,
        /// then sets their size, range, viewport and step sizes, and the width or height of the
        /// grid track each bar sits in. Each of the four step-size setters calls it, so setting one
        /// of them re-runs the whole layout. At the end it clears isSyncScrollRequired.
        /// </summary>
        internal void SynchronizeScrollBars()
        {
            bool vBarShouldBeVisible = false, hBarShouldBeVisible = false;
            bool vBarVisibilityChanged = false, hBarVisibilityChanged = false;
            if (scrollableAreaSize.Height > GetHeight())
            {
                vBarShouldBeVisible = true;
            }
            if (scrollableAreaSize.Width > GetWidth())
            {
                hBarShouldBeVisible = true;
            }
            if (scrollableAreaSize.Height <= GetHeight() && scrollableAreaSize.Width <= GetWidth())
            {
                hBarShouldBeVisible = false;
                vBarShouldBeVisible = false;
            }
            // A visible vertical bar takes 17 pixels of width, so content that only just fitted
            // may no longer fit. With a width of 500 and content 490 wide, 490 > 483, so the
            // horizontal bar appears too.
            if (vBarShouldBeVisible)
            {
                hBarShouldBeVisible = hBarShouldBeVisible || (scrollableAreaSize.Width > GetWidth() - 17);
            }
            // This is the same test the other way round. One pass is enough: if a bar was turned
            // on by the other one, the other is already on and does not need to be tested again.
            if (hBarShouldBeVisible)
            {
                vBarShouldBeVisible = vBarShouldBeVisible || (scrollableAreaSize.Height > GetHeight() - 17);
            }
            if (vBarShouldBeVisible)
            {
                // The change is recorded before Visibility is assigned, so the UpdateLayout at the
                // end only runs for a bar that was hidden when this call started.
                if (this.vScrollBar.Visibility != System.Windows.Visibility.Visible)
                {
                    vBarVisibilityChanged = true;
                }
                this.vScrollBar.Visibility = System.Windows.Visibility.Visible;
                
                // The bar leaves room for the horizontal bar's 17 pixels. It is clamped at 0 so
                // that a control shorter than 17 pixels does not get a negative height.
                double vBarHeight = this.GetHeight() - (hBarShouldBeVisible ? 17 : 0);
                if (vBarHeight < 0)
                {
                    vBarHeight = 0;
                }
                if (this.vScrollBar.Height != vBarHeight)
                {
                    this.vScrollBar.Height = vBarHeight;
                }
                if (this.vScrollBar.Width != 17)
                {
                    this.vScrollBar.Width = 17;
                }
                if (this.vScrollBar.Minimum != 0)
                {
                    this.vScrollBar.Minimum = 0;
                }
                // The maximum is the content height minus the height that is really visible, plus
                // 1. With content 1000 high, a view 400 high and the horizontal bar shown, 1000 -
                // 383 + 1 = 618, so Value runs from 0 to 618.
                double Range = this.ScrollableAreaSize.Height - (this.GetHeight() - (hBarShouldBeVisible ? 17 : 0)) + 1;


                if (Range != this.vScrollBar.Maximum)
                {
                    this.vScrollBar.Maximum = Range;
                }
                // NaN in verticalScrollBarSmallChange means no value was given, and the bar falls
                // back to a step of 10.
                if (!double.IsNaN(verticalScrollBarSmallChange))
                {
                    this.vScrollBar.SmallChange = verticalScrollBarSmallChange;
                }
                else if (this.vScrollBar.SmallChange != 10)
                {
                    this.vScrollBar.SmallChange = 10;
                }

                // ViewportSize is the full control height and is not reduced by the horizontal
                // bar. Together with Maximum, it sets how large the thumb is.
                if (this.vScrollBar.ViewportSize != GetHeight())
                {
                    this.vScrollBar.ViewportSize = GetHeight();
                }
                // The default large step is half the view height, and never less than 10. A
                // 300-pixel view gives 150, and a 12-pixel view gives 10. An explicit value
                // replaces this default.
                double Large = this.GetHeight() / 2;
                if (Large < 10) Large = 10;
                if (!double.IsNaN(verticalScrollBarLargeChange))
                {
                    Large = verticalScrollBarLargeChange;
                }
                if (this.vScrollBar.LargeChange != Large)
                {
                    this.vScrollBar.LargeChange = Large;
                }
                // LargeChange is never left below SmallChange. An explicit large step of 5 with a
                // small step of 10 ends up as 10.
                if (this.vScrollBar.LargeChange < this.vScrollBar.SmallChange)
                {
                    this.vScrollBar.LargeChange = this.vScrollBar.SmallChange;
                }
                // Column 1 of LayoutRoot is the track that holds the vertical bar. It is 17 wide
                // while the bar is used and 0 when it is collapsed.
                GridLength length = new GridLength(17);
                if (this.LayoutRoot.ColumnDefinitions[1].Width != length)
                {
                    this.LayoutRoot.ColumnDefinitions[1].Width = length;
                }
            }
            else
            {
                // For a hidden bar, the range and value are reset to 0 and its track is closed.
                // Because Minimum and Maximum are both 0, the ScrollOffset setter then clamps any
                // vertical offset to 0.
                if (this.vScrollBar.Visibility != System.Windows.Visibility.Collapsed)
                {
                    vBarVisibilityChanged = true;
                }
                this.vScrollBar.Visibility = System.Windows.Visibility.Collapsed;
                this.vScrollBar.Minimum = this.vScrollBar.Maximum = 0;
                this.vScrollBar.Value = 0;
                this.LayoutRoot.ColumnDefinitions[1].Width = new GridLength(0);
            }
            if (hBarShouldBeVisible)
            {
                if (this.hScrollBar.Visibility != System.Windows.Visibility.Visible)
                {
                    hBarVisibilityChanged = true;
                }
                this.hScrollBar.Visibility = System.Windows.Visibility.Visible;
                // Unlike the vertical height, a NaN width is also caught here, and it becomes 0
                // just as a negative width does.
                double hBarBarWidth = this.GetWidth() - (vBarShouldBeVisible ? 17 : 0);
                if (hBarBarWidth < 0 || double.IsNaN(hBarBarWidth))
                {
                    hBarBarWidth = 0;
                }
                if (this.hScrollBar.Width != hBarBarWidth)
                {
                    this.hScrollBar.Width = hBarBarWidth;
                }
                if (this.hScrollBar.Height != 17)
                {
                    this.hScrollBar.Height = 17;
                }
                if (this.hScrollBar.Minimum != 0)
                {
                    this.hScrollBar.Minimum = 0;
                }
                // The range works the same way as the vertical one. Content 1200 wide in a
                // 600-wide view with the vertical bar shown gives 1200 - 583 + 1 = 618.
                double Range = this.ScrollableAreaSize.Width - (this.GetWidth() - (vBarShouldBeVisible ? 17 : 0)) + 1;


                if (this.hScrollBar.Maximum != Range)
                {
                    this.hScrollBar.Maximum = Range;
                }
                if (this.hScrollBar.ViewportSize != GetWidth())
                {
                    this.hScrollBar.ViewportSize = GetWidth();
                }

                if (!double.IsNaN(horizontalScrollBarSmallChange))
                {
                    this.hScrollBar.SmallChange = horizontalScrollBarSmallChange;
                }
                else if (this.hScrollBar.SmallChange != 10)
                {
                    this.hScrollBar.SmallChange = 10;
                }
                // The cast to int drops the fraction, so a width of 501 gives a large step of 250.
                // The default is never less than 25.
                double Large = (int)(this.GetWidth() / 2);
                if (Large < 25) Large = 25;
                if (!double.IsNaN(horizontalScrollBarLargeChange))
                {
                    Large = horizontalScrollBarLargeChange;
                }

                if (this.hScrollBar.LargeChange != Large)
                {
                    this.hScrollBar.LargeChange = Large;
                }
                if (this.hScrollBar.LargeChange < this.hScrollBar.SmallChange)
                {
                    this.hScrollBar.LargeChange = this.hScrollBar.SmallChange;
                }

                // Row 1 of LayoutRoot is the track that holds the horizontal bar, and it follows
                // the same rule as column 1 for the vertical bar.
                GridLength length = new GridLength(17);
                if (length != this.LayoutRoot.RowDefinitions[1].Height)
                {
                    this.LayoutRoot.RowDefinitions[1].Height = length;
                }
            }
            else
            {
                if (this.hScrollBar.Visibility != System.Windows.Visibility.Collapsed)
                {
                    hBarVisibilityChanged = true;
                }
                this.hScrollBar.Visibility = System.Windows.Visibility.Collapsed;
                this.hScrollBar.Minimum = this.hScrollBar.Maximum = 0;
                this.hScrollBar.Value = 0;
                this.LayoutRoot.RowDefinitions[1].Height = new GridLength(0);
            }


            // scrollBarsEnabled only switches Visibility. The sizes, ranges and 17-pixel tracks
            // set above stay as they were computed.
            hBarShouldBeVisible = hBarShouldBeVisible && scrollBarsEnabled;
            vBarShouldBeVisible = vBarShouldBeVisible && scrollBarsEnabled;

            if(hBarShouldBeVisible != (hScrollBar.Visibility == System.Windows.Visibility.Visible))
            {
                this.hScrollBar.Visibility = hBarShouldBeVisible ? Visibility.Visible : Visibility.Collapsed;
                hBarVisibilityChanged = true;
            }
            if (vBarShouldBeVisible != (vScrollBar.Visibility == System.Windows.Visibility.Visible))
            {
                this.vScrollBar.Visibility = vBarShouldBeVisible ? Visibility.Visible : Visibility.Collapsed;
                vBarVisibilityChanged = true;
            }
            // UpdateLayout is forced only on a bar that is visible now and whose visibility
            // changed during this call.
            if (this.hScrollBar.Visibility == System.Windows.Visibility.Visible)
            {
                if(hBarVisibilityChanged)
                    this.hScrollBar.UpdateLayout();
            }
            if (this.vScrollBar.Visibility == System.Windows.Visibility.Visible)
            {
                if(vBarVisibilityChanged )
                    this.vScrollBar.UpdateLayout();
            }
            
            isSyncScrollRequired = false;
        }
        /// <summary>
        /// Gets or sets the LargeChange of the Vertical ScrollBar.
        /// </summary>
        [Category("Appearance.ScrollBars")]
        [Description("Gets or sets the LargeChange of the Vertical ScrollBar.")]
        public double VerticalScrollBarLargeChange
        {
            get
            {
                // Returns the value that is actually on the bar, which can differ from the one
                // that was set. Setting 5 while SmallChange is 10 reads back 10, and after NaN it
                // reads back the computed default.
                return this.vScrollBar.LargeChange;
            }
            set
            {
                // The value is kept in the backing field and applied by resynchronizing. Assigning
                // NaN brings back the default of half the view height, with a minimum of 10.
                verticalScrollBarLargeChange = value;
                SynchronizeScrollBars();
            }
        }
        /// <summary>
        /// Gets or sets the SmallChange of the Vertical ScrollBar.
        /// </summary>
        [Category("Appearance.ScrollBars")]
        [Description("Gets or sets the SmallChange of the Vertical ScrollBar.")]
        public double VerticalScrollBarSmallChange
        {
            get
            {
                return this.vScrollBar.SmallChange;
            }
            set
            {
                // NaN brings back the default small step of 10. Resynchronizing may also raise
                // LargeChange so it stays at least as large as this value.
                verticalScrollBarSmallChange = value;
                SynchronizeScrollBars();
            }
        }
        /// <summary>
        /// Gets or sets the LargeChange of the Horizontal ScrollBar.
        /// </summary>
        [Category("Appearance.ScrollBars")]
        [Description("Gets or sets the LargeChange of the Horizontal ScrollBar.")]
        public double HorizontalScrollBarLargeChange
        {
            get
            {
                return this.hScrollBar.LargeChange;
            }
            set
            {
                // NaN brings back the default of half the view width, truncated, with a minimum of
                // 25.
                horizontalScrollBarLargeChange = value;
                SynchronizeScrollBars();
            }
        }
        /// <summary>
        /// Gets or sets the SmallChange of the Horizontal ScrollBar.
        /// </summary>
        [Category("Appearance.ScrollBars")]
        [Description("Gets or sets the SmallChange of the Horizontal ScrollBar.")]
        public double HorizontalScrollBarSmallChange
        {
            get
            {
                return this.hScrollBar.SmallChange;
            }
            set
            {
                // The value is applied by resynchronizing, and NaN brings back the default of 10.
                horizontalScrollBarSmallChange = value;
                SynchronizeScrollBars();
            }
        }

        /// <summary>
        /// Vertical value changes may be deferred through ThrottleScroll before they reach
        /// TargetVerticalOffset.
        /// </summary>
        private void vScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateTargetScrollOffsets(true, true);
        }

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            UpdateTargetScrollOffsets(true, false);
        }

        /// <summary>
        /// Releasing the mouse over a bar ends any thumb drag that is still in progress on that
        /// bar.
        /// </summary>
        private void vScrollBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CancelScrollBarDrag(vScrollBar, "VerticalThumb");
        }

        private void hScrollBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CancelScrollBarDrag(hScrollBar, "HorizontalThumb");
        }

        /// <summary>
        /// The Thumb is found by name in the namescope of the bar's first template child. If the
        /// template has not been applied, the method returns without doing anything, and any
        /// exception during the lookup or cancel is swallowed.
        /// </summary>
        private void CancelScrollBarDrag(ScrollBar scrollBar, string ElementName)
        {
            try
            {
                if (VisualTreeHelper.GetChildrenCount(scrollBar) == 0) return;
                FrameworkElement child = VisualTreeHelper.GetChild(scrollBar, 0) as FrameworkElement;
                if (child == null) return;
                Thumb thumb = child.FindName(ElementName) as Thumb;
                if (thumb != null)
                {
                    if (thumb.IsDragging)
                    {
                        thumb.CancelDrag();
                        thumb.UpdateLayout();
                    }
                }
            }
            catch (Exception e) { }
        }
        #region Scrolling -- DeferredScroll
        /// <summary>
        /// Every call stops the timer. When deferred scrolling is on, the timer is restarted and
        /// the old value is returned, so while values keep coming faster than the timer interval
        /// the target does not move. For example, during a drag from 100 through 200 to 300, the
        /// target stays where it was until the timer ticks and applies 300. When deferred scrolling
        /// is off, stopping the timer also cancels any tick that was still pending.
        /// </summary>
        private double ThrottleScroll(double newValue, double oldValue)
        {
            deferredScrollTimer.Stop();
            if (DeferredScrollingEnabled)
            {
                deferredScrollTimer.Start();
                return oldValue;
            }
            else
            {
                return newValue;
            }
        }


        /// <summary>
        /// Reads the current value of the chosen bar and passes it through ThrottleScroll when that
        /// is allowed. The target setter starts a scroll only when the value really changes.
        /// </summary>
        private void UpdateTargetScrollOffsets(bool isThrottleAllowed, bool isVerticalScroll)
        {
            if (!isVerticalScroll)
            {
                double i = isThrottleAllowed ? ThrottleScroll(this.hScrollBar.Value, TargetHorizontalOffset) : this.hScrollBar.Value;
                if (TargetHorizontalOffset != i)
                {
                    TargetHorizontalOffset = i;
                }
            }
            else
            {
                double i = isThrottleAllowed ? ThrottleScroll(this.vScrollBar.Value, TargetVerticalOffset) : this.vScrollBar.Value;
                if (TargetVerticalOffset != i)
                {
                    TargetVerticalOffset = i;
                }
            }
        }
        [Category("Scrolling")]
        public bool DeferredScrollingEnabled
        {
            get
            {
                return this.isDeferredScrollingEnabled;
            }
            set
            {
                // Assigning the same value returns early, so no change notification is raised.
                if (this.isDeferredScrollingEnabled == value) return;
                this.isDeferredScrollingEnabled = value;
                
                OnPropertyChanged("IsDeferredScrollingEnabled");

            }
        }

        /// <summary>
        /// True only while a deferred update is waiting for the timer to tick.
        /// </summary>
        internal bool IsDeferredScrolling
        {
            get
            {
                return this.isDeferredScrollingEnabled && this.deferredScrollTimer.IsEnabled;
            }
        }

        /// <summary>
        /// Stopping the timer first makes the tick fire once. Both axes are then applied straight
        /// from the bars, without throttling, because the wait has already passed.
        /// </summary>
        private void deferredScrollTimer_Tick(object sender, EventArgs e)
        {
            this.deferredScrollTimer.Stop();
            UpdateTargetScrollOffsets(false, true);
            UpdateTargetScrollOffsets(false, false);
        }

        #region Animation

        [Category("Scrolling")]
        public bool ScrollOpacityAnimationEnabled{get;set;}
        
        [Category("Scrolling")]
        public TimeSpan ScrollAnimationTime
        {
            get
            {
                return (TimeSpan)GetValue(ScrollAnimationTimeProperty);
            }
            set
            {
                // Assigning the current value returns early, so no notification is raised.
                if ((TimeSpan)GetValue(ScrollAnimationTimeProperty) == value) return;
                SetValue(ScrollAnimationTimeProperty, value);

                OnPropertyChanged("ScrollAnimationTime");

            }
        }
        [Category("Scrolling")]
        public ScrollAnimationModes ScrollAnimationMode
        {
            get
            {
                return (ScrollAnimationModes)GetValue(ScrollAnimationModeProperty);
            }
            set
            {
                // The same early return applies when the mode is already the one being assigned.
                if ((ScrollAnimationModes)GetValue(ScrollAnimationModeProperty) == value) return;
                SetValue(ScrollAnimationModeProperty, value);

                OnPropertyChanged("ScrollAnimationMode");

            }
        }
        private double TargetVerticalOffset
        {
            get
            {
                return targetVerticalOffset;
            }
            set
            {
                // An unchanged target returns early, so a running animation toward that target is
                // not restarted.
                if (targetVerticalOffset == value) return;

                this.targetVerticalOffset = value;
                AnimateScroller(true);
            }
        }
        private double TargetHorizontalOffset
        {
            get
            {
                return targetHorizontalOffset;
            }
            set
            {
                // The horizontal target follows the same rule, and starts AnimateScroller(false)
                // only when it changes.
                if (targetHorizontalOffset == value) return;
                this.targetHorizontalOffset = value;
                AnimateScroller(false);
            }
        }
        /// <summary>
        /// The position jumps straight to the target when the mode is NO_ANIMATION, when
        /// ScrollAnimationTime is under 200 ms, or when deferred scrolling is on. A time of 150 ms
        /// jumps, and a time of 300 ms animates.
        /// </summary>
        private void AnimateScroller(bool isVertical)
        {
            if (this.ScrollAnimationMode == ScrollAnimationModes.NO_ANIMATION || this.ScrollAnimationTime.TotalMilliseconds < 200 ||this.DeferredScrollingEnabled)
            {
                if (isVertical)
                    this.VerticalScroll = TargetVerticalOffset;
                else
                    this.HorizontalScroll = TargetHorizontalOffset;
                return;
            }
            try
            {
                // The position is captured before Stop, because stopping a storyboard puts the
                // animated property back to its non-animated value. It is written back while
                // ignoreScroll is set, which makes the ScrollOffset setter return without moving
                // anything.
                double start = isVertical ? VerticalScroll : HorizontalScroll;
                this.ignoreScroll = true;
                storyBoard.Stop();
                storyBoard.Children.Clear();
                if (isVertical)
                    VerticalScroll = start;
                else
                    HorizontalScroll = start;
                this.ignoreScroll = false;
                // The other axis is moved straight to its target, so its content matches its bar.
                if (isVertical)
                    HorizontalScroll = TargetHorizontalOffset;
                else
                    VerticalScroll = TargetVerticalOffset;
                // A single spline key frame with control points (0.25, 0) and (0.5, 0.7) starts
                // slowly from the current value and reaches the target at ScrollAnimationTime. No
                // From is set, so it starts from wherever the property is.
                if (ScrollAnimationMode == ScrollAnimationModes.DEFAULT)
                {

                    KeySpline s = new KeySpline();
                    s.ControlPoint1 = new Point(0.25, 0);
                    s.ControlPoint2 = new Point(0.5, 0.7);
                    Duration d = new Duration(ScrollAnimationTime);
                    SplineDoubleKeyFrame keyFrame = new SplineDoubleKeyFrame();
                    keyFrame.KeyTime = ScrollAnimationTime;
                    keyFrame.KeySpline = s;
                    keyFrame.Value = isVertical ? this.TargetVerticalOffset : this.TargetHorizontalOffset;
                    DoubleAnimationUsingKeyFrames xAnimation = new DoubleAnimationUsingKeyFrames();
                    xAnimation.KeyFrames.Add(keyFrame);
                    xAnimation.Duration = d;
                    this.storyBoard.Children.Add(xAnimation);

                }
                else  if (ScrollAnimationMode == ScrollAnimationModes.SMOOTH_SCROLL)
                {
                    DoubleAnimation anim = new DoubleAnimation();
                    anim.Duration = ScrollAnimationTime;
                    anim.From = isVertical ? VerticalScroll : HorizontalScroll;
                    anim.To = isVertical ? this.TargetVerticalOffset : this.TargetHorizontalOffset;
                    
                    this.storyBoard.Children.Add(anim);

                }
                
                // The storyboard targets this control's scroll position dependency property for
                // the axis being animated. Any exception here is swallowed.
                Storyboard.SetTarget(storyBoard, this);
                Storyboard.SetTargetProperty(
                  storyBoard,
                     new PropertyPath(isVertical ? VerticalScrollPositionProperty : HorizontalScrollPositionProperty)
                  );

                this.storyBoard.Begin();
            }
            catch (Exception e) { }
        }
        #endregion
        #endregion
        /// <summary>
        /// When the pointer enters a scroll bar, the cursor changes to an arrow and the cell hover
        /// highlight is hidden.
        /// </summary>
        private void ScrollBar_MouseEnter(object sender, MouseEventArgs e)
        {
            this.UpdateCursor(CURSOR_TYPE.ARROW);
            this.cellsArea.HideHighlight();
        }

        #region Scroll
        [Category("Action")]
        [Description("Occurs when the scroll position has changed.")]
        public event EventHandler ScrollPositionChanged
        {
            // Handlers are added without a lock. The new combined delegate is swapped in only if
            // the field still holds the delegate that was read, and the loop retries if another
            // thread changed it in between.
            add
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.bm;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.bm, newHandler, previousHandler);
                }
                while ((object)currentHandler != (object)previousHandler);
            }
            // Handlers are removed with the same compare-and-swap retry as in add.
            remove
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.bm;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.bm, newHandler, previousHandler);
                }
                while ((object)currentHandler != (object)previousHandler);
            }
        }
        /// <summary>
        /// Handlers receive this control as the sender.
        /// </summary>
        protected virtual void OnScrollPositionChanged(EventArgs args)
        {
            if (this.bm != null)
                this.bm((object)this, EventArgs.Empty);
        }

        private Point ScrollOffset
        {
            get
            {
                return scrollOffset;
            }
            set
            {

                // While ignoreScroll is set, the assignment is dropped completely and even
                // scrollOffset stays unchanged.
                if (this.ignoreScroll) return;
                
                scrollOffset = value;
                double x, y;
                // Each coordinate is clamped to its bar's range. With a vertical maximum of 618, a
                // Y of 700 becomes 618, and with a hidden bar (0 to 0) any Y becomes 0.
                double y2 = scrollOffset.Y;
                if (y2 < vScrollBar.Minimum) y2 = vScrollBar.Minimum;
                if (y2 > vScrollBar.Maximum) y2 = vScrollBar.Maximum;
                y = y2;
                double x2 = scrollOffset.X;
                if (x2 < hScrollBar.Minimum) x2 = hScrollBar.Minimum;
                if (x2 > hScrollBar.Maximum) x2 = hScrollBar.Maximum;
                x = x2;
                scrollOffset = new Point(x, y);
                this.cellsArea.ScrollToOffset(x, y);
                // The row headers take only the new Y and keep their own X viewport. The column
                // headers take only the new X and keep their own Y.
                this.rowsHierarchy.ScrollToOffset(rowsHierarchy.ViewPort.X, y);
                this.columnsHierarchy.ScrollToOffset(x, columnsHierarchy.ViewPort.Y);
                OnScrollPositionChanged(EventArgs.Empty);
            }
        }
        internal Size ScrollableAreaSize
        {
            get
            {
                return scrollableAreaSize;
            }
            // Storing a new size does not resynchronize the bars. SynchronizeScrollBars has to run
            // afterwards for the bars to follow.
            set
            {
                scrollableAreaSize = value;

            }
        }

        /// <summary>
        /// Each tick calls HandleMouseMove with null, so that method has to accept a null argument.
        /// </summary>
        private void scrollOnSelectionTimer_Tick(object sender, EventArgs e)
        {
            HandleMouseMove(null);
        }
        #endregion
        [Category("Action")]
        [Description("Occurs when a navigation key such as Left Arrow, Right Arrow, Up Arrow, Down Arrow, Ctrl or Shift is pressed.")]
        public event KeyEventHandler NavigationKeyDown
        {
            // The navigation key event uses the same lock-free compare-and-swap add and remove as
            // ScrollPositionChanged.
            add
            {
                KeyEventHandler previousHandler;
                KeyEventHandler currentHandler = this.bn;
                do
                {
                    previousHandler = currentHandler;
                    KeyEventHandler newHandler = (KeyEventHandler)System.Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<KeyEventHandler>(ref this.bn, newHandler, previousHandler);
                }
                while ((object)currentHandler != (object)previousHandler);
            }
            remove
            {
                KeyEventHandler previousHandler;
                KeyEventHandler currentHandler = this.bn;
                do
                {
                    previousHandler = currentHandler;
                    KeyEventHandler newHandler = (KeyEventHandler)System.Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<KeyEventHandler>(ref this.bn, newHandler, previousHandler);
                }
                while ((object)currentHandler != (object)previousHandler);
            }
        }
        /// <summary>
        /// Handlers receive this control as the sender, whatever sender was passed in.
        /// </summary>
        protected virtual void OnNavigationKeyDown(object sender, KeyEventArgs args)
        {
            if (this.bn != null)
                this.bn(this, args);
        }
        /// <summary>
        /// Gets or sets the key, that will close the Editor without saving of the value. Default value is <b>Escape</b> key. The Editor value should not be null and the Editor should be activated.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        public Key CloseWithoutSaveEditorKey
        {
            get { return closeWithoutSaveEditorKey; }
            set
            {
                // Assigning the current key returns early, so no notification is raised.
                if (closeWithoutSaveEditorKey == value) return;
                closeWithoutSaveEditorKey = value;
                OnPropertyChanged("CloseWithoutSaveEditorKey");
            }
        }
        /// <summary>
        /// Works in one of three ways. If an editor is open, the key may close it. If the disabled
        /// overlay is visible, the key is ignored. Otherwise the clipboard shortcuts, navigation
        /// and editor opening run, and the key is marked handled. In the first two cases this
        /// method leaves e.Handled untouched.
        /// </summary>
        private void HandleKeyboardEvent(KeyEventArgs e)
        {
            if (activeEditor.Editor != null)
            {
                // The configured close key, which is Escape by default, calls CloseEditor(true).
                // Every other key goes on to the cell's deactivation flags.
                if (e.Key == this.CloseWithoutSaveEditorKey)
                {
                    CloseEditor(true);
                }
                else
                    if (activeEditor.Cell != null)
                    {
                        GridCell cell = activeEditor.Cell;
                        DataTemplate editTemplate = this.cellsArea.GetCellEditTemplate(cell.RowItem, cell.ColumnItem);
                        // The deactivation flags decide whether a key ends editing. KEY_PRESS
                        // closes the editor on any key that is not the close key, and
                        // KEY_PRESS_ENTER closes it only on Enter. Both call CloseEditor(false),
                        // and if an editor is still present afterwards the selection is cleared.
                        EditorActivationFlags activationFlags = this.cellsArea.GetCellEditorDeActivationFlags(cell.RowItem, cell.ColumnItem);
                        if ((activationFlags & EditorActivationFlags.KEY_PRESS) == EditorActivationFlags.KEY_PRESS && activeEditor.Editor != null )
                        {
                            this.CloseEditor(false);
                            if (activeEditor.Editor != null)
                            {
                                this.cellsArea.ClearSelection();
                            }
                        }
                        else if (e.Key == Key.Enter && (activationFlags & EditorActivationFlags.KEY_PRESS_ENTER) == EditorActivationFlags.KEY_PRESS_ENTER && activeEditor.Editor != null)
                        {

                            this.CloseEditor(false);
                            if (activeEditor.Editor != null)
                            {
                                this.cellsArea.ClearSelection();
                            }

                        }
                    }
            }
            else if (this.disabledRect.Visibility == System.Windows.Visibility.Visible)
            {
                return;
            }
            else
            {
                // The modifiers are read from the Keyboard state when the key is handled, not from
                // the event arguments.
                bool ctrlDown = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                bool shiftDown = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

                if (e.Key == Key.C)
                {
                    // Ctrl+C needs at least one selected cell. When keysList is not empty, a
                    // message is shown and the method returns before navigation and before the key
                    // is marked handled.
                    if (ctrlDown && this.cellsArea.SelectedCells.Length > 0)
                    {
                        if (this.keysList.Count > 0)
                        {
                            MessageBox.Show("That command cannot be used on multiple selections", "Error", MessageBoxButton.OK);
                            return;
                        }
                        else
                        {
                            if (allowCopy)
                                this.CopySelectedDataToClipBoard();

                        }
                    }
                }
                if (e.Key == Key.X)
                {
                    if (ctrlDown && this.CellsArea.SelectedCells.Length > 0)
                    {
                        if (this.keysList.Count > 0)
                        {
                            MessageBox.Show("That command cannot be used on multiple selections", "Error", MessageBoxButton.OK);
                            return;
                        }
                        else
                        {
                            // Cut needs both allowPaste and allowCopy. cutOperation is set before
                            // the data goes to the clipboard, and the grid is then refreshed.
                            if (allowPaste && allowCopy)
                            {
                                this.cutOperation = true;
                                this.CutSelectedDataToClipBoard();
                                this.InternalRefresh();
                            }
                        }
                    }
                }
                if (allowPaste)
                {
                    // Either Shift+Insert or Ctrl+V pastes, but only when allowPaste is set.
                    if ((shiftDown && e.Key == Key.Insert) || (ctrlDown && e.Key == Key.V))
                    {
                        this.PasteDataFromClipBoard(e);
                    }
                }
                // Navigation runs for every key that reaches this point, clipboard shortcuts
                // included, and its result is ignored.
                HandleKeyboardNavigation(e);
                // Editor opening looks at the selection as it is after navigation, and only when
                // exactly one cell is selected.
                if (cellsArea.SelectedCells.Length == 1 && e.Key != Key.None)
                {

                    GridCell cell = cellsArea.SelectedCells[0];

                    DataTemplate editTemplate = this.cellsArea.GetCellEditTemplate(cell.RowItem, cell.ColumnItem);
                    EditorActivationFlags activationFlags = this.cellsArea.GetCellEditorActivationFlags(cell.RowItem, cell.ColumnItem);

                    bool isEnterKey = (e.Key == Key.Enter);
                    
                    if (editTemplate != null)
                    {
                            // KEY_PRESS is checked before KEY_PRESS_ENTER, so a cell with both
                            // flags opens on any key. An editor is opened only when none is
                            // already active, and the selection is cleared if opening succeeds.
                            if ((activationFlags & EditorActivationFlags.KEY_PRESS) == EditorActivationFlags.KEY_PRESS && activeEditor.Editor == null)
                            {
                                this.ShowEditor(cell.RowItem, cell.ColumnItem, EditorActivationFlags.KEY_PRESS, e);
                                if (activeEditor.Editor != null)
                                {
                                    this.cellsArea.ClearSelection();
                                }
                            }
                            else if (isEnterKey && (activationFlags & EditorActivationFlags.KEY_PRESS_ENTER) == EditorActivationFlags.KEY_PRESS_ENTER && activeEditor.Editor == null)
                            {
                                    this.ShowEditor(cell.RowItem, cell.ColumnItem, EditorActivationFlags.KEY_PRESS_ENTER, e);
                                    if (activeEditor.Editor != null)
                                    {
                                        this.cellsArea.ClearSelection();
                                    }
                            }
                    }
                }
                // Every key that reaches this point is marked handled, even when nothing acted on
                // it.
                e.Handled = true;
            }
        }

        /// <summary>
        /// CELLS_SELECT uses cell navigation, and ROW_SELECT or NO_SELECT use item navigation. Any
        /// other mode returns false without moving.
        /// </summary>
        private bool HandleKeyboardNavigation(KeyEventArgs e)
        {
            if (internalSelectMode == INTERNAL_SELECT_MODE.CELLS_SELECT)
            {
                return HandleCellsKeyboardNavigation(e);
            }
            else if (internalSelectMode == INTERNAL_SELECT_MODE.ROW_SELECT || internalSelectMode == INTERNAL_SELECT_MODE.NO_SELECT)
            {
                return HandleItemsKeyboardNavigation(e);
            }
            return false;
            
        }
    }
}
