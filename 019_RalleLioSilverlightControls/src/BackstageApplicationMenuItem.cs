/*
 * Makes a tab item for a backstage application menu that shows or hides a template element named
 * Arrow according to ShowArrow. After the template is applied, a handler runs on every layout
 * pass. When ShowArrow is false, that handler hides the arrow and sets BorderThickness from
 * borderThickness. When ShowArrow is true, it reveals the arrow and calls ApplyTabAlignmentBorder.
 * ArrowBrush is a brush property that defaults to white.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    public class BackstageApplicationMenuItem : TabItem
    {
        /// <summary>
        /// Defaults to false, so the arrow starts hidden and the border is reset on layout passes
        /// until this is set.
        /// </summary>
        public static readonly DependencyProperty ShowArrowProperty = DependencyProperty.Register(
            "ShowArrow",
            typeof(bool),
            typeof(BackstageApplicationMenuItem),
            new PropertyMetadata(false, ShowArrowPropertyChanged));

        public static readonly DependencyProperty ArrowBrushProperty = DependencyProperty.Register(
            "ArrowBrush",
            typeof(Brush),
            typeof(BackstageApplicationMenuItem),
            new PropertyMetadata(new SolidColorBrush(Colors.White), ArrowBrushPropertyChanged));

        public BackstageApplicationMenuItem()
        {
            DefaultStyleKey = (typeof(BackstageApplicationMenuItem));
        }

        private Path arrow;
        private string arrowName = "Arrow";

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast leaves arrow null if the template has no Path named Arrow, and the
            // layout handler then changes nothing.
            arrow = GetTemplateChild(arrowName) as Path;
            // Arrow visibility follows ShowArrow through this layout handler, not through the
            // property-changed callback.
            LayoutUpdated += BackstageApplicationMenuItem_LayoutUpdated;
        }

        private void BackstageApplicationMenuItem_LayoutUpdated(object sender, EventArgs e)
        {
            // Both checks are needed: without the arrow or an owning TabControl, the border is
            // never adjusted.
            if (arrow != null && TabControl != null)
            {
                if (!ShowArrow)
                {
                    arrow.Opacity = 0;

                    BorderThickness = borderThickness;
                }
                else if (arrow.Opacity != 1)
                {
                    arrow.Opacity = 1;

                    ApplyTabAlignmentBorder();
                }
            }
        }

        #region Properties

        #region ShowArrow

        private static void ShowArrowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as BackstageApplicationMenuItem;
        }

        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether to display the arrow.")]
        public bool ShowArrow
        {
            get { return (bool)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }

        #endregion

        #region ArrowBrush

        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public Brush ArrowBrush
        {
            get { return (Brush)GetValue(ArrowBrushProperty); }
            set { SetValue(ArrowBrushProperty, value); }
        }

        #endregion

        #endregion
    }
}
