using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a control that indicates the progress of an operation.
    /// </summary>
    [Description("Represents a control that indicates the progress of an operation.")]
    [ContentProperty("Content")]
    public class ProgressBar : System.Windows.Controls.ProgressBar
    {
        #region Fields (3) 

        /// <summary>
        /// Identifies the ContentVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentVisibilityProperty =
            DependencyProperty.Register("ContentVisibility", typeof(Visibility), typeof(ProgressBar), new PropertyMetadata(Visibility.Visible, OnContentVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the Content dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ProgressBar), new PropertyMetadata(null,  OnContentPropertyChanged));

        /// <summary>
        /// Identifies the ContentTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ProgressBar), new PropertyMetadata(null, OnContentTemplatePropertyChanged));

        #endregion Fields 

        #region Methods (5) 

        // Public Methods (1) 
        /// <summary>
        /// Creates a new instance of the ProgressBar class.
        /// </summary>
        public ProgressBar()
        {
            // Keys the default style to this derived type, so the theme style for this class is
            // used instead of the one for the base Silverlight ProgressBar.
            this.DefaultStyleKey = typeof(ProgressBar);
        }
        /// <summary>
        /// Executes code whenever the value of the ContentVisibility dependency property changes.
        /// </summary>
        /// <param name="d">The ProgressBar instance.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnContentVisibilityPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ProgressBar control = d as ProgressBar;
        }

        /// <summary>
        /// Executes code whenever the value of the Content dependency property changes.
        /// </summary>
        /// <param name="d">The ProgressBar instance.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnContentPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ProgressBar control = d as ProgressBar;
        }

        /// <summary>
        /// Executes code whenever the value of the ContentTemplate dependency property changes.
        /// </summary>
        /// <param name="d">The ProgressBar instance.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnContentTemplatePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ProgressBar control = d as ProgressBar;
        }

        /// <summary>
        /// Invoked whenever the Value property of this ProgressBar changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // The licensing call runs before the base handler, so the base value-change handling
            // only runs after it returns; if it throws, the base handler is skipped.
            Licensing.LICheck(this);
            base.OnValueChanged(oldValue, newValue);
        }

        #endregion Methods 

        #region Properties (3) 

        /// <summary>
        /// Gets or sets the visibility of the ProgressBar content.
        /// </summary>
        public Visibility ContentVisibility
        {
            // ContentVisibility defaults to Visible, while Content and ContentTemplate default to
            // null, so a new bar shows no content until one is set.
            get { return (Visibility)GetValue(ContentVisibilityProperty); }
            set { SetValue(ContentVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data used as the content of the ProgressBar.
        /// </summary>
        public object Content
        {
            // Because of the ContentProperty attribute, a child element written inside the
            // ProgressBar in XAML is assigned here, and it may be any object.
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets a template that defines the visualization of the content.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        #endregion Properties 
    }
}
