// Stand-in for the Silverlight runtime: the affine Matrix and MatrixTransform, and gradient brushes (kept, not drawn).
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY) : this()
        {
            M11 = m11; M12 = m12; M21 = m21; M22 = m22; OffsetX = offsetX; OffsetY = offsetY;
        }

        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 1, 0, 0); } }

        public Point Transform(Point point)
        {
            return new Point(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);
        }
    }

    /// <summary>Its offsets move the element as a TranslateTransform would (hit testing and positions follow them).</summary>
    public sealed class MatrixTransform : Transform
    {
        public static readonly DependencyProperty MatrixProperty = DependencyProperty.Register("Matrix", typeof(Matrix), typeof(MatrixTransform), new PropertyMetadata(Matrix.Identity));

        public MatrixTransform() { }
        public MatrixTransform(Matrix matrix) { Matrix = matrix; }

        public Matrix Matrix { get { return (Matrix)GetValue(MatrixProperty); } set { SetValue(MatrixProperty, value); } }
    }

    public sealed class GradientStop : DependencyObject
    {
        /// <summary>
        /// Color and Offset are plain properties here, while Silverlight backs them with dependency
        /// properties, so bindings and animations cannot target them in this stub.
        /// </summary>
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : Collection<GradientStop> { }

    [ContentProperty("GradientStops")]
    public abstract class GradientBrush : Brush
    {
        protected GradientBrush() { GradientStops = new GradientStopCollection(); }
        public GradientStopCollection GradientStops { get; set; }
    }

    public sealed class LinearGradientBrush : GradientBrush
    {
        public LinearGradientBrush() { }

        /// <summary>The gradient runs from the centre's opposite side along the angle, in degrees.</summary>
        public LinearGradientBrush(GradientStopCollection gradientStopCollection, double angle)
        {
            GradientStops = gradientStopCollection;
            double radians = angle * Math.PI / 180;
            StartPoint = new Point(0.5 - Math.Cos(radians) / 2, 0.5 - Math.Sin(radians) / 2);
            EndPoint = new Point(0.5 + Math.Cos(radians) / 2, 0.5 + Math.Sin(radians) / 2);
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; } = new Point(1, 1);
    }
}
