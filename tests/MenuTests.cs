/*
 * Tests Menu, MenuItem and ContextMenu inside the test process. An open drop-down or context menu
 * is seen through Plugin.Roots: entry 0 is the page and each further entry is an open popup.
 * Assert.Single(Plugin.Roots) therefore checks that everything has closed. The helpers build
 * nested items, read an item's DropDownPopup template part, and press and release the mouse at a
 * point. Together they test opening, nesting, choosing, checking, placement, styles, edge
 * detection and commands.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Examples.Menu;
using Silverlight.Host;
using Xunit;

namespace RalleLio.Tests
{
    // inside the namespace: the design assembly's own namespace Menu stands at the top level
    using ContextMenu = RalleLio.Silverlight.Controls.ContextMenu;
    using Menu = RalleLio.Silverlight.Controls.Menu;
    using MenuItem = RalleLio.Silverlight.Controls.MenuItem;

    public class MenuTests
    {
        /// <summary>
        /// Sub-items are added in argument order, so Items[i] in the tests is the i-th argument.
        /// </summary>
        static MenuItem Item(string text, params MenuItem[] subItems)
        {
            var item = new MenuItem(text);
            foreach (MenuItem sub in subItems)
            {
                item.Items.Add(sub);
            }
            return item;
        }

        /// <summary>
        /// This depends on the item template naming its popup DropDownPopup.
        /// </summary>
        static bool IsOpen(MenuItem item) { return Ui.Named<Popup>(item, "DropDownPopup").IsOpen; }

        static void ClickAt(double x, double y)
        {
            // Pressing and releasing at one point clicks whatever lies there. The tests use it to
            // click outside any menu.
            Plugin.MouseDown(new Point(x, y));
            Plugin.MouseUp(new Point(x, y));
        }

        [Fact]
        public void CreateByCodeReportsTheChosenItemAndClosesButTheSeparatorCantBeChosen()
        {
            var page = PageHost.Show(new CreateByCode());
            var menu = (Menu)((Border)page.FindName("DisplayArea")).Child;
            MenuItem chosen = null;
            menu.ItemClicked += (s, e) => chosen = e.Item;
            var file = (MenuItem)menu.Items[0];

            Plugin.Click(file);
            // Item 3 is the separator. Clicking it raises no ItemClicked and leaves the drop-down
            // open.
            Plugin.Click((MenuItem)file.Items[3]);
            Assert.Null(chosen);
            Assert.True(IsOpen(file));

            // Choosing a real item reports it, closes the drop-down and removes its popup root.
            Plugin.Click((MenuItem)file.Items[1]);
            Assert.Equal("Open", chosen.Text);
            Assert.False(IsOpen(file));
            Assert.Single(Plugin.Roots);
        }

        [Fact]
        public void RootItemsOpenAndCloseTheirSubItemsNestedItemsTheirOwnAndEscapeOrAClickOutsideClosesAll()
        {
            MenuItem deep = Item("A1", Item("A1a"));
            MenuItem a = Item("A", deep, Item("A2")), b = Item("B", Item("B1"));
            var menu = new Menu { Width = 200, Height = 20 };
            menu.Items.Add(a);
            menu.Items.Add(b);
            PageHost.Show(menu);

            Plugin.Click(a);
            Assert.True(IsOpen(a));
            // A's drop-down is the second root and sits directly below A, so its vertical offset
            // from A equals A's height.
            Assert.Equal(a.ActualHeight, Ui.Offset((UIElement)Plugin.Roots[1], a).Y);
            // Clicking another root item switches the open drop-down, and clicking the open item
            // again closes it.
            Plugin.Click(b);
            Assert.False(IsOpen(a));
            Assert.True(IsOpen(b));
            Plugin.Click(b);
            Assert.False(IsOpen(b));

            Plugin.Click(a);
            Plugin.Click(deep);
            Assert.True(IsOpen(a) && IsOpen(deep));
            // The nested drop-down is a third root and opens to the right of its item, offset by
            // the item's width.
            Assert.Equal(deep.ActualWidth, Ui.Offset((UIElement)Plugin.Roots[2], deep).X);
            // Escape closes the whole chain, the nested drop-down included.
            Plugin.KeyDown(Key.Escape);
            Assert.False(IsOpen(a) || IsOpen(deep));

            Plugin.Click(a);
            // The point lies beyond the menu's 200-pixel width, so the click lands outside the
            // menu and closes its drop-down.
            ClickAt(600, 400);
            Assert.False(IsOpen(a));
            Assert.Single(Plugin.Roots);
        }

        [Fact]
        public void AnItemShowsItsTextImageHeaderSeparatorLineAndCheckMark()
        {
            var text = new MenuItem("Save");
            // Setting Header replaces the text shown in HeaderPresenter with the image.
            var image = new MenuItem("Mail") { Header = new Image { Width = 16, Height = 16 } };
            var separator = new MenuItem { IsSeparator = true };
            var check = new MenuItem("Bold") { AllowCheckState = true };
            var panel = new StackPanel();
            foreach (MenuItem item in new[] { text, image, separator, check })
            {
                panel.Children.Add(item);
            }
            PageHost.Show(panel);

            Assert.Equal("Save", Ui.Find<TextBlock>(Ui.Named<ContentPresenter>(text, "HeaderPresenter")).Text);
            Assert.NotNull(Ui.Find<Image>(Ui.Named<ContentPresenter>(image, "HeaderPresenter")));
            // A separator collapses its header and shows its Separator part.
            Assert.Equal(Visibility.Collapsed, Ui.Named<ContentPresenter>(separator, "HeaderPresenter").Visibility);
            Assert.Equal(Visibility.Visible, Ui.Named<FrameworkElement>(separator, "Separator").Visibility);
            Assert.Equal(Visibility.Collapsed, Ui.Named<FrameworkElement>(check, "CheckMark").Visibility);

            int clicks = 0;
            check.Click += (s, e) => clicks++;
            // With AllowCheckState set, each click toggles IsChecked and raises Click once.
            Plugin.Click(check);
            Assert.True(check.IsChecked);
            Assert.Equal(1, clicks);
            Assert.Equal(Visibility.Visible, Ui.Named<FrameworkElement>(check, "CheckMark").Visibility);
            Plugin.Click(check);
            Assert.False(check.IsChecked);
        }

        [Fact]
        public void AContextMenuOpensAtAPointReportsTheClickedItemAndClosesOrClosesWithoutAChoice()
        {
            PageHost.Show(new Canvas { Width = 800, Height = 600 });
            var menu = new ContextMenu();
            MenuItem edit = Item("Edit"), delete = Item("Delete");
            menu.Items.Add(edit);
            menu.Items.Add(delete);
            MenuItem chosen = null;
            menu.ItemClicked += (s, e) => chosen = e.Item;

            menu.Open(new Point(40, 60));
            Plugin.Pump();
            Assert.True(menu.IsOpened);
            // A context menu that is not placed in the page becomes the popup root itself.
            Assert.Same(menu, Plugin.Roots[1]);
            Assert.Equal(new Point(40, 60), Ui.Offset(menu, Application.Current.RootVisual));
            Plugin.Click(delete);
            Assert.Same(delete, chosen);
            Assert.False(menu.IsOpened);
            Assert.Single(Plugin.Roots);

            // Resetting chosen ensures that a value left from the earlier click cannot satisfy the
            // null check below.
            chosen = null;
            menu.Open(new Point(40, 60));
            Plugin.Pump();
            ClickAt(700, 500);
            Assert.False(menu.IsOpened);
            Assert.Null(chosen);

            menu.Open(new Point(40, 60));
            Plugin.Pump();
            Plugin.KeyDown(Key.Escape);
            Assert.False(menu.IsOpened);
            Assert.Single(Plugin.Roots);
        }

        [Fact]
        public void AContextMenuPlacedInAPageMovesToThePointOrStandsThereWhenItsPopupIsOff()
        {
            var placed = new ContextMenu();
            placed.Items.Add(Item("Sort"));
            // With its popup off, the menu stays in the page as an ordinary visible element.
            var inline = new ContextMenu { IsPopupEnabled = false };
            MenuItem shown = Item("Shown");
            inline.Items.Add(shown);
            var canvas = new Canvas { Width = 800, Height = 600 };
            canvas.Children.Add(placed);
            canvas.Children.Add(inline);
            PageHost.Show(canvas);
            // A menu placed in the page stays collapsed until opened. Opening moves it to the
            // point in canvas coordinates and adds no new root.
            Assert.Equal(Visibility.Collapsed, placed.Visibility);
            Assert.Equal(Visibility.Visible, inline.Visibility);

            placed.Open(new Point(100, 50));
            Plugin.Pump();
            Assert.Equal(Visibility.Visible, placed.Visibility);
            Assert.Equal(new Point(100, 50), Ui.Offset(placed, canvas));
            Assert.Single(Plugin.Roots);
            placed.Close();
            Assert.Equal(Visibility.Collapsed, placed.Visibility);

            MenuItem chosen = null;
            inline.ItemClicked += (s, e) => chosen = e.Item;
            Plugin.Click(shown);
            Assert.Same(shown, chosen);
            // A click on an inline menu's item is reported, and the menu stays visible.
            Assert.Equal(Visibility.Visible, inline.Visibility);
        }

        [Fact]
        public void ItemsWithoutAStyleTakeTheItemContainerStyleAlsoWhenItIsSetLater()
        {
            // Three distinct styles let Assert.Same tell which one each item ended up with.
            var own = new Style(typeof(MenuItem));
            var first = new Style(typeof(MenuItem));
            var later = new Style(typeof(MenuItem));
            var menu = new ContextMenu { ItemContainerStyle = first, IsPopupEnabled = false };
            MenuItem plain = Item("Plain"), styled = new MenuItem("Styled") { Style = own };
            menu.Items.Add(plain);
            menu.Items.Add(styled);
            PageHost.Show(menu);
            Assert.Same(first, plain.Style);
            Assert.Same(own, styled.Style);

            // Changing ItemContainerStyle later restyles only the item without its own style. The
            // explicitly styled item keeps its style.
            menu.ItemContainerStyle = later;
            Assert.Same(later, plain.Style);
            Assert.Same(own, styled.Style);
        }

        [Fact]
        public void ADropDownThatWouldPassTheApplicationsEdgeIsMovedBackInside()
        {
            MenuItem far = Item("Far", Item("Far away item"));
            MenuItem near = Item("Near", Item("Near item"));
            // Only Far checks the boundary, so Near shows the placement without it.
            far.UseBoundaryDetection = true;
            var menu = new Menu { Height = 20, HorizontalAlignment = HorizontalAlignment.Left };
            menu.Items.Add(near);
            menu.Items.Add(far);
            PageHost.Show(menu, left: 950);

            Plugin.Click(far);
            var dropDown = (FrameworkElement)Plugin.Roots[1];
            // The precision argument of 6 compares to six decimal places. Far's drop-down is
            // shifted so its right edge meets the root visual's right edge.
            Assert.Equal(((FrameworkElement)Application.Current.RootVisual).ActualWidth, Ui.Offset(dropDown, null).X + dropDown.ActualWidth, 6);
            Plugin.Click(near);
            // Without boundary detection, Near's drop-down keeps its left edge at Near's left
            // edge.
            Assert.Equal(Ui.Offset(near, null).X, Ui.Offset((UIElement)Plugin.Roots[1], null).X);
            Plugin.KeyDown(Key.Escape);
        }

        [Fact]
        public void AClickExecutesTheItemsCommand()
        {
            var command = new Command();
            var menu = new ContextMenu { IsPopupEnabled = false };
            MenuItem item = new MenuItem("Move") { Command = command };
            menu.Items.Add(item);
            PageHost.Show(menu);
            Plugin.Click(item);
            Assert.Equal(1, command.Executed);
        }

        /// <summary>
        /// Counts Execute calls. CanExecute returns true, so the item may run the command.
        /// </summary>
        class Command : ICommand
        {
            public int Executed;
            public event EventHandler CanExecuteChanged;
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { Executed++; }
        }
    }
}
