using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The items panel of the RibbonTitleBar: places each visible RibbonContextualTabGroup over its tabs,
    /// as wide as they are together.
    /// </summary>
    public class RibbonContextualGroupsContainer : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size();
            foreach (RibbonContextualTabGroup group in Children.OfType<RibbonContextualTabGroup>())
            {
                group.Measure(new Size(TabsWidth(group), availableSize.Height));
                size.Width += group.DesiredSize.Width;
                size.Height = Math.Max(size.Height, group.DesiredSize.Height);
            }
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (RibbonContextualTabGroup group in Children.OfType<RibbonContextualTabGroup>())
            {
                RibbonTabItem first = group.RibbonTabItems.FirstOrDefault(t => t.Visibility == Visibility.Visible);
                if (first == null || group.Visibility != Visibility.Visible)
                {
                    group.Arrange(new Rect());
                    continue;
                }
                double x = first.TransformToVisual(this).Transform(new Point()).X;
                group.Arrange(new Rect(x, 0, TabsWidth(group), finalSize.Height));
            }
            return finalSize;
        }

        private static double TabsWidth(RibbonContextualTabGroup group)
        {
            return group.RibbonTabItems.Where(t => t.Visibility == Visibility.Visible).Sum(t => t.DesiredSize.Width);
        }
    }
}
