using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Shows its content turned by its LayoutTransform. A quarter turn swaps the width and height
    /// the content takes in the layout.
    /// </summary>
    public class RotationElement : ContentControl
    {
        /// <summary>
        /// Identifies the LayoutTransform dependency property.
        /// </summary>
        public static readonly DependencyProperty LayoutTransformProperty = DependencyProperty.Register("LayoutTransform", typeof(Transform), typeof(RotationElement), new PropertyMetadata(null, OnLayoutTransformPropertyChanged));

        /// <summary>
        /// Gets or sets the transform applied to the content in the layout.
        /// </summary>
        public Transform LayoutTransform
        {
            get { return (Transform)GetValue(LayoutTransformProperty); }
            set { SetValue(LayoutTransformProperty, value); }
        }

        private static void OnLayoutTransformPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RotationElement)d).InvalidateMeasure();
        }

        /// <summary>
        /// Gets whether the transform is a rotation by a quarter or three quarters of a turn.
        /// </summary>
        private bool IsQuarterTurn
        {
            get
            {
                RotateTransform rotation = this.LayoutTransform as RotateTransform;
                return rotation != null && Math.Abs(rotation.Angle % 180) == 90;
            }
        }

        private UIElement Child
        {
            get { return VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as UIElement : null; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (!this.IsQuarterTurn || this.Child == null)
            {
                return base.MeasureOverride(availableSize);
            }
            this.Child.Measure(new Size(availableSize.Height, availableSize.Width));
            return new Size(this.Child.DesiredSize.Height, this.Child.DesiredSize.Width);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!this.IsQuarterTurn || this.Child == null)
            {
                return base.ArrangeOverride(finalSize);
            }
            this.Child.Arrange(new Rect(0, 0, finalSize.Height, finalSize.Width));
            return finalSize;
        }
    }
}
