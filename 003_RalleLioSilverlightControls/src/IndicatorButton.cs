using System.Windows.Controls.Primitives;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The button before a tree item's header that expands and collapses the item: checked while the
    /// item is expanded.
    /// </summary>
    public class IndicatorButton : ToggleButton
    {
        public IndicatorButton()
        {
            this.DefaultStyleKey = typeof(IndicatorButton);
            this.IsTabStop = false;
        }
    }
}
