// Stand-in for the Silverlight runtime: the value types and enumerations of System.Windows.
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum TextWrapping { Wrap = 1, NoWrap }

    /// <summary>Lines drawn with text (kept, not drawn).</summary>
    public sealed class TextDecorationCollection { }

    public static class TextDecorations
    {
        public static readonly TextDecorationCollection Underline = new TextDecorationCollection();
    }
    public enum FlowDirection { LeftToRight, RightToLeft }
    public enum GridUnitType { Auto, Pixel, Star }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }
    public enum WindowState { Normal, Minimized, Maximized }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object o) { return o is Point && (Point)o == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct Size
    {
        /// <summary>
        /// Silverlight's Size throws an ArgumentException for a negative width or height, but this
        /// stub stores any values without a check.
        /// </summary>
        public Size(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        public override bool Equals(object o) { return o is Size && (Size)o == this; }
        public override int GetHashCode() { return Width.GetHashCode() ^ Height.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct Rect
    {
        /// <summary>
        /// Silverlight's Rect throws an ArgumentException for a negative width or height, but this
        /// stub takes any values without a check.
        /// </summary>
        public Rect(double x, double y, double width, double height) : this() { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public Rect(Point point1, Point point2) : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point1.X - point2.X), Math.Abs(point1.Y - point2.Y)) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public static Rect Empty { get { return new Rect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public static bool operator ==(Rect a, Rect b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object o) { return o is Rect && (Rect)o == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode(); }
        public bool Contains(Point point) { return point.X >= X && point.X - Width <= X && point.Y >= Y && point.Y - Height <= Y; }
        public void Intersect(Rect rect)
        {
            double left = Math.Max(X, rect.X), top = Math.Max(Y, rect.Y);
            double right = Math.Min(Right, rect.Right), bottom = Math.Min(Bottom, rect.Bottom);
            if (right < left || bottom < top) { this = Empty; return; }
            X = left; Y = top; Width = right - left; Height = bottom - top;
        }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) : this() { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static bool operator ==(Thickness a, Thickness b) { return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom; }
        public static bool operator !=(Thickness a, Thickness b) { return !(a == b); }
        public override bool Equals(object o) { return o is Thickness && (Thickness)o == this; }
        public override int GetHashCode() { return Left.GetHashCode() ^ Top.GetHashCode() ^ Right.GetHashCode() ^ Bottom.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        /// <summary>
        /// Silverlight's CornerRadius defines == and !=, but this stub does not, so comparing two
        /// values needs Equals, which falls back to ValueType's comparison of the four fields.
        /// </summary>
        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft) : this() { TopLeft = topLeft; TopRight = topRight; BottomRight = bottomRight; BottomLeft = bottomLeft; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Pixel; } }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
        public static bool operator ==(GridLength a, GridLength b) { return a.Value == b.Value && a.GridUnitType == b.GridUnitType; }
        public static bool operator !=(GridLength a, GridLength b) { return !(a == b); }
        public override bool Equals(object o) { return o is GridLength && (GridLength)o == this; }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this() { TimeSpan = timeSpan; HasTimeSpan = true; }
        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan { get; private set; }
        public static Duration Automatic { get { return new Duration(); } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct FontWeight
    {
        internal int weight;
        public override string ToString() { return weight.ToString(CultureInfo.InvariantCulture); }
        public static bool operator ==(FontWeight a, FontWeight b) { return a.weight == b.weight; }
        public static bool operator !=(FontWeight a, FontWeight b) { return a.weight != b.weight; }
        public override bool Equals(object o) { return o is FontWeight && ((FontWeight)o).weight == weight; }
        public override int GetHashCode() { return weight; }
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { weight = 700 }; } }
        public static FontWeight SemiBold { get { return new FontWeight { weight = 600 }; } }
    }

    [TypeConverter(typeof(XamlTypeConverter))]
    public struct FontStyle
    {
        internal int style;
        public override bool Equals(object o) { return o is FontStyle && ((FontStyle)o).style == style; }
        public override int GetHashCode() { return style; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(); } }
        public static FontStyle Italic { get { return new FontStyle { style = 1 }; } }
    }

    /// <summary>Converts strings the way XAML does, for the designer and the XAML reader.</summary>
    public class XamlTypeConverter : TypeConverter
    {
        readonly Type type;
        public XamlTypeConverter(Type type) { this.type = type; }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) { return XamlValues.Convert(value, type); }
    }
}
