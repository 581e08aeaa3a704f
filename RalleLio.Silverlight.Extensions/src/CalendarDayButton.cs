using System;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A day button of the calendar's month view. Clicking it selects that day.
    /// </summary>
    public class CalendarDayButton : Button
    {
        /// <summary>
        /// Creates a new instance of the CalendarDayButton class.
        /// </summary>
        public CalendarDayButton()
        {
            DefaultStyleKey = typeof(CalendarDayButton);
        }

        /// <summary>
        /// The day the button stands for.
        /// </summary>
        internal DateTime Date { get; set; }

        private string[] states = new string[0];

        /// <summary>
        /// Shows the day's selection, month and today states, now or once the template is applied.
        /// </summary>
        internal void GoToStates(params string[] stateNames)
        {
            states = stateNames;
            foreach (string state in states)
            {
                VisualStateManager.GoToState(this, state, false);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GoToStates(states);
        }
    }
}
