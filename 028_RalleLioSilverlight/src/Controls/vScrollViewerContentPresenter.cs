/*
 * Presents a vScrollViewer's single visual child and scrolls it by arranging it at negative
 * offsets. HookupScrollingComponents decides whether this presenter or the content serves as the
 * owner's scroll info. The line and page moves all go through SetHorizontalOffset and
 * SetVerticalOffset, which clamp the requested offset, store it and invalidate arrange.
 * ArrangeOverride then recomputes extent and viewport, clamps again, publishes the applied offset
 * to the getters and calls the owner's InvalidateScrollInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Shows the content of a vScrollViewer and scrolls it: the content is measured without limit on a
    /// scrollable axis and arranged at the negative offsets. As with Silverlight's ScrollContentPresenter, a
    /// new offset takes effect, and is reported, at the next arrange.
    /// </summary>
    public class vScrollViewerContentPresenter : ContentPresenter, IAnimatedPanelScrollInfo
    {
        private Size extent;

        private Size viewport;

        /// <summary>
        /// The requested offset, written by the Set methods and re-clamped in ArrangeOverride.
        /// </summary>
        private Point offset;

        /// <summary>
        /// The offset applied at the last arrange and the value the offset getters return, so moves
        /// made before the next arrange start from that position.
        /// </summary>
        private Point computedOffset;

        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double ExtentWidth { get { return extent.Width; } }

        public double ExtentHeight { get { return extent.Height; } }

        public double ViewportWidth { get { return viewport.Width; } }

        public double ViewportHeight { get { return viewport.Height; } }

        public double HorizontalOffset { get { return computedOffset.X; } }

        public double VerticalOffset { get { return computedOffset.Y; } }

        public vScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Makes the content the owner's scroll info when it scrolls itself, this presenter otherwise.
        /// </summary>
        internal void HookupScrollingComponents(vScrollViewer owner)
        {
            // Content that implements the interface scrolls itself; otherwise this presenter
            // scrolls it.
            IAnimatedPanelScrollInfo info = Content as IAnimatedPanelScrollInfo ?? this;
            info.ScrollOwner = owner;
            owner.ScrollInfo = info;
        }

        public void LineUp() { SetVerticalOffset(VerticalOffset - vScrollViewer.scrollLineDelta); }

        public void LineDown() { SetVerticalOffset(VerticalOffset + vScrollViewer.scrollLineDelta); }

        public void LineLeft() { SetHorizontalOffset(HorizontalOffset - vScrollViewer.scrollLineDelta); }

        public void LineRight() { SetHorizontalOffset(HorizontalOffset + vScrollViewer.scrollLineDelta); }

        public void PageUp() { SetVerticalOffset(VerticalOffset - ViewportHeight); }

        public void PageDown() { SetVerticalOffset(VerticalOffset + ViewportHeight); }

        public void PageLeft() { SetHorizontalOffset(HorizontalOffset - ViewportWidth); }

        public void PageRight() { SetHorizontalOffset(HorizontalOffset + ViewportWidth); }

        public void SetHorizontalOffset(double offset)
        {
            // The upper bound is extent minus viewport, and Math.Max keeps the result at 0 or
            // more. With extent 500 and viewport 200, 350 becomes 300 and -20 becomes 0. Before
            // the first arrange both sizes are 0, so every value becomes 0.
            double value = Math.Max(0, Math.Min(offset, ExtentWidth - ViewportWidth));
            // AreClose skips an arrange pass when the change is only rounding-sized.
            if (!DoubleUtil.AreClose(value, this.offset.X))
            {
                this.offset.X = value;
                InvalidateArrange();
            }
        }

        public void SetVerticalOffset(double offset)
        {
            double value = Math.Max(0, Math.Min(offset, ExtentHeight - ViewportHeight));
            if (!DoubleUtil.AreClose(value, this.offset.Y))
            {
                this.offset.Y = value;
                InvalidateArrange();
            }
        }

        private void UpdateOwner()
        {
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Only the first visual child is scrolled; with no child the presenter asks for no
            // space.
            UIElement child = VisualTreeHelper.GetChildrenCount(this) == 0 ? null : VisualTreeHelper.GetChild(this, 0) as UIElement;
            if (child == null)
            {
                return new Size();
            }
            // A scrollable axis is measured without limit so the child reports its full size
            // there.
            child.Measure(new Size(CanHorizontallyScroll ? double.PositiveInfinity : availableSize.Width,
                CanVerticallyScroll ? double.PositiveInfinity : availableSize.Height));
            Size desired = child.DesiredSize;
            // The request never exceeds the available size: with 300x200 available and a child
            // wanting 280x900, the presenter asks for 280x200.
            return new Size(Math.Min(desired.Width, availableSize.Width), Math.Min(desired.Height, availableSize.Height));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElement child = VisualTreeHelper.GetChildrenCount(this) == 0 ? null : VisualTreeHelper.GetChild(this, 0) as UIElement;
            if (child == null)
            {
                return finalSize;
            }
            Size desired = child.DesiredSize;
            // The extent is at least the viewport, so extent minus viewport is never negative.
            // With a final size of 300x200 and a child desiring 280x900, the extent is 300x900 and
            // the largest vertical offset is 700.
            extent = new Size(Math.Max(desired.Width, finalSize.Width), Math.Max(desired.Height, finalSize.Height));
            viewport = finalSize;
            // Clamped again because the extent or viewport may have shrunk since the offset was
            // set.
            offset.X = Math.Max(0, Math.Min(offset.X, extent.Width - viewport.Width));
            offset.Y = Math.Max(0, Math.Min(offset.Y, extent.Height - viewport.Height));
            computedOffset = offset;
            child.Arrange(new Rect(-offset.X, -offset.Y, extent.Width, extent.Height));
            // Runs after computedOffset is updated so the owner reads the new extent, viewport and
            // offsets.
            UpdateOwner();
            return finalSize;
        }
    }
}
