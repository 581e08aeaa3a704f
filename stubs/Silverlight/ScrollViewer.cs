// Stand-in for the Silverlight runtime: ProgressBar (its indicator part as wide as the value's share of the track)
// and a ScrollViewer whose viewport is its arranged size.
namespace System.Windows.Controls
{
    /// <summary>A range from 0 to 100 unless set otherwise.</summary>
    [TemplatePart(Name = "ProgressBarTrack", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "ProgressBarIndicator", Type = typeof(FrameworkElement))]
    public class ProgressBar : Primitives.RangeBase
    {
        FrameworkElement track, indicator;

        public ProgressBar()
        {
            Maximum = 100;
            SizeChanged += (s, e) => UpdateIndicator();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            track = GetTemplateChild("ProgressBarTrack") as FrameworkElement;
            indicator = GetTemplateChild("ProgressBarIndicator") as FrameworkElement;
            UpdateIndicator();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateIndicator();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum) { UpdateIndicator(); }
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum) { UpdateIndicator(); }

        void UpdateIndicator()
        {
            if (track == null || indicator == null) { return; }
            double range = Maximum - Minimum;
            indicator.Width = range <= 0 ? 0 : track.ActualWidth * (Value - Minimum) / range;
        }
    }

    public class ScrollViewer : ContentControl
    {
        /// <summary>
        /// In Silverlight the viewport leaves out visible scroll bars, border and padding, and the
        /// content can be scrolled by offsets; here the viewport is the whole arranged size and
        /// nothing scrolls.
        /// </summary>
        public double ViewportWidth { get { return RenderSize.Width; } }
        public double ViewportHeight { get { return RenderSize.Height; } }

        public void InvalidateScrollInfo() { InvalidateMeasure(); }
    }
}
