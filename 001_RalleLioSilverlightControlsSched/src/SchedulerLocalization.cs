/*
 * Resolves a display text for a SchedulerLocalizationNames value in two steps. An entry in
 * stringsDictionary wins, and only when the name has no entry does the switch supply a built-in
 * English default. Callers can therefore change a single text by filling stringsDictionary and
 * leave every other name on its default. A name that is neither in the dictionary nor handled by a
 * case comes back as null, so code that shows the result has to cope with a missing text.
 */
using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// Provides the default English texts of the scheduler.
  /// </summary>
  public class SchedulerLocalization : SchedulerLocalizationBase
  {
    /// <summary>
    /// Gets the text for the given localization name.
    /// </summary>
    /// <param name="name">The localization name.</param>
    /// <returns>The text, or null if the name is unknown.</returns>
    public override string GetString( SchedulerLocalizationNames name )
    {
      // The dictionary is checked before any default, so a stored entry replaces the built-in text
      // for that name. A key stored with a null value is returned as null here and never reaches
      // the switch.
      if( stringsDictionary.ContainsKey( name ) )
      {
        return stringsDictionary[name];
      }

      // Reached only when the dictionary has no entry for the name. Each case returns at once, so
      // the order of the cases has no effect on the result.
      switch( name )
      {
        case SchedulerLocalizationNames.ContextMenuShowDateInDayName:
          return "Show Date in Day View";

        case SchedulerLocalizationNames.ContextMenuShowDateInWeekName:
          return "Show Date in Week View";

        case SchedulerLocalizationNames.ContextMenuDeleteAppointmentName:
          return "Delete Appointment";

        case SchedulerLocalizationNames.ContextMenuEditAppointmentName:
          return "Edit Appointment";

        // The five interval texts are spread over the cases out of numeric order: fifteen, five,
        // thirty and sixty minutes here, and ten minutes further down. Only the five- and
        // sixty-minute texts carry an extra hint about space for details.
        case SchedulerLocalizationNames.ContextMenuFifteenMinutesName:
          return "15 Minutes";

        case SchedulerLocalizationNames.ContextMenuFiveMinutesName:
          return "5 Minutes - Most Space for Details";

        case SchedulerLocalizationNames.ContextMenuHalfHourName:
          return "30 Minutes";

        case SchedulerLocalizationNames.ContextMenuHourName:
          return "60 Minutes - Least Space for Details";

        case SchedulerLocalizationNames.ContextMenuNewAllDayAppointmentName:
          return "New All Day Appointment";

        case SchedulerLocalizationNames.ContextMenuNewAppointmentName:
          return "New Appointment";

        case SchedulerLocalizationNames.ContextMenuRecurringAppointmentName:
          return "New Recurring Appointment";

        case SchedulerLocalizationNames.ContextMenuTenMinutesName:
          return "10 Minutes";

        case SchedulerLocalizationNames.ContextMenuTodayName:
          return "Today";

        case SchedulerLocalizationNames.ContextMenuGoToAppointmentName:
          return "Go to Appointment";

        // Navigator texts, one per view button. Replacing one of them in stringsDictionary leaves
        // the other three on these defaults.
        case SchedulerLocalizationNames.NavigatorDayButtonName:
          return "Day";

        case SchedulerLocalizationNames.NavigatorWeekButtonName:
          return "Week";

        case SchedulerLocalizationNames.NavigatorMonthButtonName:
          return "Month";

        case SchedulerLocalizationNames.NavigatorWorkWeekButtonName:
          return "Work Week";

        // Unlike the other texts, this one is a fragment that starts in lower case rather than a
        // complete label.
        case SchedulerLocalizationNames.FastNavigationMessageName:
          return "appointments in this View";

        // Appointment dialog texts. Words shared with other dialogs, such as Cancel, From and To,
        // are kept under separate names, so overriding one dialog's text does not change
        // another's.
        case SchedulerLocalizationNames.AppointmentDialogAllDayBoxName:
          return "AllDay";

        case SchedulerLocalizationNames.AppointmentDialogCancelButtonName:
          return "Cancel";

        case SchedulerLocalizationNames.AppointmentDialogCategoriesBoxName:
          return "Category";

        case SchedulerLocalizationNames.AppointmentDialogDeleteButtonName:
          return "Delete";

        case SchedulerLocalizationNames.AppointmentDialogDescriptionName:
          return "Description";

        case SchedulerLocalizationNames.AppointmentDialogFromName:
          return "From";

        case SchedulerLocalizationNames.AppointmentDialogLocationName:
          return "Location";

        case SchedulerLocalizationNames.AppointmentDialogRepeatBoxName:
          return "Repeat";

        case SchedulerLocalizationNames.AppointmentDialogResourcesBoxName:
          return "Resource";

        case SchedulerLocalizationNames.AppointmentDialogSaveAndCloseButtonName:
          return "Save and Close";

        case SchedulerLocalizationNames.AppointmentDialogStatusBoxName:
          return "Status";

        case SchedulerLocalizationNames.AppointmentDialogSubjectName:
          return "Subject";

        case SchedulerLocalizationNames.AppointmentDialogTitleName:
          return "Appointment Dialog";

        case SchedulerLocalizationNames.AppointmentDialogToName:
          return "To";

        case SchedulerLocalizationNames.AppointmentDialogEditRepeatName:
          return "Edit";

        // The validation message and its window title form a pair, and each can be overridden on
        // its own.
        case SchedulerLocalizationNames.AppointmentDialogValidationWindowMessage:
          return "The appointment's Start Time and End Time values are not valid. Please, enter a Start Time which is shorter than the End Time.";

        case SchedulerLocalizationNames.AppointmentDialogValidationWindowTitleName:
          return "Invalid Appointment Time";

        // Recurrence dialog texts follow: labels for the pattern kinds, the captions of each
        // pattern and the range section.
        case SchedulerLocalizationNames.RecurrenceDialogAppointmentTimeName:
          return "Appointment Time";

        case SchedulerLocalizationNames.RecurrenceDialogDailyName:
          return "Daily";

        case SchedulerLocalizationNames.RecurrenceDialogDayPatternDayLabelName:
          return "Day(s)";

        case SchedulerLocalizationNames.RecurrenceDialogEndAfterName:
          return "End After:";

        case SchedulerLocalizationNames.RecurrenceDialogDayPatternEveryLabelName:
          return "Every";

        case SchedulerLocalizationNames.RecurrenceDialogDayPatternEveryWeekDayLabelName:
          return "Every Weekday";

        case SchedulerLocalizationNames.RecurrenceDialogFromName:
          return "From";

        case SchedulerLocalizationNames.RecurrenceDialogMonthlyName:
          return "Monthly";

        case SchedulerLocalizationNames.RecurrenceDialogMonthPatternDayName:
          return "Day";

        case SchedulerLocalizationNames.RecurrenceDialogMonthPatternEveryLabelName:
          return "of every";

        case SchedulerLocalizationNames.RecurrenceDialogMonthPatternMonthLabelName:
          return "month(s)";

        case SchedulerLocalizationNames.RecurrenceDialogNoEndDateName:
          return "No End Date";

        case SchedulerLocalizationNames.RecurrenceDialogOccurencesName:
          return "Occurences";

        case SchedulerLocalizationNames.RecurrenceDialogReccurencePatternName:
          return "Recurrence Pattern";

        case SchedulerLocalizationNames.RecurrenceDialogRecurrenceRangeName:
          return "Recurrence Range";

        case SchedulerLocalizationNames.RecurrenceDialogTitleName:
          return "Recurrence Dialog";

        case SchedulerLocalizationNames.RecurrenceDialogToName:
          return "To";

        case SchedulerLocalizationNames.RecurrenceDialogWeeklyName:
          return "Weekly";

        // These weekday names are fixed English literals that are not taken from any culture
        // setting, so another language needs dictionary entries for all seven.
        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternFridayName:
          return "Friday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternMondayName:
          return "Monday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternRecurEveryLabelName:
          return "Recur Every";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternSaturdayName:
          return "Saturday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternSundayName:
          return "Sunday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternThursdayName:
          return "Thursday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternTuesdayName:
          return "Tuesday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternWednesDayName:
          return "Wednesday";

        case SchedulerLocalizationNames.RecurrenceDialogWeekPatternWeeksLabelName:
          return "Week(s) on:";

        case SchedulerLocalizationNames.RecurrenceDialogYearlyName:
          return "Yearly";

        // Returns the same text as the week-pattern Recur Every label, but under a separate name
        // so each can be overridden alone.
        case SchedulerLocalizationNames.RecurrenceDialogYearPatternRecurEveryLabelName:
          return "Recur Every";

        case SchedulerLocalizationNames.RecurrenceDialogYearPatternWhenLabelName:
          return "When";

        case SchedulerLocalizationNames.RecurrenceDialogYearPatternYearLabelName:
          return "Year(s)";

        // The recurrence, occurrence and navigation dialogs each have their own Ok and Cancel
        // names that return identical defaults.
        case SchedulerLocalizationNames.RecurrenceDialogOkButtonName:
          return "Ok";

        case SchedulerLocalizationNames.RecurrenceDialogCancelButtonName:
          return "Cancel";

        case SchedulerLocalizationNames.OccurenceDialogCancelButtonName:
          return "Cancel";

        case SchedulerLocalizationNames.OccurenceDialogOccurenceAppointmentName:
          return "Open this occurence.";

        case SchedulerLocalizationNames.OccurenceDialogOKButtonName:
          return "Ok";

        // The prompt offers a choice between one occurrence and the whole series, and the two
        // choice texts around it name those options.
        case SchedulerLocalizationNames.OccurenceDialogPromtText:
          return "This is a recurring appointment. Do you want to open only this occurence or the series?";

        case SchedulerLocalizationNames.OccurenceDialogSeriesName:
          return "Open the series.";

        case SchedulerLocalizationNames.OccurenceDialogTitleName:
          return "Open Recurring Item";

        // Validation pair for the recurrence dialog, matching the appointment dialog pair earlier
        // in the switch.
        case SchedulerLocalizationNames.RecurrenceDialogValidationWindowMessage:
          return "The duration of the appointment is not valid. It must be shorter than how frequently the appointment occurs. Change the duration, or change the recurrence pattern in the dialog box.";

        case SchedulerLocalizationNames.RecurrenceDialogValidationWindowTitleName:
          return "Invalid Recurrence Settings";

        // Navigation dialog texts close the list of known names.
        case SchedulerLocalizationNames.NavigationDialogAppointmentName:
          return "Appointment:";

        case SchedulerLocalizationNames.NavigationDialogCancelButtonName:
          return "Cancel";

        case SchedulerLocalizationNames.NavigationDialogOKButtonName:
          return "Ok";

        case SchedulerLocalizationNames.NavigationDialogTitleName:
          return "Go To Appointment";

        // Any other enumeration value, including one added to SchedulerLocalizationNames without a
        // case here, yields null rather than an exception or the name itself.
        default:
          return null;
       }
    }
  }
}
