/*
 * Holds the full type names of the scheduler controls as string constants, one per control.
 * MyPlatformTypes wraps each of them in a TypeIdentifier, and the attribute table builder resolves
 * those identifiers into runtime types.
 */
namespace RalleLio.Silverlight.Controls.Scheduler.Common.VisualStudio.Design
{
    /// <summary>
    /// These are const, so their values are compiled into every assembly that uses them. A change
    /// here takes effect in such an assembly only after it is rebuilt.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The names do not share one namespace. Some sit under
        /// RalleLio.Silverlight.Controls.Scheduler and others directly under
        /// RalleLio.Silverlight.Controls, so copy each name rather than building it from a common
        /// prefix.
        /// </summary>
        public const string STR_RALLELIOSCHEDULER = "RalleLio.Silverlight.Controls.Scheduler.Scheduler";
        /// <summary>
        /// DayViewArea and MonthViewArea here, and MonthViewHeaderPart and DayViewHeaderPart below,
        /// become identifiers in MyPlatformTypes but get no attributes from the attribute table
        /// builder.
        /// </summary>
        public const string STR_DAYVIEWAREA = "RalleLio.Silverlight.Controls.Scheduler.DayViewArea";
        public const string STR_MONTHVIEWAREA = "RalleLio.Silverlight.Controls.Scheduler.MonthViewArea";
        public const string STR_SCHEDULERVIEWELEMENT = "RalleLio.Silverlight.Controls.SchedulerViewElement";
        /// <summary>
        /// The scheduler, the two areas and these two dialogs are the only names that keep the
        /// Scheduler segment.
        /// </summary>
        public const string STR_APPOINTMENTDIALOG = "RalleLio.Silverlight.Controls.Scheduler.AppointmentDialog";
        public const string STR_RECURRENCEDIALOG = "RalleLio.Silverlight.Controls.Scheduler.RecurrenceDialog";
        public const string STR_DAYPATTERN = "RalleLio.Silverlight.Controls.DayPatternControl";
        public const string STR_WEEKPATTERN = "RalleLio.Silverlight.Controls.WeekPatternControl";
        public const string STR_MONTHPATTERN = "RalleLio.Silverlight.Controls.MonthPatternControl";
        public const string STR_YEARPATTERN = "RalleLio.Silverlight.Controls.YearPatternControl";
        public const string STR_NAVIGATIONELEMENT = "RalleLio.Silverlight.Controls.NavigationElement";
        public const string STR_RESOURCENAVIGATION = "RalleLio.Silverlight.Controls.ResourceNavigation";
        public const string STR_RESOURCENAVIGATIONITEM = "RalleLio.Silverlight.Controls.ResourceNavigationItem";
        public const string STR_DAYVIEWHEADER = "RalleLio.Silverlight.Controls.DayViewHeader";
        public const string STR_MONTHVIEWHEADER = "RalleLio.Silverlight.Controls.MonthViewHeader";
        public const string STR_HEADERPART = "RalleLio.Silverlight.Controls.HeaderPart";
        public const string STR_MONTHVIEWHEADERPART = "RalleLio.Silverlight.Controls.MonthViewHeaderPart";
        public const string STR_NAVIGATIONDIALOG = "RalleLio.Silverlight.Controls.NavigationDialog";
        public const string STR_OCCURENCEDIALOG = "RalleLio.Silverlight.Controls.OccurenceAppointmentDialog";
        public const string STR_DAYVIEWHEADERPART = "RalleLio.Silverlight.Controls.DayViewHeaderPart";
        public const string STR_TIMESLOTSPRESENTER = "RalleLio.Silverlight.Controls.TimeslotsPresenter";
        public const string STR_APPOINTMENTITEM = "RalleLio.Silverlight.Controls.AppointmentItem";
        public const string STR_TIMESLOTPRESENTERPART = "RalleLio.Silverlight.Controls.TimeslotPresenterPart";
        public const string STR_MONTHVIEWCELLELEMENT = "RalleLio.Silverlight.Controls.MonthViewCellElement";
      

    }
}
