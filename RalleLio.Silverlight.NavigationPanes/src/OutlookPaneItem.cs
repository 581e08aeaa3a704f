using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item of an OutlookPane: its button shows DisplayHeader; when it is chosen, the
    /// pane shows its Content under DefaultHeader (CollapsedDefaultHeader and CollapsedStatusContent
    /// while the pane is collapsed). In the pane's bottom strip it shows CollapsedDefaultHeader with
    /// MenuItemHeader as its tool tip.
    /// </summary>
    public class OutlookPaneItem : ContentControl
    {
        #region Dependency Properties

        public static readonly DependencyProperty DisplayHeaderProperty = DependencyProperty.Register("DisplayHeader", typeof(object), typeof(OutlookPaneItem), null);
        public static readonly DependencyProperty DefaultHeaderProperty = DependencyProperty.Register("DefaultHeader", typeof(object), typeof(OutlookPaneItem), null);
        public static readonly DependencyProperty CollapsedDefaultHeaderProperty = DependencyProperty.Register("CollapsedDefaultHeader", typeof(object), typeof(OutlookPaneItem), null);
        public static readonly DependencyProperty CollapsedStatusContentProperty = DependencyProperty.Register("CollapsedStatusContent", typeof(object), typeof(OutlookPaneItem), null);
        public static readonly DependencyProperty MenuItemHeaderProperty = DependencyProperty.Register("MenuItemHeader", typeof(object), typeof(OutlookPaneItem), null);
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(OutlookPaneItem), new PropertyMetadata(false));

        #endregion Dependency Properties

        /// <summary>
        /// Creates a new instance of the OutlookPaneItem class.
        /// </summary>
        public OutlookPaneItem()
        {
            this.DefaultStyleKey = typeof(OutlookPaneItem);
        }

        #region Properties

        /// <summary>
        /// Gets or sets what the item's button shows.
        /// </summary>
        public object DisplayHeader
        {
            get { return GetValue(DisplayHeaderProperty); }
            set { SetValue(DisplayHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pane's header while the item is chosen.
        /// </summary>
        public object DefaultHeader
        {
            get { return GetValue(DefaultHeaderProperty); }
            set { SetValue(DefaultHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the short header: the pane's header while it is collapsed, and the item's
        /// button in the bottom strip.
        /// </summary>
        public object CollapsedDefaultHeader
        {
            get { return GetValue(CollapsedDefaultHeaderProperty); }
            set { SetValue(CollapsedDefaultHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets what the collapsed pane's status shows while the item is chosen.
        /// </summary>
        public object CollapsedStatusContent
        {
            get { return GetValue(CollapsedStatusContentProperty); }
            set { SetValue(CollapsedStatusContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the item's name in the bottom strip (its button's tool tip).
        /// </summary>
        public object MenuItemHeader
        {
            get { return GetValue(MenuItemHeaderProperty); }
            set { SetValue(MenuItemHeaderProperty, value); }
        }

        /// <summary>
        /// Gets whether the item is the pane's chosen one; the pane sets it.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            internal set { SetValue(IsSelectedProperty, value); }
        }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// A press on the item's button chooses it in its pane.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            OutlookPane pane = ItemsControl.ItemsControlFromItemContainer(this) as OutlookPane;
            if (!e.Handled && IsEnabled && pane != null)
            {
                e.Handled = true;
                pane.SelectedIndex = pane.ItemContainerGenerator.IndexFromContainer(this);
            }
        }

        #endregion Overrides
    }
}
