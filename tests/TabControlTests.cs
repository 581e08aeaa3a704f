using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;
using TabControl = RalleLio.Silverlight.Controls.TabControl;
using TabItem = RalleLio.Silverlight.Controls.TabItem;

namespace RalleLio.Tests
{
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
            tabs.SelectionChanged += (s, e) => events.Add("selected " + ((TabItem)e.AddedItems[0]).Text);
            tabs.ItemClicked += (s, e) => events.Add("clicked " + e.TabItem.Text);
            PageHost.Show(tabs);
        }

        /// <summary>The texts of the content shown in the content area.</summary>
        string[] Shown()
        {
            var presenter = Ui.Named<ContentPresenter>(tabs, "ContentPresenter");
            return Ui.Find<TextBlock>(presenter) == null ? new string[0] : new[] { Ui.Find<TextBlock>(presenter).Text };
        }

        TabItem Tab(int index) { return (TabItem)tabs.Items[index]; }

        [Fact]
        public void ClickingAHeaderOrSettingTheIndexShowsThatTabsContentAlone()
        {
            tabs.SelectedIndex = 0;
            Assert.Equal(new[] { "Content 1" }, Shown());
            Plugin.Click(Ui.Find<TextBlock>(Tab(1), t => t.Text == "Tab 2"));
            Assert.Equal(new[] { "Content 2" }, Shown());
            Assert.Equal(1, tabs.SelectedIndex);
            Assert.Same(Tab(1), tabs.SelectedItem);
            Assert.Equal(new[] { false, true, false }, tabs.Items.Cast<TabItem>().Select(t => t.IsSelected));
            Assert.Equal(new[] { "selected Tab 1", "selected Tab 2", "clicked Tab 2" }, events);
        }
    }
}
