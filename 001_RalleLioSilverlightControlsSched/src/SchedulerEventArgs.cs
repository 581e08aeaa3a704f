using System;
using RalleLio.Silverlight.Menu;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides information for scheduler event arguments containing timeslot info
    /// </summary>
    public class TimeslotEventArgs : EventArgs
    {
        /// <summary>
        /// The hour and minute parts of a timeslot label are kept as separate strings.
        /// </summary>
        public string HoursText
        {
            get;
            set;
        }

        public string MinutesText
        {
            get;
            set;
        }

        public TimeslotEventArgs(string hoursText, string minutesText)
        {
            this.HoursText = hoursText;
            this.MinutesText = minutesText;
        }
    }

    /// <summary>
    /// Provides information for scheduler event arguments containing context menu
    /// </summary>
    public class ContextMenuEventArgs : EventArgs
    {
        /// <summary>
        /// Only this assembly can replace the menu. Handlers can only read the reference.
        /// </summary>
        public ContextMenu ContextMenu
        {
            get;
            internal set;
        }

        public ContextMenuEventArgs(ContextMenu menu)
        {
            this.ContextMenu = menu;
        }
    }
}
