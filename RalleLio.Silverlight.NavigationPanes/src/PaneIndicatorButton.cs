using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The button that collapses and expands an OutlookPane or a NavigationPaneItem.
    /// </summary>
    public class PaneIndicatorButton : Button
    {
        public PaneIndicatorButton()
        {
            this.DefaultStyleKey = typeof(PaneIndicatorButton);
        }
    }
}
