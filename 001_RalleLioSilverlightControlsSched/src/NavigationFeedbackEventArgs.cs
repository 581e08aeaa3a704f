/*
 * Carries a UI element as feedback content; handlers can replace it through the setter.
 */
using System;
using System.Windows;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class NavigationFeedbackEventArgs : EventArgs
    {
        public UIElement Content { get; set; }

        public NavigationFeedbackEventArgs(UIElement content)
        {
            Content = content;
        }
    }
}
