/*
 * Tests the calendar and the date-time picker inside the test process, along with their
 * design-time attribute table and the Extensions example run through the launcher. CultureTests
 * pins the current culture to en-US for each test instance and restores the earlier culture in
 * Dispose, which xUnit calls after each test. Each control test class shows its control with
 * PageHost.Show in its constructor. The tests then drive the control with Plugin clicks and keys
 * and read template parts through Ui.Named and Ui.Find. Expected dates and texts therefore assume
 * en-US formats and a week that starts on Sunday, unless a test sets the culture itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;
using Calendar = RalleLio.Silverlight.Controls.Calendar;

namespace RalleLio.Tests
{
    /// <summary>The calendar and the picker show and read dates in en-US unless a test says otherwise.</summary>
    public abstract class CultureTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the culture in effect
        /// before the test replaced it.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.CurrentCulture;

        protected CultureTests()
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
        }

        protected static void Click(DependencyObject root, string text)
        {
            // Only a button whose Content is the same string and that is Visible is clicked. This
            // keeps a hidden button with the same caption from being chosen.
            Plugin.Click(Ui.Find<ButtonBase>(root, b => text.Equals(b.Content) && b.Visibility == Visibility.Visible));
        }

        protected static string Header(DependencyObject root)
        {
            return (string)Ui.Named<ButtonBase>(root, "HeaderButton").Content;
        }
    }

    public class CalendarTests : CultureTests
    {
        /// <summary>
        /// The display date fixes the month the grid shows, and the expected day numbers and
        /// headers below follow from it.
        /// </summary>
        readonly Calendar calendar = new Calendar { DisplayDate = new DateTime(2026, 3, 10) };

        public CalendarTests()
        {
            PageHost.Show(calendar, 10, 10);
        }

        [Fact]
        public void ShowsAMonthFromTheFirstDayOfItsWeekAndStepsToTheNextAndPreviousMonth()
        {
            // March 1, 2026 falls on a Sunday, so in en-US the grid opens on 1. The grid's 42
            // cells (six weeks) run through March's 31 days and on to April 11, which is why the
            // last cell reads 11.
            Assert.Equal("March 2026", Header(calendar));
            var days = Ui.Named<Grid>(calendar, "MonthView").Children.OfType<CalendarDayButton>().Select(b => b.Content).ToList();
            Assert.Equal(new[] { "1", "2" }, days.Take(2));
            Assert.Equal("11", days.Last());

            Plugin.Click(Ui.Named<ButtonBase>(calendar, "NextButton"));
            Assert.Equal("April 2026", Header(calendar));
            // April 1, 2026 is a Wednesday, so the grid begins on Sunday, March 29. Its first four
            // cells are 29, 30, 31 and 1.
            Assert.Equal(new[] { "29", "30", "31", "1" }, Ui.Named<Grid>(calendar, "MonthView").Children.OfType<CalendarDayButton>().Take(4).Select(b => b.Content));
            Plugin.Click(Ui.Named<ButtonBase>(calendar, "PreviousButton"));
            Plugin.Click(Ui.Named<ButtonBase>(calendar, "PreviousButton"));
            // Next, then Previous twice, steps from March to April, back to March and then to
            // February, keeping day 10.
            Assert.Equal(new DateTime(2026, 2, 10), calendar.DisplayDate);
        }

        [Fact]
        public void ChoosingADaySelectsItAndRaisesSelectedDatesChanged()
        {
            var events = new List<string>();
            // Single fails if one change adds more than one date. The "d" format under en-US gives
            // month/day/year with no leading zeros.
            calendar.SelectedDatesChanged += (s, e) => events.Add(e.RemovedItems.Count + " -> " + e.AddedItems.Cast<DateTime>().Single().ToString("d"));
            Click(calendar, "15");
            Click(calendar, "2");

            Assert.Equal(new DateTime(2026, 3, 2), calendar.SelectedDate);
            // The first choice removes nothing and the second removes the first, so the calendar
            // keeps one selected date.
            Assert.Equal(new[] { "0 -> 3/15/2026", "1 -> 3/2/2026" }, events);
            var selected = Ui.Find<CalendarDayButton>(calendar, b => "2".Equals(b.Content));
            // Selection shows only through the opacity of each day button's SelectedBackground
            // part.
            Assert.Equal(0.0, Ui.Named<Border>(Ui.Find<CalendarDayButton>(calendar, b => "15".Equals(b.Content)), "SelectedBackground").Opacity);
            Assert.Equal(1.0, Ui.Named<Border>(selected, "SelectedBackground").Opacity);
        }

        [Fact]
        public void ADayOfTheNextMonthShowsThatMonth()
        {
            // The last cell is April 11, a day of the next month. Choosing it selects that date
            // and moves the display to April.
            Plugin.Click(Ui.Named<Grid>(calendar, "MonthView").Children.OfType<CalendarDayButton>().Last());
            Assert.Equal(new DateTime(2026, 4, 11), calendar.SelectedDate);
            Assert.Equal("April 2026", Header(calendar));
        }

        [Fact]
        public void TheHeaderOpensTheYearViewWhoseButtonsPickAMonth()
        {
            // With the year view open, the header shows only the year, and NextButton steps one
            // year instead of one month.
            Plugin.Click(Ui.Named<ButtonBase>(calendar, "HeaderButton"));
            Assert.Equal("2026", Header(calendar));
            Assert.Equal(Visibility.Collapsed, Ui.Named<Grid>(calendar, "MonthView").Visibility);
            Plugin.Click(Ui.Named<ButtonBase>(calendar, "NextButton"));
            Assert.Equal("2027", Header(calendar));

            // Month buttons carry en-US abbreviated names. Choosing one returns to that month's
            // day grid without selecting any date.
            Plugin.Click(Ui.Find<CalendarButton>(calendar, b => "Jul".Equals(b.Content)));
            Assert.Equal("July 2027", Header(calendar));
            Assert.Equal(Visibility.Visible, Ui.Named<Grid>(calendar, "MonthView").Visibility);
            Assert.Null(calendar.SelectedDate);
        }
    }

    public class DateTimePickerTests : CultureTests
    {
        /// <summary>
        /// The time of day, 9:30, is set so the tests can check that choosing or typing a date
        /// keeps it.
        /// </summary>
        readonly DateTimePicker picker = new DateTimePicker { Width = 150, Height = 22, SelectedDate = new DateTime(2026, 3, 10, 9, 30, 0) };

        public DateTimePickerTests()
        {
            PageHost.Show(picker, 10, 10);
        }

        Popup Popup { get { return Ui.Named<Popup>(picker, "Popup"); } }

        DatePickerTextBox TextBox { get { return Ui.Find<DatePickerTextBox>(picker); } }

        /// <summary>
        /// Focus must succeed, or the test fails. SelectAll makes the typed text replace the
        /// current text, and Enter commits it.
        /// </summary>
        void Type(string text)
        {
            Assert.True(picker.Focus());
            TextBox.SelectAll();
            Plugin.TypeText(text);
            Plugin.KeyDown(Key.Enter);
        }

        [Fact]
        public void TheButtonOpensTheCalendarOnTheSelectedDateAndAChosenDaySetsItAndClosesIt()
        {
            Assert.Equal("3/10/2026", TextBox.Text);
            Plugin.Click(Ui.Named<ButtonBase>(picker, "Button"));
            Assert.True(Popup.IsOpen);
            var calendar = (Calendar)Popup.Child;
            Assert.Equal("March 2026", Header(calendar));
            Assert.Equal(new DateTime(2026, 3, 10), calendar.SelectedDate);

            Click(calendar, "24");
            Assert.False(Popup.IsOpen);
            // The calendar supplies only the day. The picker keeps the 09:30 time from its earlier
            // value.
            Assert.Equal(new DateTime(2026, 3, 24, 9, 30, 0), picker.SelectedDate);
            Assert.Equal("3/24/2026", TextBox.Text);
        }

        [Fact]
        public void ADisabledPickerStaysShutWhenItsButtonIsClicked()
        {
            picker.IsEnabled = false;
            Plugin.Click(Ui.Named<ButtonBase>(picker, "Button"));
            Assert.False(Popup.IsOpen);
        }

        [Fact]
        public void ATypedDateIsReadInTheCurrentCulture()
        {
            // The culture changes after the constructor has run, and Dispose still restores the
            // original. Under de-DE the text parses as 14 March, and the picker shows it back in
            // that culture's short date.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Type("14.03.2026");
            Assert.Equal(new DateTime(2026, 3, 14), picker.SelectedDate);
            Assert.Equal("14.03.2026", TextBox.Text);
        }

        [Fact]
        public void TextThatIsNoDateLeavesTheSelectedDateAndShowsItAgain()
        {
            // Text that does not parse leaves the value as it was and puts the formatted value
            // back in the text box.
            Type("soon");
            Assert.Equal(new DateTime(2026, 3, 10, 9, 30, 0), picker.SelectedDate);
            Assert.Equal("3/10/2026", TextBox.Text);
        }

        [Fact]
        public void ATimeOnlyFormatKeepsTheDayAndUpDownStepsByTheHour()
        {
            // With a time-only format, the text shows and reads only hours and minutes, so typing
            // 17:45 changes the time and keeps March 10.
            picker.FormatValue = "HH:mm";
            Assert.Equal("09:30", TextBox.Text);
            Type("17:45");
            Assert.Equal(new DateTime(2026, 3, 10, 17, 45, 0), picker.SelectedDate);

            picker.ShowUpDown = true;
            // The pump runs before the template parts are read, so the change to ShowUpDown
            // reaches them first.
            Plugin.Pump();
            Assert.Equal(Visibility.Collapsed, Ui.Named<ButtonBase>(picker, "Button").Visibility);
            Plugin.Click(Ui.Named<ButtonBase>(picker, "UpButton"));
            // Up adds one hour: 17:45 becomes 18:45.
            Assert.Equal("18:45", TextBox.Text);
            picker.FormatValue = null;
            Plugin.Click(Ui.Named<ButtonBase>(picker, "DownButton"));
            // With the format cleared, the text is the short date again. Down then moves it from
            // 3/10/2026 to 3/9/2026.
            Assert.Equal("3/9/2026", TextBox.Text);
        }
    }

    public class ExtensionsDesignTests
    {
        /// <summary>
        /// The table is the attribute table that the named design assembly supplies. Both tests
        /// read it.
        /// </summary>
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.Extensions.VisualStudio.Design");

        [Fact]
        public void TheTableGivesTheDateTimePickerItsInitializerAndHidesTheCalendarParts()
        {
            // DateTimePicker carries exactly one FeatureAttribute, whose provider type is named
            // ExtensionsControlInitializer.
            Assert.Equal("ExtensionsControlInitializer", table.GetCustomAttributes(typeof(DateTimePicker)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            foreach (Type hidden in new[] { typeof(CalendarButton), typeof(CalendarDayButton), typeof(CalendarItem), typeof(DatePickerTextBox) })
            {
                // Each of these part types must carry exactly one ToolboxBrowsableAttribute, set
                // to not browsable.
                Assert.False(table.GetCustomAttributes(hidden).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            }
            // Calendar carries no attributes from this table at all.
            Assert.DoesNotContain(typeof(Calendar), table.AttributedTypes);
        }

        [Fact]
        public void TheInitializerLeavesANewDateTimePickerEmpty()
        {
            var picker = DesignHost.Drop<DateTimePicker>(table);
            Assert.Null(picker.SelectedDate);
            // UnsetValue means the initializer gave FormatValue no local value.
            Assert.Equal(DependencyProperty.UnsetValue, picker.ReadLocalValue(DateTimePicker.FormatValueProperty));
        }
    }

    public class ExtensionsExampleTests
    {
        [Fact]
        public void TheExampleStepsItsCalendarAndItsPickerTakesATypedDateAndOpensOnIt()
        {
            int exitCode;
            string output = LauncherProcess.Run("examples/Extensions.xaml", out exitCode, "click NextButton", "type Picker 2026-03-24", "key Enter", "click Button");
            // The header text uses the culture's year-month pattern. It assumes the launcher
            // process formats headers in the same culture as the test process.
            Func<int, string> header = month => "TextBlock \"" + new DateTime(2026, month, 1).ToString("Y", CultureInfo.CurrentCulture) + "\"";
            Assert.Equal(0, exitCode);
            Assert.StartsWith("UserControl", output);
            // Output before the NextButton command must show March, and output after it must show
            // April.
            Assert.Contains(header(3), output.Substring(0, output.IndexOf("> click NextButton", StringComparison.Ordinal)));
            Assert.Contains(header(4), output.Substring(output.IndexOf("> click NextButton", StringComparison.Ordinal)));
            // After Enter, the text box shows the typed ISO text unchanged.
            Assert.Contains("DatePickerTextBox 'TextBox' \"2026-03-24\"", output.Substring(output.IndexOf("> key Enter", StringComparison.Ordinal)));
            string opened = output.Substring(output.IndexOf("> click Button", StringComparison.Ordinal));
            // The search starts at the open popup, so the March header must appear in the calendar
            // opened on the typed date, not only in the page calendar.
            Assert.Contains(header(3), opened.Substring(opened.IndexOf("Popup 'Popup' IsOpen=True", StringComparison.Ordinal)));
        }
    }
}
