/*
 * Builds a four-item tree (Computers holding Laptops and Netbooks, plus Phones), shows it on the
 * page host and drives it with the host's simulated mouse, keyboard and clock. The tests check
 * expansion, selection, check boxes, radio buttons, incremental search, editing and scrolling.
 * Events are collected by lambdas into lists, which are then compared with the expected sequence.
 * xUnit builds a new instance for each test, so every test starts from freshly built, collapsed
 * items. Clicks are spaced on the host clock so that only the intended pairs count as double
 * clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;
using Tree = RalleLio.Silverlight.Controls.TreeView;

namespace RalleLio.Tests
{
    public class TreeViewTests
    {
        readonly TreeViewItem computers = new TreeViewItem("Computers");
        readonly TreeViewItem laptops = new TreeViewItem("Laptops");
        readonly TreeViewItem netbooks = new TreeViewItem("Netbooks");
        readonly TreeViewItem phones = new TreeViewItem("Phones");
        readonly Tree tree = new Tree { Width = 200, Height = 300 };

        public TreeViewTests()
        {
            computers.Items.Add(laptops);
            computers.Items.Add(netbooks);
            tree.Items.Add(computers);
            tree.Items.Add(phones);
            PageHost.Show(tree);
            // A new second on the host's clock, so no earlier click makes the first one a double click.
            Plugin.Advance(TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Clicks the item's "HeaderPresenter" template part rather than the item itself.
        /// </summary>
        static void ClickHeader(TreeViewItem item)
        {
            Plugin.Click(Ui.Named<ContentPresenter>(item, "HeaderPresenter"));
        }

        [Fact]
        public void ItemsExpandByTheExpandTypesClickOrTheirIndicatorAndTheEventsSayWhich()
        {
            var actions = new List<TreeViewAction>();
            var doubleClicked = new List<TreeViewItem>();
            tree.ItemExpandedChanged += (s, e) => actions.Add(e.Action);
            tree.ItemDoubleClick += (s, e) => doubleClicked.Add(e.HitItem);

            // With the default expand type, a single header click does not expand. The second
            // click falls in the same clock second, so it counts as a double click: it expands the
            // item and raises ItemDoubleClick once.
            ClickHeader(computers);
            Assert.False(computers.IsExpanded);
            ClickHeader(computers);
            Assert.True(computers.IsExpanded);
            Assert.Same(computers, Assert.Single(doubleClicked));

            // The indicator toggles the item whatever the expand type is, so this collapses it
            // again.
            Plugin.Click(Ui.Named<IndicatorButton>(computers, "Indicator"));
            Assert.False(computers.IsExpanded);

            tree.ExpandType = ExpandType.SingleClick;
            // Starts a new clock second so this click cannot pair with the earlier two.
            Plugin.Advance(TimeSpan.FromSeconds(1));
            ClickHeader(computers);
            Assert.True(computers.IsExpanded);
            // Only the three actual toggles are reported (double click, indicator, single click),
            // so the first lone click raised no ItemExpandedChanged.
            Assert.Equal(new[] { TreeViewAction.Expanded, TreeViewAction.Collapsed, TreeViewAction.Expanded }, actions.ToArray());
        }

        [Fact]
        public void AClickSelectsOneItemAndSelectedItemsSelectSeveral()
        {
            computers.IsExpanded = true;
            // Lets the host lay out the expanded children so that the Laptops header can be
            // clicked.
            Plugin.Pump();
            var selected = new List<TreeViewItem>();
            tree.ItemSelectionChanged += (s, e) => selected.Add(e.Item);

            ClickHeader(laptops);
            Plugin.Advance(TimeSpan.FromSeconds(1));
            ClickHeader(phones);
            Assert.Equal(new[] { laptops, phones }, selected);
            // The click on Phones replaced the selection of Laptops, so a click selects exactly
            // one item.
            Assert.Equal(new[] { false, false, true }, new[] { computers, laptops, phones }.Select(i => i.IsSelected));
            // Level counts depth from zero, and RootItem is the top-level ancestor: Laptops is at
            // level 1 under Computers.
            Assert.Equal(1, laptops.Level);
            Assert.Same(computers, laptops.RootItem);

            // Items added through SelectedItems only take effect on UpdateSelectedItems, and they
            // add to the click's selection, so Phones stays selected.
            tree.SelectedItems.Add(laptops.RootItem);
            tree.UpdateSelectedItems();
            Assert.Equal(new[] { true, false, true }, new[] { computers, laptops, phones }.Select(i => i.IsSelected));
        }

        [Fact]
        public void CheckingAParentChecksItsChildrenAndTriStateShowsAPartlyCheckedParent()
        {
            tree.ListItemType = ListItemType.CheckBox;
            var events = new List<bool?>();
            tree.ItemChecked += (s, e) => events.Add(e.IsChecked);

            Plugin.Click(Ui.Named<System.Windows.Controls.CheckBox>(computers, "CheckBox"));
            Assert.Equal(new bool?[] { true, true }, new[] { laptops.IsChecked, netbooks.IsChecked });
            Assert.Contains(true, events);

            // Without tri-state, unchecking one child leaves the parent as it was.
            laptops.IsChecked = false;
            Assert.Equal(true, computers.IsChecked);
            // Turning tri-state on recomputes the parent from its mixed children as null. Once
            // both children are unchecked, the parent becomes false.
            tree.EnableTriStateCheckBoxes = true;
            Assert.Null(computers.IsChecked);
            netbooks.IsChecked = false;
            Assert.Equal(false, computers.IsChecked);
            // With tri-state off again, checking a child no longer changes the parent.
            tree.EnableTriStateCheckBoxes = false;
            laptops.IsChecked = true;
            Assert.Equal(false, computers.IsChecked);
        }

        [Fact]
        public void ARadioButtonItemUnchecksItsSiblings()
        {
            tree.ListItemType = ListItemType.RadioButton;
            Assert.Equal(Visibility.Visible, Ui.Named<System.Windows.Controls.RadioButton>(phones, "RadioButton").Visibility);
            // Checking Netbooks unchecks its sibling Laptops, and the parent Computers is not
            // checked by either child.
            laptops.IsChecked = true;
            netbooks.IsChecked = true;
            Assert.Equal(false, laptops.IsChecked);
            Assert.Equal(false, computers.IsChecked);
        }

        [Fact]
        public void TypingSelectsTheFirstMatchAndTheFilteredModeHidesTheOthers()
        {
            tree.Focus();
            // "n" then "e" builds the search text "ne", whose first match is Netbooks. Selecting
            // it expands its parent, while the default mode leaves non-matching items visible.
            Plugin.TypeText("n");
            Plugin.TypeText("e");
            Assert.Same(netbooks, tree.SelectedItem);
            Assert.True(computers.IsExpanded);
            Assert.Equal(Visibility.Visible, phones.Visibility);

            // In filtered mode, Laptops and Phones are collapsed, while Computers stays visible as
            // the ancestor of the match.
            tree.IncrementalSearchMode = IncrementalSearchMode.ShowOnlyFilteredItems;
            Assert.Equal(new[] { Visibility.Visible, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed },
                new[] { computers, laptops, netbooks, phones }.Select(i => i.Visibility).ToArray());
            // Escape clears the search text and shows every item again.
            Plugin.KeyDown(Key.Escape);
            Assert.Equal("", tree.SearchText);
            Assert.All(new[] { computers, laptops, netbooks, phones }, i => Assert.Equal(Visibility.Visible, i.Visibility));
        }

        [Fact]
        public void F2EditsTheSelectedItemsTextWhereTheTreeAllowsIt()
        {
            var edited = new List<TreeViewEventArgs>();
            tree.ItemEdited += (s, e) => edited.Add(e);
            ClickHeader(phones);
            // Without AllowEdit, F2 does not start editing.
            Plugin.KeyDown(Key.F2);
            Assert.False(phones.IsEditing);

            tree.AllowEdit = true;
            Plugin.KeyDown(Key.F2);
            Assert.True(phones.IsEditing);
            Plugin.TypeText("Mobiles");
            Plugin.KeyDown(Key.Enter);
            Assert.Equal("Mobiles", phones.Text);
            // The committed text reaches both Text and the second child of the default header, and
            // exactly one ItemEdited with the Edit action is raised.
            Assert.Equal("Mobiles", ((TextBlock)phones.DefaultHeader.Children[1]).Text);
            var args = Assert.Single(edited);
            Assert.Same(phones, args.Item);
            Assert.Equal(TreeViewAction.Edit, args.Action);

            Plugin.KeyDown(Key.F2);
            Plugin.TypeText("Cells");
            // Escape abandons the edit, so the text committed earlier stays.
            Plugin.KeyDown(Key.Escape);
            Assert.Equal("Mobiles", phones.Text);
        }

        [Fact]
        public void ATreeTallerThanItsViewIsLaidOutAtOnceAndScrolls()
        {
            var offsets = new List<double>();
            tree.ScrollChanged += (s, e) => offsets.Add(e.VerticalOffset);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // 150 pixels of height for 22 top-level items forces a vertical overflow. The
            // stopwatch bounds layout plus the first scroll at ten seconds.
            tree.Height = 150;
            for (int i = 0; i < 18; i++) { tree.Items.Add(new TreeViewItem("Item " + i)); }
            Plugin.Pump();
            // Selecting Phones gives the tree a current item for PageDown to move from. That one
            // key press must raise exactly one ScrollChanged with a positive offset.
            ClickHeader(phones);
            Plugin.KeyDown(Key.PageDown);
            Assert.True(watch.ElapsedMilliseconds < 10000);
            Assert.True(Assert.Single(offsets) > 0);
        }
    }
}
