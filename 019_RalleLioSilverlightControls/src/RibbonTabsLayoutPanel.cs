/*
 * Lays out ribbon tab headers in one horizontal row. MeasureOverride measures each child with
 * unlimited width and reports the sum of the widths and the tallest height. ArrangeOverride splits
 * the tabs into non-contextual and contextual groups, orders each group with GetListByItemIndex,
 * and places them left to right with non-contextual tabs first. Each placed tab gets a VisualIndex
 * that keeps counting across both groups.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    ///  Defines a RibbonTabsLayoutPanel.
    /// </summary>
    public class RibbonTabsLayoutPanel : Panel
    {
        /// <summary>
        /// Arranges a RibbonTabsLayoutPanel.
        /// </summary>
        /// <param name="arrangeSize">The final area within the parent that it should use to arrange itself and its children.</param>
        /// <returns>The actual size that it used after it was arranged.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = this.Children;
            Rect rect = new Rect(0, 0, arrangeSize.Width, arrangeSize.Height);
            double tabItemPosition = 0;
            int contextualTabStartIndex = 0;
            int tabCount = children.Count;
            List<RibbonTabItem> nonContextualTabsList = new List<RibbonTabItem>();
            List<RibbonTabItem> contextualTabsList = new List<RibbonTabItem>();
            if (tabCount > 0)
            {
                // The first child decides where the tabs come from: its RibbonBar's SortedItems
                // when that bar exists and has items, otherwise this panel's own Children.
                RibbonTabItem item = children[0] as RibbonTabItem;
                if (item.RibbonBar != null && item.RibbonBar.SortedItems.Length > 0)
                {
                    for (int i = 0; i < item.RibbonBar.SortedItems.Length; i++)
                    {
                        RibbonTabItem ribTabItem = item.RibbonBar.SortedItems[i];
                        if (ribTabItem.IsContextual)
                        {
                            contextualTabsList.Add(ribTabItem);
                        }
                        else
                        {
                            nonContextualTabsList.Add(ribTabItem);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        RibbonTabItem ribTabItem = children[i] as RibbonTabItem;
                        if (ribTabItem.IsContextual)
                        {
                            contextualTabsList.Add(ribTabItem);
                        }
                        else
                        {
                            nonContextualTabsList.Add(ribTabItem);
                        }
                    }
                }
            }
            // tabCount is reused here for the non-contextual count, and contextualTabStartIndex
            // serves as the index of the first loop.
            tabCount = nonContextualTabsList.Count;
            List<RibbonTabItem> sortedItemsNonContextual = this.GetListByItemIndex(nonContextualTabsList);
            int visualIndex = 0;
            while (contextualTabStartIndex < tabCount) //arranges tabs items that are not contextual;
            {
                UIElement element = sortedItemsNonContextual[contextualTabStartIndex];

                if (element != null)
                {
                    // X moves forward by the width of the previously placed tab, so each tab
                    // starts where the last one ended. For example, with widths 60 and 80 the tabs
                    // sit at X=0 and X=60, and the next tab starts at X=140.
                    rect.X += tabItemPosition;
                    tabItemPosition = element.DesiredSize.Width;
                    rect.Width = tabItemPosition;
                    // A tab is never given less than the panel's full arrange height.
                    rect.Height = Math.Max(arrangeSize.Height, element.DesiredSize.Height);
                    element.Arrange(rect);
                    sortedItemsNonContextual[contextualTabStartIndex].VisualIndex = visualIndex;
                }
                // visualIndex advances even when a slot is null, so a null slot leaves a gap in
                // the numbering.
                contextualTabStartIndex++; visualIndex++;
            }
            // Only the loop index is reset. rect.X, tabItemPosition and visualIndex carry over, so
            // contextual tabs follow the last non-contextual tab without a gap. With 3
            // non-contextual tabs, the contextual tabs get VisualIndex 3, 4 and so on.
            contextualTabStartIndex = 0;
            tabCount = contextualTabsList.Count;
            List<RibbonTabItem> sortedItemsContextual = this.GetListByItemIndex(contextualTabsList);
            while (contextualTabStartIndex < tabCount) //arranges tabs items that are  contextual;
            {
                UIElement element = sortedItemsContextual[contextualTabStartIndex];

                if (element != null)
                {
                    rect.X += tabItemPosition;
                    tabItemPosition = element.DesiredSize.Width;
                    rect.Width = tabItemPosition;
                    rect.Height = Math.Max(arrangeSize.Height, element.DesiredSize.Height);
                    element.Arrange(rect);
                    sortedItemsContextual[contextualTabStartIndex].VisualIndex = visualIndex;
                }
                visualIndex++;
                contextualTabStartIndex++;
            }

            // The whole arrangeSize is reported as used, whatever the total width of the tabs.
            return arrangeSize;
        }

        /// <summary>
        /// This method returns a list of RibbonTabItems sorted by current item index. This method will be used for XamlReaderWriter loading of the RibbonTabItems
        /// because the xamlreaderwriter randomly adds RibbonTabItems
        /// </summary>
        /// <param name="listToSortInternally">The list of RibbonTabItems to be sorted internally</param>
        public List<RibbonTabItem> GetListByItemIndex(List<RibbonTabItem> listToSortInternally)
        {
            // Orders the tabs by walking one slot per child. Slot 0 takes items with ItemIndex <=
            // 0, the last slot takes items with ItemIndex >= its slot number, and middle slots
            // take exact matches. Within a slot, the input order is kept. Example: with 3 children
            // and items whose ItemIndex values are 2, -1 and 1, the result is -1, 1, 2. With no
            // children, the result is empty.
            List<RibbonTabItem> tabList = new List<RibbonTabItem>();
            for (int i = 0; i < this.Children.Count; i++)
            {
                bool isFirstItem = i == 0;
                // With one child, slot 0 is both the first and the last item, so every tab is
                // returned.
                bool isLastItem = i == this.Children.Count - 1;
                for (int j = 0; j < listToSortInternally.Count; j++)
                {
                    RibbonTabItem item = listToSortInternally[j];
                    if (isFirstItem)
                    {
                        // The Contains checks keep an item from being added twice when more than
                        // one slot rule could match it.
                        if ((item.ItemIndex <= i || isLastItem) && !tabList.Contains(item))
                        {
                            tabList.Add(item);
                        }
                    }
                    else if (isLastItem)
                    {
                        if (item.ItemIndex >= i && !tabList.Contains(item))
                        {
                            tabList.Add(item);
                        }
                    }
                    else if (item.ItemIndex == i)
                    {
                        if (!tabList.Contains(item))
                        {
                            tabList.Add(item);
                        }
                    }
                }
            }
            return tabList;
        }
        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = this.Children;
            Size sz = new Size();
            Size availableSize = constraint;
            // Width is made unlimited so each tab reports its natural width instead of being
            // squeezed. The height constraint is kept.
            availableSize.Width = double.PositiveInfinity;
            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement element = children[i];
                if (element != null)
                {
                    element.Measure(availableSize);
                    Size desiredSize = element.DesiredSize;
                    // Widths add up because the tabs sit side by side, while the height is the
                    // tallest child.
                    sz.Width += desiredSize.Width;
                    sz.Height = Math.Max(sz.Height, desiredSize.Height);
                }
            }

            return sz;
        }
    }
}
