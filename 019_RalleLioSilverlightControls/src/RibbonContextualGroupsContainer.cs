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

        /// <summary>
        /// The title bar places this panel where the first shown group's first tab begins, so each group
        /// stands at its own first tab's distance from there.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            RibbonContextualTabGroup[] shown = Children.OfType<RibbonContextualTabGroup>()
                .Where(g => g.Visibility == Visibility.Visible && g.RibbonTabItems.Count > 0).ToArray();
            foreach (RibbonContextualTabGroup group in Children.OfType<RibbonContextualTabGroup>())
            {
                if (!shown.Contains(group))
                {
                    group.Arrange(new Rect());
                    continue;
                }
                double x = group.RibbonTabItems[0].TransformToVisual(shown[0].RibbonTabItems[0]).Transform(new Point()).X;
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
