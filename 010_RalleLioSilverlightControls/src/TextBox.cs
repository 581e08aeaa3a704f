using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a text box that shows a watermark while it is empty.
    /// </summary>
    [TemplatePart(Name = TextBox.WatermarkName, Type = typeof(ContentControl))]
    [Description("Represents a text box with a watermark.")]
    public class TextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// The name of the part that shows the watermark.
        /// </summary>
        private const string WatermarkName = "Watermark";

        /// <summary>
        /// Identifies the Watermark dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(TextBox), null);

        private UIElement watermark;

        /// <summary>
        /// Creates a new instance of the TextBox class.
        /// </summary>
        public TextBox()
        {
            this.DefaultStyleKey = typeof(TextBox);
            this.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
        }

        /// <summary>
        /// Gets or sets the content shown while the text box is empty.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.watermark = GetTemplateChild(WatermarkName) as UIElement;
            this.ApplyWatermarkVisibility();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ApplyWatermarkVisibility();
        }

        private void ApplyWatermarkVisibility()
        {
            if (this.watermark != null)
            {
                this.watermark.Visibility = string.IsNullOrEmpty(this.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
