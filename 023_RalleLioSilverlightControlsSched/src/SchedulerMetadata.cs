/*
 * Supplies design-time metadata for the scheduler controls by turning string type identifiers into
 * the matching control types. RegisterMetadata implements IProvideAttributeTable, and each read of
 * its AttributeTable property creates a BelveVikAttributeTableBuilder with a new
 * SilverlightTypeResolver and returns the table that builder creates. The resolver holds no state,
 * so any instance gives the same answers.
 */
using System;
using RalleLio.Silverlight.Controls.Scheduler.Common.VisualStudio.Design;
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls.Scheduler;

namespace RalleLio.Silverlight.Controls.Scheduler.VisualStudio.Design
{
    /// <summary>
    /// Resolves each known identifier to exactly one control type and rejects every other name.
    /// </summary>
    internal class SilverlightTypeResolver : RegistrationTypeResolver
    {
        public override Type GetPlatformType(TypeIdentifier id)
        {
            // A switch on a string compares exactly and case-sensitively, so a name that differs
            // only in case or namespace reaches default; a null name also goes to default.
            switch (id.Name)
            {
                case "RalleLio.Silverlight.Controls.Scheduler.AppointmentDialog":
                    return typeof(AppointmentDialog);
                // Several names use the RalleLio.Silverlight.Controls namespace without
                // ".Scheduler"; these strings must match the identifiers the builder passes in,
                // not the C# namespaces used below.
                case "RalleLio.Silverlight.Controls.DayPatternControl":
                    return typeof(DayPatternControl);
                case "RalleLio.Silverlight.Controls.Scheduler.DayViewArea":
                    return typeof(DayViewArea);
                case "RalleLio.Silverlight.Controls.MonthPatternControl":
                    return typeof(MonthPatternControl);
                case "RalleLio.Silverlight.Controls.Scheduler.MonthViewArea":
                    return typeof(MonthViewArea);
                case "RalleLio.Silverlight.Controls.NavigationElement":
                    return typeof(NavigationElement);
                case "RalleLio.Silverlight.Controls.Scheduler.RecurrenceDialog":
                    return typeof(RecurrenceDialog);
                case "RalleLio.Silverlight.Controls.ResourceNavigation":
                    return typeof(ResourceNavigation);
                case "RalleLio.Silverlight.Controls.ResourceNavigationItem":
                    return typeof(ResourceNavigationItem);
                case "RalleLio.Silverlight.Controls.SchedulerViewElement":
                    return typeof(SchedulerViewElement);
                // The identifier repeats "Scheduler" because the class Scheduler sits in the
                // Scheduler namespace, giving "Scheduler.Scheduler".
                case "RalleLio.Silverlight.Controls.Scheduler.Scheduler":
                    return typeof(Scheduler);
                case "RalleLio.Silverlight.Controls.WeekPatternControl":
                    return typeof(WeekPatternControl);
                case "RalleLio.Silverlight.Controls.YearPatternControl":
                    return typeof(YearPatternControl);
                case "RalleLio.Silverlight.Controls.DayViewHeader":
                    return typeof(DayViewHeader);
                case "RalleLio.Silverlight.Controls.MonthViewHeader":
                    return typeof(MonthViewHeader);
                case "RalleLio.Silverlight.Controls.HeaderPart":
                    return typeof(HeaderPart);
                case "RalleLio.Silverlight.Controls.MonthViewHeaderPart":
                    return typeof(MonthViewHeaderPart);
                case "RalleLio.Silverlight.Controls.NavigationDialog":
                    return typeof(NavigationDialog);
                // Matching is literal, so this identifier must keep the exact spelling "Occurence"
                // for it to resolve.
                case "RalleLio.Silverlight.Controls.OccurenceAppointmentDialog":
                    return typeof(OccurenceAppointmentDialog);
                case "RalleLio.Silverlight.Controls.DayViewHeaderPart":
                    return typeof(DayViewHeaderPart);
                case "RalleLio.Silverlight.Controls.TimeslotsPresenter":
                    return typeof(TimeslotsPresenter);
                case "RalleLio.Silverlight.Controls.AppointmentItem":
                    return typeof(AppointmentItem);
                case "RalleLio.Silverlight.Controls.TimeslotPresenterPart":
                    return typeof(TimeslotPresenterPart);
                case "RalleLio.Silverlight.Controls.MonthViewCellElement":
                    return typeof(MonthViewCellElement);
                // Any identifier without a case ends here, so a newly added control type needs its
                // own case before it can resolve.
                default:
                    // The exception carries "id.Name" as the parameter name and the unmatched
                    // value as the actual value.
                    throw new ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
            }
        }
    }

    /// <summary>
    /// Provides the attribute table by pairing the builder with the resolver above.
    /// </summary>
    internal class RegisterMetadata : IProvideAttributeTable
    {
        #region IProvideAttributeTable Members

        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                // No table is cached: each read of the property builds a new builder, a new
                // resolver and a new table.
                BelveVikAttributeTableBuilder builder = new BelveVikAttributeTableBuilder(new SilverlightTypeResolver());
                return builder.CreateTable();
            }
        }

        #endregion
    }
}
