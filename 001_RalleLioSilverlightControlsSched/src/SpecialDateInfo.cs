using System;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides information for a specified date.
    /// </summary>
    public class SpecialDateInfo
    {
        /// <summary>
        /// New instances start visible. The template may be null; validity depends only on the
        /// style.
        /// </summary>
        public SpecialDateInfo(DateTime date, StylePart style, DataTemplate template)
        {            
            this.DataTemplate = template;
            this.Style = style;
            this.Date = date;
            this.IsVisible = true;
        }
        /// <summary>
        /// Gets whether this instance is valid.
        /// </summary>
        public bool IsValid
        {
            // An instance without a style is invalid whatever its date, template or visibility,
            // and is treated as having no special display.
            get
            {
                return this.Style != null;
            }
        }
        /// <summary>
        /// Gets or sets whether this special date is visible.
        /// </summary>
        public bool IsVisible
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the date for this instance.
        /// </summary>
        public DateTime Date
        {
            get;
            internal set;
        }
        /// <summary>
        /// Gets the data template.
        /// </summary>
        public DataTemplate DataTemplate
        {
            get;
            internal set;
        }
        /// <summary>
        /// Gets the style for this instance.
        /// </summary>
        public StylePart Style
        {
            get;
            internal set;
        }                
    }
}
