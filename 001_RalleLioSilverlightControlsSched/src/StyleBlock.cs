using System.Windows;
using System.Windows.Media;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a Style block that has the settings for normal, selected and disabled item state. This class is used for internal purposes.
    /// </summary>
    public class StyleBlock : DependencyObject
    {
        /// <summary>
        /// These parts are static, so every StyleBlock shares one set, and each constructor call
        /// replaces them with freshly built parts. Instances keep their own parts through the
        /// dependency properties, not through these fields.
        /// </summary>
        private static StylePart normalPart;
        private static StylePart overPart;
        private static StylePart selectedPart;
        private static StylePart disabledPart;
        private static StylePart resourcePart;

        #region DependencyProperties

        /// <summary>
        /// Using a DependencyProperty as the backing store for StyleNormal.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty StyleNormalProperty =
            DependencyProperty.Register("StyleNormal", typeof(StylePart), typeof(StyleBlock), new PropertyMetadata(null));

        /// <summary>
        /// Using a DependencyProperty as the backing store for StyleSelected.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty StyleSelectedProperty =
            DependencyProperty.Register("StyleSelected", typeof(StylePart), typeof(StyleBlock), new PropertyMetadata(null));
        /// <summary>
        /// Using a DependencyProperty as the backing store for StyleResource.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty StyleResourceProperty =
            DependencyProperty.Register("StyleResource", typeof(StylePart), typeof(StyleBlock), new PropertyMetadata(null));

        /// <summary>
        /// Using a DependencyProperty as the backing store for StyleDisabled.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty StyleDisabledProperty =
            DependencyProperty.Register("StyleDisabled", typeof(StylePart), typeof(StyleBlock), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Creates a new instance of the StyleBlock class. 
        /// </summary>
        public StyleBlock()
        {
            // Each state's background gets its own stop collection, so no collection belongs to
            // more than one brush.
            GradientStopCollection grad = new GradientStopCollection();
            GradientStopCollection grad2 = new GradientStopCollection();
            GradientStopCollection grad3 = new GradientStopCollection();
            GradientStopCollection grad4 = new GradientStopCollection();
            GradientStopCollection grad5 = new GradientStopCollection();

            normalPart = new StylePart();

            overPart = new StylePart();

            selectedPart = new StylePart();

            disabledPart = new StylePart();

            resourcePart = new StylePart();

            // Normal look: white at the top fading to light grey. The last two stops have the same
            // colour, so the band from 0.8 to the bottom is solid grey.
            GradientStop am = new GradientStop();
            am.Color = Color.FromArgb(255, 255, 255, 255);
            am.Offset = 0.16;

            GradientStop aq = new GradientStop();
            aq.Color = Color.FromArgb(255, 222, 222, 222);
            aq.Offset = 0.8;

            GradientStop ar = new GradientStop();
            ar.Color = Color.FromArgb(255, 222, 222, 222);
            ar.Offset = 0.95;

            grad.Add(am);
            grad.Add(aq);
            grad.Add(ar);
            // An angle of 90 degrees runs the gradient from top to bottom instead of left to
            // right.
            normalPart.Background = new LinearGradientBrush(grad, 90);

            normalPart.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 104, 104, 104));

            GradientStop an = new GradientStop();
            an.Color = Color.FromArgb(255, 255, 255, 255);
            an.Offset = 0.2;

            GradientStop as1 = new GradientStop();
            as1.Color = Color.FromArgb(255, 222, 222, 222);
            as1.Offset = 0.78;

            grad2.Add(an);
            grad2.Add(as1);
            overPart.Background = new LinearGradientBrush(grad2, 90);

            overPart.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 104, 104, 104));

            GradientStop at = new GradientStop();
            at.Color = Color.FromArgb(255, 206, 206, 206);
            at.Offset = 0.2;

            GradientStop au = new GradientStop();
            au.Color = Color.FromArgb(255, 175, 175, 175);
            au.Offset = 0.78;

            grad3.Add(at);
            grad3.Add(au);
            selectedPart.Background = new LinearGradientBrush(grad3, 90);

            selectedPart.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 104, 104, 104));

            GradientStop av = new GradientStop();
            // Alpha 100 of 255 (about 39% opaque) lets the content behind show through the
            // disabled background. The disabled border below stays fully opaque.
            av.Color = Color.FromArgb(100, 206, 206, 206);
            av.Offset = 0.2;

            GradientStop aw = new GradientStop();
            aw.Color = Color.FromArgb(100, 175, 175, 175);
            aw.Offset = 0.78;

            grad4.Add(av);
            grad4.Add(aw);
            disabledPart.Background = new LinearGradientBrush(grad4, 90);

            disabledPart.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 175, 175, 175));

            // Both stops use the same dark red, so the resource background is effectively a flat
            // colour.
            GradientStop ax = new GradientStop();
            ax.Color = Color.FromArgb(255, 128, 0, 0);
            ax.Offset = 0.2;

            GradientStop ay = new GradientStop();
            ay.Color = Color.FromArgb(255, 128, 0, 0);
            ay.Offset = 0.78;

            grad5.Add(ax);
            grad5.Add(ay);
            resourcePart.Background = new LinearGradientBrush(grad5, 90);

            resourcePart.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 128, 0, 0));
            // The registered default for all four properties is null, so a new instance always
            // receives the built-in parts here. Values set later, for example from XAML, replace
            // them.
            if (StyleNormal == null)
                StyleNormal = normalPart;

            if (StyleSelected == null)
                StyleSelected = selectedPart;

            if (StyleDisabled == null)
                StyleDisabled = disabledPart;

            if (StyleResource == null)
                StyleResource = resourcePart;
        }

        /// <summary>
        /// Gets or sets the StylePart object that defines the look own calendar category when it is normal. 
        /// </summary>
        public StylePart StyleNormal
        {
            get { return (StylePart)GetValue(StyleNormalProperty); }
            set { SetValue(StyleNormalProperty, value); }
        }

        /// <summary>
        /// Gets or sets the StylePart object that defines the look own calendar category when it is selected. 
        /// </summary>
        public StylePart StyleSelected
        {
            get { return (StylePart)GetValue(StyleSelectedProperty); }
            set { SetValue(StyleSelectedProperty, value); }
        }

        /// <summary>
        /// Internal, so code outside this assembly can neither read nor set the resource look.
        /// </summary>
        internal StylePart StyleResource
        {
            get { return (StylePart)GetValue(StyleResourceProperty); }
            set { SetValue(StyleResourceProperty, value); }
        }
        /// <summary>
        /// Gets or sets the StylePart object that defines the look own calendar category when it is disabled. 
        /// </summary>
        public StylePart StyleDisabled
        {
            get { return (StylePart)GetValue(StyleDisabledProperty); }
            set { SetValue(StyleDisabledProperty, value); }
        }

        /// <summary>
        /// Copies background, border brush and thickness from the part onto the border. Returns
        /// false and leaves the border unchanged when either argument is null.
        /// </summary>
        public static bool ApplyStylePart(System.Windows.Controls.Border border, StylePart stylePart)
        {
            if (stylePart == null || border == null) return false;
            border.Background = stylePart.Background;
            border.BorderBrush = stylePart.BorderBrush;
            border.BorderThickness = stylePart.BorderThickness;
            return true;
        }
    }
}
