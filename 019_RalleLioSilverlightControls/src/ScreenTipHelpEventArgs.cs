using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;


namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Provides data for a screen tip help request
    /// </summary>
    public class ScreenTipHelpEventArgs : EventArgs
    {
        /// <summary>
        /// Creates new instance of the ScreenTipHelpEventArgs class
        /// </summary>
        /// <param name="helpTopic">Help topic that is requested</param>
        public ScreenTipHelpEventArgs(object helpTopic)
        {
            // The topic is set only here, so it cannot change after the event is raised; it may be
            // null.
            HelpTopic = helpTopic;
        }

        /// <summary>
        /// Gets the requested help topic
        /// </summary>
        public object HelpTopic { get; private set; }
    }
}
