/*
 * Docks the tab strip, the first child, on one side and gives the content, the second child, the
 * rest. Measuring sizes the strip against the whole space first, then offers the content only what
 * is left along the docking axis. Arranging cuts the strip's rectangle from its desired size,
 * capped at the final size, and hands the remaining rectangle to the content. A TabAlignment
 * change invalidates measure, which is followed by a new arrange, and children past the second are
 * never measured or arranged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Lays out a TabControl's two parts: the tab strip (its first child) on the side that
    /// TabAlignment names, and the content area (its second child) in the rest.
    /// </summary>
    public class TabPositionElement : Panel
    {
        /// <summary>
        /// Defaults to Top; ArrangeOverride treats any value other than Bottom, Left or Right as
        /// Top.
        /// </summary>
        public static readonly DependencyProperty TabAlignmentProperty = DependencyProperty.Register(
            "TabAlignment", typeof(TabAlignment), typeof(TabPositionElement), new PropertyMetadata(TabAlignment.Top, OnTabAlignmentChanged));

        public TabAlignment TabAlignment
        {
            get { return (TabAlignment)GetValue(TabAlignmentProperty); }
            set { SetValue(TabAlignmentProperty, value); }
        }

        private bool IsVertical
        {
            // Left and Right set the strip beside the content, so their widths add and the taller
            // one sets the height.
            get { return TabAlignment == TabAlignment.Left || TabAlignment == TabAlignment.Right; }
        }

        private static void OnTabAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabPositionElement)d).InvalidateMeasure();
        }

        private UIElement Strip
        {
            get { return Children.Count > 0 ? Children[0] : null; }
        }

        private UIElement Content
        {
            get { return Children.Count > 1 ? Children[1] : null; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size strip = new Size();
            if (Strip != null)
            {
                // The strip is measured first with all the space, so the content can be offered
                // the remainder, clamped at zero: 300x200 available with a 300x30 top strip leaves
                // the content 300x170.
                Strip.Measure(availableSize);
                strip = Strip.DesiredSize;
            }
            Size content = new Size();
            if (Content != null)
            {
                Content.Measure(IsVertical
                    ? new Size(Math.Max(0, availableSize.Width - strip.Width), availableSize.Height)
                    : new Size(availableSize.Width, Math.Max(0, availableSize.Height - strip.Height)));
                content = Content.DesiredSize;
            }
            // Side by side the widths add; stacked, the heights add. A left strip of 80x200 beside
            // content of 150x120 asks for 230x200.
            return IsVertical
                ? new Size(strip.Width + content.Width, Math.Max(strip.Height, content.Height))
                : new Size(Math.Max(strip.Width, content.Width), strip.Height + content.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Capping the strip at the final size keeps the content's width or height from going
            // negative: at 400x300 with a 40-high bottom strip, the content gets the top 400x260
            // and the strip the last 40.
            double stripWidth = Strip == null ? 0 : Math.Min(Strip.DesiredSize.Width, finalSize.Width);
            double stripHeight = Strip == null ? 0 : Math.Min(Strip.DesiredSize.Height, finalSize.Height);
            Rect strip, content;
            switch (TabAlignment)
            {
                case TabAlignment.Bottom:
                    content = new Rect(0, 0, finalSize.Width, finalSize.Height - stripHeight);
                    strip = new Rect(0, finalSize.Height - stripHeight, finalSize.Width, stripHeight);
                    break;
                case TabAlignment.Left:
                    strip = new Rect(0, 0, stripWidth, finalSize.Height);
                    content = new Rect(stripWidth, 0, finalSize.Width - stripWidth, finalSize.Height);
                    break;
                case TabAlignment.Right:
                    content = new Rect(0, 0, finalSize.Width - stripWidth, finalSize.Height);
                    strip = new Rect(finalSize.Width - stripWidth, 0, stripWidth, finalSize.Height);
                    break;
                default:
                    strip = new Rect(0, 0, finalSize.Width, stripHeight);
                    content = new Rect(0, stripHeight, finalSize.Width, finalSize.Height - stripHeight);
                    break;
            }
            if (Strip != null)
            {
                Strip.Arrange(strip);
            }
            if (Content != null)
            {
                Content.Arrange(content);
            }
            return finalSize;
        }
    }
}
