using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Moves a control to the first of the given visual states that its template defines.
    /// </summary>
    internal static class VisualStates
    {
        public static void GoToState(Control control, bool useTransitions, params string[] stateNames)
        {
            foreach (string name in stateNames)
            {
                if (VisualStateManager.GoToState(control, name, useTransitions))
                {
                    return;
                }
            }
        }
    }
}
