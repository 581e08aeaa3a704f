using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a class to hold specific info about a custom caption and style of timeslots in weekview
    /// </summary>
    public class SpecialTimeslotInfo
    {
        private DataTemplate template;
        private DateTime date;
        private object dataContext;
        /// <summary>
        /// Creates a new instance of the SpecialTimeslotInfo class.
        /// </summary>
        public SpecialTimeslotInfo(DateTime date, StylePart style, DataTemplate template)
        {
            // The template and style are stored as passed, without null checks. DataContext stays
            // null with this constructor.
            this.template = template;
            this.date = date;
            this.Style = style;
        }

        /// <summary>
        /// Creates a new instance of the SpecialTimeslotInfo class.
        /// </summary>
        public SpecialTimeslotInfo(DateTime date, StylePart style, DataTemplate template, object dataContext)
            : this(date, style, template)
        {
            // The chained constructor has already stored date, style and template.
            this.dataContext = dataContext;
        }

        /// <summary>
        /// Gets or sets the custom datatemplate that defines the caption of the timeslot
        /// </summary>
        public DataTemplate DataTemplate
        {
            get { return template; }
            set { template = value; }
        }

        /// <summary>
        /// Gets or sets the style of the timeslot
        /// </summary>
        public StylePart Style
        {
            // Style can only be changed from inside this assembly; outside callers supply it at
            // construction.
            get;
            internal set;
        }

        /// <summary>
        /// Gets or sets a data context to be used with the DataTemplate for binding properties
        /// </summary>
        public object DataContext
        {
            get { return dataContext; }
            set { dataContext = value; }
        }

        /// <summary>
        /// Gets or sets a date that represents the start date of the timeslot
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }
}
