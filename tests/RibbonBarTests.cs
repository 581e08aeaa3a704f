/*
 * Tests the RibbonBar control by building a complete ribbon in the nested Page class and putting
 * it on the test page with PageHost.Show. Each fact then drives the ribbon with Plugin clicks, key
 * presses, mouse moves and Pump calls, and asserts on its properties and on which text is visible.
 * Every fact builds its own Page instead of sharing one. Visibility is judged through Page.Shown,
 * which also searches open popups. The launcher fact runs the example file and reads its printed
 * trees, and RibbonBarDesignTests checks the design-time attribute table and the initializer of a
 * newly dropped ribbon.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;

namespace RalleLio.Tests
{
    // inside the namespace: the design assembly's own namespace RibbonBar stands at the top level
    using Button = RalleLio.Silverlight.Controls.Button;
    using MenuItem = RalleLio.Silverlight.Controls.MenuItem;
    using RibbonBar = RalleLio.Silverlight.Controls.RibbonBar;

    public class RibbonBarTests
    {
        /// <summary>A ribbon as a page builds it: Home (a group of three buttons, a gallery group), Insert, a
        /// contextual Format tab in its group, and two quick access items.</summary>
        sealed class Page
        {
            /// <summary>
            /// The width of 800 is wide enough for every group to stay in Default mode. The
            /// narrowing facts shrink it to 200, 160, 100 or 60 and then set it back. The title bar
            /// fact looks for the Text "Document1".
            /// </summary>
            public readonly RibbonBar Ribbon = new RibbonBar { Text = "Document1", ApplicationButtonHeader = "File", Width = 800 };
            public readonly RibbonTabItem Home = new RibbonTabItem("Home");
            public readonly RibbonTabItem Insert = new RibbonTabItem("Insert");
            /// <summary>
            /// Format belongs to Tools only because its ContextualTabGroupName equals the group's
            /// Name, "PictureTools". The first fact asserts this link through Tools.RibbonTabItems.
            /// </summary>
            public readonly RibbonTabItem Format = new RibbonTabItem("Format") { ContextualTabGroupName = "PictureTools" };
            public readonly RibbonContextualTabGroup Tools = new RibbonContextualTabGroup { Name = "PictureTools", Content = "Picture Tools" };
            public readonly RibbonGroup Clipboard = new RibbonGroup { Text = "Clipboard" };
            public readonly RibbonButtonGroup Buttons = new RibbonButtonGroup();
            /// <summary>
            /// Paste is kept as a field because the command, key tip, screen tip and drop-down
            /// facts all reach it directly. The two other clipboard buttons are created inline in
            /// the constructor.
            /// </summary>
            public readonly Button Paste = new Button { Text = "Paste", Width = 60 };
            public readonly RibbonGroup Styles = new RibbonGroup { Text = "Styles" };
            public readonly RibbonGallery Gallery = new RibbonGallery();
            public readonly RibbonGalleryItem Normal = new RibbonGalleryItem { Text = "Normal" };
            public readonly RibbonGalleryItem Title = new RibbonGalleryItem { Text = "Title" };
            public readonly RibbonGalleryItem Quote = new RibbonGalleryItem { Text = "Quote" };
            public readonly Button Save = new Button { Text = "Save" };
            public readonly Button Undo = new Button { Text = "Undo" };

            /// <summary>
            /// Builds the tree from the inside out and shows the ribbon only as the last step,
            /// after every tab, group, gallery and quick access item is in place.
            /// </summary>
            public Page()
            {
                Buttons.Items.Add(Paste);
                Buttons.Items.Add(new Button { Text = "Cut", Width = 60 });
                Buttons.Items.Add(new Button { Text = "Copy", Width = 60 });
                Clipboard.Content = Buttons;
                var headings = new RibbonGalleryGroup();
                headings.Items.Add(Normal);
                headings.Items.Add(Title);
                var others = new RibbonGalleryGroup();
                others.Items.Add(Quote);
                Gallery.Items.Add(headings);
                Gallery.Items.Add(others);
                Styles.Content = Gallery;
                Home.Items.Add(Clipboard);
                Home.Items.Add(Styles);
                Insert.Items.Add(new RibbonGroup { Text = "Tables" });
                Ribbon.Items.Add(Home);
                Ribbon.Items.Add(Insert);
                Ribbon.Items.Add(Format);
                Ribbon.ContextualTabGroups.Add(Tools);
                // These texts become the quick access menu entries. The quick access fact expects
                // "Save" and "Undo" at menu positions 1 and 2, in the order the items are added
                // below.
                QuickAccessToolbar.SetMenuItemText(Save, "Save");
                QuickAccessToolbar.SetMenuItemText(Undo, "Undo");
                Ribbon.QuickAccessItems.Add(Save);
                Ribbon.QuickAccessItems.Add(Undo);
                PageHost.Show(Ribbon);
            }

            /// <summary>The element that shows the text, in the page or in an open popup.</summary>
            public FrameworkElement Shown(string text)
            {
                // Each root is searched in turn, and the first match from any root is returned, or
                // null if no root has one. The ActualWidth > 0 condition skips a matching block
                // that is collapsed or not laid out. This lets the facts assert Null for the
                // groups of an unselected tab or a collapsed group.
                return Plugin.Roots.Select(r => Ui.Find<TextBlock>(r, t => t.Text == text && t.ActualWidth > 0)).FirstOrDefault(t => t != null);
            }
        }

        /// <summary>
        /// Home is selected at first because it is the first tab. After Format is clicked,
        /// collapsing its contextual group hides the tab and moves the selection back to Home. Pump
        /// runs after each Visibility change so the change is processed before it is checked.
        /// </summary>
        [Fact]
        public void ChoosingATabShowsItsGroupsAndAContextualGroupShowsAndHidesItsTabs()
        {
            var page = new Page();
            Assert.Same(page.Home, page.Ribbon.SelectedItem);
            Assert.NotNull(page.Shown("Clipboard"));

            Plugin.Click(page.Insert);
            Assert.True(page.Insert.IsSelected && page.Insert.AreGroupsVisible);
            Assert.False(page.Home.AreGroupsVisible);
            Assert.NotNull(page.Shown("Tables"));
            Assert.Null(page.Shown("Clipboard"));

            Assert.Equal(new[] { page.Format }, page.Tools.RibbonTabItems);
            Assert.True(page.Format.IsContextual);
            Assert.Equal(Visibility.Visible, page.Format.Visibility);
            // Selecting Format first means that collapsing Tools has to take the selection away
            // from a tab that is being hidden.
            Plugin.Click(page.Format);
            page.Tools.Visibility = Visibility.Collapsed;
            Plugin.Pump();
            Assert.Equal(Visibility.Collapsed, page.Format.Visibility);
            Assert.Same(page.Home, page.Ribbon.SelectedItem);
            page.Tools.Visibility = Visibility.Visible;
            Plugin.Pump();
            Assert.Equal(Visibility.Visible, page.Format.Visibility);
        }

        /// <summary>
        /// At 160 the Styles group collapses first, while Clipboard drops only to Medium and stacks
        /// its buttons vertically. At 60 Clipboard collapses too, and Paste is reachable only
        /// through the group's drop-down. At 800 everything returns to Default and horizontal.
        /// </summary>
        [Fact]
        public void ANarrowRibbonShrinksTheGroupsThroughTheirModesAndACollapsedGroupOpensAsADropDown()
        {
            var page = new Page();
            Assert.Equal(RibbonGroupMode.Default, page.Clipboard.RibbonGroupMode);

            page.Ribbon.Width = 160;
            Plugin.Pump();
            Assert.Equal(RibbonGroupMode.Collapsed, page.Styles.RibbonGroupMode);
            Assert.Equal(RibbonGroupMode.Medium, page.Clipboard.RibbonGroupMode);
            Assert.Equal(Orientation.Vertical, page.Buttons.CurrentOrientation);
            // A collapsed group takes exactly its CollapsedStateWidth.
            Assert.Equal(page.Styles.CollapsedStateWidth, page.Styles.ActualWidth);

            page.Ribbon.Width = 60;
            Plugin.Pump();
            Assert.Equal(RibbonGroupMode.Collapsed, page.Clipboard.RibbonGroupMode);
            Assert.Null(page.Shown("Paste"));
            // DropDownButton is the named part that a collapsed group opens. Once it is open,
            // Shown finds Paste in the popup even though it is not visible in the page.
            var dropDown = Ui.Named<DropDownButton>(page.Clipboard, "DropDownButton");
            Plugin.Click(dropDown);
            Assert.True(dropDown.IsDropDownOpen);
            Assert.NotNull(page.Shown("Paste"));

            page.Ribbon.Width = 800;
            Plugin.Pump();
            Assert.Equal(RibbonGroupMode.Default, page.Clipboard.RibbonGroupMode);
            Assert.Equal(Orientation.Horizontal, page.Buttons.CurrentOrientation);
        }

        /// <summary>
        /// The Click handler runs on both clicks, while the command runs only while its CanExecute
        /// delegate returns true. ran is reset to null so that the final Null shows the second
        /// click did not execute the command.
        /// </summary>
        [Fact]
        public void AGroupsButtonRaisesClickAndRunsItsRibbonCommandWhileTheCommandAllows()
        {
            var page = new Page();
            int clicks = 0;
            object ran = null;
            bool allowed = true;
            page.Paste.Click += (s, e) => clicks++;
            page.Paste.Command = new RibbonCommand(p => ran = p, p => allowed);
            page.Paste.CommandParameter = "paste";

            Plugin.Click(page.Paste);
            Assert.Equal(1, clicks);
            Assert.Equal("paste", ran);

            ran = null;
            allowed = false;
            Plugin.Click(page.Paste);
            Assert.Equal(2, clicks);
            Assert.Null(ran);
        }

        /// <summary>
        /// Title and Quote sit in different RibbonGalleryGroups, so choosing Quote must uncheck an
        /// item in another group. Clicking the already selected Quote again leaves it checked
        /// rather than toggling it off.
        /// </summary>
        [Fact]
        public void ChoosingAGalleryItemSelectsItAndUnchecksTheOthersInEveryGroup()
        {
            var page = new Page();
            Plugin.Click(page.Title);
            Assert.True(page.Title.IsChecked == true);
            Assert.Same(page.Title, page.Gallery.SelectedItem);

            Plugin.Click(page.Quote);
            Assert.Same(page.Quote, page.Gallery.SelectedItem);
            Assert.True(page.Quote.IsChecked == true);
            Assert.False(page.Title.IsChecked == true);

            Plugin.Click(page.Quote);
            Assert.True(page.Quote.IsChecked == true);
        }

        /// <summary>
        /// The menu always has five entries: a header, Save, Undo, a separator at index 3, and the
        /// placement entry at index 4. An item entry's IsChecked reflects the item's visibility,
        /// and clicking it toggles that visibility. The placement entry moves the toolbar between
        /// the two holders and switches its own text between Below and Above.
        /// </summary>
        [Fact]
        public void TheQuickAccessMenuHidesAndShowsItemsAndMovesTheToolbarBelowAndAbove()
        {
            var page = new Page();
            QuickAccessToolbar toolbar = page.Ribbon.QuickAccessToolbar;
            Assert.Equal(new object[] { page.Save, page.Undo }, toolbar.Items.Cast<object>());
            Assert.NotNull(page.Shown("Save"));

            MenuItem[] menu = OpenMenu(toolbar);
            // Separator entries are mapped to null so the whole menu can be compared as one
            // sequence of texts.
            Assert.Equal(new[] { "Customize Quick Access Toolbar", "Save", "Undo", null, "Show QuickAccessToolBar Below the Ribbon" }, menu.Select(m => m.IsSeparator ? null : m.Text));
            Assert.True(menu[2].IsChecked);
            Plugin.Click(Ui.Find<TextBlock>(menu[2], t => t.Text == "Undo"));
            Assert.Equal(Visibility.Collapsed, page.Undo.Visibility);
            menu = OpenMenu(toolbar);
            Assert.False(menu[2].IsChecked);
            Plugin.Click(Ui.Find<TextBlock>(menu[2], t => t.Text == "Undo"));
            Assert.Equal(Visibility.Visible, page.Undo.Visibility);

            menu = OpenMenu(toolbar);
            // The placement entry's text changes with each use, so its TextBlock is found by being
            // laid out rather than by its text.
            Plugin.Click(Ui.Find<TextBlock>(menu[4], t => t.ActualWidth > 0));
            Assert.True(page.Ribbon.ShowQuickAccessToolBarBelowRibbon);
            Assert.Same(Ui.Named<StackPanel>(page.Ribbon, "QuickAccessToolbarBelowHolder"), VisualTreeHelper.GetParent(toolbar));
            // the placement entry leaves the menu open
            toolbar.DropDownButton.Close();
            menu = OpenMenu(toolbar);
            Assert.Equal("Show QuickAccessToolBar Above the Ribbon", menu[4].Text);
            Plugin.Click(Ui.Find<TextBlock>(menu[4], t => t.ActualWidth > 0));
            Assert.False(page.Ribbon.ShowQuickAccessToolBarBelowRibbon);
            Assert.Same(Ui.Named<Grid>(page.Ribbon, "QuickAccessToolbarHolder"), VisualTreeHelper.GetParent(toolbar));
        }

        /// <summary>
        /// Each call reopens the menu and returns fresh MenuItem objects, so the callers never
        /// reuse an array across reopenings. The 250 ms sleep leaves 50 ms beyond the 200 ms
        /// window. The cast requires the drop-down's Content to be a ContextMenu whose items are
        /// all MenuItems, separators included.
        /// </summary>
        static MenuItem[] OpenMenu(QuickAccessToolbar toolbar)
        {
            // The drop-down button takes a release within 200 ms of its closing for the closing click.
            System.Threading.Thread.Sleep(250);
            Plugin.Click(toolbar.DropDownButton);
            Assert.True(toolbar.DropDownButton.IsDropDownOpen);
            return ((ContextMenu)toolbar.DropDownButton.Content).Items.Cast<MenuItem>().ToArray();
        }

        /// <summary>
        /// Only elements given key tip text get a KeyTip, which is why F10 shows exactly "1", "N"
        /// and "V". The texts are sorted before the comparison so the order of Children does not
        /// matter. A tip's key either runs the command set for it, with its CommandParameter, or
        /// selects its tab, as N does for Insert.
        /// </summary>
        [Fact]
        public void TheKeyTipKeyShowsTheTipsATipsKeyActivatesItsControlAndEscapeHidesThem()
        {
            var page = new Page();
            KeyTipService.SetText(page.Insert, "N");
            KeyTipService.SetKey(page.Insert, Key.N);
            KeyTipService.SetText(page.Save, "1");
            KeyTipService.SetKey(page.Save, Key.D1);
            object saved = null;
            KeyTipService.SetCommand(page.Save, new RibbonCommand(p => saved = p, p => true));
            KeyTipService.SetCommandParameter(page.Save, "doc");
            KeyTipService.SetText(page.Paste, "V");
            KeyTipService.SetKey(page.Paste, Key.V);
            KeyTipService.SetCommand(page.Paste, new RibbonCommand(p => saved = "pasted", p => true));
            KeyTipService service = page.Ribbon.KeyTipService;

            // F10 is pressed again before each tip key because using a tip hides all tips, as the
            // assertion after N shows.
            Plugin.KeyUp(Key.F10);
            Assert.True(service.AreKeyTipsVisible);
            Assert.Equal(new[] { "1", "N", "V" }, service.Children.Cast<KeyTip>().Select(t => t.Text).OrderBy(t => t));
            Plugin.KeyUp(Key.V);
            Assert.Equal("pasted", saved);

            Plugin.KeyUp(Key.F10);
            Plugin.KeyUp(Key.N);
            Assert.Same(page.Insert, page.Ribbon.SelectedItem);
            Assert.False(service.AreKeyTipsVisible);

            Plugin.KeyUp(Key.F10);
            Plugin.KeyUp(Key.D1);
            Assert.Equal("doc", saved);

            Plugin.KeyUp(Key.F10);
            Plugin.KeyUp(Key.Escape);
            Assert.False(service.AreKeyTipsVisible);
            Assert.Empty(service.Children);

            // After Detach, F10 no longer shows tips, and after Attach it does again. The ribbon
            // is remeasured and pumped after each call so the change has settled before F10 is
            // sent.
            service.Detach(page.Ribbon);
            page.Ribbon.InvalidateMeasure();
            Plugin.Pump();
            Plugin.KeyUp(Key.F10);
            Assert.False(service.AreKeyTipsVisible);
            service.Attach(page.Ribbon);
            page.Ribbon.InvalidateMeasure();
            Plugin.Pump();
            Plugin.KeyUp(Key.F10);
            Assert.True(service.AreKeyTipsVisible);
        }

        /// <summary>
        /// F1 asks for help only while the screen tip is open: the first F1 leaves topic null.
        /// After hovering over Paste, F1 raises HelpRequested with the tip's HelpTopic. The point
        /// (790, 5) lies near the right edge of the 800-wide ribbon, away from Paste, so moving
        /// there closes the tip.
        /// </summary>
        [Fact]
        public void HoveringShowsTheScreenTipAndF1AsksForItsHelpTopic()
        {
            var page = new Page();
            var tip = new ScreenTip { Title = "Paste (Ctrl+V)", Text = "Add content from the clipboard.", HelpTopic = "paste" };
            ToolTipService.SetToolTip(page.Paste, tip);
            object topic = null;
            tip.HelpRequested += (s, e) => topic = e.HelpTopic;

            Plugin.KeyDown(Key.F1);
            Assert.Null(topic);
            Plugin.MouseMove(Plugin.CenterOf(page.Paste));
            Assert.True(tip.IsOpen);
            Assert.NotNull(page.Shown("Add content from the clipboard."));
            Plugin.KeyDown(Key.F1);
            Assert.Equal("paste", topic);

            Plugin.MouseMove(new Point(790, 5));
            Assert.False(tip.IsOpen);
        }

        /// <summary>
        /// Clicking a backstage item selects it and shows its Content, and choosing Recent replaces
        /// the Info content. Escape is sent after the menu takes focus, and it closes the menu,
        /// hides the content and leaves the ribbon's groups visible again.
        /// </summary>
        [Fact]
        public void TheApplicationButtonOpensTheBackstageMenuWhoseItemsShowTheirContentUntilItCloses()
        {
            var page = new Page();
            var menu = new BackstageApplicationMenu();
            menu.Items.Add(new BackstageApplicationMenuItem { Text = "Info", Content = "Document properties", ShowArrow = true });
            var recent = new BackstageApplicationMenuItem { Text = "Recent", Content = "Recent documents" };
            menu.Items.Add(recent);
            page.Ribbon.ApplicationButtonContent = menu;

            Plugin.Click(Ui.Named<Button>(page.Ribbon, "ApplicationButton"));
            Assert.True(page.Ribbon.IsApplicationMenuOpen);
            Plugin.Click(page.Shown("Info"));
            Assert.NotNull(page.Shown("Document properties"));

            Plugin.Click(page.Shown("Recent"));
            Assert.Same(recent, menu.SelectedItem);
            Assert.NotNull(page.Shown("Recent documents"));
            Assert.Null(page.Shown("Document properties"));

            menu.Focus();
            Plugin.KeyDown(Key.Escape);
            Assert.False(page.Ribbon.IsApplicationMenuOpen);
            Assert.Null(page.Shown("Recent documents"));
            Assert.NotNull(page.Shown("Clipboard"));
        }

        /// <summary>
        /// Home is already selected, yet on a minimized ribbon a click on it raises PopupOpening
        /// with Home as the TabItem and shows the groups in a popup. A second click hides them
        /// again. Setting IsMinimized back to false shows the groups without any click.
        /// </summary>
        [Fact]
        public void TheTitleBarShowsTheTextAndAMinimizedRibbonShowsGroupsOnlyAfterATabClick()
        {
            var page = new Page();
            Assert.NotNull(Ui.Find<TextBlock>(page.Ribbon.GetTitlebar(), t => t.Text == "Document1"));

            int opening = 0;
            page.Home.PopupOpening += (s, e) => { Assert.Same(page.Home, e.TabItem); opening++; };
            page.Ribbon.IsMinimized = true;
            Plugin.Pump();
            Assert.Null(page.Shown("Clipboard"));

            Plugin.Click(page.Home);
            Assert.Equal(1, opening);
            Assert.NotNull(page.Shown("Clipboard"));
            Plugin.Click(page.Home);
            Assert.Null(page.Shown("Clipboard"));

            page.Ribbon.IsMinimized = false;
            Plugin.Pump();
            Assert.NotNull(page.Shown("Clipboard"));
        }

        /// <summary>
        /// Layout is inserted at index 0, before all the other tabs, yet its VisualIndex and its x
        /// offset still come after Review, which is added last. Tools.RibbonTabItems follows the
        /// Items order, so it lists Layout, then Format. The group header starts at Layout's x and
        /// spans exactly both tab widths.
        /// </summary>
        [Fact]
        public void ContextualTabsStandAfterTheOthersAndTheTitleBarPutsTheirGroupOverThem()
        {
            var page = new Page();
            var review = new RibbonTabItem("Review");
            page.Ribbon.Items.Insert(0, new RibbonTabItem("Layout") { ContextualTabGroupName = "PictureTools" });
            page.Ribbon.Items.Add(review);
            Plugin.Pump();
            var layout = (RibbonTabItem)page.Ribbon.Items[0];
            Assert.Equal(new[] { layout, page.Format }, page.Tools.RibbonTabItems);
            Assert.True(layout.VisualIndex > review.VisualIndex && page.Format.VisualIndex > review.VisualIndex);
            Assert.True(Ui.Offset(layout, page.Ribbon).X > Ui.Offset(review, page.Ribbon).X);
            Assert.Equal(Ui.Offset(layout, page.Ribbon).X, Ui.Offset(page.Tools, page.Ribbon).X);
            Assert.Equal(layout.ActualWidth + page.Format.ActualWidth, page.Tools.ActualWidth);
        }

        /// <summary>
        /// Hiding PictureTools shifts Design to the left, and the Chart Tools header has to follow
        /// it. Showing the group again must put each header back over its own first tab.
        /// </summary>
        [Fact]
        public void AfterAContextualGroupIsHiddenOrShownEachHeaderStandsOverItsTabs()
        {
            var page = new Page();
            var chart = new RibbonContextualTabGroup { Name = "ChartTools", Content = "Chart Tools" };
            var design = new RibbonTabItem("Design") { ContextualTabGroupName = "ChartTools" };
            page.Ribbon.ContextualTabGroups.Add(chart);
            page.Ribbon.Items.Add(design);
            Plugin.Pump();
            page.Tools.Visibility = Visibility.Collapsed;
            Plugin.Pump();
            Assert.Equal(Ui.Offset(design, page.Ribbon).X, Ui.Offset(chart, page.Ribbon).X);
            page.Tools.Visibility = Visibility.Visible;
            Plugin.Pump();
            Assert.Equal(Ui.Offset(page.Format, page.Ribbon).X, Ui.Offset(page.Tools, page.Ribbon).X);
            Assert.Equal(Ui.Offset(design, page.Ribbon).X, Ui.Offset(chart, page.Ribbon).X);
        }

        /// <summary>
        /// With IsFixedMode set, Styles stays Default at width 100 while Clipboard collapses.
        /// Assigning Collapsed to RibbonGroupMode directly still leaves the gallery's Normal item
        /// shown. As a separator, the group collapses its Header button and shows its separator
        /// border.
        /// </summary>
        [Fact]
        public void AFixedOrPresetGroupKeepsItsModeAndASeparatorGroupShowsOnlyItsSeparator()
        {
            var page = new Page();
            page.Styles.IsFixedMode = true;
            page.Ribbon.Width = 100;
            Plugin.Pump();
            Assert.Equal(RibbonGroupMode.Default, page.Styles.RibbonGroupMode);
            Assert.Equal(RibbonGroupMode.Collapsed, page.Clipboard.RibbonGroupMode);

            page.Styles.RibbonGroupMode = RibbonGroupMode.Collapsed;
            Assert.NotNull(page.Shown("Normal"));
            page.Styles.IsSeparator = true;
            Assert.Equal(Visibility.Collapsed, Ui.Named<Button>(page.Styles, "Header").Visibility);
            Assert.Equal(Visibility.Visible, Ui.Named<Border>(page.Styles, "RibbonGroupSeparatorBorder1").Visibility);
        }

        /// <summary>
        /// At width 200 Styles collapses, but the separator group stays Default and its drop-down
        /// part stays collapsed.
        /// </summary>
        [Fact]
        public void ASeparatorGroupKeepsItsFormOnANarrowRibbon()
        {
            var page = new Page();
            var separator = new RibbonGroup { IsSeparator = true };
            page.Home.Items.Add(separator);
            page.Ribbon.Width = 200;
            Plugin.Pump();
            Assert.Equal(RibbonGroupMode.Collapsed, page.Styles.RibbonGroupMode);
            Assert.Equal(RibbonGroupMode.Default, separator.RibbonGroupMode);
            Assert.Equal(Visibility.Collapsed, Ui.Named<DropDownButton>(separator, "DropDownButton").Visibility);
        }

        /// <summary>
        /// Alt shows no tips while the ribbon is minimized. For RibbonCommand, the three CanExecute
        /// calls return false, true, true while the handler counts only one change. So only the
        /// switch from false to true raised CanExecuteChanged, and repeating an unchanged result
        /// raises nothing.
        /// </summary>
        [Fact]
        public void AltShowsKeyTipsOnlyOnAnOpenRibbonAndACommandReportsOnlyChangesOfCanExecute()
        {
            var page = new Page();
            KeyTipService.SetText(page.Insert, "N");
            page.Ribbon.IsMinimized = true;
            Plugin.KeyUp(Key.Alt);
            Assert.False(page.Ribbon.KeyTipService.AreKeyTipsVisible);
            page.Ribbon.IsMinimized = false;
            Plugin.KeyUp(Key.Alt);
            Assert.True(page.Ribbon.KeyTipService.AreKeyTipsVisible);

            bool can = false;
            int changes = 0;
            var command = new RibbonCommand(p => { }, p => can);
            command.CanExecuteChanged += (s, e) => changes++;
            Assert.False(command.CanExecute(null));
            can = true;
            Assert.True(command.CanExecute(null));
            Assert.True(command.CanExecute(null));
            Assert.Equal(1, changes);
        }

        /// <summary>
        /// Each name maps to its English menu text, and a value outside the enumeration, 99 here,
        /// yields null.
        /// </summary>
        [Fact]
        public void TheLocalizationGivesEachMenuTextByName()
        {
            var texts = new RibbonBarLocalization();
            Assert.Equal("Minimize the Ribbon", texts.GetString(RibbonLocalizationNames.MinimizeRibbonMenuItem));
            Assert.Equal("Show QuickAccessToolBar Above the Ribbon", texts.GetString(RibbonLocalizationNames.ShowQuickAccessToolBarAboveRibbonMenuItem));
            Assert.Equal("Show QuickAccessToolBar Below the Ribbon", texts.GetString(RibbonLocalizationNames.ShowQuickAccessToolBarBelowRibbonMenuItem));
            Assert.Equal("Customize Quick Access Toolbar", texts.GetString(RibbonLocalizationNames.CustomizeQuickAccessToolBar));
            Assert.Null(texts.GetString((RibbonLocalizationNames)99));
        }

        /// <summary>
        /// The output is split on "\n&gt; " into nine trees: trees[0] is the starting state and
        /// trees[i] follows the i-th command. For example, trees[3] follows "key H", and trees[5]
        /// follows "key Q", after which the toolbar has moved below the ribbon.
        /// </summary>
        [Fact]
        public void TheExampleRunsThroughTheLauncher()
        {
            int exitCode;
            string output = LauncherProcess.Run("examples/RibbonBar.xaml", out exitCode,
                "click InsertTab", "key F10", "key H", "key F10", "key Q", "click Bold", "click ApplicationButton", "click RecentItem");
            Assert.Equal(0, exitCode);
            string[] trees = output.Split(new[] { "\n> " }, StringSplitOptions.None);
            Assert.Contains("RibbonGroup 'ClipboardGroup'", trees[0]);
            Assert.Contains("TextBlock \"Document1 - Editor\"", trees[0]);
            Assert.Contains("RibbonGroup 'TablesGroup'", trees[1]);
            Assert.DoesNotContain("RibbonGroup 'ClipboardGroup'", trees[1]);
            Assert.Contains("KeyTip \"H\"", trees[2]);
            Assert.Contains("RibbonGroup 'ClipboardGroup'", trees[3]);
            Assert.DoesNotContain("KeyTip \"H\"", trees[3]);
            Assert.Contains("KeyTip \"Q\"", trees[4]);
            // The expected text includes the line break and the indent, so QuickAccessToolbar must
            // be printed on the line right after its holder.
            Assert.Contains("'QuickAccessToolbarBelowHolder'\n            QuickAccessToolbar", trees[5]);
            Assert.Contains("'Bold' \"B\" IsChecked=True", trees[6]);
            Assert.Contains("Popup 'BackstagePopup' IsOpen=True", trees[7]);
            Assert.Contains("TextBlock \"Recent documents\"", trees[8]);
        }
    }

    /// <summary>
    /// The attribute table is loaded by the design assembly's name, once for each instance of this
    /// class.
    /// </summary>
    public class RibbonBarDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.RibbonBar.VisualStudio.Design");

        [Fact]
        public void TheTableAndInitializerFillANewRibbonWithItsBackstageMenuAndHideItsParts()
        {
            // Single requires exactly one FeatureAttribute on RibbonBar, and its provider type
            // must be named RibbonBarInitializer.
            Assert.Equal("RibbonBarInitializer", table.GetCustomAttributes(typeof(RibbonBar)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            foreach (Type hidden in new[] { typeof(RibbonTabItem), typeof(RibbonGroup), typeof(ScreenTip), typeof(KeyTip), typeof(RibbonGallery), typeof(QuickAccessToolbar), typeof(BackstageApplicationMenu), typeof(KeyTipService) })
            {
                Assert.False(table.GetCustomAttributes(hidden).OfType<ToolboxBrowsableAttribute>().First().Browsable);
            }

            // Drop yields a ribbon the way the designer creates one, so these values come from the
            // initializer: a five-item backstage menu, two tabs, three quick access items and the
            // first tab selected.
            var ribbon = DesignHost.Drop<RibbonBar>(table);
            Assert.Equal(VerticalAlignment.Top, ribbon.VerticalAlignment);
            Assert.Equal("RalleLio RibbonBar", ribbon.Text);
            Assert.Equal("File", ribbon.ApplicationButtonHeader);
            var menu = (BackstageApplicationMenu)ribbon.ApplicationButtonContent;
            Assert.Equal(new[] { "Item 1", "Item 2", "Item 3", "Item 4", "Item 5" }, menu.Items.Cast<BackstageApplicationMenuItem>().Select(i => i.Text));
            Assert.Equal(new[] { "Tab 1", "Tab 2" }, ribbon.Items.Cast<RibbonTabItem>().Select(t => t.Header));
            Assert.Equal(3, ribbon.QuickAccessItems.Count);
            Assert.Equal(0, ribbon.SelectedIndex);
        }
    }
}
