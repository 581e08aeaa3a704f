using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Helps an items control prepare its item containers: the control's ItemContainerStyle is given to
    /// each container that has no style of its own.
    /// </summary>
    internal sealed class ItemsControlHelper
    {
        /// <summary>
        /// Gets the items control that this helper works for.
        /// </summary>
        internal ItemsControl ItemsControl { get; private set; }

        internal ItemsControlHelper(ItemsControl control)
        {
            ItemsControl = control;
        }

        /// <summary>
        /// Applies the item container style to the container, unless the container sets its own style.
        /// </summary>
        internal void PrepareContainerForItemOverride(DependencyObject element, Style parentItemContainerStyle)
        {
            FrameworkElement container = element as FrameworkElement;
            if (parentItemContainerStyle != null && container != null && container.Style == null)
            {
                container.Style = parentItemContainerStyle;
            }
        }
    }
}
