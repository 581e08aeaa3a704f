using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalleLio.Utilities;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// A ContentControl containing scroll bars to scroll larger content.
	/// </summary>
	[TemplatePart(Name = vScrollViewer.ElementHorizontalScrollBarName,
		Type = typeof(ScrollBar))]
	[TemplatePart(Name = vScrollViewer.ElementVerticalScrollBarName,
		Type = typeof(ScrollBar))]
	[TemplatePart(Name = vScrollViewer.ElementScrollContentPresenterName,
		Type = typeof(vScrollViewerContentPresenter))]

	[Description("Represents a scrollable area that can contain other visible elements.")]
	public sealed class vScrollViewer : ContentControl
	{
		/// <summary>
		/// Listeners receive the horizontal and vertical offsets as they stand after
		/// InvalidateScrollInfo has stored every changed value.
		/// </summary>
		internal delegate void ScrollChangedDelegate(double xOffset, double yOffset);

		#region Dependency Properties

		/// <summary>
		/// Identifies the ComputedHorizontalScrollBarVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty =
			DependencyProperty.Register("ComputedHorizontalScrollBarVisibility", typeof(Visibility), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the ComputedVerticalScrollBarVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty =
			DependencyProperty.Register("ComputedVerticalScrollBarVisibility", typeof(Visibility), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the ExtentHeight dependency property
		/// </summary>
		public static readonly DependencyProperty ExtentHeightProperty =
			DependencyProperty.Register("ExtentHeight", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the ExtentWidth dependency property
		/// </summary>
		public static readonly DependencyProperty ExtentWidthProperty =
			DependencyProperty.Register("ExtentWidth", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the HorizontalOffset dependency property
		/// </summary>
		public static readonly DependencyProperty HorizontalOffsetProperty =
			DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the HorizontalScrollBarVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
			DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(vScrollViewer),
				new PropertyMetadata(OnScrollBarVisibilityChanged));

		/// <summary>
		/// Identifies the ScrollableHeight dependency property
		/// </summary>
		public static readonly DependencyProperty ScrollableHeightProperty =
			DependencyProperty.Register("ScrollableHeight", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the ScrollableWidth dependency property
		/// </summary>
		public static readonly DependencyProperty ScrollableWidthProperty =
			DependencyProperty.Register("ScrollableWidth", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the VerticalOffset dependency property
		/// </summary>
		public static readonly DependencyProperty VerticalOffsetProperty =
			DependencyProperty.Register("VerticalOffset", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the VerticalScrollBarVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
			DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(vScrollViewer),
				new PropertyMetadata(OnScrollBarVisibilityChanged));

		/// <summary>
		/// Identifies the ViewportHeight dependency property
		/// </summary>
		public static readonly DependencyProperty ViewportHeightProperty =
			DependencyProperty.Register("ViewportHeight", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the ViewportWidth dependency property
		/// </summary>
		public static readonly DependencyProperty ViewportWidthProperty =
			DependencyProperty.Register("ViewportWidth", typeof(double), typeof(vScrollViewer), null);

		/// <summary>
		/// Identifies the ScrollAnimationTime dependency property.
		/// </summary>
		public static readonly DependencyProperty ScrollAnimationTimeProperty =
			DependencyProperty.Register("ScrollAnimationTime", typeof(TimeSpan),
			typeof(vScrollViewer), new PropertyMetadata(new TimeSpan(0, 0, 0, 0, 500)));

		/// <summary>
		/// Identifies the ScrollAnimationMode dependency property.
		/// </summary>
		public static readonly DependencyProperty ScrollAnimationModeProperty =
				DependencyProperty.Register("ScrollAnimationMode",
				typeof(ScrollViewerAnimationMode), typeof(vScrollViewer),
				new PropertyMetadata(ScrollViewerAnimationMode.DEFAULT));

		/// <summary>
		/// Identifies the VerticalScrollPosition dependency property.
		/// 
		/// The vertical scroll position.This is the TargetVerticalOffset when
		/// ScrolIAnimationMode = Default, or the VerticalOffset when
		/// ScrollAnimationMode = Smooth.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollPositionProperty =
			DependencyProperty.Register("VerticalScrollPosition", typeof(double), typeof(vScrollViewer),
				new PropertyMetadata(0d, new PropertyChangedCallback(
					OnVerticalScrollPositionChanged)));

		/// <summary>
		/// Identifies the HorizontalScrollPosition dependency property.
		/// 
		/// The horizontal scroll position.This is the TargetHorizontalOffset when
		/// ScrolIAnimationMode = Default, or the HorizontalOffset when
		/// ScrollAnimationMode = Smooth.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollPositionProperty =
			DependencyProperty.Register("HorizontalScrollPosition", typeof(double), typeof(vScrollViewer),
				new PropertyMetadata(0d, new PropertyChangedCallback(
					OnHorizontalScrollPositionChanged)));

		#region Scroll values Depenency Properties
		/// <summary>
		/// SmallChange dependency property.
		/// </summary>
		public static readonly DependencyProperty SmallChangeProperty =
			DependencyProperty.Register("SmallChange",
			typeof(double), typeof(vScrollViewer), new PropertyMetadata(16.0, OnSmallChangePropertyChanged));

		/// <summary>
		/// LargeChangeProperty dependency property.
		/// </summary>
		public static readonly DependencyProperty LargeChangeProperty =
			DependencyProperty.Register("LargeChange",
			typeof(double), typeof(vScrollViewer), new PropertyMetadata(16.0, OnLargeChangePropertyChanged));
		#endregion
		#endregion

		#region Fields

		internal const double mouseWheelDelta = 48.0;
		internal const double scrollLineDelta = 16.0;

		public const string PopupButtonName = "PopupButton";
		public const string ElementHorizontalScrollBarName = "HorizontalScrollBar";
		public const string ElementScrollContentPresenterName = "ScrollContentPresenter";
		public const string ElementVerticalScrollBarName = "VerticalScrollBar";

		private bool inChildInvalidateMeasure;

		private bool inMeasure;

		private IAnimatedPanelScrollInfo scrollInfo;

		private Visibility scrollVisibilityX;

		private Visibility scrollVisibilityY;

		private bool templatedParentHandlesScrolling;

		private double xExtent;

		private double xOffset;

		private double xViewport;

		private double yExtent;

		private double yOffset;

		private double yViewport;

		private ScrollBar hScrollBar;

		private ScrollBar vScrollBar;

		private DateTime tLastScroll = DateTime.Now;

		private double scrollVelocity = 1;

		private Storyboard storyBoard = new Storyboard();

		private ScrollChangedDelegate scrollChanged;

		private double targetVerticalOffset = 0;

		private double targetHorizontalOffset = 0;

		private bool isVerticalCommand = false;

		private bool isMouseWheelEnabled;

		private bool ignoreScroll = false;

		private double savedVerticalPosition = 0;

		private Button popupButton;

		private MouseButtonEventHandler popupButtonClicked;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the vScrollViewer class.
		/// </summary>
		public vScrollViewer()
		{
			this.DefaultStyleKey = typeof(vScrollViewer);
		}

		#endregion

		/// <summary>
		/// Occurs when the offsets, viewport or extent of the scrolled content change.
		/// </summary>
		internal event ScrollChangedDelegate ScrollChanged
		{
			// This is a lock-free add: combine with the current list and publish it with
			// CompareExchange. If another thread swapped the list in the meantime, retry from that
			// newer list so no subscriber is lost.
			add
			{
				ScrollChangedDelegate original;
				ScrollChangedDelegate current = this.scrollChanged;
				do
				{
					original = current;
					ScrollChangedDelegate combined = (ScrollChangedDelegate)
						Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(
						ref this.scrollChanged, combined, original);
				}
				while (current != original);
			}
			// This is the lock-free removal, using the same compare-and-retry loop as add.
			remove
			{
				ScrollChangedDelegate original;
				ScrollChangedDelegate current = this.scrollChanged;
				do
				{
					original = current;
					ScrollChangedDelegate combined = (ScrollChangedDelegate)
						Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(
						ref this.scrollChanged, combined, original);
				}
				while (current != original);
			}
		}

		/// <summary>
		/// True only when no local value is set on this viewer for the property, so a value coming
		/// from elsewhere would not overwrite one set explicitly.
		/// </summary>
		internal bool CanForwardPropertyValue(DependencyProperty property)
		{
			return this.ReadLocalValue(property) == DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Returns the HorizontalScrollBarVisibility property value for the
		/// specified element.
		/// </summary>
		/// <param name="element">
		/// The element for which to retrieve the HorizontalScrollBarVisibility
		/// property value.
		/// </param>
		/// <returns>
		/// The HorizontalScrollBarVisibility property value for the specified
		/// element.
		/// </returns>
		public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (ScrollBarVisibility)element.GetValue(
				vScrollViewer.HorizontalScrollBarVisibilityProperty);
		}

		/// <summary>
		/// Returns the VerticalScrollBarVisibility property value for the
		/// specified element.
		/// </summary>
		/// <param name="element">
		/// The element for which to retrieve the VerticalScrollBarVisibility
		/// property value.
		/// </param>
		/// <returns>
		/// The VerticalScrollBarVisibility property value for the specified
		/// element.
		/// </returns>
		public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (ScrollBarVisibility)element.GetValue(
				vScrollViewer.VerticalScrollBarVisibilityProperty);
		}

		/// <summary>
		/// Scrollbar and keyboard scrolling only act in DEFAULT mode. In other modes these events
		/// are ignored, and movement goes through the scrollbar Value, the target offset and the
		/// animation instead.
		/// </summary>
		private void HandleHorizontalScroll(ScrollEventArgs e)
		{
			if (this.ScrollInfo != null)
			{
				double newHorizontalOffset = this.ScrollInfo.HorizontalOffset;
				double oldHorizontalOffset = newHorizontalOffset;

				if (this.ScrollAnimationMode == ScrollViewerAnimationMode.DEFAULT)
				{
					switch (e.ScrollEventType)
					{
						// Line and page steps move the ScrollInfo directly. newHorizontalOffset
						// stays equal to the old offset, so the SetHorizontalOffset call below is
						// skipped for them.
						case ScrollEventType.SmallDecrement:
							this.ScrollInfo.LineLeft();
							break;
						case ScrollEventType.SmallIncrement:
							this.ScrollInfo.LineRight();
							break;
						case ScrollEventType.LargeDecrement:
							this.ScrollInfo.PageLeft();
							break;
						case ScrollEventType.LargeIncrement:
							this.ScrollInfo.PageRight();
							break;
						case ScrollEventType.ThumbPosition:
						case ScrollEventType.ThumbTrack:
							newHorizontalOffset = e.NewValue;
							break;
						case ScrollEventType.First:
							// This is a sentinel for "go to start"; the clamp below turns it into
							// 0.
							newHorizontalOffset = Double.MinValue;
							break;
						case ScrollEventType.Last:
							// This is a sentinel for "go to end"; the clamp below turns it into
							// ScrollableWidth. For example, with extent 1000 and viewport 400 it
							// becomes 600.
							newHorizontalOffset = Double.MaxValue;
							break;
					}

					// The result is kept within [0, ScrollableWidth]. A thumb value of -20 becomes
					// 0, and 900 becomes 600 in the example above.
					newHorizontalOffset = Math.Max(newHorizontalOffset, 0);
					newHorizontalOffset = Math.Min(this.ScrollableWidth, newHorizontalOffset);

					// AreClose is used so that tiny floating-point differences do not trigger a
					// redundant offset change.
					if (!DoubleUtil.AreClose(oldHorizontalOffset,
						newHorizontalOffset))
					{
						this.ScrollInfo.SetHorizontalOffset(newHorizontalOffset);
					}
				}
			}
		}

		/// <summary>
		/// Handles all types of scrolling, both from scrollbars and from input.
		/// </summary>param name="e">
		/// Provides data about the scroll event.
		/// </param>
		private void HandleScroll(Orientation orientation, ScrollEventArgs e)
		{
			if (orientation == Orientation.Horizontal)
			{
				HandleHorizontalScroll(e);
			}
			else
			{
				HandleVerticalScroll(e);
			}
		}

		/// <summary>
		/// Handles throttling of the scroll.
		/// </summary>
		private double ThrottleScroll(double newValue, double oldValue)
		{
			double change = Math.Abs(newValue - oldValue);
			TimeSpan elapsed = DateTime.Now - this.tLastScroll;
			this.tLastScroll = DateTime.Now;
			// A zero interval is skipped, which avoids dividing by zero when two calls land on the
			// same clock tick.
			if (elapsed.TotalMilliseconds > 0)
			{
				// An elapsed time over 1000 seconds is replaced by 1 second before the speed is
				// computed.
				if (elapsed.TotalSeconds > 1000)
					elapsed = TimeSpan.FromSeconds(1);
				this.scrollVelocity = change / elapsed.TotalSeconds;
			}

			return newValue;
		}

		#region Scrolling Animation

		#region Animation Properties

		/// <summary>
		/// Gets or sets the duration of the scroll animation.
		/// </summary>
		[Category("Scrolling")]
		[Description("Gets or sets the duration of the scroll animation.")]
		public TimeSpan ScrollAnimationTime
		{
			get
			{
				return (TimeSpan)this.GetValue(ScrollAnimationTimeProperty);
			}
			set
			{
				if ((TimeSpan)this.GetValue(ScrollAnimationTimeProperty) == value)
					return;
				this.SetValue(ScrollAnimationTimeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the scroll animation mode.
		/// </summary>
		[Category("Scrolling")]
		[Description("Gets or sets the scroll animation mode.")]
		public ScrollViewerAnimationMode ScrollAnimationMode
		{
			get
			{
				return (ScrollViewerAnimationMode)this.GetValue(ScrollAnimationModeProperty);
			}
			set
			{
				if ((ScrollViewerAnimationMode)this.GetValue(ScrollAnimationModeProperty) == value)
					return;
				this.SetValue(ScrollAnimationModeProperty, value);
			}
		}

		/// <summary>
		/// Setting a new target starts the scroll (or animation) toward it. Assigning the same
		/// value does nothing, so no animation restarts.
		/// </summary>
		internal double TargetVerticalOffset
		{
			get
			{
				return targetVerticalOffset;
			}
			set
			{
				if (targetVerticalOffset == value)
				{
					return;
				}
				targetVerticalOffset = value;

				AnimateScroller(true);
			}
		}

		internal double TargetHorizontalOffset
		{
			get
			{
				return targetHorizontalOffset;
			}
			set
			{
				if (targetHorizontalOffset == value)
				{
					return;
				}
				targetHorizontalOffset = value;

				AnimateScroller(false);
			}
		}

		#endregion

		#region DP Property Change Handlers

		/// <summary>
		/// HorizontalScrollPositionProperty property changed handler.
		/// </summary>
		/// <param name="d">vScrollViewer that changed its HorizontalScrollPosition.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnHorizontalScrollPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			vScrollViewer sv = (vScrollViewer)d;

			// Already at the requested position, so there is nothing to push to the ScrollInfo.
			if (sv.HorizontalOffset == sv.HorizontalScrollPosition)
			{
				return;
			}

			// Set by AnimateScroller while it re-seeds the start position, so that reassignment
			// does not move the content.
			if (sv.ignoreScroll)
			{
				return;
			}

			// The value is clamped to [0, ScrollableWidth] before it is forwarded. ScrollInfo must
			// be non-null by the time this runs.
			double newHorizontalOffset = Math.Max((double)e.NewValue, 0.0);
			newHorizontalOffset = Math.Min(sv.ScrollableWidth, newHorizontalOffset);

			if (!DoubleUtil.AreClose(sv.HorizontalOffset, newHorizontalOffset))
			{
				sv.ScrollInfo.SetHorizontalOffset(newHorizontalOffset);
			}
		}

		public bool IsMouseWheelEnabled {
			get
			{
				return this.isMouseWheelEnabled;
			}
			set
			{
				this.isMouseWheelEnabled = value;
			}
		}

		/// <summary>
		/// Respond to the MouseWheel event.
		/// </summary>
		/// <param name="e">OnMouseWheel event arguments.</param>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			// The wheel is ignored unless it has been enabled explicitly; the field defaults to
			// false.
			if (!this.IsMouseWheelEnabled)
				return;

			// A negative Delta scrolls down, or right when only the horizontal bar is visible. The
			// vertical bar takes priority, and both template bars must exist.
			if (e.Delta < 0)
			{
				if (this.vScrollBar.Visibility == Visibility.Visible)
				{
					this.LineDown();
				}
				else if (this.hScrollBar.Visibility == Visibility.Visible)
				{
					this.LineRight();
				}
			}
			else
			{
				if (this.vScrollBar.Visibility == Visibility.Visible)
				{
					this.LineUp();
				}
				else if (this.hScrollBar.Visibility == Visibility.Visible)
				{
					this.LineLeft();
				}
			}
			// The event is marked handled even when neither bar is visible, so wheel input never
			// bubbles past this control while the wheel is enabled.
			e.Handled = true;
		}

		/// <summary>
		/// VerticalScrollPositionProperty property changed handler.
		/// </summary>
		/// <param name="d">vScrollViewer that changed its VerticalScrollPosition.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnVerticalScrollPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			vScrollViewer sv = (vScrollViewer)d;

			// Already at the requested position, so there is nothing to push to the ScrollInfo.
			if (sv.VerticalOffset == sv.VerticalScrollPosition)
			{
				return;
			}

			if (sv.ignoreScroll)
			{
				return;
			}

			// The value is clamped to [0, ScrollableHeight]. For example, with extent 800 and
			// viewport 500, a request of 450 becomes 300.
			double newVerticalOffset = Math.Max((double)e.NewValue, 0.0);
            newVerticalOffset = Math.Min(sv.ScrollableHeight, newVerticalOffset);

            if (!DoubleUtil.AreClose(sv.VerticalOffset, newVerticalOffset))
			{
				sv.ScrollInfo.SetVerticalOffset(newVerticalOffset);
			}
		}

		#endregion

		#region Scroll Position DP Properties

		/// <summary>
		/// Current horizonal content scroll position.
		/// </summary>
		[Browsable(false)]
		internal double HorizontalScrollPosition
		{
			get { return (double)GetValue(HorizontalScrollPositionProperty); }
			set { SetValue(HorizontalScrollPositionProperty, value); }
		}

		/// <summary>
		/// Current vertical content scroll position.
		/// </summary>
		[Browsable(false)]
		internal double VerticalScrollPosition
		{
			get { return (double)GetValue(VerticalScrollPositionProperty); }
			set { SetValue(VerticalScrollPositionProperty, value); }
		}

		#endregion

		/// <summary>
		/// Resets the scroller position.
		/// </summary>
		/// <param name="isVertical">Is this method called on vertical scroll event.</param>
		private void AnimateScroller(bool isVertical)
		{
            // In DEFAULT mode, or for durations under 200 ms, the position jumps straight to the
            // target with no storyboard.
            if (ScrollAnimationMode == ScrollViewerAnimationMode.DEFAULT ||
				ScrollAnimationTime.TotalMilliseconds < 200)
            {
                if (isVertical)
                {
                    this.VerticalScrollPosition = TargetVerticalOffset;
                }
                else
                {
                    this.HorizontalScrollPosition = TargetHorizontalOffset;
                }
                return;
            }

            try
            {
                // The current, possibly mid-animation, position is captured before Stop, which
                // would otherwise drop the animated value.
                double startPosition = isVertical ? this.VerticalScrollPosition : this.HorizontalScrollPosition;

                // ignoreScroll is raised so that re-assigning the captured value as a local value
                // does not feed back into the ScrollInfo. The next animation then starts from
                // where the previous one was.
                this.ignoreScroll = true;
                storyBoard.Stop();
                storyBoard.Children.Clear();

                if (isVertical)
                {
                    this.VerticalScrollPosition = startPosition;
                }
                else
                {
                    this.HorizontalScrollPosition = startPosition;
                }
                this.ignoreScroll = false;

				if (ScrollAnimationMode == ScrollViewerAnimationMode.DEFAULT)
				{
					// This spline starts slowly and then accelerates toward the target.
					KeySpline splineAnimation = new KeySpline();
					splineAnimation.ControlPoint1 = new Point(0.25, 0.0000);
					splineAnimation.ControlPoint2 = new Point(0.5, 0.7);

					Duration animationDuration = new Duration(this.ScrollAnimationTime);

					SplineDoubleKeyFrame sdkf = new SplineDoubleKeyFrame();
					sdkf.KeyTime = this.ScrollAnimationTime;
					sdkf.KeySpline = splineAnimation;
					sdkf.Value = isVertical ? TargetVerticalOffset : TargetHorizontalOffset;

					DoubleAnimationUsingKeyFrames an = new DoubleAnimationUsingKeyFrames();
					an.KeyFrames.Add(sdkf);
					an.Duration = animationDuration;

					storyBoard.Children.Add(an);
				}
				else if (ScrollAnimationMode == ScrollViewerAnimationMode.SMOOTH_SCROLL)
				{
					// This is a linear animation from the current position to the target over
					// ScrollAnimationTime.
					DoubleAnimation baseAnimation = new DoubleAnimation();

					baseAnimation.Duration = this.ScrollAnimationTime;
					baseAnimation.From = isVertical ? this.VerticalScrollPosition : this.HorizontalScrollPosition;
					baseAnimation.To = isVertical ? TargetVerticalOffset : TargetHorizontalOffset;

					storyBoard.Children.Add(baseAnimation);
				}

                // The single shared storyboard is retargeted on each call, so only one axis
                // animates at a time. Starting a new scroll replaces any animation that is
                // running.
                Storyboard.SetTarget(storyBoard, this);
                Storyboard.SetTargetProperty(storyBoard, new PropertyPath(
                    isVertical ? VerticalScrollPositionProperty :
                        HorizontalScrollPositionProperty));

                storyBoard.Begin();
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// Copies a scrollbar Value into the matching target offset, which starts the scroll toward
		/// it. When throttling is allowed, the scroll speed is recorded first.
		/// </summary>
		private void UpdateTargetScrollOffsets(bool isThrottleAllowed, bool isVerticalScroll)
		{
            if (!isVerticalScroll)
			{
				double newTargetHorizontalOffset = isThrottleAllowed
						? ThrottleScroll(this.hScrollBar.Value, this.TargetHorizontalOffset)
						: this.hScrollBar.Value;

				if (this.TargetHorizontalOffset != newTargetHorizontalOffset)
				{
					this.TargetHorizontalOffset = newTargetHorizontalOffset;
				}
			}
			else
			{
				double newTargetVerticalOffset = isThrottleAllowed
						? ThrottleScroll(this.vScrollBar.Value, this.TargetVerticalOffset)
						: this.vScrollBar.Value;

				if (this.TargetVerticalOffset != newTargetVerticalOffset)
				{
					this.TargetVerticalOffset = newTargetVerticalOffset;
				}
			}
		}

		/// <summary>
		/// Any change of a bar's Value, whether from the user or from the Line and Page methods,
		/// updates the target and so the animated position.
		/// </summary>
		private void hScrollBar_ValueChanged(object sender,
			RoutedPropertyChangedEventArgs<double> e)
		{
			this.UpdateTargetScrollOffsets(true, false);
		}
		private void vScrollBar_ValueChanged(object sender,
			RoutedPropertyChangedEventArgs<double> e)
		{
			this.UpdateTargetScrollOffsets(true, true);
		}

		#endregion

		/// <summary>
		/// Handles all types of scrolling, both from scrollbars and from input.
		/// </summary>param name="e">
		/// Provides data about the scroll event.
		/// </param>
		private void HandleVerticalScroll(ScrollEventArgs e)
		{
			// Same rules as HandleHorizontalScroll: this acts only in DEFAULT mode, line and page
			// steps go directly to the ScrollInfo, and other offsets are clamped to [0,
			// ScrollableHeight].
			if (this.ScrollInfo != null)
			{
				double newVerticalOffset = this.ScrollInfo.VerticalOffset;
				double oldVerticalOffset = newVerticalOffset;

				
				if (this.ScrollAnimationMode == ScrollViewerAnimationMode.DEFAULT)
				{
					switch (e.ScrollEventType)
					{
						case ScrollEventType.SmallDecrement:
							this.ScrollInfo.LineUp();
							break;
						case ScrollEventType.SmallIncrement:
							this.ScrollInfo.LineDown();
							break;
						case ScrollEventType.LargeDecrement:
							this.ScrollInfo.PageUp();
							break;
						case ScrollEventType.LargeIncrement:
							this.ScrollInfo.PageDown();
							break;
						case ScrollEventType.ThumbPosition:
						case ScrollEventType.ThumbTrack:
							newVerticalOffset = e.NewValue;
							break;
						case ScrollEventType.First:
							newVerticalOffset = Double.MinValue;
							break;
						case ScrollEventType.Last:
							newVerticalOffset = Double.MaxValue;
							break;
					}

					// The First and Last sentinels and any out-of-range thumb value end up between
					// 0 and ScrollableHeight here.
					newVerticalOffset = Math.Max(newVerticalOffset, 0);
					newVerticalOffset = Math.Min(this.ScrollableHeight, newVerticalOffset);

					if (!DoubleUtil.AreClose(oldVerticalOffset,
						newVerticalOffset))
					{
						this.ScrollInfo.SetVerticalOffset(newVerticalOffset);
					}
				}
			}
		}

		/// <summary>
		/// Marks a scroll-related state as being out of date in the current layout pass.
		/// </summary>
		public void InvalidateScrollInfo()
		{
			// This does nothing in a design tool.
			if (DesignerProperties.IsInDesignTool)
				return;

			if (this.ScrollInfo != null)
			{
				// This is skipped during MeasureOverride, which already decides bar visibility;
				// invalidating from inside it would schedule another pass.
				if (!this.inMeasure)
				{
					double scrollExtent = this.ScrollInfo.ExtentWidth;
					double scrollPort = this.ScrollInfo.ViewportWidth;

					// An Auto bar needs another measure when its collapsed or visible state no
					// longer matches whether the extent exceeds the viewport. The vertical axis is
					// checked only if the horizontal one did not already trigger a measure.
					if (this.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto &&
						((this.scrollVisibilityX == Visibility.Collapsed && scrollExtent > scrollPort) ||
						(this.scrollVisibilityX == Visibility.Visible && scrollExtent < scrollPort)))
					{
						// if the visibility of the scroll bar changed, we need to do another
						// measure pass to determine if this visibility change actually has an effect
						// on the available space
						InvalidateMeasure();
					}
					else
					{
						scrollExtent = this.ScrollInfo.ExtentHeight;
						scrollPort = this.ScrollInfo.ViewportHeight;

						if (this.VerticalScrollBarVisibility == ScrollBarVisibility.Auto &&
							((this.scrollVisibilityY == Visibility.Collapsed && scrollExtent > scrollPort) ||
							(this.scrollVisibilityY == Visibility.Visible && scrollExtent < scrollPort)))
						{
							// if the visibility of the scroll bar changed, we need to do another
							// measure pass to determine if this visibility change actually has an effect
							// on the available space
							InvalidateMeasure();
						}
					}
				}

				double horizontalOffset = this.ScrollInfo.HorizontalOffset;
				double verticalOffset = this.ScrollInfo.VerticalOffset;
				double xviewport = this.ScrollInfo.ViewportWidth;
				double yviewport = this.ScrollInfo.ViewportHeight;
				double xextent = this.ScrollInfo.ExtentWidth;
				double yextent = this.ScrollInfo.ExtentHeight;

				if (!DoubleUtil.AreClose(this.xOffset, horizontalOffset) ||
					!DoubleUtil.AreClose(this.yOffset, verticalOffset) ||
					!DoubleUtil.AreClose(this.xViewport, xviewport) ||
					!DoubleUtil.AreClose(this.yViewport, yviewport) ||
					!DoubleUtil.AreClose(this.xExtent, xextent) ||
					!DoubleUtil.AreClose(this.yExtent, yextent))
				{
					// The old ScrollableWidth and ScrollableHeight are read here from the old
					// extent and viewport, before the new values are stored below.
					double oldHorizontalOffset = this.xOffset;
					double oldVerticalOffset = this.yOffset;
					double oldViewportWidth = this.xViewport;
					double oldViewportHeight = this.yViewport;
					double oldExtentWidth = this.xExtent;
					double oldExtentHeight = this.yExtent;
					double oldScrollableWidth = this.ScrollableWidth;
					double oldScrollableHeight = this.ScrollableHeight;
					bool raiseChangedEvent = false;

					// Each value is written only when it actually changed. The event is raised
					// once in finally, so listeners still hear about partial updates if a setter
					// throws.
					try
					{
						// corresponding properties are changed only if there is an actual change
						if (!DoubleUtil.AreClose(oldHorizontalOffset, horizontalOffset))
						{
							this.HorizontalOffset = horizontalOffset;
							raiseChangedEvent = true;
						}
						if (!DoubleUtil.AreClose(oldVerticalOffset, verticalOffset))
						{
							this.VerticalOffset = verticalOffset;
							raiseChangedEvent = true;
						}
						if (!DoubleUtil.AreClose(oldViewportWidth, xviewport))
						{
							this.ViewportWidth = xviewport;
							raiseChangedEvent = true;
						}
						if (!DoubleUtil.AreClose(oldViewportHeight, yviewport))
						{
							this.ViewportHeight = yviewport;
							raiseChangedEvent = true;
						}
						if (!DoubleUtil.AreClose(oldExtentWidth, xextent))
						{
							this.ExtentWidth = xextent;
							raiseChangedEvent = true;
						}
						if (!DoubleUtil.AreClose(oldExtentHeight, yextent))
						{
							this.ExtentHeight = yextent;
							raiseChangedEvent = true;
						}

						// This is recomputed after the new extent and viewport have been stored.
						// For example, extent 1200 and viewport 400 give 800.
						double newScrollableWidth = this.ScrollableWidth;
						if (!DoubleUtil.AreClose(oldScrollableWidth, newScrollableWidth))
						{
							this.ScrollableWidth = newScrollableWidth;
							raiseChangedEvent = true;
						}

						double newScrollableHeight = this.ScrollableHeight;
						if (!DoubleUtil.AreClose(oldScrollableHeight, newScrollableHeight))
						{
                            this.ScrollableHeight = newScrollableHeight;
							raiseChangedEvent = true;
						}
					}
					finally
					{
						if (raiseChangedEvent && this.scrollChanged != null)
						{
							this.scrollChanged(this.HorizontalOffset, this.VerticalOffset);
						}
					}
				}
			}
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll down by a single increment.
		/// </summary>
		public void PageDown()
		{
			// The ScrollInfo is paged first, then the bar is moved by LargeChange. The bar's
			// ValueChanged also updates the target offset.
			HandleVerticalScroll(new ScrollEventArgs(ScrollEventType.LargeIncrement,
				vScrollBar.Value));
			if (vScrollBar.Value < vScrollBar.Maximum)
			{
				vScrollBar.Value += vScrollBar.LargeChange;
			}
		}

		/// <summary>
		/// Causes the ScrollContentPresenter to scroll to the 
		/// bottom-right corner of the content.
		/// </summary>
		public void PageEnd()
		{
			// The Last sentinel clamps to ScrollableWidth; the bar is then set to its Maximum.
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.Last,
				hScrollBar.Value));
			hScrollBar.Value = hScrollBar.Maximum;
		}

		/// <summary>
		/// Rigidly sets scroll bars to Minimum value
		/// </summary>
		public void PageHome()
		{
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.First,
				hScrollBar.Value));
			hScrollBar.Value = 0;
		}


		/// <summary>
		/// Causes the CustomScrollViewer to scroll left by a single increment.
		/// </summary>
		public void PageLeft()
		{
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.LargeDecrement,
				hScrollBar.Value));
			if (hScrollBar.Value > 0)
			{
				hScrollBar.Value -= hScrollBar.LargeChange;
			}
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll right by a single increment.
		/// </summary>
		public void PageRight()
		{
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.LargeIncrement,
				hScrollBar.Value));
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.SmallIncrement,
				hScrollBar.Value));
			if (hScrollBar.Value < hScrollBar.Maximum)
			{
				hScrollBar.Value += hScrollBar.LargeChange;
			}
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll up by a single increment.
		/// </summary>
		public void PageUp()
		{
			HandleVerticalScroll(new ScrollEventArgs(ScrollEventType.LargeDecrement,
				vScrollBar.Value));
			// A partial step is clamped to 0 when less than one full LargeChange remains.
			if (vScrollBar.Value >= vScrollBar.LargeChange)
			{
				vScrollBar.Value -= vScrollBar.LargeChange;
			}
			else
			{
				vScrollBar.Value = 0;
			}
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll down by a single increment.
		/// </summary>
		public void LineDown()
		{
			HandleVerticalScroll(new ScrollEventArgs(ScrollEventType.SmallIncrement,
				vScrollBar.Value));
			// The step is clamped at Maximum. For example, with Value 590, SmallChange 16 and
			// Maximum 600, the result is 600.
			if (vScrollBar.Value + vScrollBar.SmallChange < vScrollBar.Maximum)
				vScrollBar.Value += vScrollBar.SmallChange;
			else
				vScrollBar.Value = vScrollBar.Maximum;
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll left by a single increment.
		/// </summary>
		public void LineLeft()
		{
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.SmallDecrement,
				hScrollBar.Value));
			// A partial step is clamped to 0 when Value is below SmallChange.
			if (hScrollBar.Value >= hScrollBar.SmallChange)
			{
				hScrollBar.Value -= hScrollBar.SmallChange;
			}
			else
			{
				hScrollBar.Value = 0;
			}
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll right by a single increment.
		/// </summary>
		public void LineRight()
		{
			HandleHorizontalScroll(new ScrollEventArgs(ScrollEventType.SmallIncrement,
				hScrollBar.Value));
			if (hScrollBar.Value < hScrollBar.Maximum)
			{
				hScrollBar.Value += hScrollBar.SmallChange;
			}
		}

		/// <summary>
		/// Causes the CustomScrollViewer to scroll up by a single increment.
		/// </summary>
		public void LineUp()
		{
			HandleVerticalScroll(new ScrollEventArgs(ScrollEventType.SmallDecrement,
				vScrollBar.Value));
			// A partial step is clamped to 0. For example, a Value of 10 with SmallChange 16
			// becomes 0.
			if (vScrollBar.Value >= vScrollBar.SmallChange)
			{
				vScrollBar.Value -= vScrollBar.SmallChange;
			}
			else
			{
				vScrollBar.Value = 0;
			}
		}

		/// <summary>
		/// Called to remeasure a control.
		/// </summary>
		/// <param name="constraint">
		/// The maximum size that the method can return.
		/// </param>
		/// <returns>
		/// The size of the control, up to the maximum specified by constraint.
		/// </returns>
		protected override Size MeasureOverride(Size constraint)
		{
			// This is reset on every measure and set again only when a second child measure is
			// forced below.
			this.inChildInvalidateMeasure = false;
			UIElement element = (VisualTreeHelper.GetChildrenCount(this) == 0) ? null : VisualTreeHelper.GetChild(this, 0) as UIElement;
			if (element == null)
			{
				// With no visual child, the desired size is 0 by 0.
				return new Size();
			}

			IAnimatedPanelScrollInfo scrollInfo = this.ScrollInfo;
			ScrollBarVisibility verticalScrollBarVisibility = this.VerticalScrollBarVisibility;
			ScrollBarVisibility horizontalScrollBarVisibility = this.HorizontalScrollBarVisibility;
			// Only Auto bars are decided from the measured extent. Visible is always shown, and
			// Hidden and Disabled are always collapsed.
			bool allowVerticalScroll = verticalScrollBarVisibility == ScrollBarVisibility.Auto;
			bool allowHorizontalScroll = horizontalScrollBarVisibility == ScrollBarVisibility.Auto;
			Visibility visibilityY = verticalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed;
			Visibility visibilityX = horizontalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed;


			try
			{
				// This stops InvalidateScrollInfo from requesting another measure while visibility
				// is being worked out here.
				this.inMeasure = true;
				if (this.scrollVisibilityY != visibilityY)
				{
					this.scrollVisibilityY = visibilityY;
					this.ComputedVerticalScrollBarVisibility = this.scrollVisibilityY;
				}
				if (this.scrollVisibilityX != visibilityX)
				{
					this.scrollVisibilityX = visibilityX;
					this.ComputedHorizontalScrollBarVisibility = this.scrollVisibilityX;
				}

				if (scrollInfo != null)
				{
					// Disabled is the only setting that turns off scrolling on an axis; Hidden
					// still allows it.
					scrollInfo.CanHorizontallyScroll = !(horizontalScrollBarVisibility == ScrollBarVisibility.Disabled);
					scrollInfo.CanVerticallyScroll = !(verticalScrollBarVisibility == ScrollBarVisibility.Disabled);
				}

				element.Measure(constraint);

				// Reread because the child's Measure may have attached or replaced the ScrollInfo.
				scrollInfo = this.ScrollInfo;
				if (scrollInfo != null)
				{
					if (allowVerticalScroll || allowHorizontalScroll)
					{
						bool isHorizontalScrollbarNeeded = allowHorizontalScroll && scrollInfo.ExtentWidth > scrollInfo.ViewportWidth;
						bool isVerticalScrollbarNeeded = allowVerticalScroll && scrollInfo.ExtentHeight > scrollInfo.ViewportHeight;

						// Update visibility of the scroll bars
						if (isHorizontalScrollbarNeeded && this.scrollVisibilityX != Visibility.Visible)
						{
							this.scrollVisibilityX = Visibility.Visible;
							this.ComputedHorizontalScrollBarVisibility = this.scrollVisibilityX;
						}
						if (isVerticalScrollbarNeeded && this.scrollVisibilityY != Visibility.Visible)
						{
							this.scrollVisibilityY = Visibility.Visible;
							this.ComputedVerticalScrollBarVisibility = this.scrollVisibilityY;
						}

						// If a scrollbar is required, measure again
						if (isHorizontalScrollbarNeeded || isVerticalScrollbarNeeded)
						{
							this.inChildInvalidateMeasure = true;
							element.InvalidateMeasure();
							element.Measure(constraint);
						}

						// Handle case where the second scrollbar is needed now or is not required according to measure results
						if (allowHorizontalScroll)
						{
							if (allowVerticalScroll && (isHorizontalScrollbarNeeded != isVerticalScrollbarNeeded))
							{
								bool isHorizontalScrollbarRequired = !isHorizontalScrollbarNeeded && scrollInfo.ExtentWidth > scrollInfo.ViewportWidth;
								bool isVerticalScrollbarRequired = !isVerticalScrollbarNeeded && scrollInfo.ExtentHeight > scrollInfo.ViewportHeight;

								if (isHorizontalScrollbarRequired)
								{
									if (this.scrollVisibilityX != Visibility.Visible)
									{
										this.scrollVisibilityX = Visibility.Visible;
										this.ComputedHorizontalScrollBarVisibility = this.scrollVisibilityX;
									}
								}
								else if (isVerticalScrollbarRequired && this.scrollVisibilityY != Visibility.Visible)
								{
									this.scrollVisibilityY = Visibility.Visible;
									this.ComputedVerticalScrollBarVisibility = this.scrollVisibilityY;
								}

								// A third measure happens only when the second bar was added, so
								// there are at most three child measures.
								if (isHorizontalScrollbarRequired || isVerticalScrollbarRequired)
								{
									this.inChildInvalidateMeasure = true;
									element.InvalidateMeasure();
									element.Measure(constraint);
								}
							}
						}
					}
				}
			}
			finally
			{
				this.inMeasure = false;
			}

			return element.DesiredSize;
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application
		/// code or internal processes (such as a rebuilding layout pass) call
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate()"/>. In simplest terms, this means the
		/// method is called just before a UI element displays in an application.
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			DependencyObject contentTemplateRoot = this.GetTemplateChild(
				vScrollViewer.ElementScrollContentPresenterName) as DependencyObject;
			this.ElementScrollContentPresenter = contentTemplateRoot as
				vScrollViewerContentPresenter;

			this.ElementHorizontalScrollBar = this.GetTemplateChild(
				vScrollViewer.ElementHorizontalScrollBarName) as ScrollBar;
			// The content presenter part is assumed to be present; this line dereferences it
			// before the null check further down.
			this.ElementScrollContentPresenter.ScrollOwner = this;
			this.popupButton = this.GetTemplateChild(PopupButtonName) as Button;

			if (this.popupButton != null)
			{
				// The handler is registered on the whole viewer with handledEventsToo set to true,
				// because the Button marks the mouse-down as handled.
				this.AddHandler(UIElement.MouseLeftButtonDownEvent,
							new MouseButtonEventHandler(popupButton_MouseLeftButtonDown), true);
			}

			if (this.ElementHorizontalScrollBar != null)
			{
				hScrollBar = this.ElementHorizontalScrollBar;
				hScrollBar.SmallChange = this.SmallChange;
				hScrollBar.LargeChange = this.LargeChange;

				hScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(hScrollBar_ValueChanged);

				this.ElementHorizontalScrollBar.Scroll +=
						delegate(object sender, ScrollEventArgs e)
						{
							// there is no need to check for for IsEnabled since disabled scrollbars do not raise this event
							HandleHorizontalScroll(e);
						};
			}

			this.ElementVerticalScrollBar = this.GetTemplateChild(
					vScrollViewer.ElementVerticalScrollBarName) as ScrollBar;



			if (this.ElementVerticalScrollBar != null)
			{
				vScrollBar = this.ElementVerticalScrollBar;
				vScrollBar.SmallChange = this.SmallChange;
				vScrollBar.LargeChange = this.LargeChange;

				vScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(vScrollBar_ValueChanged);

				this.ElementVerticalScrollBar.Scroll +=
						delegate(object sender, ScrollEventArgs e)
						{
							// there is no need to check for for IsEnabled since disabled scrollbars do
							// not raise this event
							HandleVerticalScroll(e);
						};
			}

			if (this.ElementScrollContentPresenter != null)
			{
				this.ElementScrollContentPresenter.HookupScrollingComponents(this);
			}

			// Each template application adds another Loaded subscription.
			this.Loaded += new RoutedEventHandler(CustomScrollViewer_Loaded);

			if (!DesignerProperties.IsInDesignTool)
			{
				// A layout pass is forced so the ScrollInfo has real extent and viewport values
				// before the scroll properties are copied.
				this.InvalidateMeasure();
				this.UpdateLayout();
				InvalidateScrollInfo();
			}
		}

		private void popupButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// This fires only when the press falls inside the button's bounds. The handler sees
			// every left press on the viewer.
			Point mousePos = e.GetPosition(this.popupButton);
			if (mousePos.X >= 0 && mousePos.X < this.popupButton.ActualWidth &&
				mousePos.Y >= 0 && mousePos.Y < this.popupButton.ActualHeight &&
				this.popupButtonClicked != null)
			{
				this.popupButtonClicked(this, e);
			}
		}

		/// <summary>
		/// Occurs when a System.Windows.UIElement.MouseLeftButtonDown event occurs on PopupButton.
		/// </summary>
		[Browsable(false)]
		[Category("Action")]
		public event MouseButtonEventHandler PopupButtonClicked
		{
			add
			{
				MouseButtonEventHandler original;
				MouseButtonEventHandler current = this.popupButtonClicked;
				do
				{
					original = current;
					MouseButtonEventHandler combined = (MouseButtonEventHandler)
						Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(
						ref this.popupButtonClicked, combined, original);
				}
				while (current != original);
                
			}
			remove
			{
				MouseButtonEventHandler original;
				MouseButtonEventHandler current = this.popupButtonClicked;
				do
				{
					original = current;
					MouseButtonEventHandler combined = (MouseButtonEventHandler)
						Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(
						ref this.popupButtonClicked, combined, original);
				}
				while (current != original);
			}
		}

		private void CustomScrollViewer_Loaded(object sender, RoutedEventArgs e)
		{
			ElementScrollContentPresenter.HookupScrollingComponents(this);

			if (DesignerProperties.IsInDesignTool)
			{
				return;
			}

			// An ArgumentException from the forced layout is swallowed, and the scroll values then
			// stay as they were.
			try
			{
				this.InvalidateMeasure();
				this.UpdateLayout();
				InvalidateScrollInfo();
			}
			catch (ArgumentException)
			{
			}
		}

		/// <summary>
		/// Provides class handling for when a key is pressed while the mouse
		/// pointer is over this control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Keys are ignored when a templated parent handles scrolling itself.
			if (!e.Handled && !TemplatedParentHandlesScrolling)
			{
				bool isControl = (Keyboard.Modifiers &
					ModifierKeys.Control) == ModifierKeys.Control;
				Orientation scrollOrientation = Orientation.Vertical;
				// ThumbTrack serves as the "no scrolling key" marker; it stays set when no case
				// matches.
				ScrollEventType scrollEventType = ScrollEventType.ThumbTrack;

				switch (e.Key)
				{
					case Key.PageUp:
						scrollEventType = ScrollEventType.LargeDecrement;
						break;
					case Key.PageDown:
						scrollEventType = ScrollEventType.LargeIncrement;
						break;
					case Key.End:
						// Home and End without Ctrl scroll horizontally; with Ctrl they scroll
						// vertically.
						if (!isControl)
						{
							scrollOrientation = Orientation.Horizontal;
						}
						scrollEventType = ScrollEventType.Last;
						break;
					case Key.Home:
						if (!isControl)
						{
							scrollOrientation = Orientation.Horizontal;
						}
						scrollEventType = ScrollEventType.First;
						break;
					case Key.Left:
						scrollOrientation = Orientation.Horizontal;
						scrollEventType = ScrollEventType.SmallDecrement;
						break;
					case Key.Up:
						scrollEventType = ScrollEventType.SmallDecrement;
						break;
					case Key.Right:
						scrollOrientation = Orientation.Horizontal;
						scrollEventType = ScrollEventType.SmallIncrement;
						break;
					case Key.Down:
						scrollEventType = ScrollEventType.SmallIncrement;
						break;
				}

				if (ScrollEventType.ThumbTrack != scrollEventType)
				{
					// The offset value is not used for these event types, so 0 is passed.
					this.HandleScroll(scrollOrientation, new
						ScrollEventArgs(scrollEventType, 0));
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Provides class handling for when the left mouse button is pressed while
		/// the mouse pointer is over this control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (!e.Handled)
			{
				// Clicking the viewer takes keyboard focus; the event is marked handled only if
				// focus succeeded.
				if (this.Focus())
				{
					e.Handled = true;
				}
			}
		}

		private static void OnScrollBarVisibilityChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// The attached property can be set on any element, but only a vScrollViewer reacts
			// here.
			vScrollViewer scrollViewer = d as vScrollViewer;
			if (scrollViewer != null)
			{
				if (scrollViewer.ScrollInfo != null)
				{
					scrollViewer.ScrollInfo.CanHorizontallyScroll = !(scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled);
					scrollViewer.ScrollInfo.CanVerticallyScroll = !(scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled);
				}

				if (DesignerProperties.IsInDesignTool)
					return;
				scrollViewer.InvalidateMeasure();
			}
		}

		/// <summary>
		/// Helper method for scrolling in a direction.
		/// </summary>
		internal void ScrollInDirection(Key key)
		{
			switch (key)
			{
				case Key.PageDown:
					{
						this.PageDown();
						break;
					}
				case Key.PageUp:
					{
						this.PageUp();
						break;
					}
				case Key.End:
					{
						this.PageEnd();
						break;
					}
				case Key.Home:
					{
						this.PageHome();
						break;
					}
				case Key.Left:
					{
						this.LineLeft();
						break;
					}
				case Key.Up:
					{
						this.LineUp();
						break;
					}
				case Key.Right:
					{
						this.LineRight();
						break;
					}
				case Key.Down:
					{
						this.LineDown();
						break;
					}
			}
		}

		/// <summary>
		/// Sets the amount of horizontal offset.
		/// </summary>
		/// <param name="offset">The new offset value.</param>
		public void ScrollToHorizontalOffset(double offset)
		{
			this.HandleHorizontalScroll(new ScrollEventArgs(
				ScrollEventType.ThumbPosition, offset));

			// In DEFAULT mode the call above has already moved the content. In other modes the bar
			// Value is set instead, which starts the animated scroll through ValueChanged.
			if (ScrollAnimationMode != ScrollViewerAnimationMode.DEFAULT)
			{
				offset = Math.Max(offset, 0);
				offset = Math.Min(ScrollableWidth, offset);

				if (!DoubleUtil.AreClose(hScrollBar.Value, offset))
				{
					hScrollBar.Value = offset;
				}
			}
		}

		/// <summary>
		/// Sets the amount of vertical offset.
		/// </summary>
		/// <param name="offset">The new offset value.</param>
		public void ScrollToVerticalOffset(double offset)
		{
			this.HandleVerticalScroll(new ScrollEventArgs(
				ScrollEventType.ThumbPosition, offset));

			// In DEFAULT mode the call above has already moved the content. In other modes the
			// clamped value goes to the bar, and its ValueChanged animates toward it.
			if (ScrollAnimationMode != ScrollViewerAnimationMode.DEFAULT)
			{
				offset = Math.Max(offset, 0);
                offset = Math.Min(ScrollableHeight, offset);

				if (!DoubleUtil.AreClose(vScrollBar.Value, offset))
				{
					vScrollBar.Value = offset;
				}
			}
		}

		/// <summary>
		/// Attaches the HorizontalScrollBarVisibility property to a UIElement.
		/// </summary>
		/// <param name="element">
		/// The element to attach the HorizontalScrollBarVisibility property to.
		/// </param>
		/// <param name="horizontalScrollBarVisibility">
		/// The new horizontal scroll bar visibility.
		/// </param>
		public static void SetHorizontalScrollBarVisibility(DependencyObject element,
			ScrollBarVisibility horizontalScrollBarVisibility)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(HorizontalScrollBarVisibilityProperty,
				horizontalScrollBarVisibility);
		}

		/// <summary>
		/// Attaches the VerticalScrollBarVisibility property to a UIElement.
		/// </summary>
		/// <param name="element">
		/// The element to attach the VerticalScrollBarVisibility property to.
		/// </param>
		/// <param name="verticalScrollBarVisibility">
		/// The new vertical scroll bar visibility.
		/// </param>
		public static void SetVerticalScrollBarVisibility(DependencyObject element,
			ScrollBarVisibility verticalScrollBarVisibility)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(VerticalScrollBarVisibilityProperty,
				verticalScrollBarVisibility);
		}

		/// <summary>
		/// Gets the computed horizontal scroll bar visibility.
		/// </summary>
		[Category("Behavior")]
		public Visibility ComputedHorizontalScrollBarVisibility
		{
			get
			{
				return (Visibility)GetValue(ComputedHorizontalScrollBarVisibilityProperty);
			}
			internal set
			{
				SetValue(ComputedHorizontalScrollBarVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets the computed vertical scroll bar visibility.
		/// </summary>
		[Category("Behavior")]
		public Visibility ComputedVerticalScrollBarVisibility
		{
			get
			{
				return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty);
			}
			internal set
			{
				SetValue(ComputedVerticalScrollBarVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the horizontal scroll bar control.
		/// </summary>
		[Category("Behavior")]
		public ScrollBar ElementHorizontalScrollBar
		{
			get;
			set;
		}

		internal vScrollViewerContentPresenter ElementScrollContentPresenter
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the vertical scroll bar control.
		/// </summary>
		[Category("Behavior")]
		public ScrollBar ElementVerticalScrollBar
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the vertical size of the extent.
		/// </summary>
		[Category("Behavior")]
		public double ExtentHeight
		{
			// This returns the field, which stays in sync with the property only when values are
			// written through this setter.
			get
			{
				return this.yExtent;
			}
			internal set
			{
				this.yExtent = value;
				this.SetValue(vScrollViewer.ExtentHeightProperty, value);
			}
		}

		/// <summary>
		/// Gets the horizontal size of the extent.
		/// </summary>
		[Category("Behavior")]
		public double ExtentWidth
		{
			get
			{
				return this.xExtent;
			}
			internal set
			{
				this.xExtent = value;
				this.SetValue(vScrollViewer.ExtentWidthProperty, value);
			}
		}

		#region Scroll Values Dependency Properies


		/// <summary>
		/// Called when the SmallChange is changed.
		/// </summary>
		/// <param name="d">
		/// The source.
		/// </param>
		/// <param name="e">
		/// The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.
		/// </param>
		private static void OnSmallChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var that = d as vScrollViewer;
			// The new step size is copied only once both template bars exist; OnApplyTemplate
			// copies it when they are created.
			if ((that != null) && (that.vScrollBar != null) && (that.hScrollBar != null))
			{
				that.vScrollBar.SmallChange = that.SmallChange;
				that.hScrollBar.SmallChange = that.SmallChange;
			}
		}

		/// <summary>
		/// Gets or sets the small changed.
		/// </summary>
		/// <value>
		/// The small change.
		/// </value>
		[Category("Behavior")]
		[Description("Gets or sets the small changed.")]
		public double SmallChange
		{
			get 
			{
				return (double)GetValue(SmallChangeProperty);
			}
			set 
			{
				SetValue(SmallChangeProperty, value);
			}
		}

		/// <summary>
		/// Called when the LargeChange is changed.
		/// </summary>
		/// <param name="d">
		/// The source.
		/// </param>
		/// <param name="e">
		/// The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.
		/// </param>
		private static void OnLargeChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var that = d as vScrollViewer;
			if ((that != null) && (that.vScrollBar != null) && (that.hScrollBar != null))
			{
				that.vScrollBar.LargeChange = that.LargeChange;
				that.hScrollBar.LargeChange = that.LargeChange;
			}
		}

		/// <summary>
		/// Gets or sets the large change.
		/// </summary>
		/// <value>
		/// The large change.
		/// </value>
		[Category("Behavior")]
		[Description("Gets or sets the small changed.")]
		public double LargeChange
		{
			get
			{
				return (double)GetValue(LargeChangeProperty);
			}
			set
			{
				SetValue(LargeChangeProperty, value);
			}
		}

		#endregion

		/// <summary>
		/// Gets the horizontal offset of the scrolled content.
		/// </summary>
		[Category("Behavior")]
		public double HorizontalOffset
		{
			get
			{
				return this.xOffset;
			}
			internal set
			{
				this.xOffset = value;
				this.SetValue(vScrollViewer.HorizontalOffsetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether a ScrollViewer includes a
		/// horizontal ScrollBar.
		/// </summary>
		[Category("Behavior")]
		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get
			{
				return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
			}
			set
			{
				this.SetValue(HorizontalScrollBarVisibilityProperty, value);
			}
		}

		internal bool InChildInvalidateMeasure
		{
			get
			{
				return this.inChildInvalidateMeasure;
			}
			set
			{
				this.inChildInvalidateMeasure = value;
			}
		}
 
		/// <summary>
		/// Gets the vertical size of the area within the content that can be
		/// scrolled.
		/// </summary>
		[Category("Behavior")]
		public double ScrollableHeight
		{
			get
            {
                // This is computed live and is never below 0. For example, extent 300 with
                // viewport 500 gives 0.
                return Math.Max(0, ExtentHeight - ViewportHeight); 
			}
			internal set
			{
				this.SetValue(vScrollViewer.ScrollableHeightProperty, value);
			}
		}

		/// <summary>
		/// Gets the horizontal size of the area within the content that can be
		/// scrolled.
		/// </summary>
		[Category("Behavior")]
		public double ScrollableWidth
		{
			get
			{
				return Math.Max(0, ExtentWidth - ViewportWidth);
			}
			internal set
			{
				this.SetValue(vScrollViewer.ScrollableWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets an object that implements the animated scrolling methods of an
		/// extent and a viewport.
		/// </summary>
		internal IAnimatedPanelScrollInfo ScrollInfo
		{
			get
			{
				return this.scrollInfo;
			}
			set
			{
				// The current bar settings are applied as soon as a ScrollInfo is attached, so a
				// Disabled axis is never scrollable even before the next measure.
				this.scrollInfo = value;

				if (scrollInfo != null)
				{
					scrollInfo.CanHorizontallyScroll = !(HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled);
					scrollInfo.CanVerticallyScroll = !(VerticalScrollBarVisibility == ScrollBarVisibility.Disabled);
				}
			}
		}

		internal bool TemplatedParentHandlesScrolling
		{
			get
			{
				return this.templatedParentHandlesScrolling;
			}
			set
			{
				this.templatedParentHandlesScrolling = value;
				// When the parent handles scrolling, this control leaves the tab order.
				this.IsTabStop = !this.templatedParentHandlesScrolling;
			}
		}

		/// <summary>
		/// Gets or sets the vertical scroll offset.
		/// </summary>
		[Category("Behavior")]
		public double VerticalOffset
		{
			get
			{
				return this.yOffset;
			}
			internal set
			{
				this.yOffset = value;
				this.SetValue(vScrollViewer.VerticalOffsetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether a ScrollViewer includes a
		/// vertical ScrollBar.
		/// </summary>
		[Category("Behavior")]
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get
			{
				return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
			}
			set
			{
				this.SetValue(VerticalScrollBarVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets the vertical size of the viewable content.
		/// </summary>
		[Category("Behavior")]
		public double ViewportHeight
		{
			get
			{
				return this.yViewport;
			}
			internal set
			{
				this.yViewport = value;
				this.SetValue(vScrollViewer.ViewportHeightProperty, value);
			}
		}

		/// <summary>
		/// Gets the horizontal size of the viewable content.
		/// </summary>
		[Category("Behavior")]
		public double ViewportWidth
		{
			get
			{
				return this.xViewport;
			}
			internal set
			{
				this.xViewport = value;
				this.SetValue(vScrollViewer.ViewportWidthProperty, value);
			}
		}

		private static void OnScrollTypePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{

		}

	}
}
