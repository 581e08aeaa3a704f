// Stand-in for the Silverlight runtime: colours, brushes, transforms and fonts (no rendering).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;

namespace System.Windows.Media
{
    [TypeConverter(typeof(XamlTypeConverter))]
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public static bool operator ==(Color x, Color y) { return x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color && (Color)o == this; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    public sealed class Colors
    {
        static Color Named(string name) { return (Color)XamlValues.Convert(name, typeof(Color)); }
        public static Color Black { get { return Named("Black"); } }
        public static Color Blue { get { return Named("Blue"); } }
        public static Color Brown { get { return Named("Brown"); } }
        public static Color Cyan { get { return Named("Cyan"); } }
        public static Color DarkGray { get { return Named("DarkGray"); } }
        public static Color Gray { get { return Named("Gray"); } }
        public static Color Green { get { return Named("Green"); } }
        public static Color LightGray { get { return Named("LightGray"); } }
        public static Color Magenta { get { return Named("Magenta"); } }
        public static Color Orange { get { return Named("Orange"); } }
        public static Color Purple { get { return Named("Purple"); } }
        public static Color Red { get { return Named("Red"); } }
        public static Color Transparent { get { return Named("Transparent"); } }
        public static Color White { get { return Named("White"); } }
        public static Color Yellow { get { return Named("Yellow"); } }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public abstract class Brush : DependencyObject
    {
        /// <summary>
        /// Opacity is a plain property in this stub, whereas in Silverlight it is a dependency
        /// property, so here it takes no binding, style or animation and raises no change callback.
        /// </summary>
        public double Opacity { get; set; } = 1;
    }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), null);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public override string ToString() { return Color.ToString(); }
    }

    public class GeneralTransform : DependencyObject
    {
        internal double OffsetX, OffsetY;
        /// <summary>
        /// The point is only shifted by OffsetX and OffsetY in this stub, so no scale or rotation
        /// is ever applied to it; in Silverlight, Transform maps the point through the transform's
        /// full matrix.
        /// </summary>
        public Point Transform(Point point) { return new Point(point.X + OffsetX, point.Y + OffsetY); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public abstract class Transform : GeneralTransform { }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), new PropertyMetadata(0d));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), new PropertyMetadata(0d));
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
    }

    public sealed class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
        public override bool Equals(object o) { var f = o as FontFamily; return f != null && f.Source == Source; }
        public override int GetHashCode() { return Source == null ? 0 : Source.GetHashCode(); }
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            var element = reference as UIElement;
            return element == null ? null : element.VisualParent;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as UIElement;
            return element == null ? 0 : element.VisualChildren.Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren[childIndex];
        }

        public static IEnumerable<Popup> GetOpenPopups()
        {
            return LayoutManager.OpenPopups.Select(p => p.Key).Distinct().ToList();
        }

    }
}
