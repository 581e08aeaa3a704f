using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a pane of NavigationPaneItems stacked from the top, each of which expands and
    /// collapses its content.
    /// </summary>
    public class NavigationPane : ItemsControl
    {
        /// <summary>
        /// Creates a new instance of the NavigationPane class.
        /// </summary>
        public NavigationPane()
        {
            this.DefaultStyleKey = typeof(NavigationPane);
        }

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Licensing.LICheck(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is NavigationPaneItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new NavigationPaneItem();
        }

        #endregion Overrides
    }
}
