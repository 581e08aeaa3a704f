using System;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A month button of the calendar's year view. Clicking it shows that month.
    /// </summary>
    public class CalendarButton : Button
    {
        /// <summary>
        /// Creates a new instance of the CalendarButton class.
        /// </summary>
        public CalendarButton()
        {
            DefaultStyleKey = typeof(CalendarButton);
        }

        /// <summary>
        /// The first day of the month the button stands for.
        /// </summary>
        internal DateTime Date { get; set; }
    }
}
