using System.Diagnostics.CodeAnalysis;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Contains the event data for events provided by Scheduler that can be canceled with the window user interface.
    /// </summary>
    public class SchedulerWindowEventArgs:System.ComponentModel.CancelEventArgs
    {    
        private ChildWindow window;
        /// <summary>
        /// Setting Cancel, inherited from CancelEventArgs, lets a handler stop the action tied to
        /// this window.
        /// </summary>
        public SchedulerWindowEventArgs(ChildWindow window)
        {
            this.window = window;
        }

        public ChildWindow Window
        {
            get
            {
                return window;
            }
        }

    }
}
