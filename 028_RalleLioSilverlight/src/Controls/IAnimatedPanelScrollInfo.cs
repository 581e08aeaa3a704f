/*
 * Declares what a vScrollViewer needs from what it scrolls: per-axis switches, read-only sizes and
 * offsets, the owning viewer, and line, page and absolute moves. vScrollViewerContentPresenter
 * implements it and can pass the role to content that also implements it.
 */
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The scrolling part of a vScrollViewer's content: its extent, viewport and offsets.
    /// </summary>
    public interface IAnimatedPanelScrollInfo
    {
        bool CanHorizontallyScroll { get; set; }

        bool CanVerticallyScroll { get; set; }

        double ExtentWidth { get; }

        double ExtentHeight { get; }

        double ViewportWidth { get; }

        double ViewportHeight { get; }

        double HorizontalOffset { get; }

        double VerticalOffset { get; }

        /// <summary>
        /// HookupScrollingComponents sets this and, in the same step, makes the owner's ScrollInfo
        /// point back at the implementer.
        /// </summary>
        vScrollViewer ScrollOwner { get; set; }

        void LineUp();

        void LineDown();

        void LineLeft();

        void LineRight();

        void PageUp();

        void PageDown();

        void PageLeft();

        void PageRight();

        void SetHorizontalOffset(double offset);

        void SetVerticalOffset(double offset);
    }
}
