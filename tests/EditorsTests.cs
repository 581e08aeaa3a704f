/*
 * Tests for controls from RalleLio.Silverlight.Controls, driven through a host that shows elements
 * on a page and feeds them user input. PageHost.Show places a control, optionally at a given page
 * position. Plugin sends clicks, mouse presses, keys and text, pumps pending work, advances time
 * and lists the open roots. The static Ui helper searches the visual tree for template parts,
 * types letters key by key and measures offsets. Each test class builds its controls in field
 * initializers or the constructor, which xUnit runs again for every test. Each test then drives
 * input and asserts on properties, raised events and layout positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;
using Button = RalleLio.Silverlight.Controls.Button;
using CheckBox = RalleLio.Silverlight.Controls.CheckBox;
using ProgressBar = RalleLio.Silverlight.Controls.ProgressBar;
using RadioButton = RalleLio.Silverlight.Controls.RadioButton;
using RepeatButton = RalleLio.Silverlight.Controls.RepeatButton;
using ToggleButton = RalleLio.Silverlight.Controls.ToggleButton;

namespace RalleLio.Tests
{
    /// <summary>Finds template parts and types keys as a user does.</summary>
    static class Ui
    {
        /// <summary>
        /// Depth-first, pre-order search. Each child is tested before its own subtree, and that
        /// subtree is searched before the next sibling, so the first match in that order wins. The
        /// root itself is never tested. A null match accepts any T. Returns null when nothing
        /// matches or the root has no children.
        /// </summary>
        public static T Find<T>(DependencyObject root, Func<T, bool> match = null) where T : class
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                T found = child as T;
                if (found != null && (match == null || match(found))) { return found; }
                found = Find(child, match);
                if (found != null) { return found; }
            }
            return null;
        }

        /// <summary>
        /// Matches on FrameworkElement.Name through Find, so if several parts share a name the
        /// first in pre-order wins and the root is skipped.
        /// </summary>
        public static T Named<T>(DependencyObject root, string name) where T : FrameworkElement
        {
            return Find<T>(root, e => e.Name == name);
        }

        /// <summary>Each letter: key down, its text, key up.</summary>
        public static void Type(string text)
        {
            foreach (char c in text)
            {
                // Maps a letter to its key by offset from Key.A, so 'p' and 'P' both give Key.A +
                // 15. Only letters map to letter keys, and the callers here pass letters only.
                Key key = Key.A + (char.ToUpperInvariant(c) - 'A');
                Plugin.KeyDown(key);
                // The text arrives between key down and key up, so the control sees the key press
                // together with the character it produced, as real typing would.
                Plugin.TypeText(c.ToString());
                Plugin.KeyUp(key);
            }
        }

        /// <summary>
        /// Returns the element's top-left corner in the coordinate space of `to`. Passing null, as
        /// several tests do, gives coordinates relative to the Silverlight root.
        /// </summary>
        public static Point Offset(UIElement element, UIElement to)
        {
            return element.TransformToVisual(to).Transform(new Point());
        }
    }

    public class AutoCompleteEditorTests
    {
        /// <summary>
        /// ShowOnlyFilteredItems is on, so filtering shows up as container visibility, which
        /// Suggestions reads.
        /// </summary>
        readonly AutoCompleteEditor editor = new AutoCompleteEditor { Width = 150, Height = 22, ShowOnlyFilteredItems = true };

        public AutoCompleteEditorTests()
        {
            // With the search text "A", ignoring case, the four items give: StartsWith → Apple,
            // Apricot; Contains → all four; EndsWith → Banana; Equals → none.
            foreach (string fruit in new[] { "Apple", "Apricot", "Banana", "Mango" }) { editor.Items.Add(fruit); }
            PageHost.Show(editor, 10, 10);
        }

        string[] Suggestions()
        {
            // Pumping first lets filtering and container generation finish before visibility is
            // read.
            Plugin.Pump();
            // Keeps each item whose container at the same index is visible. This assumes a
            // container exists for every index; a missing one would throw on the cast.
            return editor.Items.Cast<string>().Where((item, i) => ((UIElement)editor.ListBox.ItemContainerGenerator.ContainerFromIndex(i)).Visibility == Visibility.Visible).ToArray();
        }

        [Fact]
        public void TypingOpensTheMatchingSuggestionsAndEnterTakesTheChosenOne()
        {
            editor.FilterMode = EditFilterMode.StartsWith;
            var textBox = Ui.Find<System.Windows.Controls.TextBox>(editor);
            Plugin.Click(textBox);
            Ui.Type("ap");

            Assert.True(editor.IsDropDownOpen);
            Assert.Equal(new[] { "Apple", "Apricot" }, Suggestions());
            Plugin.KeyDown(Key.Down);
            // After "ap" the list is Apple, Apricot, and the test expects one Down then Enter to
            // take Apricot into both SelectedItem and the text.
            Plugin.KeyDown(Key.Enter);

            Assert.False(editor.IsDropDownOpen);
            Assert.Equal("Apricot", editor.SelectedItem);
            Assert.Equal("Apricot", textBox.Text);

            // The editor spans x 10–160 and y 10–32, so (155, 21) is within its last five pixels
            // on the right, at its vertical middle (10 + 22 / 2). A press there is expected to
            // reopen the drop-down.
            Plugin.MouseDown(new Point(155, 21));
            Plugin.MouseUp(new Point(155, 21));
            Assert.True(editor.IsDropDownOpen);
            Plugin.KeyDown(Key.Escape);
            // The test expects that Escape followed by Enter still leaves the drop-down open.
            Plugin.KeyDown(Key.Enter);
            Assert.True(editor.IsDropDownOpen);
        }

        [Fact]
        public void EachFilterModeMatchesInItsOwnWayIgnoringCase()
        {
            var expected = new Dictionary<EditFilterMode, string[]>
            {
                { EditFilterMode.StartsWith, new[] { "Apple", "Apricot" } },
                { EditFilterMode.Contains, new[] { "Apple", "Apricot", "Banana", "Mango" } },
                { EditFilterMode.EndsWith, new[] { "Banana" } },
                { EditFilterMode.Equals, new string[0] },
            };
            foreach (var mode in expected)
            {
                editor.FilterMode = mode.Key;
                editor.SearchText = "A";
                Assert.Equal(mode.Value, Suggestions());
                // The drop-down is expected to open only when the filter leaves at least one
                // match.
                Assert.Equal(mode.Value.Length > 0, editor.IsDropDownOpen);
                // Clearing the search text before switching modes keeps one mode's filter from
                // carrying into the next.
                editor.SearchText = "";
            }
            editor.FilterMode = EditFilterMode.EndsWith;
            // Upper-case "GO" still matches "Mango", and a single remaining match is expected to
            // become the selected item.
            editor.SearchText = "GO";
            Assert.Equal(new[] { "Mango" }, Suggestions());
            Assert.Equal("Mango", editor.SelectedItem);
            editor.FilterMode = EditFilterMode.Equals;
            editor.SearchText = "banana";
            Assert.Equal(new[] { "Banana" }, Suggestions());
            // Closes the drop-down once the Equals check (again ignoring case) is done.
            editor.IsDropDownOpen = false;
        }
    }

    public class ButtonTests
    {
        [Fact]
        public void CheckBoxTogglesBetweenTwoOrThreeStates()
        {
            var box = PageHost.Show(new CheckBox { Content = "Remember", Width = 100, Height = 20 });
            Plugin.Click(box);
            Assert.True(box.IsChecked);
            Plugin.Click(box);
            Assert.False(box.IsChecked);

            // With IsThreeState set, clicks cycle false → true → null → false, so two clicks from
            // false land on null and a third returns to false.
            box.IsThreeState = true;
            Plugin.Click(box);
            Plugin.Click(box);
            Assert.Null(box.IsChecked);
            Plugin.Click(box);
            Assert.False(box.IsChecked);
        }

        [Fact]
        public void RadioButtonsOfAGroupAndRadioGroupedCheckBoxesKeepOneChecked()
        {
            var panel = new StackPanel { Width = 100 };
            var radios = Enumerable.Range(0, 3).Select(i => new RadioButton { GroupName = "g", Content = "R" + i, Height = 20 }).ToList();
            // The check boxes get no group name; with IsRadioGroupEnabled the test expects the two
            // of them to act as one group, apart from the radio buttons.
            var boxes = Enumerable.Range(0, 2).Select(i => new CheckBox { IsRadioGroupEnabled = true, Height = 20 }).ToList();
            radios.ForEach(panel.Children.Add);
            boxes.ForEach(panel.Children.Add);
            PageHost.Show(panel);

            Plugin.Click(radios[0]);
            Plugin.Click(radios[2]);
            // Clicking an already checked radio button again must leave it checked, not toggle it
            // off.
            Plugin.Click(radios[2]);
            Assert.Equal(new bool?[] { false, false, true }, radios.Select(r => r.IsChecked));

            Plugin.Click(boxes[0]);
            Plugin.Click(boxes[1]);
            // Checking the second box unchecks the first, and clicking it again keeps it checked,
            // as a radio button would.
            Plugin.Click(boxes[1]);
            Assert.Equal(new bool?[] { false, true }, boxes.Select(b => b.IsChecked));
        }

        [Fact]
        public void ToggleButtonTogglesOnClickAndReportsItsStates()
        {
            var button = PageHost.Show(new ToggleButton { Content = "Bold", Width = 60, Height = 22 });
            var events = new List<string>();
            button.Checked += (s, e) => events.Add("Checked");
            button.Unchecked += (s, e) => events.Add("Unchecked");
            button.Indeterminate += (s, e) => events.Add("Indeterminate");
            // The handler reads IsChecked at Click time, so each entry shows the state after the
            // toggle.
            button.Click += (s, e) => events.Add("Click " + button.IsChecked);

            Plugin.Click(button);
            Plugin.Click(button);
            button.IsThreeState = true;
            Plugin.Click(button);
            Plugin.Click(button);
            // The state event fires before Click in every case. The third-state Click reads as
            // "Click " because a null bool? turns into an empty string.
            Assert.Equal(new[] { "Checked", "Click True", "Unchecked", "Click False", "Checked", "Click True", "Indeterminate", "Click " }, events);

            // With CanExecuteOnToggle off, the click must not toggle, so the indeterminate state
            // stays.
            button.CanExecuteOnToggle = false;
            Plugin.Click(button);
            Assert.Null(button.IsChecked);
        }

        [Fact]
        public void RepeatButtonClicksOnPressThenAfterItsDelayAndEveryIntervalUntilReleased()
        {
            var button = PageHost.Show(new RepeatButton { Width = 40, Height = 20 });
            int clicks = 0;
            button.Click += (s, e) => clicks++;

            Plugin.MouseDown(Plugin.CenterOf(button));
            // Pressing clicks once at once; nothing more happens until the delay runs out.
            Assert.Equal(1, clicks);
            Plugin.Advance(TimeSpan.FromMilliseconds(249));
            Assert.Equal(1, clicks);
            Plugin.Advance(TimeSpan.FromMilliseconds(61));
            // At 249 ms there is still one click, and by 310 ms there are four. So the first
            // repeat comes after the delay, and two more follow at the interval within that span.
            Assert.Equal(4, clicks);
            Plugin.MouseUp(Plugin.CenterOf(button));
            Plugin.Advance(TimeSpan.FromMilliseconds(300));
            // Once the button is released, further time adds no clicks.
            Assert.Equal(4, clicks);
        }
    }

    public class CheckedListBoxTests
    {
        readonly CheckedListBox list = new CheckedListBox { Width = 150, Height = 120 };

        public CheckedListBoxTests()
        {
            foreach (string item in new[] { "One", "Two", "Three" }) { list.Items.Add(item); }
            PageHost.Show(list);
        }

        /// <summary>
        /// The item container for an index, cast to the list's own item type so the test can reach
        /// its check box and state.
        /// </summary>
        CheckedListBoxItem Item(int index) { return (CheckedListBoxItem)list.ItemContainerGenerator.ContainerFromIndex(index); }

        [Fact]
        public void ClicksCheckAndUncheckItemsAndTheCheckedOnesAreReported()
        {
            var changed = new List<object>();
            // Records the item content on every check change, whether it came from a click or from
            // a call such as CheckItem.
            list.CheckedChanged += (s, e) => changed.Add(e.Item.Content);

            Plugin.Click(Item(1));
            list.CheckItem(2);
            // Checked items come back in index order, not in the order they were checked.
            Assert.Equal(new object[] { "Two", "Three" }, list.GetCheckedItems().Select(i => i.Content));
            Assert.True(Item(1).CheckBox.IsChecked);

            Plugin.Click(Item(1));
            Assert.Equal(new object[] { "Three" }, list.GetCheckedItems().Select(i => i.Content));
            // Click on Two, CheckItem(2) and the second click on Two give three events, in that
            // order.
            Assert.Equal(new object[] { "Two", "Three", "Two" }, changed);

            list.CheckAllItems();
            Assert.Equal(3, list.GetCheckedItems().Count);
            list.UnCheckAllItems();
            Assert.Empty(list.GetCheckedItems());
        }

        [Fact]
        public void WithoutCheckOnClickAFirstClickOnlySelectsAndThreeStateItemsCycle()
        {
            list.CheckOnClick = false;
            Plugin.Click(Item(0));
            // With CheckOnClick off, the first click on an unselected item only selects it; the
            // second click, on the now selected item, checks it.
            Assert.Equal(0, list.SelectedIndex);
            Assert.False(Item(0).IsChecked);
            Plugin.Click(Item(0));
            Assert.True(Item(0).IsChecked);

            list.CheckOnClick = true;
            Item(2).IsThreeState = true;
            var states = new List<bool?>();
            for (int i = 0; i < 3; i++) { Plugin.Click(Item(2)); states.Add(Item(2).IsChecked); }
            // A three-state item starting unchecked cycles true, null, false over three clicks.
            Assert.Equal(new bool?[] { true, null, false }, states);

            list.UnCheckItem(0);
            // Index 7 is past the three items. The test expects no item to be checked by it and no
            // exception; with item 0 unchecked and item 2 back at false, nothing is checked.
            list.CheckItem(7);
            Assert.Empty(list.GetCheckedItems());
        }
    }

    public class ColorPickerTests
    {
        [Fact]
        public void ChoosingAPaletteColourSetsTheSelectedColourAndClosesThePopup()
        {
            var picker = PageHost.Show(new ColorPicker { Width = 40, Height = 24 }, 20, 20);
            int changes = 0;
            picker.SelectionChanged += (s, e) => changes++;

            // The drop-down opens through the template's toggle button named "Button".
            Plugin.Click(Ui.Named<ToggleButton>(picker, "Button"));
            Assert.True(picker.IsDropDownOpen);
            Color red = ColorUtility.FromHtml("#FFFF0000");
            // Searches the second palette for the swatch canvas whose solid brush has exactly that
            // colour; Color compares by value.
            var swatch = Ui.Find<Canvas>(picker.Palettes[1], c => c.Background is SolidColorBrush && ((SolidColorBrush)c.Background).Color == red);
            Plugin.Click(swatch);

            Assert.Equal(red, picker.SelectedColor);
            Assert.Equal(red, picker.Palettes[1].SelectedColor);
            // One swatch click is expected to raise SelectionChanged once, set the colour on both
            // the picker and the palette, and close the popup.
            Assert.Equal(1, changes);
            Assert.False(picker.IsDropDownOpen);
        }
    }

    public class PopupButtonTests
    {
        [Fact]
        public void DropDownButtonOpensItsPopupAndAClickOutsideClosesIt()
        {
            var content = new Border { Width = 80, Height = 60 };
            var button = PageHost.Show(new DropDownButton { Width = 120, Height = 24, ToggleButtonContent = "Open", Content = content }, 10, 10);
            int clicks = 0;
            button.ButtonClick += (s, e) => clicks++;

            Plugin.Click(button);
            Assert.True(button.IsDropDownOpen);
            Assert.Equal(1, clicks);
            // The button sits at (10, 10) and is 24 high, so its bottom-left corner is (10, 34).
            // The expected popup content lies one pixel right of and below that corner.
            Assert.Equal(new Point(11, 35), Ui.Offset(content, null));

            Plugin.MouseDown(new Point(600, 400));
            Plugin.MouseUp(new Point(600, 400));
            Assert.False(button.IsDropDownOpen);
            // After the outside click the content must be absent from every open root, not just
            // hidden.
            Assert.DoesNotContain(Plugin.Roots, r => Ui.Find<Border>(r, b => b == content) != null);

            // Taking the button out of its page and putting it back checks that the popup still
            // opens after the control leaves and re-enters the tree.
            var page = (Panel)button.Parent;
            page.Children.Remove(button);
            page.Children.Add(button);
            Plugin.Click(button);
            Assert.True(button.IsDropDownOpen);
        }

        [Fact]
        public void SplitButtonsPrimaryPartClicksAndItsSecondaryPartOpensAndClosesThePopup()
        {
            var button = PageHost.Show(new SplitButton { Width = 120, Height = 24, PrimaryContent = "Paste", Content = new Border { Width = 80, Height = 40 } });
            int primary = 0;
            button.PrimaryButtonClick += (s, e) => primary++;

            // The primary part raises PrimaryButtonClick but must not open the popup.
            Plugin.Click(Ui.Named<ToggleButton>(button, "PrimaryButton"));
            Assert.Equal(1, primary);
            Assert.False(button.IsDropDownOpen);

            var secondary = Ui.Named<ToggleButton>(button, "SecondaryButton");
            Plugin.Click(secondary);
            Assert.True(button.IsDropDownOpen);
            // A second click on the secondary part closes the popup again, and neither click on it
            // counts as a primary click.
            Plugin.Click(secondary);
            Assert.False(button.IsDropDownOpen);
            Assert.Equal(1, primary);
        }
    }

    public class GroupBoxTests
    {
        [Fact]
        public void GroupBoxCollapsesToItsHeaderAndExpandsToItsDefaultSize()
        {
            var box = PageHost.Show(new GroupBox { Width = 200, Height = 200, PrimaryHeaderContent = "Header", Content = new Border { Height = 50 } });
            int changes = 0;
            box.IsCollapsedChanged += (s, e) => changes++;

            Plugin.Click(Ui.Named<Button>(box, "CollapseButton"));
            // Collapsing is animated, so the test lets 100 ms pass before checking the final
            // state.
            Plugin.Advance(TimeSpan.FromMilliseconds(100));
            Assert.True(box.IsCollapsed);
            Assert.Equal(Visibility.Collapsed, Ui.Named<DockPanel>(box, "DockPanelSecondary").Visibility);
            // The collapsed height is only expected to lie between 10 and 30 (roughly a header),
            // and Height must match ActualHeight to six decimal places.
            Assert.InRange(box.Height, 10, 30);
            Assert.Equal(box.Height, box.ActualHeight, 6);

            box.IsExpandCollapseAnimationEnabled = false;
            // With the animation off, expanding needs only a pump to reach the full 200 again; the
            // two collapse changes give two events.
            box.IsCollapsed = false;
            Plugin.Pump();
            Assert.Equal(200, box.ActualHeight);
            Assert.Equal(2, changes);

            // A box created already collapsed must stay collapsed once shown.
            Assert.True(PageHost.Show(new GroupBox { IsCollapsed = true, PrimaryHeaderContent = "Header" }).IsCollapsed);
        }
    }

    public class ListPanelTests
    {
        [Fact]
        public void ListPanelStacksItsChildrenAndMovesThemIntoColumns()
        {
            var panel = new ListPanel { Width = 200, Height = 100, ColumnsWidth = 100, ColumnsCount = 2 };
            var children = Enumerable.Range(0, 5).Select(i => new Border { Height = 30 }).ToList();
            children.ForEach(panel.Children.Add);
            PageHost.Show(panel);
            // Vertical mode stacks from a one-pixel offset: 1, 31, 61, 91, 121 for children 30
            // high. The stack runs past the panel's height of 100, and each child is 199 wide.
            Assert.Equal(new[] { 1.0, 31, 61, 91, 121 }, children.Select(c => Ui.Offset(c, panel).Y));
            Assert.All(children, c => Assert.Equal(199, c.ActualWidth));

            panel.LayoutMode = LayoutModes.Columns;
            Plugin.Advance(TimeSpan.FromMilliseconds(100));
            // In column mode the first three children stay at x 1 (the third ends at 91). The
            // fourth would end at 121, past the height of 100, and the expected points move it and
            // the fifth to the top of the second column at x 1 + 100.
            Assert.Equal(new[] { new Point(1, 1), new Point(1, 31), new Point(1, 61), new Point(101, 1), new Point(101, 31) }, children.Select(c => Ui.Offset(c, panel)));
            // 100 ms is enough for the column animation to have finished.
            Assert.False(panel.IsAnimating);

            panel.EnableLayoutAnimations = false;
            panel.LayoutMode = LayoutModes.Vertical;
            // With layout animations off, switching back to vertical takes effect on a pump alone.
            Plugin.Pump();
            Assert.Equal(new[] { 1.0, 31, 61, 91, 121 }, children.Select(c => Ui.Offset(c, panel).Y));
        }
    }

    public class MaskEditorTests
    {
        readonly MaskEditor editor = new MaskEditor { Mask = "99/99", Width = 100 };

        public MaskEditorTests()
        {
            PageHost.Show(editor);
            // The editor is focused so the key presses below reach it.
            editor.Focus();
        }

        /// <summary>
        /// Sends key down only, with no text or key up, so the editor must act on KeyDown.
        /// </summary>
        static void Keys(params Key[] keys) { foreach (Key key in keys) { Plugin.KeyDown(key); } }

        [Fact]
        public void MaskEditorTakesWhatFitsItsMaskRefusesTheRestAndReportsTheValue()
        {
            // Each mask slot shows the prompt '_' and the literal '/' shows as is.
            Assert.Equal("__/__", editor.Text);
            // The letter A is refused by the digit slots, the caret skips the '/' literal, and the
            // number-pad 4 is taken like a top-row digit.
            Keys(Key.D1, Key.A, Key.D2, Key.D3, Key.NumPad4);
            Assert.Equal("12/34", editor.Text);
            Assert.Equal("12/34", editor.Value);
            // Value keeps the literal, while the unmasked string drops it.
            Assert.Equal("1234", editor.GetUnMaskedString());
        }

        [Fact]
        public void EditingSkipsLiteralsEmptiesSlotsAndFollowsTheSlotKinds()
        {
            Keys(Key.D1, Key.D2, Key.D3, Key.Back);
            Assert.Equal("12/__", editor.Text);
            // Backspace empties the last filled slot, and the caret ends at 3, just after the '/'.
            Assert.Equal(3, editor.SelectionStart);
            Keys(Key.Home, Key.Delete);
            // Delete at the start turns the first slot back into the prompt without shifting later
            // characters; the unmasked string then skips the empty slot.
            Assert.Equal("_2/__", editor.Text);
            Assert.Equal("2", editor.GetUnMaskedString());

            editor.Mask = "LL-#";
            editor.SelectionStart = 0;
            Keys(Key.D7, Key.X, Key.Y, Key.Subtract, Key.D5);
            // Under "LL-#" the digit 7 is refused by the letter slots, the letters go in as lower
            // case, and 5 fills the digit slot, giving "xy-5".
            Assert.Equal("xy-5", editor.Text);
            editor.PromptChar = '*';
            editor.Mask = "(999)";
            // A new prompt character shows up when the next mask is applied.
            Assert.Equal("(***)", editor.Text);
        }
    }

    public class NumericEditorTests
    {
        [Fact]
        public void NumericEditorsShowTheValueInTheirCultureWithTheirDecimalPlaces()
        {
            var number = new NumberEditor { Value = 1234.56m, CultureInfo = new CultureInfo("en-US") };
            Assert.Equal("1,234.56", number.Text);
            number.DecimalPlaces = 3;
            number.CultureInfo = new CultureInfo("de-DE");
            // de-DE swaps the separators, and three decimal places pad to "1.234,560".
            Assert.Equal("1.234,560", number.Text);
            number.DecimalPlaces = -1;
            // "1.235" is 1235 with the German group separator, so with -1 decimal places 1234.56
            // is shown rounded to a whole number.
            Assert.Equal("1.235", number.Text);

            var fixedPoint = new FixedPointEditor { Value = 1234.5m, CultureInfo = new CultureInfo("de-DE"), DecimalPlaces = 1 };
            // The fixed-point editor shows no group separator: "1234,5".
            Assert.Equal("1234,5", fixedPoint.Text);
            var currency = new CurrencyEditor { Value = 1234.5m, CultureInfo = new CultureInfo("de-DE") };
            // Compares with .NET's own "C2" formatting for de-DE, so the symbol and spacing need
            // not be hard-coded.
            Assert.Equal(1234.5m.ToString("C2", new CultureInfo("de-DE")), currency.Text);
            var percentage = new PercentageEditor { Value = 0.125m, DecimalPlaces = 1, CultureInfo = new CultureInfo("en-US") };
            // 0.125 shows as 12.5, with the value scaled by 100. StartsWith leaves the placement
            // of the percent sign open.
            Assert.StartsWith("12.5", percentage.Text);
        }

        [Fact]
        public void TypedTextIsTakenOnEnterWhenItIsANumber()
        {
            var editor = PageHost.Show(new PercentageEditor { Width = 100, CultureInfo = new CultureInfo("en-US") });
            editor.Focus();
            editor.SelectAll();
            Plugin.TypeText("40");
            Plugin.KeyDown(Key.Enter);
            // Typed "40" in a percentage editor is taken as 0.4 on Enter.
            Assert.Equal(0.4m, editor.Value);
            editor.SelectAll();
            Plugin.TypeText("abc");
            Plugin.KeyDown(Key.Enter);
            Assert.Equal(0.4m, editor.Value);
            // Text that is not a number leaves the value at 0.4, and the text is expected to be
            // restored to "40.00…".
            Assert.StartsWith("40.00", editor.Text);
        }

        [Fact]
        public void SpinTypeDecidesWhatUpAndDownDoToTheDigitAtTheCaret()
        {
            var editor = PageHost.Show(new NumberEditor { Width = 100, DecimalPlaces = 1, CultureInfo = new CultureInfo("en-US") });
            editor.Focus();
            var spins = new Dictionary<SpinType, decimal[]>
            {
                { SpinType.None, new[] { 19.5m, 19.5m } },
                { SpinType.Digit, new[] { 19.5m, 18.5m } },
                { SpinType.DigitWithWrap, new[] { 10.5m, 19.5m } },
                { SpinType.ValueBeforeDigit, new[] { 20.5m, 19.5m } },
            };
            foreach (var spin in spins)
            {
                editor.SpinType = spin.Key;
                editor.Value = 19.5m;
                // A caret at 1 in "19.5" sits before the 9, the digit these spin types work on.
                // For example, Digit leaves a 9 at 9 on Up, while DigitWithWrap turns it to 0
                // (10.5) and back on Down.
                editor.Select(1, 0);
                Plugin.KeyDown(Key.Up);
                Assert.Equal(spin.Value[0], editor.Value);
                Plugin.KeyDown(Key.Down);
                Assert.Equal(spin.Value[1], editor.Value);
                // Length − 3 keeps the caret left of the ones digit as counted from the end, so it
                // stays on the same place even when the text length changes.
                Assert.Equal(editor.Text.Length - 3, editor.SelectionStart);
            }

            editor.Value = 999.5m;
            editor.Select(0, 0);
            // With the caret at 0 in "999.5", the up button adds one in the hundreds place,
            // carrying into a new thousands digit: 999.5 + 100 = 1099.5. The spin type used is
            // whichever the loop set last.
            Plugin.Click(Ui.Named<RepeatButton>(editor, "UpButton"));
            Assert.Equal(1099.5m, editor.Value);
            editor.Select(editor.Text.Length, 0);
            Plugin.KeyDown(Key.Down);
            // A caret at the end acts on the tenths digit: 1099.5 − 0.1.
            Assert.Equal(1099.4m, editor.Value);
        }
    }

    public class RangeAndIndicatorTests
    {
        [Fact]
        public void ProgressBarFillsTheShareOfItsTrackThatItsValueIs()
        {
            var bar = PageHost.Show(new ProgressBar { Width = 200, Height = 20, Value = 25, Content = "25 %" });
            var indicator = Ui.Named<FrameworkElement>(bar, "ProgressBarIndicator");
            // A value of 25 fills 50 of 200 pixels, which matches a range of 0 to 100.
            Assert.Equal(50, indicator.ActualWidth);
            bar.Value = 150;
            Plugin.Pump();
            // 150 is held at the maximum of 100, and the indicator then fills the whole track.
            Assert.Equal(100, bar.Value);
            Assert.Equal(200, indicator.ActualWidth);
            Assert.NotNull(Ui.Find<TextBlock>(bar, t => t.Text == "25 %"));
        }

        [Fact]
        public void SliderStepsBySmallAndLargeChangesWithinItsRange()
        {
            var slider = PageHost.Show(new Slider { Orientation = Orientation.Horizontal, Width = 200, Height = 20, Maximum = 10, SmallChange = 1, LargeChange = 5, Value = 8 });
            var scrolls = new List<string>();
            slider.Scroll += (s, e) => scrolls.Add(e.ScrollEventType.ToString());

            Plugin.Click(Ui.Named<RepeatButton>(slider, "HorizontalSmallIncrease"));
            Plugin.Click(Ui.Named<RepeatButton>(slider, "HorizontalLargeIncrease"));
            // 8 + 1 = 9, then 9 + 5 is held at the maximum of 10.
            Assert.Equal(10, slider.Value);
            Plugin.Click(Ui.Named<RepeatButton>(slider, "HorizontalLargeDecrease"));
            Plugin.Click(Ui.Named<RepeatButton>(slider, "HorizontalSmallDecrease"));
            // 10 − 5 = 5, then 5 − 1 = 4.
            Assert.Equal(4, slider.Value);
            Assert.Equal(new[] { "SmallIncrement", "LargeIncrement", "LargeDecrement", "SmallDecrement" }, scrolls);

            slider.Minimum = 6;
            // Raising Minimum above the current value pulls the value up to 6.
            Assert.Equal(6, slider.Value);
        }

        [Fact]
        public void SeparatorToolLinesUpWithItsOrientation()
        {
            var separator = PageHost.Show(new SeparatorTool { Height = 20 });
            var border = Ui.Named<Border>(separator, "RibbonGroupSeparatorBorder1");
            Assert.Equal(HorizontalAlignment.Left, separator.HorizontalAlignment);
            // By default the separator is vertical: it aligns left and draws only a left border
            // line.
            Assert.Equal(new Thickness(1, 0, 0, 0), border.BorderThickness);
            separator.Orientation = Orientation.Horizontal;
            Assert.Equal(VerticalAlignment.Top, separator.VerticalAlignment);
            Assert.Equal(new Thickness(0, 1, 0, 0), border.BorderThickness);
        }
    }

    public class ErrorProviderTests
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the field is already shown when
        /// the constructor builds the element around it.
        /// </summary>
        readonly Border field = PageHost.Show(new Border { Width = 100, Height = 20 }, 10, 10);
        readonly ErrorProvider provider = new ErrorProvider();
        readonly ErrorProviderUIElement element;

        public ErrorProviderTests()
        {
            element = new ErrorProviderUIElement(provider, field);
        }

        /// <summary>
        /// The single error window among the open roots, or null; more than one would make
        /// SingleOrDefault throw.
        /// </summary>
        static ErrorWindow Window() { return Plugin.Roots.OfType<ErrorWindow>().SingleOrDefault(); }

        [Fact]
        public void AnErrorShowsABlinkingIconNextToTheElementUntilItIsCleared()
        {
            element.Error = "Required";
            Plugin.Pump();
            ErrorWindow window = Window();
            Assert.Equal("Required", ToolTipService.GetToolTip(window));
            // The field spans x 10–110, so the icon sits two pixels past its right edge, level
            // with its top.
            Assert.Equal(new Point(112, 10), Ui.Offset(window, null));
            Plugin.Advance(TimeSpan.FromMilliseconds(250));
            Assert.Equal(9, element.BlinkPhase);
            // After 250 ms the blink counter is at 9 and the icon is in its hidden phase.
            Assert.Equal(Visibility.Collapsed, window.Visibility);
            Plugin.Advance(TimeSpan.FromSeconds(3));
            Assert.Equal(0, element.BlinkPhase);
            // After three more seconds the blinking has ended: the phase is 0 and the icon stays
            // visible.
            Assert.Equal(Visibility.Visible, window.Visibility);

            element.Error = null;
            // Clearing the error removes the window from the roots, not just hides it.
            Assert.Null(Window());
        }

        [Fact]
        public void TheBlinkStyleDecidesWhetherAnotherErrorBlinks()
        {
            element.Error = "Required";
            Plugin.Advance(TimeSpan.FromSeconds(3));
            provider.BlinkStyle = ErrorProviderBlinkStyle.NeverBlink;
            element.Error = "Too long";
            // Under NeverBlink a new error starts with phase 0, so no blinking happens.
            Assert.Equal(0, element.BlinkPhase);
            Assert.Equal("Too long", ToolTipService.GetToolTip(Window()));
            provider.BlinkStyle = ErrorProviderBlinkStyle.AlwaysBlink;
            element.Error = "Too long";
            // Under AlwaysBlink even setting the same text again restarts blinking at phase 10.
            Assert.Equal(10, element.BlinkPhase);
            element.Error = "";
            // An empty error removes the window just as null does.
            Assert.Null(Window());
        }
    }
}
