using System;
using System.Globalization;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>                                       
    /// Defines DateTimeData. The class is mostly used as a data for the Date header.
    /// Different rendering might be applied to different parts of the bound date.
    /// </summary>
    public class DateTimeData
    {
        /// <summary>
        /// Date and Culture are read by DateTimeConverter when formatting.
        /// </summary>
        public DateTime Date { get; set; }
        public CultureInfo Culture { get; set; }
    }
}
