/*
 * Tests the control library's utilities through the simulated page host: the licensing check and
 * its trial window, DragDropManager, LengthConverter, vScrollViewer and Window. Licensing keeps
 * static state, so the licensing tests set its private timestamps through reflection and reset the
 * licence text afterwards. The drag tests stack two 50-pixel borders in a panel, so y 25 lies on
 * the source and y 75 on the target. The scroll viewer tests use a 600 by 1000 content in a 217 by
 * 117 viewer, which gives the numbers traced below.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Utilities;
using Silverlight.Host;
using Xunit;
using Button = System.Windows.Controls.Button;

namespace RalleLio.Tests
{
    public class LicensingTests
    {
        /// <summary>
        /// Writes a private static field of Licensing by name. An unknown name makes GetField
        /// return null, and the SetValue call then throws.
        /// </summary>
        static void SetField(string name, object value)
        {
            typeof(Licensing).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        [Fact]
        public void WithoutALicenceTheCheckRefusesAndAfterFiveMinutesTheTrialWindowOpens()
        {
            // Gives the host a first root, so the trial window's canvas shows up as a later root.
            PageHost.Show(new Canvas());
            // Five minutes of failed checks have gone by since the last trial window.
            SetField("dtLastCheck", DateTime.MinValue);
            // The last dialog was six minutes ago, past the five-minute wait, so a failed check
            // opens the window again.
            SetField("dtLastDlgShow", DateTime.Now.AddMinutes(-6));

            Assert.False(Licensing.LICheck(new Button()));
            // The window appears only after pumping the host, not during the LICheck call.
            Plugin.Pump();

            // Skips the page root and looks for exactly one Window inside the extra canvas roots.
            var window = Plugin.Roots.Skip(1).OfType<Canvas>().SelectMany(c => c.Children).OfType<Window>().Single();
            Assert.Equal("RalleLio Silverlight Controls - Trial License", window.Header);
            Assert.Equal(Visibility.Visible, window.Visibility);

            // The window's grid holds a single button. Clicking it collapses the window and
            // removes its canvas from the roots.
            var close = ((Grid)window.Content).Children.OfType<Button>().Single();
            Plugin.Click(close);
            Assert.Equal(Visibility.Collapsed, window.Visibility);
            Assert.DoesNotContain(window.Parent, Plugin.Roots);
        }

        [Fact]
        public void AMalformedOrRevokedLicenceLeavesTheControlsRefused()
        {
            // A malformed value is stored as given but still fails validation.
            Licensing.LicenseContent = "1g2g3gKEY|not a signature";
            Assert.Equal("1g2g3gKEY|not a signature", Licensing.LicenseContent);
            Assert.False(Licensing.ValidateLicense(typeof(vScrollViewer)));

            // This value is not kept: it reads back empty and still fails validation.
            Licensing.LicenseContent = "REVOKED_LICENSE_KEY_PLACEHOLDER";
            Assert.Equal("", Licensing.LicenseContent);
            Assert.False(Licensing.ValidateLicense(typeof(Window)));
            // Clears the static licence text so that later tests do not start with it.
            Licensing.LicenseContent = null;
        }
    }

    public class DragDropManagerTests
    {
        readonly Border source = new Border { Width = 100, Height = 50 };
        /// <summary>
        /// Only the target accepts drops. Both borders are registered below, so either could be a
        /// drag source.
        /// </summary>
        readonly Border target = new Border { Width = 100, Height = 50, AllowDrop = true };
        readonly DragDropManager manager = new DragDropManager();

        public DragDropManagerTests()
        {
            var panel = new StackPanel();
            panel.Children.Add(source);
            panel.Children.Add(target);
            PageHost.Show(panel);
            manager.AddDragDropElement(source);
            manager.AddDragDropElement(target);
        }

        [Fact]
        public void AnElementDraggedOntoADropTargetReportsDragOverAndDrop()
        {
            DragEventArgs over = null, dropped = null;
            DragFeedbackEventArgs feedback = null;
            // Data set in ItemDragStarting becomes the manager's Data for the whole drag.
            manager.ItemDragStarting += (s, e) => e.Data = "payload";
            manager.ItemDragging += (s, e) => feedback = e;
            manager.DragOver += (s, e) => over = e;
            manager.DragDrop += (s, e) => dropped = e;

            Plugin.MouseDown(new Point(50, 25));
            // A five-pixel move with the button down starts the drag.
            Plugin.MouseMove(new Point(55, 30));
            Assert.True(manager.IsDragging);
            Assert.Equal("payload", manager.Data);

            // At (50, 75) the pointer is over the target, which both the feedback and DragOver
            // report.
            Plugin.MouseMove(new Point(50, 75));
            Assert.Same(target, feedback.HitElement);
            Assert.Same(target, over.DropElement);

            // Releasing over the target raises DragDrop with both elements and the data, and ends
            // the drag.
            Plugin.MouseUp(new Point(50, 75));
            Assert.Same(source, dropped.DragElement);
            Assert.Same(target, dropped.DropElement);
            Assert.Equal("payload", dropped.Data);
            Assert.False(manager.IsDragging);
        }

        [Fact]
        public void ACancelledStartOrARemovedElementDoesNotDrag()
        {
            // Cancelling in ItemDragStarting keeps the drag from starting. The mouse-up ends the
            // gesture so the next press starts clean.
            manager.ItemDragStarting += (s, e) => e.Cancel = true;
            Plugin.MouseDown(new Point(50, 25));
            Plugin.MouseMove(new Point(55, 30));
            Assert.False(manager.IsDragging);
            Plugin.MouseUp(new Point(55, 30));

            // The first manager still holds the source but cancels every start. On the second
            // manager the source was removed, so it does not drag either.
            var other = new DragDropManager();
            other.AddDragDropElement(source);
            other.AddDragDropElement(target);
            other.RemoveDragDropElement(source);
            Plugin.MouseDown(new Point(50, 25));
            Plugin.MouseMove(new Point(55, 30));
            Assert.False(other.IsDragging);
            Plugin.MouseUp(new Point(55, 30));
        }

        [Fact]
        public void EscapeCancelsADragAndClearForgetsTheElements()
        {
            bool canceled = false;
            manager.DragCanceled += (s, e) => canceled = true;
            Plugin.MouseDown(new Point(50, 25));
            Plugin.MouseMove(new Point(55, 30));
            Assert.True(manager.IsDragging);

            // Escape ends the running drag and raises DragCanceled. A second Escape, with no drag
            // running, raises nothing.
            Plugin.KeyDown(Key.Escape);
            Assert.True(canceled);
            Assert.False(manager.IsDragging);
            canceled = false;
            Plugin.KeyDown(Key.Escape);
            Assert.False(canceled);

            // Clear empties the registrations, so a press on the former source starts no drag.
            manager.Clear();
            Assert.Equal(0, manager.Count);
            Plugin.MouseDown(new Point(50, 25));
            Plugin.MouseMove(new Point(55, 30));
            Assert.False(manager.IsDragging);
            Plugin.MouseUp(new Point(55, 30));
        }
    }

    public class LengthConverterTests
    {
        readonly LengthConverter converter = new LengthConverter();

        [Fact]
        public void ConvertsAutoNumbersAndUnitsToPixelsAndBack()
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            // "Auto" maps to NaN. Units convert at 96 pixels per inch: 2cm is 2 × 96 / 2.54 ≈
            // 75.59, and 9pt is 9 × 96 / 72 = 12.
            Assert.True(double.IsNaN((double)converter.ConvertFrom(null, invariant, "Auto")));
            Assert.Equal(12.5, converter.ConvertFrom(null, invariant, "12.5"));
            Assert.Equal(96.0, converter.ConvertFrom(null, invariant, "1in"));
            Assert.Equal(96.0 / 2.54 * 2, (double)converter.ConvertFrom(null, invariant, "2cm"), 6);
            Assert.Equal(96.0 / 72.0 * 9, (double)converter.ConvertFrom(null, invariant, "9pt"), 6);
            Assert.Equal(7.0, converter.ConvertFrom(null, invariant, "7px"));
            // Numbers pass through as doubles, and ConvertTo writes NaN back as "Auto".
            Assert.Equal(3.0, converter.ConvertFrom(null, invariant, 3));
            Assert.Equal("Auto", converter.ConvertTo(null, invariant, double.NaN, typeof(string)));
            Assert.Equal("42", converter.ConvertTo(null, invariant, 42.0, typeof(string)));
        }

        [Fact]
        public void RejectsTextThatIsNoLengthAndNull()
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            // Text with no number and unit throws FormatException, while null throws
            // NotSupportedException.
            Assert.Throws<FormatException>(() => converter.ConvertFrom(null, invariant, "wide"));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(null, invariant, null));
        }
    }

    public class vScrollViewerTests
    {
        readonly vScrollViewer viewer = new vScrollViewer
        {
            Width = 217,
            Height = 117,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            LargeChange = 100,
            Content = new Border { Width = 600, Height = 1000 }
        };

        public vScrollViewerTests()
        {
            PageHost.Show(viewer);
        }

        [Fact]
        public void ShowsItsBarsAndReportsExtentAndViewport()
        {
            // Both bars are needed, and each takes 17 pixels: 217 − 17 = 200 wide and 117 − 17 =
            // 100 high. The scrollable height is 1000 − 100 = 900.
            Assert.Equal(Visibility.Visible, viewer.ComputedVerticalScrollBarVisibility);
            Assert.Equal(Visibility.Visible, viewer.ComputedHorizontalScrollBarVisibility);
            Assert.Equal(1000, viewer.ExtentHeight);
            Assert.Equal(600, viewer.ExtentWidth);
            Assert.Equal(100, viewer.ViewportHeight);
            Assert.Equal(200, viewer.ViewportWidth);
            Assert.Equal(900, viewer.ScrollableHeight);
        }

        [Fact]
        public void LinePageHomeAndEndMoveTheOffsets()
        {
            // A line is 16 pixels and a page is LargeChange, so the offset goes 16 and then 16 +
            // 100 = 116.
            viewer.LineDown();
            Assert.Equal(16, viewer.VerticalOffset);
            viewer.PageDown();
            Assert.Equal(116, viewer.VerticalOffset);
            viewer.LineRight();
            Assert.Equal(16, viewer.HorizontalOffset);
            // Out-of-range offsets are clamped after layout: 5000 becomes 900 and −20 becomes 0.
            viewer.ScrollToVerticalOffset(5000);
            viewer.UpdateLayout();
            Assert.Equal(900, viewer.VerticalOffset);
            viewer.ScrollToVerticalOffset(-20);
            viewer.UpdateLayout();
            Assert.Equal(0, viewer.VerticalOffset);

            viewer.Focus();
            // End and Home move the horizontal offset, to 600 − 200 = 400 and back to 0.
            Plugin.KeyDown(Key.End);
            Assert.Equal(400, viewer.HorizontalOffset);
            Plugin.KeyDown(Key.Home);
            Assert.Equal(0, viewer.HorizontalOffset);
        }

        [Fact]
        public void TheBarsFollowTheOffsetsAndAStepOnABarGoesOnFromThere()
        {
            // The bar is the template part named "VerticalScrollBar", and its Value tracks
            // VerticalOffset.
            var bar = SchedulerPage.Part<ScrollBar>(viewer, "VerticalScrollBar");
            viewer.Focus();
            // Two pages of 100 each give 200.
            Plugin.KeyDown(Key.PageDown);
            Plugin.KeyDown(Key.PageDown);
            Assert.Equal(200, bar.Value);
            // A press on the bar's last quarter steps it down by a line.
            Plugin.MouseDown(new Point(Plugin.CenterOf(bar).X, Plugin.CenterOf(bar).Y + bar.ActualHeight * 3 / 8));
            // The line step starts from the keyboard's 200, giving 216, and PageUp then goes back
            // by 100 to 116.
            Assert.Equal(216, viewer.VerticalOffset);
            Assert.Equal(216, bar.Value);
            Plugin.KeyDown(Key.PageUp);
            Assert.Equal(116, bar.Value);
            // In smooth-scroll mode, two pages up from 116 clamp at 0, and the bar shows 0 right
            // after the calls.
            viewer.ScrollAnimationMode = ScrollViewerAnimationMode.SMOOTH_SCROLL;
            viewer.PageUp();
            viewer.PageUp();
            Assert.Equal(0, bar.Value);
        }

        [Fact]
        public void ContentThatFitsHidesTheAutoBars()
        {
            // A 50 by 50 content fits the viewport, so both Auto bars collapse.
            var small = PageHost.Show(new vScrollViewer
            {
                Width = 217,
                Height = 117,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new Border { Width = 50, Height = 50 }
            });
            Assert.Equal(Visibility.Collapsed, small.ComputedVerticalScrollBarVisibility);
            Assert.Equal(Visibility.Collapsed, small.ComputedHorizontalScrollBarVisibility);
        }
    }

    public class WindowTests
    {
        [Fact]
        public void ShowCentresTheWindowAndHideRaisesClose()
        {
            // The window starts collapsed and is centred on the host only when shown.
            var window = PageHost.Show(new Window { Width = 300, Height = 200, Header = "Title", WindowStartupLocation = WindowStartupLocation.CenterScreen, Visibility = Visibility.Collapsed });
            int closed = 0;
            window.Close += (s, e) => closed++;

            window.Show();
            Plugin.Pump();
            Assert.Equal(Visibility.Visible, window.Visibility);
            // Centred means half the free space on each side: for example, an 800-pixel-wide host
            // gives a left of (800 − 300) / 2 = 250.
            Assert.Equal((Plugin.WindowSize.Width - 300) / 2, Canvas.GetLeft(window));
            Assert.Equal((Plugin.WindowSize.Height - 200) / 2, Canvas.GetTop(window));

            // Hide collapses the window and raises Close exactly once.
            window.Hide();
            Assert.Equal(Visibility.Collapsed, window.Visibility);
            Assert.Equal(1, closed);
        }
    }
}
