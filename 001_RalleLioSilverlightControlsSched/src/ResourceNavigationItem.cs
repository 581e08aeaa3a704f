using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a navigation item for the WeekView resources
    /// </summary>
    public class ResourceNavigationItem : TabItem
    {
        /// <summary>
        /// Create a new instance of the ResourceNavigationItem class
        /// </summary>
        public ResourceNavigationItem()
        {
            // Makes the theme style keyed to this type supply the template in place of the TabItem
            // default.
            DefaultStyleKey = typeof(ResourceNavigationItem);
        }
        /// <summary>
        /// Applies the control's template
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
