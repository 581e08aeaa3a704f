/*
 * Scrolls a content presenter along Orientation by driving its offset through a private
 * ScrollPosition property. A click on either scroll element computes a target one viewport back or
 * forward and clamps it to the scrollable range. It then either sets ScrollPosition at once or
 * animates it with a storyboard; each ScrollPosition change is pushed to the presenter as a
 * horizontal or vertical offset and then refreshes the scroll elements. Each arrange pass also
 * refreshes them. Nothing scrolls until OnApplyTemplate has found the parts; before that Offset,
 * Extent and Viewport all read 0.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Scrolls its content along one direction with two scroll elements, shown only when the
    /// content doesn't fit; a click moves the content one view back or forward, animated when
    /// ScrollAnimationMode is SMOOTH_SCROLL.
    /// </summary>
    [TemplatePart(Name = AnimatedScrollViewer.ScrollContentPresenterName, Type = typeof(AnimatedPanelContentPresenter))]
    [TemplatePart(Name = AnimatedScrollViewer.ScrollBackElementName, Type = typeof(AnimatedScrollElement))]
    [TemplatePart(Name = AnimatedScrollViewer.ScrollForwardElementName, Type = typeof(AnimatedScrollElement))]
    public class AnimatedScrollViewer : ContentControl
    {
        #region Constants

        /// <summary>
        /// Names the template parts looked up in OnApplyTemplate; a template that names them
        /// otherwise leaves the matching field null.
        /// </summary>
        internal const string ScrollContentPresenterName = "ScrollContentPresenter";
        internal const string ScrollBackElementName = "ScrollBackElement";
        internal const string ScrollForwardElementName = "ScrollForwardElement";

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Changing Orientation re-lays out the parts and switches which axis the presenter may
        /// scroll.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(AnimatedScrollViewer), new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        /// <summary>
        /// Read at each click, so a change applies from the next scroll on.
        /// </summary>
        public static readonly DependencyProperty ScrollAnimationModeProperty = DependencyProperty.Register(
            "ScrollAnimationMode", typeof(ScrollViewerAnimationMode), typeof(AnimatedScrollViewer), new PropertyMetadata(ScrollViewerAnimationMode.SMOOTH_SCROLL));

        /// <summary>
        /// Used as the animation's Duration, and only in SMOOTH_SCROLL mode.
        /// </summary>
        public static readonly DependencyProperty ScrollAnimationTimeProperty = DependencyProperty.Register(
            "ScrollAnimationTime", typeof(TimeSpan), typeof(AnimatedScrollViewer), new PropertyMetadata(TimeSpan.FromMilliseconds(300)));

        /// <summary>
        /// The offset that the storyboard animates; each change moves the content.
        /// </summary>
        private static readonly DependencyProperty ScrollPositionProperty = DependencyProperty.Register(
            "ScrollPosition", typeof(double), typeof(AnimatedScrollViewer), new PropertyMetadata(0.0, OnScrollPositionChanged));

        #endregion

        #region Fields

        /// <summary>
        /// Template parts; each stays null until OnApplyTemplate finds it.
        /// </summary>
        private AnimatedPanelContentPresenter scrollContentPresenter;
        private AnimatedScrollElement scrollBackElement;
        private AnimatedScrollElement scrollForwardElement;
        /// <summary>
        /// One storyboard serves every scroll; each scroll stops it and replaces its single
        /// animation, so a new click cuts a running animation short and starts from wherever the
        /// content has got to.
        /// </summary>
        private readonly Storyboard storyboard = new Storyboard();

        /// <summary>
        /// Set while the storyboard is stopped and its start value put back, so that doesn't move
        /// the content.
        /// </summary>
        private bool ignoreScroll;

        #endregion

        #region Constructors

        public AnimatedScrollViewer()
        {
            DefaultStyleKey = typeof(AnimatedScrollViewer);
        }

        #endregion

        #region Properties

        [Category("Layout")]
        [Description("Gets or sets the direction the content scrolls in.")]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        [Category("Scrolling")]
        [Description("Gets or sets the scroll animation mode.")]
        public ScrollViewerAnimationMode ScrollAnimationMode
        {
            get { return (ScrollViewerAnimationMode)GetValue(ScrollAnimationModeProperty); }
            set { SetValue(ScrollAnimationModeProperty, value); }
        }

        [Category("Scrolling")]
        [Description("Gets or sets the duration of the scroll animation.")]
        public TimeSpan ScrollAnimationTime
        {
            get { return (TimeSpan)GetValue(ScrollAnimationTimeProperty); }
            set { SetValue(ScrollAnimationTimeProperty, value); }
        }

        /// <summary>
        /// How far the content is scrolled.
        /// </summary>
        private double Offset
        {
            // Reads the presenter's own offset along the scrolling axis, so during an animation it
            // gives the current step's position.
            get { return ScrollInfo == null ? 0 : IsHorizontal ? ScrollInfo.HorizontalOffset : ScrollInfo.VerticalOffset; }
        }

        private bool IsHorizontal
        {
            get { return Orientation == Orientation.Horizontal; }
        }

        /// <summary>
        /// Null until the template supplies the presenter; Offset, Extent and Viewport then read 0.
        /// </summary>
        private IAnimatedPanelScrollInfo ScrollInfo
        {
            get { return scrollContentPresenter; }
        }

        private double Extent
        {
            get { return ScrollInfo == null ? 0 : IsHorizontal ? ScrollInfo.ExtentWidth : ScrollInfo.ExtentHeight; }
        }

        private double Viewport
        {
            get { return ScrollInfo == null ? 0 : IsHorizontal ? ScrollInfo.ViewportWidth : ScrollInfo.ViewportHeight; }
        }

        private double ScrollPosition
        {
            get { return (double)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Handlers come off the old elements first, so re-applying a template neither leaves
            // them on discarded elements nor subscribes twice.
            if (scrollBackElement != null)
            {
                scrollBackElement.Click -= ScrollBackElement_Click;
            }
            if (scrollForwardElement != null)
            {
                scrollForwardElement.Click -= ScrollForwardElement_Click;
            }
            scrollContentPresenter = GetTemplateChild(ScrollContentPresenterName) as AnimatedPanelContentPresenter;
            scrollBackElement = GetTemplateChild(ScrollBackElementName) as AnimatedScrollElement;
            scrollForwardElement = GetTemplateChild(ScrollForwardElementName) as AnimatedScrollElement;
            if (scrollBackElement != null)
            {
                scrollBackElement.Click += ScrollBackElement_Click;
            }
            if (scrollForwardElement != null)
            {
                scrollForwardElement.Click += ScrollForwardElement_Click;
            }
            // Pushes the current Orientation into the new parts, which did not exist when earlier
            // changes ran the callback.
            UpdateOrientation();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Refreshing after every arrange keeps the scroll elements in step with resizes of the
            // viewer or its content, which no scroll reports.
            Size size = base.ArrangeOverride(finalSize);
            UpdateScrollElements();
            return size;
        }

        #endregion

        #region Methods

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AnimatedScrollViewer)d).UpdateOrientation();
        }

        private static void OnScrollPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnimatedScrollViewer viewer = (AnimatedScrollViewer)d;
            // Returns while ScrollToOffset writes back the start value, and before a template
            // supplies the presenter.
            if (viewer.ignoreScroll || viewer.ScrollInfo == null)
            {
                return;
            }
            // The value goes to the axis that Orientation picks at the moment of the change.
            if (viewer.IsHorizontal)
            {
                viewer.ScrollInfo.SetHorizontalOffset((double)e.NewValue);
            }
            else
            {
                viewer.ScrollInfo.SetVerticalOffset((double)e.NewValue);
            }
            // Enables or disables the elements as the offset nears either end, at each animation
            // step too.
            viewer.UpdateScrollElements();
        }

        /// <summary>
        /// Lines the scroll elements and the content up along the scrolling direction, and lets the
        /// content grow only in that direction.
        /// </summary>
        private void UpdateOrientation()
        {
            bool horizontal = IsHorizontal;
            if (scrollContentPresenter != null)
            {
                scrollContentPresenter.CanHorizontallyScroll = horizontal;
                scrollContentPresenter.CanVerticallyScroll = !horizontal;
            }
            Place(scrollBackElement, 0, horizontal);
            Place(scrollContentPresenter, 1, horizontal);
            Place(scrollForwardElement, 2, horizontal);
            // The new grid cells and scroll axes take effect on the next layout pass.
            InvalidateMeasure();
        }

        /// <summary>
        /// Horizontal puts the part in column cell of row 0, vertical in row cell of column 0; e.g.
        /// the forward element gets column 2 or row 2. These attached values matter only where the
        /// template places the parts in a Grid.
        /// </summary>
        private static void Place(FrameworkElement element, int cell, bool horizontal)
        {
            if (element != null)
            {
                Grid.SetColumn(element, horizontal ? cell : 0);
                Grid.SetRow(element, horizontal ? 0 : cell);
            }
        }

        /// <summary>
        /// The scroll elements show only while the content doesn't fit, and each is enabled while
        /// there is more to see on its side.
        /// </summary>
        private void UpdateScrollElements()
        {
            // Both elements are needed; with either missing nothing is updated.
            if (scrollBackElement == null || scrollForwardElement == null)
            {
                return;
            }
            // scrollable is how far the content can move; e.g. an extent of 500 and a viewport of
            // 200 give 300, and zero or less means everything fits.
            double scrollable = Extent - Viewport;
            Visibility visibility = scrollable > 0 && !DoubleUtil.AreClose(scrollable, 0) ? Visibility.Visible : Visibility.Collapsed;
            // Both elements always get the same visibility, so checking the back element tells
            // whether it changed.
            if (scrollBackElement.Visibility != visibility)
            {
                scrollBackElement.Visibility = visibility;
                scrollForwardElement.Visibility = visibility;
            }
            // Back is enabled at any offset above 0.
            scrollBackElement.IsEnabled = Offset > 0;
            // Forward stays enabled until the offset reaches scrollable, e.g. 300 with the numbers
            // above.
            scrollForwardElement.IsEnabled = Offset < scrollable && !DoubleUtil.AreClose(Offset, scrollable);
        }

        private void ScrollBackElement_Click(object sender, RoutedEventArgs e)
        {
            // One viewport back; ScrollToOffset lifts a negative result to 0.
            ScrollToOffset(Offset - Viewport);
        }

        private void ScrollForwardElement_Click(object sender, RoutedEventArgs e)
        {
            // One viewport forward; e.g. offset 250 with viewport 200 asks for 450, which
            // ScrollToOffset caps at 300 when the extent is 500.
            ScrollToOffset(Offset + Viewport);
        }

        /// <summary>
        /// Scrolls to the offset (kept between 0 and the scrollable length): at once in DEFAULT
        /// mode, through a storyboard over ScrollAnimationTime in SMOOTH_SCROLL mode.
        /// </summary>
        private void ScrollToOffset(double offset)
        {
            // Min caps the target at the scrollable length, then Max lifts it to 0; when the
            // content fits, Extent - Viewport is zero or negative and the target becomes 0.
            double target = Math.Max(0, Math.Min(offset, Extent - Viewport));
            double start = Offset;
            // The flag is set before Stop, which can return ScrollPosition to its unanimated
            // value, and is cleared only after the start value is written.
            ignoreScroll = true;
            storyboard.Stop();
            storyboard.Children.Clear();
            // Lining ScrollPosition up with where the content is makes setting the target a real
            // change in DEFAULT mode, so the change callback fires, and makes the animation begin
            // where the content already stands.
            ScrollPosition = start;
            ignoreScroll = false;
            // DEFAULT mode skips the storyboard; the single change callback moves the content
            // straight to the target.
            if (ScrollAnimationMode == ScrollViewerAnimationMode.DEFAULT)
            {
                ScrollPosition = target;
                return;
            }
            // In SMOOTH_SCROLL mode each animation step changes ScrollPosition, and its callback
            // moves the content and updates the elements.
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = start;
            animation.To = target;
            animation.Duration = ScrollAnimationTime;
            storyboard.Children.Add(animation);
            // The target and the property are set on each scroll; the property path names the
            // private ScrollPosition dependency property.
            Storyboard.SetTarget(storyboard, this);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(ScrollPositionProperty));
            storyboard.Begin();
        }

        #endregion
    }
}
