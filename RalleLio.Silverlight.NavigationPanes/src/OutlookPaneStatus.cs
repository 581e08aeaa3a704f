using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// What a collapsed OutlookPane shows in place of its content: the chosen item's status.
    /// </summary>
    public class OutlookPaneStatus : ContentControl
    {
        public OutlookPaneStatus()
        {
            this.DefaultStyleKey = typeof(OutlookPaneStatus);
        }
    }
}
