using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The header of an OutlookPane: shows the chosen item's header.
    /// </summary>
    public class OutlookPaneHeaderItem : ContentControl
    {
        public OutlookPaneHeaderItem()
        {
            this.DefaultStyleKey = typeof(OutlookPaneHeaderItem);
        }
    }
}
