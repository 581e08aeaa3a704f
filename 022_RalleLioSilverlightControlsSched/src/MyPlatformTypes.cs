/*
 * Groups the designer identifiers for the scheduler in nested classes. Control names the
 * framework's Control type by XAML namespace and name, together with its BorderBrush and
 * BorderThickness properties. Scheduler adds one TypeIdentifier per scheduler control, built from
 * the names in Constants. The identifiers are static readonly, so each is created once when its
 * nested class is first used. The attribute table builder then resolves them into types, and
 * SchedulerControlInitializer uses the two property identifiers to set border defaults.
 */
using Microsoft.Windows.Design.Metadata;

namespace RalleLio.Silverlight.Controls.Scheduler.Common.VisualStudio.Design
{
    public class MyPlatformTypes
    {
        /// <summary>
        /// All members are nested classes with static fields, so an instance holds no state.
        /// </summary>
        public MyPlatformTypes()
        {
        }

        public class Control
        {
            /// <summary>
            /// Identified by the standard XAML presentation namespace plus the short name rather
            /// than by a CLR full name, so it refers to the platform's own Control type.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        /// <summary>
        /// Deriving from Control makes its static fields reachable through Scheduler too. So
        /// Scheduler.TypeId names Control, not the scheduler; the scheduler's own identifier is
        /// SchedulerTypeID.
        /// </summary>
        public class Scheduler: Control
        {
            /// <summary>
            /// These use the single-string constructor with a full type name, unlike the
            /// namespace-and-name form used for Control.
            /// </summary>
            public static readonly TypeIdentifier SchedulerTypeID = new TypeIdentifier(Constants.STR_RALLELIOSCHEDULER);
            public static readonly TypeIdentifier DayViewAreaTypeID = new TypeIdentifier(Constants.STR_DAYVIEWAREA);
            public static readonly TypeIdentifier MonthViewAreaTypeID = new TypeIdentifier(Constants.STR_MONTHVIEWAREA);
            public static readonly TypeIdentifier SchedulerViewElementTypeID = new TypeIdentifier(Constants.STR_SCHEDULERVIEWELEMENT);
            public static readonly TypeIdentifier AppointmentDialogTypeID = new TypeIdentifier(Constants.STR_APPOINTMENTDIALOG);
            public static readonly TypeIdentifier RecurrenceDialogTypeID = new TypeIdentifier(Constants.STR_RECURRENCEDIALOG);
            public static readonly TypeIdentifier DayPatternTypeID = new TypeIdentifier(Constants.STR_DAYPATTERN);
            public static readonly TypeIdentifier WeekPatternTypeID = new TypeIdentifier(Constants.STR_WEEKPATTERN);
            public static readonly TypeIdentifier MonthPatternTypeID = new TypeIdentifier(Constants.STR_MONTHPATTERN);
            public static readonly TypeIdentifier YearPatternTypeID = new TypeIdentifier(Constants.STR_YEARPATTERN);
            public static readonly TypeIdentifier NavigationElementTypeID = new TypeIdentifier(Constants.STR_NAVIGATIONELEMENT);
            public static readonly TypeIdentifier ResourceNavigationTypeID = new TypeIdentifier(Constants.STR_RESOURCENAVIGATION);
            public static readonly TypeIdentifier ResourceNavigationItemTypeID = new TypeIdentifier(Constants.STR_RESOURCENAVIGATIONITEM);
            public static readonly TypeIdentifier DayViewHeaderTypeID = new TypeIdentifier(Constants.STR_DAYVIEWHEADER);
            public static readonly TypeIdentifier MonthViewHeaderTypeID = new TypeIdentifier(Constants.STR_MONTHVIEWHEADER);
            public static readonly TypeIdentifier HeaderPartTypeID = new TypeIdentifier(Constants.STR_HEADERPART);
            public static readonly TypeIdentifier MonthViewHeaderPartTypeID = new TypeIdentifier(Constants.STR_MONTHVIEWHEADERPART);
            public static readonly TypeIdentifier NavigationDialogTypeID = new TypeIdentifier(Constants.STR_NAVIGATIONDIALOG);
            public static readonly TypeIdentifier OccurenceAppointmentDialogTypeID = new TypeIdentifier(Constants.STR_OCCURENCEDIALOG);
            public static readonly TypeIdentifier DayViewHeaderPartTypeID = new TypeIdentifier(Constants.STR_DAYVIEWHEADERPART);
            public static readonly TypeIdentifier TimeslotsPresenterTypeID = new TypeIdentifier(Constants.STR_TIMESLOTSPRESENTER);
            public static readonly TypeIdentifier AppointmentItemTypeID = new TypeIdentifier(Constants.STR_APPOINTMENTITEM);
            public static readonly TypeIdentifier TimeslotPresenterPartTypeID = new TypeIdentifier(Constants.STR_TIMESLOTPRESENTERPART);
            public static readonly TypeIdentifier MonthViewCellElementTypeID = new TypeIdentifier(Constants.STR_MONTHVIEWCELLELEMENT);
         
        }

    }
}
