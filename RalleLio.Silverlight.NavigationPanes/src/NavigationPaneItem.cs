/*
 * Shows a header above content that its indicator button expands and collapses. A click flips
 * IsExpanded, and every change of IsExpanded hides or shows the template's content presenter
 * through UpdateView. The visual parts are looked up by name each time a template is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item of a NavigationPane: a header with an indicator button that expands and
    /// collapses the item's content.
    /// </summary>
    [TemplatePart(Name = NavigationPaneItem.IndicatorButtonName, Type = typeof(PaneIndicatorButton))]
    [TemplatePart(Name = NavigationPaneItem.ContentPresenterName, Type = typeof(ContentPresenter))]
    public class NavigationPaneItem : ContentControl
    {
        #region Fields

        /// <summary>
        /// Names the template must give its button and presenter; a part under another name or of
        /// another type counts as missing.
        /// </summary>
        private const string IndicatorButtonName = "IndicatorButton";
        private const string ContentPresenterName = "ContentPresenter";

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(NavigationPaneItem), null);
        /// <summary>
        /// Expanded by default; each change, whether from code, a binding or the button, runs
        /// UpdateView.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(NavigationPaneItem), new PropertyMetadata(true, OnIsExpandedPropertyChanged));

        /// <summary>
        /// Set in OnApplyTemplate; either stays null when the template lacks it.
        /// </summary>
        private PaneIndicatorButton indicatorButton;
        private ContentPresenter contentPresenter;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the NavigationPaneItem class.
        /// </summary>
        public NavigationPaneItem()
        {
            this.DefaultStyleKey = typeof(NavigationPaneItem);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the item's header.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the item's content shows.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        #endregion Properties

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The old button's handler comes off first, so a new template neither leaves a handler
            // on a discarded button nor subscribes twice.
            if (this.indicatorButton != null)
            {
                this.indicatorButton.Click -= IndicatorButton_Click;
            }
            this.indicatorButton = GetTemplateChild(IndicatorButtonName) as PaneIndicatorButton;
            this.contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            if (this.indicatorButton != null)
            {
                this.indicatorButton.Click += IndicatorButton_Click;
            }
            // Applies an IsExpanded value set before the template existed, when the change
            // callback found no presenter to hide.
            UpdateView();
        }

        #endregion Overrides

        #region Private Methods

        private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigationPaneItem)d).UpdateView();
        }

        private void IndicatorButton_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the property, so the change callback does the hiding and bindings see
            // the new value.
            IsExpanded = !IsExpanded;
        }

        private void UpdateView()
        {
            // Without a presenter, IsExpanded still changes but nothing is hidden.
            if (this.contentPresenter != null)
            {
                this.contentPresenter.Visibility = IsExpanded ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion Private Methods
    }
}
