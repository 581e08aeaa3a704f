/*
 * Tests the integrated demo end to end. Most tests start it through LauncherProcess with typed
 * "select", "click" and "key" commands and require exit code 0. They then cut the printed output
 * at the echoed "> command" markers, so each assertion sees only the state printed after a given
 * step. Two tests work in-process instead: one constructs App and reads the Hardware and Laptop
 * lists, and the other shows both editors pages through PageHost and drives them with Plugin
 * focus, typing and clicks.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using IntegratedDemo;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Examples.Editors;
using Silverlight.Host;
using Xunit;

namespace RalleLio.Tests
{
    public class DemoTests
    {
        /// <summary>Starts the demo through the launcher, as the README says, and types the commands.</summary>
        static string Launch(params string[] commands)
        {
            int exitCode;
            // The commands are sent in the given order. A nonzero exit code fails the test before
            // any output is examined.
            string output = LauncherProcess.Run("IntegratedDemo.dll", out exitCode, commands);
            Assert.Equal(0, exitCode);
            return output;
        }

        [Fact]
        public void TheDemoStartsOnTheMainPageWithTheListOfExamples()
        {
            string output = Launch();
            Assert.StartsWith("MainPage", output);
            // SelectedIndex -1 means the list starts with nothing chosen.
            Assert.Contains("ListBox 'ExampleList' SelectedIndex=-1", output);
            Assert.Contains("\"OfficeBlueEditors\"", output);
            Assert.Contains("\"OfficeSilverEditors\"", output);
        }

        [Fact]
        public void ChoosingAnExampleShowsItsPageAndSourceFiles()
        {
            string output = Launch("select ExampleList OfficeSilverEditors");
            // Starting at the first "> select" drops the startup listing, so the checks below see
            // only what the selection printed.
            string after = output.Substring(output.IndexOf("> select", StringComparison.Ordinal));
            Assert.Contains("ListBox 'ExampleList' SelectedIndex=1", after);
            Assert.Contains("OfficeSilverEditors", after);
            Assert.Contains("SourceViewer 'SourceContent'", after);
            Assert.Contains("\"OfficeSilverEditors.xaml\"", after);
        }

        [Fact]
        public void TheNavigationPanesPagesOpenOnTheirFirstPaneItemAndSwitchToAnother()
        {
            string output = Launch("select ExampleList OfficeBlackStyle", "select OutlookPane Laptops", "select ExampleList OfficeSilverStyle", "select OutlookPane Laptops");
            // Index 0 of this split is the startup output, and indexes 1 to 4 are the four select
            // commands in the order they were sent.
            string[] steps = output.Split(new[] { "> select " }, StringSplitOptions.None);
            Assert.Contains("OutlookPane 'OutlookPane' IsExpanded=True SelectedIndex=0", steps[1]);
            Assert.Contains("\"All Hardware\"", steps[1]);
            // Choosing Laptops moves the pane from index 0 to index 1. Step 4 shows that the
            // second styled page also lands on index 1 after the same command.
            Assert.Contains("OutlookPane 'OutlookPane' IsExpanded=True SelectedIndex=1", steps[2]);
            Assert.Contains("\"All Laptops\"", steps[2]);
            Assert.Contains("\"Latitude: Dell\"", steps[2]);
            Assert.Contains("TreeView 'HardwareTree'", steps[3]);
            Assert.Contains("\"Mobile\"", steps[3]);
            Assert.Contains("OutlookPane 'OutlookPane' IsExpanded=True SelectedIndex=1", steps[4]);
            Assert.Contains("TreeView 'LaptopTree'", steps[4]);
            Assert.Contains("\"Latitude\"", steps[4]);
        }

        [Fact]
        public void HardwareAndLaptopsListTheApplicationsResources()
        {
            // The App is built before the static lists are read, which matches the test name's
            // claim that these lists come from the application's resources.
            new App();
            Assert.Equal(new[] { "Office", "Mobile" }, Hardware.AllHardware.Select(h => h.Name));
            // Single throws unless the first hardware entry holds exactly one Computer among its
            // devices.
            Computer computer = Hardware.AllHardware.First().Devices.OfType<Computer>().Single();
            Assert.Equal("Workstations", computer.Name);
            Assert.Equal(new[] { "Inspiron Mini", "Eee PC" }, computer.SpecificDevices.Select(d => d.Model));
            Assert.Equal(new[] { "Latitude: Dell", "ThinkPad: Lenovo", "Satellite: Toshiba", "Aspire: Acer", "Eee PC: Asus" },
                Laptop.Laptops.Select(l => l.ToString()));
            Assert.Equal(2, Laptop.Laptops.First().Items.Count);
        }
    
        [Fact]
        public void TheEditorsPagesSetDecimalPlacesSpinTypeAndCultureOnEveryEditor()
        {
            foreach (UserControl page in new UserControl[] { new OfficeBlueEditors(), new OfficeSilverEditors() })
            {
                PageHost.Show(page);
                var editors = new[] { "NumberEditor", "CurrencyEditor", "PercentageEditor", "FixedPointEditor" }.Select(n => (DecimalEditor)page.FindName(n)).ToList();
                var box = (System.Windows.Controls.TextBox)page.FindName("NumberBox");

                // Focusing the box first makes the typed text go to NumberBox.
                box.Focus();
                Plugin.TypeText("4");
                // Typing "4" must set DecimalPlaces on all four named editors.
                Assert.All(editors, e => Assert.Equal(4, e.DecimalPlaces));
                Plugin.TypeText("2");
                // After "2" and after "x" the box reads empty. Because DecimalPlaces is still 4
                // afterwards, neither keystroke changed the editors.
                Assert.Equal("", box.Text);
                Plugin.TypeText("x");
                Assert.Equal("", box.Text);
                Assert.All(editors, e => Assert.Equal(4, e.DecimalPlaces));

                Plugin.Click((System.Windows.Controls.RadioButton)page.FindName("DigitWithWrap"));
                // The plain DecimalEditor joins the list only here, so it is checked for SpinType.
                // Take(4) then keeps it out of the culture check.
                editors.Add((DecimalEditor)page.FindName("DecimalEditor"));
                Assert.All(editors, e => Assert.Equal(SpinType.DigitWithWrap, e.SpinType));

                ((System.Windows.Controls.ComboBox)page.FindName("CultureInfoBox")).SelectedItem = "de-DE";
                Assert.All(editors.Take(4), e => Assert.Equal("de-DE", e.CultureInfo.Name));
            }
        }

        /// <summary>The part of the launcher's output after the last command.</summary>
        static string After(string output, string command)
        {
            // LastIndexOf picks the final echo when a command is repeated. If the command never
            // appears, Substring gets -1 and throws ArgumentOutOfRangeException.
            return output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));
        }

        [Fact]
        public void TheCheckBoxesPageChecksChildrenAndItsToggleSwitchesTriState()
        {
            string output = Launch("select ExampleList CheckBoxes", "select TreeView Computers", "key Space", "click button11", "select TreeView Laptops", "key Space");
            // Cutting the output at the first "> click" makes After find the first "key Space"
            // rather than the later one.
            string afterCheck = After(output.Substring(0, output.IndexOf("> click", StringComparison.Ordinal)), "key Space");
            Assert.Contains("TreeViewItem \"Hardware\" IsChecked=False", afterCheck);
            Assert.Contains("TreeViewItem \"Netbooks\" IsChecked=True", afterCheck);
            // After button11 the parent prints null, the third check state that the test name ties
            // to turning tri-state on.
            Assert.Contains("TreeViewItem \"Hardware\" IsChecked=null", After(output, "click button11"));
            string last = After(output, "key Space");
            Assert.Contains("TreeViewItem \"Computers\" IsChecked=null", last);
            Assert.Contains("TreeViewItem \"Laptops\" IsChecked=False IsSelected=True", last);
        }

        [Fact]
        public void TurningTriStateOffKeepsTheChildrensChecks()
        {
            // button11 is clicked twice, turning tri-state on and then off. After reads the output
            // that follows the second click.
            string last = After(Launch("select ExampleList CheckBoxes", "click button11", "select TreeView Laptops", "key Space", "click button11"), "click button11");
            Assert.Contains("TreeViewItem \"Computers\" IsChecked=False", last);
            Assert.Contains("TreeViewItem \"Laptops\" IsChecked=True", last);
        }

        [Fact]
        public void InTheCustomStylePageChoosingAChildAlsoSelectsItsRootItem()
        {
            string last = After(Launch("select ExampleList CustomStyle", "select TreeView Faxes"), "select TreeView Faxes");
            Assert.Contains("TreeViewItem \"Communication\" IsChecked=False IsSelected=True", last);
            Assert.Contains("TreeViewItem \"Faxes\" IsChecked=False IsSelected=True", last);
            Assert.Contains("TreeViewItem \"Computers\" IsChecked=False IsSelected=False", last);
        }

        [Fact]
        public void TheThemePagesShowTheHardwareAndTheLaptopsAsATree()
        {
            // Each tree select is sent twice, and After, through LastIndexOf, reads the output
            // that follows the second select of each pair.
            string output = Launch("select ExampleList OfficeBlack", "select TreeView Office", "select TreeView Office", "select TreeView Workstations", "select TreeView Workstations",
                "select ExampleList OfficeBlue", "select TreeView Latitude", "select TreeView Latitude", "select ExampleList OfficeSilver");
            string black = After(output, "select TreeView Workstations");
            // Only the text before the Printers entry is searched, so the Workstations child must
            // be printed ahead of it.
            Assert.Contains("\"Inspiron Mini\"", black.Substring(0, black.IndexOf("\"Printers\"", StringComparison.Ordinal)));
            string blue = After(output, "select TreeView Latitude");
            // The child entry must be printed before the next laptop entry, which places it under
            // its expanded parent.
            Assert.True(blue.IndexOf("\"Latitude E6400\"", StringComparison.Ordinal) < blue.IndexOf("\"ThinkPad\"", StringComparison.Ordinal));
            string silver = After(output, "select ExampleList OfficeSilver");
            Assert.Contains("\"Office\"", silver);
            Assert.Contains("\"Mobile\"", silver);
        }

        [Fact]
        public void CreateByCodeShowsFileAndEditAndFileDropsDownItsItemsWithoutClose()
        {
            string output = Launch("select ExampleList CreateByCode", "click File", "click Exit");
            string page = output.Substring(output.IndexOf("> select", StringComparison.Ordinal));
            // This slice runs from the page selection up to the File click, so it holds the menu
            // bar before any dropdown opens.
            page = page.Substring(0, page.IndexOf("> click File", StringComparison.Ordinal));
            Assert.Contains("MenuItem \"File\"", page);
            Assert.Contains("MenuItem \"Edit\"", page);
            Assert.DoesNotContain("DropDownBorder", page);

            // Starting at the dropdown border and stopping at the Exit click isolates the open
            // dropdown.
            string dropDown = output.Substring(output.IndexOf("Border 'DropDownBorder'", StringComparison.Ordinal));
            dropDown = dropDown.Substring(0, dropDown.IndexOf("> click Exit", StringComparison.Ordinal));
            // This takes each MenuItem line's text between its first pair of double quotes. Items
            // printed with empty text give the two "" entries.
            var items = dropDown.Split('\n').Where(l => l.TrimStart().StartsWith("MenuItem ", StringComparison.Ordinal)).Select(l => l.Trim().Split('"')[1]);
            Assert.Equal(new[] { "New", "Open", "Add", "", "Save All", "", "Exit" }, items);

            string after = output.Substring(output.IndexOf("> click Exit", StringComparison.Ordinal));
            // Once Exit is clicked, no dropdown border is printed.
            Assert.DoesNotContain("DropDownBorder", after);
        }
    }
}
