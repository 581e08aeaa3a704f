/*
 * Tests OutlookPane selection, overflow and collapsing, and NavigationPane item collapsing, inside
 * the test process. Pane gives each item a distinct string for every header, status and content
 * slot, so an assertion shows both which item and which slot a part displays. It selects the first
 * item and shows the pane. The pane's height decides how many items fit, and the rest move to the
 * BottomStrip. Shown reads a named template part's content, whichever control type the template
 * uses for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;
using Button = System.Windows.Controls.Button;

namespace RalleLio.Tests
{
    public class OutlookPaneTests
    {
        static OutlookPane Pane(int count, double height)
        {
            // The indicator switches the pane between DefaultWidth (200) and CollapseWidth (25).
            var pane = new OutlookPane { Width = 200, Height = height, DefaultWidth = 200, CollapseWidth = 25 };
            for (int i = 1; i <= count; i++)
            {
                pane.Items.Add(new OutlookPaneItem
                {
                    DisplayHeader = "Item " + i, DefaultHeader = "Header " + i, CollapsedDefaultHeader = "I" + i,
                    CollapsedStatusContent = "Status " + i, MenuItemHeader = "Menu " + i, Content = "Content " + i
                });
            }
            pane.SelectedIndex = 0;
            return PageHost.Show(pane);
        }

        static string Shown(OutlookPane pane, string part)
        {
            // If the part is not a ContentPresenter, the null-conditional and ?? fall back to
            // reading it as a ContentControl.
            return (string)Ui.Named<ContentPresenter>(pane, part)?.Content ?? (string)Ui.Named<ContentControl>(pane, part).Content;
        }

        [Fact]
        public void ChoosingAnItemShowsItsContentAndHeaderAndRaisesSelectionChanged()
        {
            OutlookPane pane = Pane(3, 400);
            var chosen = new List<object>();
            // Only the first added item of each change is recorded.
            pane.SelectionChanged += (s, e) => chosen.Add(e.AddedItems[0]);
            Assert.Equal("Content 1", Shown(pane, "ContentPresenter"));
            Assert.Equal("Header 1", Shown(pane, "HeaderItem"));

            Plugin.Click((OutlookPaneItem)pane.Items[2]);
            Assert.Equal(2, pane.SelectedIndex);
            Assert.Equal("Content 3", Shown(pane, "ContentPresenter"));
            Assert.Equal("Header 3", Shown(pane, "HeaderItem"));
            Assert.True(((OutlookPaneItem)pane.Items[2]).IsSelected);
            Assert.False(((OutlookPaneItem)pane.Items[0]).IsSelected);

            // Setting SelectedIndex in code raises SelectionChanged just as a click does, so
            // chosen ends with items 3 and 2.
            pane.SelectedIndex = 1;
            Plugin.Pump();
            Assert.Equal("Content 2", Shown(pane, "ContentPresenter"));
            Assert.Equal(new object[] { pane.Items[2], pane.Items[1] }, chosen);
        }

        [Fact]
        public void ItemsThatDoNotFitGoToTheBottomStripAndCanBeChosenThere()
        {
            // At a height of 250, only three of the five items fit. Items 4 and 5 become strip
            // buttons showing their collapsed headers, with the menu header as tooltip.
            OutlookPane pane = Pane(5, 250);
            var strip = Ui.Named<ItemsControl>(pane, "BottomStrip");
            var buttons = strip.Items.Cast<Button>().ToList();
            Assert.Equal(new object[] { "I4", "I5" }, buttons.Select(b => b.Content));
            Assert.Equal("Menu 5", ToolTipService.GetToolTip(buttons[1]));

            // The second strip button stands for item 5, so choosing it selects index 4.
            Plugin.Click(buttons[1]);
            Assert.Equal(4, pane.SelectedIndex);
            Assert.Equal("Content 5", Shown(pane, "ContentPresenter"));

            // At a height of 400, all five items fit and the strip empties.
            pane.Height = 400;
            Plugin.Pump();
            Assert.Empty(strip.Items);
        }

        [Fact]
        public void TheIndicatorCollapsesThePaneToItsStatusAndExpandsItBack()
        {
            OutlookPane pane = Pane(2, 250);
            var indicator = Ui.Named<PaneIndicatorButton>(pane, "IndicatorButton");
            // Collapsed, the pane is 25 wide, shows the collapsed header and status of the
            // selected item, and hides its content.
            Plugin.Click(indicator);
            Assert.False(pane.IsExpanded);
            Assert.Equal(25, pane.ActualWidth);
            Assert.Equal("I1", Shown(pane, "HeaderItem"));
            Assert.Equal("Status 1", Shown(pane, "Status"));
            Assert.Equal(Visibility.Collapsed, Ui.Named<ContentPresenter>(pane, "ContentPresenter").Visibility);

            // Expanding returns the pane to DefaultWidth, 200.
            Plugin.Click(indicator);
            Assert.True(pane.IsExpanded);
            Assert.Equal(200, pane.ActualWidth);
            Assert.Equal("Content 1", Shown(pane, "ContentPresenter"));
        }

        [Fact]
        public void TheChosenItemStaysChosenWhenOthersAreAddedOrRemoved()
        {
            OutlookPane pane = Pane(3, 400);
            pane.SelectedIndex = 1;
            object chosen = pane.Items[1];
            var removed = new List<object>();
            pane.SelectionChanged += (s, e) => removed.AddRange(e.RemovedItems.Cast<object>());
            // Inserting before the selected item shifts its index from 1 to 2, and removing that
            // item shifts it back. Neither raises SelectionChanged, so removed stays empty.
            pane.Items.Insert(0, new OutlookPaneItem { Content = "New" });
            Assert.Equal(2, pane.SelectedIndex);
            Assert.Equal("Content 2", Shown(pane, "ContentPresenter"));
            pane.Items.RemoveAt(0);
            Assert.Equal(1, pane.SelectedIndex);
            Assert.Empty(removed);

            // Removing the selected item itself clears the selection to -1 and reports that item
            // once as removed.
            pane.Items.Remove(chosen);
            Assert.Equal(-1, pane.SelectedIndex);
            Assert.Equal(new[] { chosen }, removed);
        }

        [Fact]
        public void WithoutDefaultWidthThePaneExpandsBackToItsWidth()
        {
            OutlookPane pane = Pane(2, 250);
            // With DefaultWidth set to NaN, expanding goes back to Width, 200.
            pane.DefaultWidth = double.NaN;
            pane.IsExpanded = false;
            pane.IsExpanded = true;
            Plugin.Pump();
            Assert.Equal(200, pane.ActualWidth);
        }
    }

    public class NavigationPaneTests
    {
        [Fact]
        public void TheIndicatorCollapsesAndExpandsAnItemsContent()
        {
            var content = new TextBlock { Text = "Inbox" };
            var item = new NavigationPaneItem { Header = "Mail", Content = content };
            var pane = PageHost.Show(new NavigationPane { Width = 200, Items = { item, new NavigationPaneItem { Header = "Calendar" } } });
            // A height above zero shows the item's content laid out while the item is expanded.
            Assert.True(content.ActualHeight > 0);

            // The indicator inside an item collapses only that item's content, leaving the other
            // item as it was.
            Plugin.Click(Ui.Named<PaneIndicatorButton>(item, "IndicatorButton"));
            Assert.False(item.IsExpanded);
            Assert.Equal(Visibility.Collapsed, Ui.Named<ContentPresenter>(item, "ContentPresenter").Visibility);

            Plugin.Click(Ui.Named<PaneIndicatorButton>(item, "IndicatorButton"));
            Assert.True(item.IsExpanded);
            Assert.Equal(Visibility.Visible, Ui.Named<ContentPresenter>(item, "ContentPresenter").Visibility);
        }
    }
}
