/*
 * Reads seven weekday checkboxes loaded from XAML and turns them into a WeekDays flag value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public partial class WeekPatternControl: UserControl
    {

        public WeekPatternControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        private bool GetState(CheckBox checkBox)
        {
            // An indeterminate checkbox, whose IsChecked is null, counts as unchecked.
            if (checkBox.IsChecked != null)
            {
                if (checkBox.IsChecked.Value == true)
                    return true;
            }
            return false;
        }

        public WeekDays GetWeekDays()
        {
            bool monday = GetState(this.MondayCheckbox);
            bool tuesday = GetState(this.TuesdayCheckBox);
            bool wednesday = GetState(this.WednesdayCheckbox);
            bool thursday = GetState(this.ThursdayCheckBox);
            bool friday = GetState(this.FridayCheckBox);
            bool saturday = GetState(this.SaturdayCheckBox);
            bool sunday = GetState(this.SundayCheckbox);

            // All seven checked map to EveryDay, and Monday to Friday without the weekend map to
            // WorkDays; any other combination is built flag by flag below.
            if (monday && tuesday && wednesday && thursday && friday && saturday && sunday)
                return WeekDays.EveryDay;

            if (monday && tuesday && wednesday && thursday && friday && !saturday && !sunday)
                return WeekDays.WorkDays;

            // This starts from Monday or zero and ORs in each other checked day: Monday, Wednesday
            // and Sunday give Monday | Wednesday | Sunday, and with none checked the result is 0.
            WeekDays wDays = (WeekDays)((monday) ? WeekDays.Monday : 0);
            if (tuesday)
                wDays |= WeekDays.Tuesday;
            if (wednesday)
                wDays |= WeekDays.Wednesday;
            if (thursday)
                wDays |= WeekDays.Thursday;
            if (friday)
                wDays |= WeekDays.Friday;
            if (saturday)
                wDays |= WeekDays.Saturday;
            if (sunday)
                wDays |= WeekDays.Sunday;

            return wDays;
        }
    }
}
