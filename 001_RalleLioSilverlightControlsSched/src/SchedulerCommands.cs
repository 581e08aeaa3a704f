/*
 * Holds scheduler commands created once in the static constructor. Each command pairs an action
 * that switches the view mode or opens the appointment dialog with a predicate that always allows
 * execution. Every action does nothing when given a null scheduler, so only the two-argument
 * Execute overload reaches the scheduler.
 */
namespace RalleLio.Silverlight.Controls.Scheduler
{
    public static class SchedulerCommands
    {
        /// <summary>
        /// The setters are internal, so other code in the assembly can replace these commands.
        /// </summary>
        public static SchedulerCommand DisplayWeekViewCommand { get; internal set; }
        public static SchedulerCommand DisplayMonthViewCommand { get; internal set; }
        public static SchedulerCommand DisplayDayViewCommand { get; internal set; }
        public static SchedulerCommand DisplayWorkWeekViewCommand  { get; internal set; }
        public static SchedulerCommand ShowAppointmentDialogCommand { get; internal set; }

        static SchedulerCommands()
        {
            DisplayWeekViewCommand = new SchedulerCommand(DisplayWeekView, CanExecuteCommand);
            DisplayWorkWeekViewCommand = new SchedulerCommand(DisplayWorkWeekView, CanExecuteCommand);
            DisplayMonthViewCommand = new SchedulerCommand(DisplayMonthView, CanExecuteCommand);
            DisplayDayViewCommand = new SchedulerCommand(DisplayDayView, CanExecuteCommand);
            ShowAppointmentDialogCommand = new SchedulerCommand(ShowAppointmentDialog, CanExecuteCommand);
        }

        /// <summary>
        /// This always returns true, so CanExecuteChanged fires at most once per command, on the
        /// first CanExecute call.
        /// </summary>
        private static bool CanExecuteCommand(object parameter)
        {
            return true;
        }

        private static void ShowAppointmentDialog(Scheduler scheduler, object parameter)
        {
            if (scheduler == null)
                return;

            // An IAppointment parameter opens the dialog for that appointment; any other
            // parameter, including null, opens it without one.
            if (parameter is IAppointment)
            {
                scheduler.ShowAppointmentDialog(parameter as IAppointment);
            }
            else scheduler.ShowAppointmentDialog();
        }

        private static void DisplayWeekView(Scheduler scheduler, object parameter)
        {
            if (scheduler != null)
                scheduler.DisplayViewMode = ViewMode.Week;
        }

        private static void DisplayWorkWeekView(Scheduler scheduler, object parameter)
        {
            if (scheduler != null)
                scheduler.DisplayViewMode = ViewMode.WorkWeek;
        }

        private static void DisplayMonthView(Scheduler scheduler, object parameter)
        {
            if (scheduler != null)
               scheduler.DisplayViewMode = ViewMode.Month;
        }

        private static void DisplayDayView(Scheduler scheduler, object parameter)
        {
            if (scheduler != null)
                scheduler.DisplayViewMode = ViewMode.Day;
        }
    }
}
