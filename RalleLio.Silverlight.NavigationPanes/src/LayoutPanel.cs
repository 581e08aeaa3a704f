/*
 * Stacks children top to bottom at full width, keeping only as many leading children as fit
 * entirely in the height it is given. From the first child that overflows onward, every child is
 * arranged into an empty rect. After each arrange it walks up the visual tree to the nearest
 * OutlookPane and reports how many children it placed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Stacks its children from the top, as many whole ones as fit in its height; the others get
    /// no room. It is the OutlookPane's items panel and tells the pane how many fit.
    /// </summary>
    public class LayoutPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            bool full = false;
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                // Once one child overflows, full stays set, so later children are skipped even if
                // they are smaller; e.g. heights 30, 50 and 20 in a height of 70 keep only the
                // first (30 + 50 > 70), giving a desired height of 30.
                full = full || height + child.DesiredSize.Height > availableSize.Height;
                if (!full)
                {
                    height += child.DesiredSize.Height;
                    width = Math.Max(width, child.DesiredSize.Width);
                }
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0;
            int count = 0;
            bool full = false;
            foreach (UIElement child in Children)
            {
                if (!full && top + child.DesiredSize.Height <= finalSize.Height)
                {
                    child.Arrange(new Rect(0, top, finalSize.Width, child.DesiredSize.Height));
                    top += child.DesiredSize.Height;
                    count++;
                }
                else
                {
                    full = true;
                    // A zero-size rect leaves the child in Children but gives it no room.
                    child.Arrange(new Rect());
                }
            }
            // The count is reported on every arrange; no pane is found when the panel has no
            // OutlookPane above it.
            OutlookPane pane = FindPane();
            if (pane != null)
            {
                pane.OnItemsArranged(count);
            }
            return finalSize;
        }

        private OutlookPane FindPane()
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is OutlookPane))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as OutlookPane;
        }
    }
}
