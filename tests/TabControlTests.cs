/*
 * Tests the TabControl by building three tabs whose contents are TextBlocks reading "Content 1" to
 * "Content 3". Each fact logs SelectionChanged and ItemClicked events in order to the events list
 * and checks what the control shows through Shown. Further classes run the TabControl example
 * through the launcher and check the design-time table and initializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;

namespace RalleLio.Tests
{
    // Inside the namespace: the design assembly declares a namespace TabControl.
    using TabControl = RalleLio.Silverlight.Controls.TabControl;
    using TabItem = RalleLio.Silverlight.Controls.TabItem;

    /// <summary>
    /// xUnit creates a new instance for each fact, so every fact starts from a new three-tab
    /// control and an empty events list.
    /// </summary>
    public class TabControlTests
    {
        readonly TabControl tabs = new TabControl { Width = 300, Height = 200 };
        readonly List<string> events = new List<string>();

        public TabControlTests()
        {
            for (int i = 1; i <= 3; i++)
            {
                tabs.Items.Add(new TabItem("Tab " + i) { Content = new TextBlock { Text = "Content " + i } });
            }
            // An empty AddedItems, which happens when nothing is left to select, is logged as
            // "selected none".
            tabs.SelectionChanged += (s, e) => events.Add("selected " + (e.AddedItems.Count == 0 ? "none" : ((TabItem)e.AddedItems[0]).Text));
            tabs.ItemClicked += (s, e) => events.Add("clicked " + e.TabItem.Text);
            PageHost.Show(tabs);
        }

        /// <summary>The tabs' contents that the control shows, each with where it is: "ContentPresenter: Content 1".</summary>
        string[] Shown()
        {
            return Shown(tabs, "").ToArray();
        }

        /// <summary>
        /// Walks the visual tree depth first. A "Content" TextBlock is labelled with the name
        /// passed down from above, not with its own name. Each element passes on its own Name when
        /// that is not empty, and otherwise passes on the label it received. For example, "Content
        /// 2" under a part named ContentPresenter yields "ContentPresenter: Content 2". Header
        /// texts such as "Tab 2" fail the prefix test and are skipped.
        /// </summary>
        static IEnumerable<string> Shown(DependencyObject element, string part)
        {
            var block = element as TextBlock;
            if (block != null && block.Text.StartsWith("Content")) { yield return part + ": " + block.Text; }
            string name = element is FrameworkElement && ((FrameworkElement)element).Name != "" ? ((FrameworkElement)element).Name : part;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foreach (string shown in Shown(VisualTreeHelper.GetChild(element, i), name)) { yield return shown; }
            }
        }

        TabItem Tab(int index) { return (TabItem)tabs.Items[index]; }

        /// <summary>
        /// The selection event is logged before the click event for the same click. A click on the
        /// already selected tab adds only "clicked Tab 2", which takes the count to 4. Setting
        /// IsSelected on a tab updates SelectedIndex, deselects the previous tab and swaps the
        /// shown content.
        /// </summary>
        [Fact]
        public void ClickingAHeaderOrSettingTheIndexShowsThatTabsContentAlone()
        {
            tabs.SelectedIndex = 0;
            Assert.Equal(new[] { "ContentPresenter: Content 1" }, Shown());
            Plugin.Click(Ui.Find<TextBlock>(Tab(1), t => t.Text == "Tab 2"));
            Assert.Equal(new[] { "ContentPresenter: Content 2" }, Shown());
            Assert.Equal(1, tabs.SelectedIndex);
            Assert.Same(Tab(1), tabs.SelectedItem);
            Assert.Equal(new[] { false, true, false }, tabs.Items.Cast<TabItem>().Select(t => t.IsSelected));
            Assert.Equal(new[] { "selected Tab 1", "selected Tab 2", "clicked Tab 2" }, events);

            // A click on the selected tab changes no selection; a tab selected through IsSelected is.
            Plugin.Click(Tab(1));
            Assert.Equal("clicked Tab 2", events.Last());
            Assert.Equal(4, events.Count);
            Tab(2).IsSelected = true;
            Assert.Equal(2, tabs.SelectedIndex);
            Assert.False(Tab(1).IsSelected);
            Assert.Equal(new[] { "ContentPresenter: Content 3" }, Shown());
        }

        /// <summary>
        /// Inserting at index 0 raises no event and shifts the index from 1 to 2, so Tab 2 stays
        /// selected. RemoveAt(2) then removes Tab 2 itself, and the selection passes to Tab 3,
        /// which now sits at index 2. Clearing the items leaves index -1 and logs "selected none".
        /// </summary>
        [Fact]
        public void TheSelectionFollowsItsTabWhenTabsAreAddedAndRemoved()
        {
            tabs.SelectedIndex = 1;
            tabs.Items.Insert(0, new TabItem("Tab 0") { Content = new TextBlock { Text = "Content 0" } });
            Plugin.Pump();
            Assert.Equal(2, tabs.SelectedIndex);
            Assert.Equal(new[] { "ContentPresenter: Content 2" }, Shown());

            tabs.Items.RemoveAt(2);
            Plugin.Pump();
            Assert.Equal(2, tabs.SelectedIndex);
            Assert.Equal("Tab 3", ((TabItem)tabs.SelectedItem).Text);
            Assert.Equal(new[] { "ContentPresenter: Content 3" }, Shown());
            Assert.Equal(new[] { "selected Tab 2", "selected Tab 3" }, events);

            tabs.Items.Clear();
            Plugin.Pump();
            Assert.Equal(-1, tabs.SelectedIndex);
            Assert.Null(tabs.SelectedItem);
            Assert.Empty(Shown());
            Assert.Equal("selected none", events.Last());
        }

        /// <summary>
        /// With the default alignment the strip is above the content, and the selected tab has no
        /// bottom border while the others have one. Bottom moves the strip below the content and
        /// drops the selected tab's top border instead. Left stacks the tabs vertically at one x to
        /// the left of the content.
        /// </summary>
        [Fact]
        public void TheTabStripGoesToTheSideItsAlignmentNames()
        {
            tabs.SelectedIndex = 0;
            var strip = Ui.Named<AnimatedScrollViewer>(tabs, "ScrollViewer");
            var content = Ui.Named<ContentPresenter>(tabs, "ContentPresenter");
            Assert.True(Ui.Offset(strip, tabs).Y < Ui.Offset(content, tabs).Y);
            Assert.Equal(0, Tab(0).BorderThickness.Bottom);
            Assert.Equal(1, Tab(1).BorderThickness.Bottom);

            tabs.TabAlignment = TabAlignment.Bottom;
            Plugin.Pump();
            Assert.True(Ui.Offset(strip, tabs).Y > Ui.Offset(content, tabs).Y);
            Assert.Equal(new Thickness(1, 0, 1, 1), Tab(0).BorderThickness);

            tabs.TabAlignment = TabAlignment.Left;
            Plugin.Pump();
            Assert.True(Ui.Offset(strip, tabs).X < Ui.Offset(content, tabs).X);
            Assert.True(Ui.Offset(Tab(1), tabs).Y > Ui.Offset(Tab(0), tabs).Y);
            Assert.Equal(Ui.Offset(Tab(1), tabs).X, Ui.Offset(Tab(0), tabs).X);
        }

        /// <summary>
        /// Twelve headers overflow the 300-wide control, which makes the forward element visible
        /// while back stays disabled at offset 0. After a forward click, the first tab moves left
        /// by exactly the HorizontalOffset, checked to three decimal places. A back click returns
        /// the offset to 0.
        /// </summary>
        [Fact]
        public void HeadersThatDontFitScrollWithTheScrollElements()
        {
            var strip = Ui.Named<AnimatedScrollViewer>(tabs, "ScrollViewer");
            var back = Ui.Named<AnimatedScrollElement>(strip, "ScrollBackElement");
            var forward = Ui.Named<AnimatedScrollElement>(strip, "ScrollForwardElement");
            var headers = Ui.Named<AnimatedPanelContentPresenter>(strip, "ScrollContentPresenter");
            Assert.Equal(Visibility.Collapsed, forward.Visibility);

            for (int i = 4; i <= 12; i++) { tabs.Items.Add(new TabItem("Tab " + i)); }
            Plugin.Pump();
            Assert.Equal(Visibility.Visible, forward.Visibility);
            Assert.False(back.IsEnabled);
            double first = Ui.Offset(Tab(0), tabs).X;

            Plugin.Click(forward);
            Plugin.Pump();
            Assert.True(headers.HorizontalOffset > 0);
            Assert.Equal(first - headers.HorizontalOffset, Ui.Offset(Tab(0), tabs).X, 3);
            Assert.True(back.IsEnabled);

            Plugin.Click(back);
            Plugin.Pump();
            Assert.Equal(0, headers.HorizontalOffset);
            Assert.Equal(first, Ui.Offset(Tab(0), tabs).X, 3);
        }
    }

    public class TabControlExampleTests
    {
        [Fact]
        public void TheExampleShowsTheContentOfTheTabThatIsClickedOrSelected()
        {
            int exitCode;
            string output = LauncherProcess.Run("examples/TabControl.xaml", out exitCode, "click OrdersTab", "select Tabs Notes");
            Assert.Equal(0, exitCode);
            // Splitting on the two echoed commands gives three parts: the starting state, the
            // state after the click and the state after the select. Each part should show tab i
            // selected.
            string[] steps = output.Split(new[] { "> click OrdersTab", "> select Tabs Notes" }, StringSplitOptions.None);
            Assert.Equal(3, steps.Length);
            string[] tabs = { "GeneralTab", "OrdersTab", "NotesTab" };
            string[] contents = { "Name and address", "Three open orders", "No notes yet" };
            for (int i = 0; i < 3; i++)
            {
                Assert.Contains("TabControl 'Tabs' SelectedIndex=" + i + "\n", steps[i]);
                // The expected header is the tab's name without "Tab", so "OrdersTab" should read
                // "Orders".
                Assert.Contains("TabItem '" + tabs[i] + "' \"" + tabs[i].Replace("Tab", "") + "\" IsSelected=True\n", steps[i]);
                // Both sides must equal only content i. For i = 1 the left side is ["Three open
                // orders"], and the right side lists every content found in the step, so any other
                // content appearing would fail the check.
                Assert.Equal(contents.Where((c, j) => j == i), contents.Where(c => steps[i].Contains("TextBlock \"" + c + "\"")));
            }
        }
    }

    public class TabControlDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.TabControl.VisualStudio.Design");

        [Fact]
        public void TheTableAndInitializerGiveANewTabControlTwoTabsAndHideItsParts()
        {
            // Single requires exactly one FeatureAttribute on TabControl and one
            // ToolboxBrowsableAttribute on each part type below.
            Assert.Equal("TabControlInitializer", table.GetCustomAttributes(typeof(TabControl)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            foreach (Type hidden in new[] { typeof(TabItem), typeof(TabItemBase), typeof(TabPositionElement), typeof(AnimatedScrollViewer), typeof(AnimatedScrollElement), typeof(AnimatedPanelContentPresenter) })
            {
                Assert.False(table.GetCustomAttributes(hidden).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            }

            // The dropped control must carry the initializer's defaults: a 1-pixel light gray
            // border, a size of 200 by 150 and two tabs, with the first selected. Once it is
            // shown, its ContentPresenter displays "Content 1".
            var tabs = DesignHost.Drop<TabControl>(table);
            Assert.Equal(new Thickness(1), tabs.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)tabs.BorderBrush).Color);
            Assert.Equal(new[] { 200.0, 150.0 }, new[] { tabs.Width, tabs.Height });
            Assert.Equal(new[] { "Tab 1", "Tab 2" }, tabs.Items.Cast<TabItem>().Select(t => t.Text));
            Assert.Equal(0, tabs.SelectedIndex);
            PageHost.Show(tabs);
            Assert.Equal("Content 1", Ui.Find<TextBlock>(Ui.Named<ContentPresenter>(tabs, "ContentPresenter")).Text);
        }
    }
}
