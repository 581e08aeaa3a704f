/*
 * Drives a Scheduler control on a page host in xUnit tests. Each test class derives from
 * SchedulerPage, whose constructor shows an 800 by 600 scheduler on the work week starting Monday
 * and whose Dispose closes every open popup. Tests send input through Plugin (clicks, mouse moves,
 * keys, Pump) and then read the result from the scheduler's properties or from its visual tree
 * through the All, Find and Part helpers. Dialogs are looked up across Plugin.Roots rather than
 * under the scheduler, and Plugin.Pump runs before most assertions on the rendered tree. One class
 * instead runs an example file in a launcher process and checks its text dump.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Controls.Scheduler;
using Silverlight.Host;
using Xunit;

namespace RalleLio.Tests
{
    /// <summary>A scheduler on a page, showing the work week of Monday 14 December 2026; the windows and menus it opens close after each test.</summary>
    public abstract class SchedulerPage : IDisposable
    {
        /// <summary>
        /// Reference day for every test: all expected times are offsets from it, such as
        /// Monday.AddDays(1).AddHours(10) for ten o'clock on the following day.
        /// </summary>
        public static readonly DateTime Monday = new DateTime(2026, 12, 14);
        /// <summary>
        /// The fixed size keeps the pixel arithmetic in the tests stable, such as the x of 200 that
        /// the interaction tests hit-test into the column of Monday.AddDays(1).
        /// </summary>
        public readonly Scheduler Scheduler = new Scheduler { Width = 800, Height = 600 };

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with a fresh scheduler
        /// that is already on Monday and shown on the page.
        /// </summary>
        protected SchedulerPage()
        {
            Scheduler.GoToDate(Monday);
            PageHost.Show(Scheduler);
        }

        /// <summary>
        /// xUnit calls this after each test, so a menu or dialog that one test left open is not met
        /// by the Single() searches over Plugin.Roots in the next test.
        /// </summary>
        public void Dispose()
        {
            foreach (Popup popup in VisualTreeHelper.GetOpenPopups())
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Creates the appointment through the scheduler, sets the subject and the range from From
        /// to From plus duration, adds it, and pumps so that its AppointmentItem is in the visual
        /// tree before the caller searches with Items. Example: Add("Meeting", Monday.AddHours(10),
        /// one hour) gives 10:00 to 11:00. The returned object is the one that later assertions
        /// compare with Same.
        /// </summary>
        public IAppointment Add(string subject, DateTime from, TimeSpan duration)
        {
            IAppointment appointment = Scheduler.CreateAppointment();
            appointment.Subject = subject;
            appointment.From = from;
            appointment.To = from + duration;
            Scheduler.AddAppointment(appointment);
            Plugin.Pump();
            return appointment;
        }

        /// <summary>
        /// Returns the first element below root, in All's order, whose Name equals name, or null if
        /// there is none. It searches the rendered tree, unlike Named, which uses FindName.
        /// </summary>
        public static T Part<T>(DependencyObject root, string name) where T : FrameworkElement
        {
            return Find<T>(root, e => e.Name == name);
        }

        /// <summary>
        /// Returns the first element of type T, in All's depth-first order, that passes match, or
        /// null when none does. A null match accepts the first element of the type.
        /// </summary>
        public static T Find<T>(DependencyObject root, Func<T, bool> match = null) where T : class
        {
            return All<T>(root).FirstOrDefault(e => match == null || match(e));
        }

        /// <summary>
        /// Walks the visual tree lazily in depth-first pre-order: each child is yielded before its
        /// own descendants, and then the next sibling follows. Only descendants are tested, never
        /// root itself. Content outside the tree under root, such as popup content, is not reached,
        /// which is why dialogs are searched from Plugin.Roots.
        /// </summary>
        public static IEnumerable<T> All<T>(DependencyObject root) where T : class
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                // The cast goes through object because T is only constrained to class, and C#
                // allows no direct cast from DependencyObject to such a type parameter.
                if (child is T) { yield return (T)(object)child; }
                foreach (T found in All<T>(child)) { yield return found; }
            }
        }

        /// <summary>
        /// Filters all items under the scheduler by subject. A recurring appointment yields one
        /// item per visible occurrence, so callers apply Single, Count or Select to the result.
        /// </summary>
        public IEnumerable<AppointmentItem> Items(string subject)
        {
            return All<AppointmentItem>(Scheduler).Where(i => i.Appointment.Subject == subject);
        }

        public Point PointOf(FrameworkElement element)
        {
            // Centre of the element mapped into the scheduler's coordinates. Tests pass this point
            // to Plugin's mouse methods to press on an appointment.
            return element.TransformToVisual(Scheduler).Transform(new Point(element.ActualWidth / 2, element.ActualHeight / 2));
        }

        /// <summary>Clicks at the point, then waits so that the next press is no double click (300 ms).</summary>
        public void ClickOnce(Point point)
        {
            Plugin.MouseDown(point);
            Plugin.MouseUp(point);
            // 350 ms leaves a 50 ms margin over the window, so the next MouseDown starts a new
            // press. This is needed before dragging an item that this click selected.
            System.Threading.Thread.Sleep(350);
        }
    }

    /// <summary>
    /// Checks which view object and which area each ViewMode selects.
    /// </summary>
    public class SchedulerViewTests : SchedulerPage
    {

        [Fact]
        public void EachViewShowsItsRangeAndTheMonthUsesTheMonthArea()
        {
            Scheduler s = Scheduler;
            // Defaults after construction: the work week view, starting on Monday, drawn by a
            // DayViewArea.
            Assert.Equal(ViewMode.WorkWeek, s.DisplayViewMode);
            Assert.Equal(Monday, s.View.From);
            Assert.IsType<DayViewArea>(s.ViewElement);

            s.DisplayViewMode = ViewMode.Day;
            // Each mode maps to one view object: View is the same instance that the matching
            // Get...View accessor returns.
            Assert.IsType<DayView>(s.View);
            Assert.Same(s.GetDayView(), s.View);
            s.DisplayViewMode = ViewMode.Week;
            Assert.Same(s.GetWeekView(), s.View);
            s.DisplayViewMode = ViewMode.Month;
            // The month checks on ViewElement come after a pump, unlike the day and week checks,
            // which read only View.
            Plugin.Pump();
            Assert.Same(s.GetMonthView(), s.View);
            Assert.IsType<MonthViewArea>(s.ViewElement);
            Assert.Equal(Visibility.Visible, s.ViewElement.Visibility);
        }

        [Fact]
        public void TheMonthButtonShowsTheMonthAgainAfterTheWeek()
        {
            // One appointment in the shown week lets the last check catch items duplicated by
            // repeated switching.
            Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            // Five clicks alternate the month and week buttons and end on the month.
            foreach (string button in new[] { "MonthButton", "WeekButton", "MonthButton", "WeekButton", "MonthButton" })
            {
                Plugin.Click(Part<FrameworkElement>(Scheduler, button));
            }
            Assert.Equal(ViewMode.Month, Scheduler.DisplayViewMode);
            // Exactly one item shows the meeting, so toggling the view leaves no duplicate item.
            Assert.Single(Items("Meeting"));
        }
    }
}
namespace RalleLio.Tests
{
    public class SchedulerNavigationTests : SchedulerPage
    {

        [Fact]
        public void NextAndPreviousButtonsAndGoToDateMoveTheVisibleRange()
        {
            Scheduler s = Scheduler;
            // In the work week one step forward moves From by seven days, to the next Monday, and
            // the header TextBlock shows the Monday to Friday span.
            Plugin.Click(Part<FrameworkElement>(s, "RightNavigationButton"));
            Assert.Equal(Monday.AddDays(7), s.View.From);
            Assert.Equal("December 21 - 25, 2026", Part<TextBlock>(s, "TextBlock").Text);
            Plugin.Click(Part<FrameworkElement>(s, "LeftNavigationButton"));
            // Two steps back from one week ahead end one week before Monday.
            Plugin.Click(Part<FrameworkElement>(s, "LeftNavigationButton"));
            Assert.Equal(Monday.AddDays(-7), s.View.From);
            // The date passed here falls on a Monday and carries a time of day. View.From is that
            // date at midnight, with the time dropped.
            s.GoToDate(new DateTime(2027, 3, 1, 15, 0, 0));
            Assert.Equal(new DateTime(2027, 3, 1), s.View.From);

            // A month of five columns steps a week each way.
            s.DisplayViewMode = ViewMode.Month;
            s.GetMonthView().VisibleColumns = 5;
            Plugin.Pump();
            // The first visible date is taken after the five-column layout has been pumped, so
            // both navigation checks start from it.
            DateTime first = s.View.From;
            Plugin.Click(Part<FrameworkElement>(s, "RightNavigationButton"));
            Assert.Equal(first.AddDays(7), s.View.From);
            Plugin.Click(Part<FrameworkElement>(s, "LeftNavigationButton"));
            Assert.Equal(first, s.View.From);
        }

        [Fact]
        public void GoToTimeScrollsTheTimeslotsToTheTimeAndGoToWorkTimeToTheWorkDayStart()
        {
            Scheduler s = Scheduler;
            var area = (DayViewArea)s.ViewElement;
            // With the default 30-minute slots, 10:00 is 10 × 2 = 20 slots down, so the scrollbar
            // value is 20 slot heights.
            s.GoToTime(new TimeSpan(10, 0, 0));
            Assert.Equal(20 * s.TimeslotHeight, area.VScrollBar.Value);
            // A start hour of 7 scrolls to 7 × 2 = 14 slots.
            s.WorkTime.StartHour = 7;
            s.GoToWorkTime();
            Assert.Equal(14 * s.TimeslotHeight, area.VScrollBar.Value);
            // Adding 30 minutes, so the start is 7:30, adds one slot: 15.
            s.WorkTime.StartMinute = 30;
            s.GoToWorkTime();
            Assert.Equal(15 * s.TimeslotHeight, area.VScrollBar.Value);
        }

        [Fact]
        public void WorkTimeIsShadedOnTheWorkDaysOnly()
        {
            Scheduler s = Scheduler;
            // There are five shading borders in the week view, one per work day; the other days
            // get none.
            s.DisplayViewMode = ViewMode.Week;
            Plugin.Pump();
            Canvas workTime = Part<Canvas>(s, "WorkTimeBorder");
            Assert.Equal(5, workTime.Children.Count);
            // From the start hour to the end of the end hour's slot: 9 to 18 by default.
            Assert.All(workTime.Children.Cast<FrameworkElement>(), b => Assert.Equal(18 * s.TimeslotHeight, b.Height));
            // Moving the start to 11 leaves 11 to 18, which is 7 hours or 14 half-hour slots. The
            // pump lets the borders be redrawn before their heights are read.
            s.WorkTime.StartHour = 11;
            Plugin.Pump();
            Assert.All(workTime.Children.Cast<FrameworkElement>(), b => Assert.Equal(14 * s.TimeslotHeight, b.Height));
        }
    }

    public class SchedulerAppointmentTests : SchedulerPage
    {

        [Fact]
        public void AnAppointmentStandsInItsTimeslotsAndOverlapsStandSideBySide()
        {
            Scheduler s = Scheduler;
            // Tuesday 10:00 to 11:00 gives a top at 20 slots (10 hours × 2) and a height of 2
            // slots for the one hour.
            Add("Meeting", Monday.AddDays(1).AddHours(10), TimeSpan.FromHours(1));
            AppointmentItem meeting = Items("Meeting").Single();
            Assert.Equal(20 * s.TimeslotHeight, meeting.Bounds.Top);
            Assert.Equal(2 * s.TimeslotHeight, meeting.Bounds.Height);
            Assert.NotNull(Find<TextBlock>(meeting, t => t.Text == "Meeting"));
            // Both hit tests use a point 2 pixels inside the item's top-left corner, in the same
            // coordinates as Bounds. The cell found there is the 10:00 slot of the item's day.
            Assert.Same(meeting.Appointment, s.HitTestAppointment(new Point(meeting.Bounds.Left + 2, meeting.Bounds.Top + 2)));
            Assert.Equal(Monday.AddDays(1).AddHours(10), s.HitTestCell(new Point(meeting.Bounds.Left + 2, meeting.Bounds.Top + 2)).Date);

            // Lunch starts halfway through the meeting, so the two overlap for 30 minutes.
            Add("Lunch", Monday.AddDays(1).AddHours(10.5), TimeSpan.FromHours(1));
            // Both items are read after the second Add, once the overlap has been laid out.
            meeting = Items("Meeting").Single();
            AppointmentItem lunch = Items("Lunch").Single();
            // Overlapping items share the column equally, to within one pixel. Lunch starts at or
            // after Meeting's right edge, with one pixel allowed.
            Assert.Equal(meeting.Bounds.Width, lunch.Bounds.Width, 1);
            Assert.True(lunch.Bounds.Left >= meeting.Bounds.Right - 1);

            // taken off the page and put back, as on a tab switch, the scheduler keeps its appointments and navigates
            PageHost.Show(new Canvas());
            // After re-showing, the visible range moves a week away and back before the checks, so
            // the count and the single Lunch item show that nothing was lost or duplicated.
            PageHost.Show(s);
            s.GoToDate(Monday.AddDays(7));
            s.GoToDate(Monday);
            Assert.Equal(2, s.Appointments.Count);
            Assert.Single(Items("Lunch"));
        }

        [Fact]
        public void AllDayAppointmentsStandInTheAllDayAreaAndTheMonthShowsThemInTheirCells()
        {
            Scheduler s = Scheduler;
            // This all-day appointment is added directly rather than through Add, so no pump runs
            // for it until Add is called for the call below.
            IAppointment trip = s.CreateAppointment();
            trip.Subject = "Trip";
            trip.IsAllDay = true;
            trip.From = Monday.AddDays(2);
            trip.To = Monday.AddDays(3);
            s.AddAppointment(trip);
            Add("Call", Monday.AddDays(3).AddHours(9), TimeSpan.FromMinutes(30));
            DayViewAllDayArea allDay = Find<DayViewAllDayArea>(s);
            // The trip appears in the all-day strip exactly once, while the timed call stands only
            // in the time grid.
            Assert.Single(All<AppointmentItem>(allDay), i => i.Appointment == trip);
            Assert.DoesNotContain(All<AppointmentItem>(allDay), i => i.Appointment.Subject == "Call");

            // The month view has no separate strip: both the all-day and the timed appointment
            // appear among its items.
            s.DisplayViewMode = ViewMode.Month;
            Plugin.Pump();
            MonthViewArea month = (MonthViewArea)s.ViewElement;
            Assert.Contains(All<AppointmentItem>(month), i => i.Appointment == trip);
            Assert.Contains(All<AppointmentItem>(month), i => i.Appointment.Subject == "Call");
        }

        [Fact]
        public void DeleteAppointmentRemovesItUnlessAHandlerCancels()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            // The handler vetoes by subject, so renaming the same appointment decides whether each
            // DeleteAppointment call goes through.
            s.AppointmentDeleting += (o, e) => e.Cancel = e.Appointment.Subject == "Keep";
            meeting.Subject = "Keep";
            s.DeleteAppointment(meeting);
            // A cancelled delete leaves the appointment in the collection.
            Assert.Contains(meeting, s.Appointments);
            meeting.Subject = "Meeting";
            s.DeleteAppointment(meeting);
            // After the allowed delete, the appointment is gone from the data and, once pumped,
            // from the visual items.
            Plugin.Pump();
            Assert.DoesNotContain(meeting, s.Appointments);
            Assert.Empty(Items("Meeting"));
        }
    }
}
namespace RalleLio.Tests
{
    public class SchedulerInteractionTests : SchedulerPage
    {

        [Fact]
        public void DraggingOverTheCellsSelectsThemAndTheContextMenuMakesANewAppointmentThere()
        {
            Scheduler s = Scheduler;
            var area = (DayViewArea)s.ViewElement;
            Canvas cells = Part<Canvas>(area, "CellsArea");
            // HitTestCell on the area takes a point in the area's content. A y of 16 slots plus 5
            // pixels falls in the 8:00 slot (16 × 30 minutes), and an x of 200 falls in the
            // Monday.AddDays(1) column.
            SchedulerCell first = area.HitTestCell(new Point(200, 16 * s.TimeslotHeight + 5));
            // The cell's top-left corner plus 5 pixels is mapped from the cells canvas into
            // scheduler coordinates for Plugin's mouse input.
            Point from = cells.TransformToVisual(s).Transform(new Point(first.Bounds.Left + 5, first.Bounds.Top + 5));
            // Two slot heights lower is the 9:00 slot, so the drag covers three cells.
            Point to = new Point(from.X, from.Y + 2 * s.TimeslotHeight);
            Plugin.MouseDown(from);
            Plugin.MouseMove(to);
            Plugin.MouseUp(to);
            // The selected cells have no set order, so their hours are sorted before comparing: 8,
            // 8.5, 9.
            Assert.Equal(new[] { 8, 8.5, 9 }, s.SelectedCells.Select(c => c.Date.TimeOfDay.TotalHours).OrderBy(h => h).ToArray());
            Assert.All(s.SelectedCells, c => Assert.Equal(Monday.AddDays(1), c.Date.Date));

            // A right click inside the selection, on the 8:30 cell, keeps all three cells
            // selected.
            Plugin.RightClick(new Point(from.X, from.Y + s.TimeslotHeight));
            Assert.Equal(3, s.SelectedCells.Length);
            Plugin.Click(s.GetContextMenuItem("New Appointment"));
            AppointmentDialog dialog = Plugin.Roots.SelectMany(r => All<AppointmentDialog>(r)).Single();
            // The new appointment spans the selection: from the start of the first cell, 8:00, to
            // the end of the last, 9:00 plus 30 minutes.
            Assert.Equal(Monday.AddDays(1).AddHours(8), ((DateTimePicker)dialog.FindName("FromDateTimePicker")).SelectedDate);
            Assert.Equal(Monday.AddDays(1).AddHours(9.5), ((DateTimePicker)dialog.FindName("ToDateTimePicker")).SelectedDate);
        }

        [Fact]
        public void InTheMonthADraggedAppointmentTakesTheDayItIsDroppedOnAndKeepsItsTime()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            s.DisplayViewMode = ViewMode.Month;
            Plugin.Pump();
            AppointmentItem item = Items("Meeting").Single();
            // Month items take the month view's fixed AppointmentHeight.
            Assert.Equal(s.GetMonthView().AppointmentHeight, item.ActualHeight);
            Point start = PointOf(item);
            // The first click selects the item. ClickOnce's wait keeps the following press from
            // counting as a double click.
            ClickOnce(start);
            // A 10-pixel move comes first, then the release two item widths to the right. The test
            // expects this to land two day cells over, on Wednesday.
            Plugin.MouseDown(start);
            Plugin.MouseMove(new Point(start.X + 10, start.Y));
            Plugin.MouseMove(new Point(start.X + 2 * item.ActualWidth, start.Y));
            Plugin.MouseUp(new Point(start.X + 2 * item.ActualWidth, start.Y));
            // Only the date changes: the 10:00 start and the one-hour duration are kept.
            Assert.Equal(Monday.AddDays(2).AddHours(10), meeting.From);
            Assert.Equal(TimeSpan.FromHours(1), meeting.Duration);
        }

        [Fact]
        public void DraggingASelectedAppointmentMovesItToTheCellItIsDroppedOn()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddDays(1).AddHours(10), TimeSpan.FromHours(1));
            AppointmentItem item = Items("Meeting").Single();
            // A single click selects the item. The selection shows both on the item and as
            // SelectedAppointment.
            Point start = PointOf(item);
            ClickOnce(start);
            Assert.True(Items("Meeting").Single().IsSelected);
            Assert.Same(meeting, s.SelectedAppointment);

            item = Items("Meeting").Single();
            start = PointOf(item);
            var edits = new List<EditAction>();
            // Records the action of each AppointmentEdited event so the edits can be counted.
            s.AppointmentEdited += (o, e) => edits.Add(e.Action);
            Plugin.MouseDown(start);
            Plugin.MouseMove(new Point(start.X + 10, start.Y));
            // The drop point is one item width to the right, the next day's column, and two slots
            // plus 5 pixels down, one hour later. So Tuesday 10:00 becomes Wednesday 11:00.
            Plugin.MouseMove(new Point(start.X + item.ActualWidth, start.Y + 2 * s.TimeslotHeight + 5));
            Plugin.MouseUp(new Point(start.X + item.ActualWidth, start.Y + 2 * s.TimeslotHeight + 5));
            Assert.Equal(Monday.AddDays(2).AddHours(11), meeting.From);
            Assert.Equal(TimeSpan.FromHours(1), meeting.Duration);
            // The drag raises AppointmentEdited exactly once, with the Move action.
            Assert.Equal(EditAction.Move, Assert.Single(edits));

            // AppointmentEditing can refuse the move: the drop leaves the appointment where it was.
            s.AppointmentEditing += (o, e) => e.Cancel = e.Action == EditAction.Move;
            // This drag starts from the item's new place and drops one column to the right in the
            // same slot, which would move it a day later at the same time.
            start = PointOf(Items("Meeting").Single());
            Plugin.MouseDown(start);
            Plugin.MouseMove(new Point(start.X + 10, start.Y));
            Plugin.MouseMove(new Point(start.X + item.ActualWidth, start.Y + 5));
            Plugin.MouseUp(new Point(start.X + item.ActualWidth, start.Y + 5));
            // The refused move leaves From at Wednesday 11:00 and raises no further
            // AppointmentEdited.
            Assert.Equal(Monday.AddDays(2).AddHours(11), meeting.From);
            Assert.Single(edits);
        }
    }
}

namespace RalleLio.Tests
{
    /// <summary>
    /// Dialog parts here are reached with FindName through Named, not by walking the tree.
    /// </summary>
    public class SchedulerDialogTests : SchedulerPage
    {

        [Fact]
        public void TheAppointmentDialogEditsTheAppointmentOnOkAndLeavesItOnCancel()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            // The dialog is found across all Plugin roots, and Single also checks that only one
            // appointment dialog exists.
            s.ShowAppointmentDialog(meeting);
            AppointmentDialog dialog = Plugin.Roots.SelectMany(r => All<AppointmentDialog>(r)).Single();
            Assert.Equal("Meeting", Named<RalleLio.Silverlight.Controls.TextBox>(dialog, "SubjectTextBox").Text);
            DateTimePicker from = Named<DateTimePicker>(dialog, "FromDateTimePicker"), to = Named<DateTimePicker>(dialog, "ToDateTimePicker");
            // The dialog opens with the appointment's current end.
            Assert.Equal(meeting.To, to.SelectedDate);

            // An end before the start is refused: the dialog stays open and shows the prompt.
            to.SelectedDate = meeting.From.AddHours(-1);
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            Assert.True(dialog.IsOpen);
            // The refused OK writes nothing back, so To is still 11:00.
            Assert.Equal(Monday.AddHours(11), meeting.To);

            Named<RalleLio.Silverlight.Controls.TextBox>(dialog, "SubjectTextBox").Text = "Review";
            to.SelectedDate = meeting.From.AddHours(2);
            // Cancel closes the dialog and discards both the new subject and the two-hour end.
            Plugin.Click(Named<FrameworkElement>(dialog, "CancelButton"));
            Assert.False(dialog.IsOpen);
            Assert.Equal("Meeting", meeting.Subject);
            Assert.Equal(Monday.AddHours(11), meeting.To);

            // Two resources and two categories are added, and the assertions below expect index 1
            // in each combo box to pick the second one added: urgent and room.
            var room = new Resource("Room", new SolidColorBrush(Colors.Blue), new SolidColorBrush(Colors.Blue), new Thickness(1));
            s.Resources.Add(new Resource("Desk", new SolidColorBrush(Colors.Gray), new SolidColorBrush(Colors.Gray), new Thickness(1)));
            s.Resources.Add(room);
            var urgent = new AppointmentCategory("Urgent");
            s.AppointmentCategoriesContainer.Categories.Add(new AppointmentCategory("Routine"));
            s.AppointmentCategoriesContainer.Categories.Add(urgent);
            // The same dialog instance is reused: the variables kept from the first opening still
            // reach its parts.
            s.ShowAppointmentDialog(meeting);
            Named<RalleLio.Silverlight.Controls.TextBox>(dialog, "SubjectTextBox").Text = "Review";
            to.SelectedDate = meeting.From.AddHours(2);
            Named<RalleLio.Silverlight.Controls.ComboBox>(dialog, "CategoryComboBox").SelectedIndex = 1;
            Named<RalleLio.Silverlight.Controls.ComboBox>(dialog, "ResourceComboBox").SelectedIndex = 1;
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            Assert.False(dialog.IsOpen);
            Assert.Equal("Review", meeting.Subject);
            // The new end is From plus two hours: 10:00 + 2 = 12:00.
            Assert.Equal(Monday.AddHours(12), meeting.To);
            Assert.Same(urgent, meeting.Category);
            // The resource is stored as its Id, while the category is stored as the object itself.
            Assert.Equal(room.Id, meeting.ResourceId);
            // Exactly one item carries the new subject after OK.
            Assert.Single(Items("Review"));

            // the next new appointment starts with no category and no resource
            IAppointment next = s.CreateAppointment();
            // A dialog opened after one that set both combo boxes starts with no category (index
            // −1) and no resource selected, so the choices do not carry over.
            next.From = Monday.AddHours(15);
            next.To = Monday.AddHours(16);
            s.ShowAppointmentDialog(next);
            Assert.Equal(-1, Named<RalleLio.Silverlight.Controls.ComboBox>(dialog, "CategoryComboBox").SelectedIndex);
            Assert.Null(Named<RalleLio.Silverlight.Controls.ComboBox>(dialog, "ResourceComboBox").SelectedItem);
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            // Pressing OK with nothing chosen leaves Category null.
            Assert.Null(next.Category);

            // A cleared start is refused too: the dialog stays open.
            s.ShowAppointmentDialog(meeting);
            from.SelectedDate = null;
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            Assert.True(dialog.IsOpen);
            // The stored start remains 10:00.
            Assert.Equal(Monday.AddHours(10), meeting.From);
        }

        [Fact]
        public void DoubleClickingACellOpensTheDialogForANewAppointmentThereAndOkAddsIt()
        {
            Scheduler s = Scheduler;
            var area = (DayViewArea)s.ViewElement;
            s.GoToTime(new TimeSpan(9, 0, 0));
            Plugin.Pump();
            Canvas cells = Part<Canvas>(area, "CellsArea");
            // After scrolling to 9:00, the cell at 18 slots plus 5 pixels in content coordinates
            // is Tuesday 9:00, since 18 × 30 minutes is 9 hours.
            SchedulerCell cell = area.HitTestCell(new Point(200, 18 * s.TimeslotHeight + 5));
            Assert.Equal(Monday.AddDays(1).AddHours(9), cell.Date);
            Point click = cells.TransformToVisual(s).Transform(new Point(cell.Bounds.Left + 5, cell.Bounds.Top + 5));
            var created = new List<IAppointment>();
            s.AppointmentCreated += (o, e) => created.Add(e.Appointment);
            // Two presses with no pause between them form a double click, unlike ClickOnce, which
            // waits past the double-click window.
            Plugin.MouseDown(click);
            Plugin.MouseUp(click);
            Plugin.MouseDown(click);
            Plugin.MouseUp(click);
            AppointmentDialog dialog = Plugin.Roots.SelectMany(r => All<AppointmentDialog>(r)).Single();
            Assert.True(dialog.IsOpen);
            // The new appointment covers exactly the clicked cell: one 30-minute slot.
            Assert.Equal(cell.Date, Named<DateTimePicker>(dialog, "FromDateTimePicker").SelectedDate);
            Assert.Equal(cell.Date.AddMinutes(30), Named<DateTimePicker>(dialog, "ToDateTimePicker").SelectedDate);
            Named<RalleLio.Silverlight.Controls.TextBox>(dialog, "SubjectTextBox").Text = "Standup";
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            // OK adds the appointment, which is now the scheduler's only one, and
            // AppointmentCreated fires once with it.
            IAppointment standup = s.Appointments.Single();
            Assert.Equal("Standup", standup.Subject);
            Assert.Equal(cell.Date, standup.From);
            Assert.Equal(new[] { standup }, created);
            Assert.Single(Items("Standup"));
        }

        /// <summary>
        /// Looks a part up by name through FindName and casts it. The cast throws
        /// InvalidCastException when the name refers to another type, and a missing name gives
        /// null.
        /// </summary>
        static T Named<T>(FrameworkElement page, string name) where T : class
        {
            return (T)page.FindName(name);
        }
    }
}

namespace RalleLio.Tests
{
    public class SchedulerRecurrenceTests : SchedulerPage
    {

        static T Named<T>(FrameworkElement page, string name) where T : class
        {
            return (T)page.FindName(name);
        }

        /// <summary>
        /// Pumps so that a dialog just opened is in the tree, then takes the last T found over
        /// Plugin.Roots in enumeration order; Last throws when there is none. It is used where
        /// several dialogs are open together, such as the recurrence dialog over the appointment
        /// dialog.
        /// </summary>
        static T Window<T>() where T : UIElement
        {
            Plugin.Pump();
            return Plugin.Roots.SelectMany(r => All<T>(r)).Last();
        }

        [Fact]
        public void TheRecurrenceDialogMakesAWeeklyPatternWhoseOccurrencesTheViewShows()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            s.ShowAppointmentDialog(meeting);
            AppointmentDialog dialog = Window<AppointmentDialog>();
            // Checking Repeat in the appointment dialog opens the recurrence dialog on top of it.
            Plugin.Click(Named<FrameworkElement>(dialog, "RepeatCheckBox"));
            RecurrenceDialog recurrence = Window<RecurrenceDialog>();
            Assert.True(recurrence.IsOpen);
            Plugin.Click(Named<FrameworkElement>(recurrence, "WeeklyButton"));
            WeekPatternControl week = Named<WeekPatternControl>(recurrence, "WeekControl");
            Plugin.Click(Named<FrameworkElement>(week, "MondayCheckbox"));
            Plugin.Click(Named<FrameworkElement>(week, "WednesdayCheckbox"));
            // The pattern repeats every one week on Monday and Wednesday and ends on
            // Monday.AddDays(8), the Tuesday of the next week.
            Named<SpinEditor>(week, "WeekEditor").Value = 1;
            Plugin.Click(Named<FrameworkElement>(recurrence, "ToButton"));
            Named<DateTimePicker>(recurrence, "RecurrenceRangeToDateTimePicker").SelectedDate = Monday.AddDays(8);
            Plugin.Click(Named<FrameworkElement>(recurrence, "OKButton"));
            // The recurrence dialog closes on its own OK, and the appointment dialog's OK then
            // stores the pattern.
            Assert.False(recurrence.IsOpen);
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            Plugin.Pump();

            WeekRecurrencePattern pattern = Assert.IsType<WeekRecurrencePattern>(meeting.RecurrencePattern);
            Assert.Equal(WeekDays.Monday | WeekDays.Wednesday, pattern.WeekDays);
            // Within Monday's week, both the Monday and the Wednesday occurrence show at 10:00.
            Assert.Equal(new[] { Monday.AddHours(10), Monday.AddDays(2).AddHours(10) },
                Items("Meeting").Select(i => i.From).OrderBy(d => d).ToArray());
            // In the next week only Monday, day 7, falls before the range end at day 8; Wednesday,
            // day 9, does not.
            s.GoToDate(Monday.AddDays(7));
            Plugin.Pump();
            Assert.Equal(new[] { Monday.AddDays(7).AddHours(10) }, Items("Meeting").Select(i => i.From).ToArray());

            // An all-day trip on Monday, which is then made recurring until Monday.AddDays(21).
            IAppointment trip = s.CreateAppointment();
            trip.Subject = "Trip";
            trip.IsAllDay = true;
            trip.From = Monday;
            trip.To = Monday.AddDays(1);
            s.AddAppointment(trip);
            s.ShowAppointmentDialog(trip);
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "RepeatCheckBox"));
            recurrence = Window<RecurrenceDialog>();
            Plugin.Click(Named<FrameworkElement>(recurrence, "ToButton"));
            Named<DateTimePicker>(recurrence, "RecurrenceRangeToDateTimePicker").SelectedDate = Monday.AddDays(21);
            Plugin.Click(Named<FrameworkElement>(recurrence, "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "OKButton"));
            // Opening a recurring appointment first asks whether to open the occurrence or the
            // series. OK with the default choice then opens the appointment dialog, where
            // EditHyperlinkButton reopens the recurrence dialog, and both are confirmed without
            // changes.
            s.ShowAppointmentDialog(trip);
            Plugin.Click(Named<FrameworkElement>(Window<OccurenceAppointmentDialog>(), "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "EditHyperlinkButton"));
            Plugin.Click(Named<FrameworkElement>(Window<RecurrenceDialog>(), "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "OKButton"));
            // The expected end, Monday.AddDays(2), is the same value the escape test expects for
            // an all-day trip set from Monday to Monday.AddDays(1). Only the date part of the
            // range end is compared.
            Assert.Equal(Monday.AddDays(2), trip.To);
            Assert.Equal(Monday.AddDays(21), trip.RecurrencePattern.To.Date);
        }

        [Fact]
        public void TheDayMonthAndYearPatternControlsMakeTheirPatterns()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            s.ShowAppointmentDialog(meeting);
            AppointmentDialog dialog = Window<AppointmentDialog>();
            Plugin.Click(Named<FrameworkElement>(dialog, "RepeatCheckBox"));
            RecurrenceDialog recurrence = Window<RecurrenceDialog>();
            Plugin.Click(Named<FrameworkElement>(recurrence, "DailyButton"));
            // A daily pattern set to every weekday rather than to every n days.
            Plugin.Click(Named<FrameworkElement>(Named<DayPatternControl>(recurrence, "DayControl"), "EveryWeekDayButton"));
            Plugin.Click(Named<FrameworkElement>(recurrence, "OKButton"));
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            Plugin.Pump();
            Assert.True(Assert.IsType<DayRecurrencePattern>(meeting.RecurrencePattern).IsEveryWeekDay);
            // Every weekday gives one occurrence per day of the work week: five items.
            Assert.Equal(5, Items("Meeting").Count());

            // The series is reopened through the occurrence prompt and the Edit link, as in the
            // weekly test.
            s.ShowAppointmentDialog(meeting);
            Plugin.Click(Named<FrameworkElement>(Window<OccurenceAppointmentDialog>(), "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "EditHyperlinkButton"));
            recurrence = Window<RecurrenceDialog>();
            Plugin.Click(Named<FrameworkElement>(recurrence, "MonthlyButton"));
            MonthPatternControl month = Named<MonthPatternControl>(recurrence, "MonthControl");
            // The pattern is day 16 of every one month. Within Monday's week only Wednesday is the
            // 16th, so one item shows.
            Named<SpinEditor>(month, "DayEditor").Value = 16;
            Named<SpinEditor>(month, "MonthEditor").Value = 1;
            Plugin.Click(Named<FrameworkElement>(recurrence, "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "OKButton"));
            Plugin.Pump();
            Assert.Equal(16, Assert.IsType<MonthRecurrencePattern>(meeting.RecurrencePattern).DayNumber);
            Assert.Equal(new[] { 16 }, Items("Meeting").Select(i => i.From.Day).ToArray());
            // A monthly pattern on day 31, starting in a 30-day month, gives that month's 30th for
            // occurrence 0: a day past the month's end falls back to its last day.
            Assert.Equal(new DateTime(2027, 4, 30), new MonthRecurrencePattern(new DateTime(2027, 4, 1), 31).GetNewOccurenceDate(0, null));

            s.ShowAppointmentDialog(meeting);
            Plugin.Click(Named<FrameworkElement>(Window<OccurenceAppointmentDialog>(), "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "EditHyperlinkButton"));
            recurrence = Window<RecurrenceDialog>();
            Plugin.Click(Named<FrameworkElement>(recurrence, "YearlyButton"));
            YearPatternControl year = Named<YearPatternControl>(recurrence, "YearControl");
            // The pattern is every one year on the date picked, three days after Monday, which
            // gives month 12 and day 17.
            Named<SpinEditor>(year, "YearEditor").Value = 1;
            Named<DateTimePicker>(year, "YearDateTimePicker").SelectedDate = Monday.AddDays(3);
            Plugin.Click(Named<FrameworkElement>(recurrence, "OKButton"));
            Plugin.Click(Named<FrameworkElement>(Window<AppointmentDialog>(), "OKButton"));
            Plugin.Pump();
            YearRecurrencePattern yearly = Assert.IsType<YearRecurrencePattern>(meeting.RecurrencePattern);
            Assert.Equal(new[] { 12, 17 }, new[] { yearly.MonthNumber, yearly.DayNumber });
            // Only the 17th, the Thursday, shows in the week.
            Assert.Equal(new[] { 17 }, Items("Meeting").Select(i => i.From.Day).ToArray());
            // The pattern is every year on February 29, starting in a non-leap year. Occurrence 1
            // falls in the next year, a leap year, on the 29th.
            Assert.Equal(new DateTime(2028, 2, 29), new YearRecurrencePattern(new DateTime(2027, 1, 1), 2, 29, 1).GetNewOccurenceDate(1, null));
        }

        [Fact]
        public void OpeningAnOccurrenceAsksOccurrenceOrSeriesAndEditsTheOccurrenceAlone()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = s.CreateAppointment();
            meeting.Subject = "Meeting";
            meeting.From = Monday.AddHours(10);
            meeting.To = meeting.From.AddHours(1);
            // The pattern is built in code, without the dialog: Monday and Wednesday every week
            // from the meeting's start, with no end set.
            meeting.RecurrencePattern = new WeekRecurrencePattern(meeting.From, WeekDays.Monday | WeekDays.Wednesday, 1);
            s.AddAppointment(meeting);
            Plugin.Pump();
            // The Wednesday item (day 16) carries an occurrence appointment whose RootAppointment
            // is the series object.
            IAppointment wednesday = Items("Meeting").Single(i => i.From.Day == 16).Appointment;
            Assert.Same(meeting, wednesday.RootAppointment);

            // Choosing OccurenceButton before OK edits that single occurrence, which the
            // appointment dialog then holds as EditAppointment.
            s.ShowAppointmentDialog(wednesday);
            OccurenceAppointmentDialog ask = Window<OccurenceAppointmentDialog>();
            Plugin.Click(Named<FrameworkElement>(ask, "OccurenceButton"));
            Plugin.Click(Named<FrameworkElement>(ask, "OKButton"));
            AppointmentDialog dialog = Window<AppointmentDialog>();
            Assert.True(dialog.IsOpen);
            Assert.Same(wednesday, dialog.EditAppointment);
            Named<RalleLio.Silverlight.Controls.TextBox>(dialog, "SubjectTextBox").Text = "Review";
            Plugin.Click(Named<FrameworkElement>(dialog, "OKButton"));
            Plugin.Pump();
            // Only Wednesday is renamed; Monday's occurrence and the series keep their subject.
            Assert.Equal(new[] { 16 }, Items("Review").Select(i => i.From.Day).ToArray());
            Assert.Equal(new[] { 14 }, Items("Meeting").Select(i => i.From.Day).ToArray());
            Assert.Equal("Meeting", meeting.Subject);
        }
    }
}

namespace RalleLio.Tests
{
    public class SchedulerResourceTests : SchedulerPage
    {

        [Fact]
        public void TheResourceTabsSwitchTheResourceWhoseAppointmentsTheViewShows()
        {
            Scheduler s = Scheduler;
            // With grouping on, the ResourceNavigator is visible and offers one tab per resource.
            s.IsResourceGroupingEnabled = true;
            Resource anna = new Resource("Anna", new SolidColorBrush(Colors.Blue), new SolidColorBrush(Colors.Blue), new Thickness(1)), ben = new Resource("Ben", new SolidColorBrush(Colors.Red), new SolidColorBrush(Colors.Red), new Thickness(1));
            s.Resources.Add(anna);
            s.Resources.Add(ben);
            // ResourceId is set after Add, so the pump below lets the view place the items by
            // resource.
            Add("Anna's", Monday.AddHours(9), TimeSpan.FromHours(1)).ResourceId = anna.Id;
            Add("Ben's", Monday.AddHours(11), TimeSpan.FromHours(1)).ResourceId = ben.Id;
            Plugin.Pump();

            ResourceNavigation tabs = Part<ResourceNavigation>(s, "ResourceNavigator");
            Assert.Equal(Visibility.Visible, tabs.Visibility);
            ResourceNavigationItem[] items = tabs.Items.Cast<ResourceNavigationItem>().ToArray();
            // The tabs follow the order in which the resources were added, with each name as
            // Header.
            Assert.Equal(new object[] { "Anna", "Ben" }, items.Select(i => i.Header).ToArray());

            // Selecting Ben's tab sets the view's SelectedResource and hides the appointments of
            // the other resource; selecting Anna's tab switches back.
            Plugin.Click(items[1]);
            Assert.Same(ben, tabs.GetSelectedResource());
            Assert.Same(ben, s.View.SelectedResource);
            Assert.Empty(Items("Anna's"));
            Assert.Single(Items("Ben's"));
            Plugin.Click(items[0]);
            Assert.Single(Items("Anna's"));
            Assert.Empty(Items("Ben's"));
        }
    }
}

namespace RalleLio.Tests
{
    public class SchedulerDataBindingTests : SchedulerPage
    {
        /// <summary>
        /// Source row for the appointment mapping: a plain class with no change notification.
        /// </summary>
        public class Row
        {
            public string Title { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }

        /// <summary>
        /// Source item for resources; only FullName is mapped.
        /// </summary>
        public class Person
        {
            public string FullName { get; set; }
        }

        [Fact]
        public void MappingsLoadAppointmentsAndResourcesFromTheSourceAndEditsAreWrittenBack()
        {
            Scheduler s = Scheduler;
            // Appointments come from an ObservableCollection, and resources from a plain List.
            var rows = new ObservableCollection<Row> { new Row { Title = "Audit", Start = Monday.AddHours(13), End = Monday.AddHours(15) } };
            var people = new List<Person> { new Person { FullName = "Anna" }, new Person { FullName = "Ben" } };
            var mapping = new AppointmentMapping();
            // Each MappingProperty pairs a scheduler property with a source property: Subject with
            // Title, From with Start, and To with End.
            mapping.Mappings.Add(new MappingProperty("Subject", "Title"));
            mapping.Mappings.Add(new MappingProperty("From", "Start"));
            mapping.Mappings.Add(new MappingProperty("To", "End"));
            var resourceMapping = new ResourceMapping();
            resourceMapping.Mappings.Add(new MappingProperty("Name", "FullName"));
            s.AppointmentMapping = mapping;
            s.ResourceMapping = resourceMapping;
            s.AppointmentsSource = rows;
            s.ResourcesSource = people;
            // With AutoUpdateDataProvider set, the edits below are written back into rows.
            // DataBind loads both sources.
            s.AutoUpdateDataProvider = true;
            s.DataBind();
            Plugin.Pump();

            Assert.Equal(SchedulerBindingState.Bound, s.BindingState);
            IAppointment audit = s.Appointments.Single();
            Assert.Equal("Audit", audit.Subject);
            Assert.Equal(Monday.AddHours(13), audit.From);
            Assert.Single(Items("Audit"));
            // Each Person gives one resource, named from FullName, in list order.
            Assert.Equal(new[] { "Anna", "Ben" }, s.Resources.Select(r => r.Name).ToArray());

            // A subject change goes straight into the row's Title.
            audit.Subject = "Tax audit";
            Assert.Equal("Tax audit", rows[0].Title);
            // A new appointment appends a row with the mapped fields: 16:00 plus one hour gives an
            // End of 17:00.
            Add("Review", Monday.AddHours(16), TimeSpan.FromHours(1));
            Assert.Equal(2, rows.Count);
            Assert.Equal("Review", rows[1].Title);
            Assert.Equal(Monday.AddHours(17), rows[1].End);
            // Deleting Audit removes its row, leaving only Review.
            s.DeleteAppointment(audit);
            Assert.Equal(new[] { "Review" }, rows.Select(r => r.Title).ToArray());
        }
    }
}

namespace RalleLio.Tests
{
    public class SchedulerMenuAndCommandTests : SchedulerPage
    {

        [Fact]
        public void TheContextMenuOfAnAppointmentDeletesItAndTheMenuOverTheTimesSetsTheTimeslotLength()
        {
            Scheduler s = Scheduler;
            // A right click on an appointment opens the appointment menu. It has Edit Appointment
            // enabled and no timeslot-length items, and Delete Appointment removes the meeting.
            IAppointment meeting = Add("Meeting", Monday.AddHours(1), TimeSpan.FromHours(1));
            Plugin.RightClick(PointOf(Items("Meeting").Single()));
            Assert.True(s.GetContextMenuItem("Edit Appointment").IsEnabled);
            Assert.Null(s.GetContextMenuItem("15 Minutes"));
            Plugin.Click(s.GetContextMenuItem("Delete Appointment"));
            Assert.Empty(s.Appointments);

            // A right click on a slot of the time ruler opens the other menu, which has the
            // timeslot lengths and no Edit Appointment.
            TimeslotsPresenter times = Find<TimeslotsPresenter>(s);
            Plugin.RightClick(Plugin.CenterOf(Find<TimeslotPresenterPart>(times)));
            Assert.Null(s.GetContextMenuItem("Edit Appointment"));
            // Choosing 15 Minutes sets TimeslotType. After the pump the view uses 15-minute slots,
            // 24 × 4 = 96 in the day.
            Plugin.Click(s.GetContextMenuItem("15 Minutes"));
            Assert.Equal(TimeslotTypes.QuarterHour, s.TimeslotType);
            Plugin.Pump();
            Assert.Equal(15, s.View.TimeslotMinutes);
            Assert.Equal(96, times.GetTimeslotsCount());
        }

        [Fact]
        public void NewRecurringAppointmentOpensTheRecurrenceDialogOverTheAppointmentDialogOnly()
        {
            Scheduler s = Scheduler;
            // From the cells' menu, New Recurring Appointment opens both the appointment dialog
            // and the recurrence dialog.
            Plugin.RightClick(Plugin.CenterOf(Part<Canvas>(s.ViewElement, "CellsArea")));
            Plugin.Click(s.GetContextMenuItem("New Recurring Appointment"));
            AppointmentDialog dialog = Plugin.Roots.SelectMany(r => All<AppointmentDialog>(r)).Single();
            RecurrenceDialog recurrence = Plugin.Roots.SelectMany(r => All<RecurrenceDialog>(r)).Single();
            Assert.True(dialog.IsOpen && recurrence.IsOpen);
            // Both dialogs are dismissed by setting DialogResult to false.
            recurrence.DialogResult = dialog.DialogResult = false;
            // For an appointment with no recurrence, the same dialog instance opens alone and the
            // recurrence dialog stays closed.
            s.ShowAppointmentDialog(Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1)));
            Assert.True(dialog.IsOpen);
            Assert.False(recurrence.IsOpen);
        }

        [Fact]
        public void TheCommandsSwitchTheViewAndOpenTheAppointmentDialog()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            // The commands are executed with the scheduler as the first argument. The dialog
            // command takes the appointment as its second.
            SchedulerCommands.DisplayMonthViewCommand.Execute(s, null);
            Assert.Equal(ViewMode.Month, s.DisplayViewMode);
            SchedulerCommands.DisplayDayViewCommand.Execute(s, null);
            Assert.Equal(ViewMode.Day, s.DisplayViewMode);
            SchedulerCommands.ShowAppointmentDialogCommand.Execute(s, meeting);
            AppointmentDialog dialog = Plugin.Roots.SelectMany(r => All<AppointmentDialog>(r)).Single();
            Assert.True(dialog.IsOpen);
            Assert.Same(meeting, dialog.EditAppointment);
        }
    }
}

namespace RalleLio.Tests
{
    public class SchedulerExampleTests
    {
        [Fact]
        public void TheExampleShowsTheWeekWithItsAppointmentsAndResourcesAndMovesAndSwitchesThemByCommands()
        {
            int exitCode;
            // Runs the example in a launcher process with three commands in order: next week,
            // previous week, then selecting the Lab resource tab.
            string output = LauncherProcess.Run("examples/Scheduler.xaml", out exitCode, "click RightNavigationButton", "click LeftNavigationButton", "select ResourceNavigator Lab");
            Assert.Equal(0, exitCode);
            // The dump is split at each newline followed by "> ": the initial state plus one part
            // per command, four parts in all.
            string[] steps = output.Split(new[] { "\n> " }, StringSplitOptions.None);
            Assert.Equal(4, steps.Length);
            // The initial state has the week button checked, the week header, the Monday column
            // header, and the texts Planning, Lab tests and Meeting room.
            Assert.Contains("ToggleButton 'WeekButton' \"\" IsChecked=True", steps[0]);
            Assert.Contains("TextBlock 'TextBlock' \"December 13 - 19, 2026\"", steps[0]);
            Assert.Contains("TextBlock \"Mon 14\"", steps[0]);
            Assert.Contains("TextBlock \"Planning\"", steps[0]);
            Assert.Contains("TextBlock \"Lab tests\"", steps[0]);
            Assert.Contains("TextBlock \"Meeting room\"", steps[0]);
            // The next week has a new header and no appointment items.
            Assert.Contains("TextBlock 'TextBlock' \"December 20 - 26, 2026\"", steps[1]);
            Assert.DoesNotContain("AppointmentItem", steps[1]);
            // Going back shows Planning again.
            Assert.Contains("TextBlock \"Planning\"", steps[2]);
            // The text from the first ResourceNavigation onward must contain a selected item after
            // the Lab tab is chosen.
            Assert.Contains("IsSelected=True", steps[3].Substring(steps[3].IndexOf("ResourceNavigation", StringComparison.Ordinal)));
            // With Lab selected, the week shows no appointment items.
            Assert.DoesNotContain("AppointmentItem", steps[3]);
        }
    }
}

namespace RalleLio.Tests
{
    public class SchedulerMoreJobsTests : SchedulerPage
    {
        [Fact]
        public void TheNavigationDialogMovesTheViewToTheChosenAppointment()
        {
            Scheduler s = Scheduler;
            // Conference is 43 days later, outside the range visible at the start.
            Add("Meeting", Monday.AddHours(10), TimeSpan.FromHours(1));
            IAppointment later = Add("Conference", Monday.AddDays(43).AddHours(9), TimeSpan.FromHours(2));
            s.OpenNavigationDialog();
            Plugin.Pump();
            NavigationDialog dialog = Plugin.Roots.SelectMany(r => All<NavigationDialog>(r)).Single();
            var appointments = (RalleLio.Silverlight.Controls.ComboBox)dialog.FindName("AppointmentComboBox");
            // Both appointments are listed, and index 1 picks the conference.
            Assert.Equal(2, appointments.Items.Count);
            appointments.SelectedIndex = 1;
            Plugin.Click((FrameworkElement)dialog.FindName("OKButton"));
            Assert.False(dialog.IsOpen);
            // The visible range now contains the conference start, with From inclusive and To
            // exclusive.
            Assert.True(s.View.From <= later.From && later.From < s.View.To);
            Assert.Single(Items("Conference"));
        }

        [Fact]
        public void DraggingTheBottomEdgeOfASelectedAppointmentResizesItUnlessResizeStartingCancels()
        {
            Scheduler s = Scheduler;
            IAppointment meeting = Add("Meeting", Monday.AddDays(1).AddHours(10), TimeSpan.FromHours(1));
            AppointmentItem item = Items("Meeting").Single();
            Point center = PointOf(item);
            // The first click selects the meeting, which the edge drag then resizes.
            ClickOnce(center);

            bool cancel = false;
            // The handler reads the captured cancel variable on each ResizeStarting, so setting it
            // later changes the outcome of the next drag.
            s.ViewElement.ResizeInteraction.ResizeStarting += (o, e) => e.Cancel = cancel;
            // The press is 2 pixels above the item's bottom edge, and the drag goes one slot plus
            // 2 pixels down.
            Point edge = new Point(center.X, center.Y + item.ActualHeight / 2 - 2);
            Point lower = new Point(edge.X, edge.Y + s.TimeslotHeight + 2);
            Plugin.MouseDown(edge);
            Plugin.MouseMove(lower);
            Plugin.MouseUp(lower);
            // The start stays and the end moves one 30-minute slot: 11:00 becomes 11:30.
            Assert.Equal(Monday.AddDays(1).AddHours(10), meeting.From);
            Assert.Equal(Monday.AddDays(1).AddHours(11.5), meeting.To);

            cancel = true;
            item = Items("Meeting").Single();
            // The item is looked up again, and the edge is taken from its new centre and height,
            // now 1.5 hours tall.
            edge = new Point(center.X, PointOf(item).Y + item.ActualHeight / 2 - 2);
            Plugin.MouseDown(edge);
            Plugin.MouseMove(new Point(edge.X, edge.Y + s.TimeslotHeight + 2));
            Plugin.MouseUp(new Point(edge.X, edge.Y + s.TimeslotHeight + 2));
            // The cancelled resize leaves the 1.5-hour duration.
            Assert.Equal(TimeSpan.FromHours(1.5), meeting.Duration);
        }

        [Fact]
        public void EscapeRightAfterPressingTheEdgeOfAnAllDayAppointmentLeavesItAsItWas()
        {
            Scheduler s = Scheduler;
            IAppointment trip = s.CreateAppointment();
            trip.Subject = "Trip";
            trip.IsAllDay = true;
            trip.From = Monday;
            trip.To = Monday.AddDays(1);
            s.AddAppointment(trip);
            s.DisplayViewMode = ViewMode.Month;
            Plugin.Pump();
            AppointmentItem item = Items("Trip").Single();
            Point center = PointOf(item);
            ClickOnce(center);
            // The press is 2 pixels inside the item's right edge, and Escape comes before any
            // move.
            Point edge = new Point(center.X + item.ActualWidth / 2 - 2, center.Y);
            Plugin.MouseDown(edge);
            Plugin.KeyDown(System.Windows.Input.Key.Escape);
            Plugin.MouseUp(edge);
            // The end is unchanged, and the item's opacity is back to fully opaque.
            Assert.Equal(Monday.AddDays(2), trip.To);
            Assert.Equal(1, item.Opacity);
        }

        [Fact]
        public void CategoriesColourTheirAppointmentsAndSpecialDatesAndTimeslotsAreMarked()
        {
            Scheduler s = Scheduler;
            var red = new SolidColorBrush(Colors.Red);
            // StyleNormal sets the category's look; the test checks that its brush becomes the
            // background of the item's DefaultBorder.
            var urgent = new AppointmentCategory("Urgent") { StyleNormal = new StylePart(red, red, new Thickness(1)) };
            s.AppointmentCategoriesContainer.Categories.Add(urgent);
            IAppointment meeting = s.CreateAppointment();
            meeting.Subject = "Meeting";
            meeting.From = Monday.AddHours(10);
            meeting.To = Monday.AddHours(11);
            meeting.Category = urgent;
            s.AddAppointment(meeting);
            // Marks the whole Wednesday and the Tuesday 12:00 slot with red styles; the last
            // argument is null in both.
            s.SpecialDates.Add(new SpecialDateInfo(Monday.AddDays(2), new StylePart(red, red, new Thickness(1)), null));
            s.SpecialTimeslots.Add(new SpecialTimeslotInfo(Monday.AddDays(1).AddHours(12), new StylePart(red, red, new Thickness(1)), null));
            s.RefreshView();
            Plugin.Pump();

            // The background is the same brush object, not merely an equal colour.
            Assert.Same(red, Part<Border>(Items("Meeting").Single(), "DefaultBorder").Background);
            Canvas special = Part<Canvas>(s.ViewElement, "SpecialDatesArea");
            // One border marks the special date. A hit test at its left edge plus 2 and a y of 600
            // falls in Wednesday's column.
            Border marked = (Border)special.Children.Single();
            Assert.Equal(((DayViewArea)s.ViewElement).HitTestCell(new Point(Canvas.GetLeft(marked) + 2, 600)).Date.Date, Monday.AddDays(2));
            // One border in the cells templates area marks the special slot, and its top-left
            // corner plus 2 pixels hit-tests to Tuesday 12:00.
            Border slot = (Border)Part<Canvas>(s.ViewElement, "CellsTemplatesArea").Children.Single();
            Assert.Equal(Monday.AddDays(1).AddHours(12), ((DayViewArea)s.ViewElement).HitTestCell(new Point(Canvas.GetLeft(slot) + 2, Canvas.GetTop(slot) + 2)).Date);
        }

        [Fact]
        public void TheLocalizationGivesTheTextsAndASetStringReplacesOne()
        {
            Scheduler s = Scheduler;
            var german = new SchedulerLocalization();
            // SetString replaces one entry; the other names keep their default texts, such as
            // Delete Appointment.
            german.SetString(SchedulerLocalizationNames.NavigatorWeekButtonName, "Woche");
            Assert.Equal("Woche", german.GetString(SchedulerLocalizationNames.NavigatorWeekButtonName));
            Assert.Equal("Delete Appointment", german.GetString(SchedulerLocalizationNames.ContextMenuDeleteAppointmentName));
            // Assigning the localization and pumping relabels the week button.
            s.Localization = german;
            Plugin.Pump();
            Assert.Equal("Woche", ((ContentControl)Part<FrameworkElement>(s, "WeekButton")).Content);
        }
    }
}
