// Stand-in for the Silverlight runtime: panels, Border, TextBlock, Image and Popup with plain layout arithmetic.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly Panel owner;
        internal UIElementCollection(Panel owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.AddLogicalChild(item);
            owner.InsertVisualChild(Math.Min(index, owner.VisualChildren.Count), item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement item = this[index];
            base.RemoveItem(index);
            owner.RemoveLogicalChild(item);
            owner.RemoveVisualChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        readonly UIElementCollection children;

        protected Panel() { children = new UIElementCollection(this); }

        public UIElementCollection Children { get { return children; } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0, OnPositionChanged));
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0, OnPositionChanged));
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), null);

        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static int GetZIndex(UIElement element) { return (int)element.GetValue(ZIndexProperty); }
        public static void SetZIndex(UIElement element, int value) { element.SetValue(ZIndexProperty, value); }

        static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { LayoutManager.Invalidate(); }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(GetLeft(child), GetTop(child), child.DesiredSize.Width, child.DesiredSize.Height));
            }
            return finalSize;
        }
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), new PropertyMetadata(Orientation.Vertical));

        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            Size slot = horizontal ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            foreach (UIElement child in Children)
            {
                child.Measure(slot);
                along += horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                across = Math.Max(across, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double offset = 0;
            foreach (UIElement child in Children)
            {
                if (horizontal)
                {
                    child.Arrange(new Rect(offset, 0, child.DesiredSize.Width, finalSize.Height));
                    offset += child.DesiredSize.Width;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, child.DesiredSize.Height));
                    offset += child.DesiredSize.Height;
                }
            }
            return finalSize;
        }
    }

    public class RowDefinition : DependencyObject
    {
        /// <summary>
        /// Height, MinHeight and MaxHeight are plain properties in this stub, unlike Silverlight's
        /// dependency properties, so changing them neither takes a binding nor calls
        /// LayoutManager.Invalidate as the Grid's attached properties do.
        /// </summary>
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
        public double MinHeight { get; set; }
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public double ActualHeight { get; internal set; }
        internal double Offset;
    }

    public class ColumnDefinition : DependencyObject
    {
        /// <summary>
        /// Width, MinWidth and MaxWidth are plain properties here, unlike Silverlight's dependency
        /// properties, so changing them does not call LayoutManager.Invalidate.
        /// </summary>
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double ActualWidth { get; internal set; }
        internal double Offset;
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition> { }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0, OnCellChanged));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0, OnCellChanged));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1, OnCellChanged));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1, OnCellChanged));

        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public RowDefinitionCollection RowDefinitions { get; private set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; }

        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(FrameworkElement element) { return (int)element.GetValue(RowSpanProperty); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static int GetColumnSpan(FrameworkElement element) { return (int)element.GetValue(ColumnSpanProperty); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }

        static void OnCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { LayoutManager.Invalidate(); }

        static int Cell(UIElement child, DependencyProperty dp, int count) { return Math.Max(0, Math.Min(count - 1, (int)child.GetValue(dp))); }
        static int Span(UIElement child, DependencyProperty dp, int start, int count) { return Math.Max(1, Math.Min(count - start, (int)child.GetValue(dp))); }

        /// <summary>Sizes the tracks: pixel tracks keep their size, auto tracks take their largest one-track child, star tracks share what is left.</summary>
        static double[] Sizes(IList<GridLength> lengths, IList<double> mins, IList<double> maxs, double available, Func<int, double> autoSize)
        {
            int n = lengths.Count;
            var sizes = new double[n];
            double used = 0, stars = 0;
            for (int i = 0; i < n; i++)
            {
                GridLength l = lengths[i];
                if (l.IsAbsolute) { sizes[i] = l.Value; }
                else if (l.IsAuto || double.IsInfinity(available)) { sizes[i] = l.IsStar ? autoSize(i) : autoSize(i); }
                else { stars += l.Value; continue; }
                sizes[i] = Math.Max(mins[i], Math.Min(maxs[i], sizes[i]));
                used += sizes[i];
            }
            if (stars > 0)
            {
                double left = Math.Max(0, available - used);
                for (int i = 0; i < n; i++)
                {
                    if (lengths[i].IsStar)
                    {
                        // Each star share is clamped on its own, so space cut off by a maximum is
                        // not handed to the other star tracks, and a minimum can push the total
                        // past what is available; Silverlight shares the space again among the
                        // remaining star tracks. Example: 300 left, stars 1 and 2, the second
                        // capped at 100, gives 100 and 100 and leaves 100 unused.
                        sizes[i] = Math.Max(mins[i], Math.Min(maxs[i], left * lengths[i].Value / stars));
                    }
                }
            }
            return sizes;
        }

        double[] rows, columns;

        void Tracks(Size size, bool measureChildren)
        {
            var rowLengths = new List<GridLength>(); var rowMins = new List<double>(); var rowMaxs = new List<double>();
            foreach (RowDefinition r in RowDefinitions) { rowLengths.Add(r.Height); rowMins.Add(r.MinHeight); rowMaxs.Add(r.MaxHeight); }
            if (rowLengths.Count == 0) { rowLengths.Add(new GridLength(1, GridUnitType.Star)); rowMins.Add(0); rowMaxs.Add(double.PositiveInfinity); }
            var colLengths = new List<GridLength>(); var colMins = new List<double>(); var colMaxs = new List<double>();
            foreach (ColumnDefinition c in ColumnDefinitions) { colLengths.Add(c.Width); colMins.Add(c.MinWidth); colMaxs.Add(c.MaxWidth); }
            if (colLengths.Count == 0) { colLengths.Add(new GridLength(1, GridUnitType.Star)); colMins.Add(0); colMaxs.Add(double.PositiveInfinity); }
            if (measureChildren)
            {
                foreach (UIElement child in Children)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }
            }
            int rc = rowLengths.Count, cc = colLengths.Count;
            columns = Sizes(colLengths, colMins, colMaxs, size.Width, i => MaxChild(ColumnProperty, ColumnSpanProperty, i, cc, true));
            rows = Sizes(rowLengths, rowMins, rowMaxs, size.Height, i => MaxChild(RowProperty, RowSpanProperty, i, rc, false));
        }

        double MaxChild(DependencyProperty cell, DependencyProperty span, int index, int count, bool width)
        {
            double max = 0;
            foreach (UIElement child in Children)
            {
                int start = Cell(child, cell, count);
                if (start == index && Span(child, span, start, count) == 1)
                {
                    max = Math.Max(max, width ? child.DesiredSize.Width : child.DesiredSize.Height);
                }
            }
            return max;
        }

        static double Sum(double[] sizes, int start, int span)
        {
            double total = 0;
            for (int i = start; i < start + span && i < sizes.Length; i++) { total += sizes[i]; }
            return total;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Tracks(availableSize, true);
            foreach (UIElement child in Children)
            {
                int r = Cell(child, RowProperty, rows.Length), c = Cell(child, ColumnProperty, columns.Length);
                double w = double.IsInfinity(availableSize.Width) ? double.PositiveInfinity : Sum(columns, c, Span(child, ColumnSpanProperty, c, columns.Length));
                double h = double.IsInfinity(availableSize.Height) ? double.PositiveInfinity : Sum(rows, r, Span(child, RowSpanProperty, r, rows.Length));
                child.Measure(new Size(w, h));
            }
            Tracks(availableSize, false);
            var columnLengths = new List<GridLength>();
            foreach (ColumnDefinition c in ColumnDefinitions) { columnLengths.Add(c.Width); }
            var rowLengths = new List<GridLength>();
            foreach (RowDefinition r in RowDefinitions) { rowLengths.Add(r.Height); }
            return new Size(Desired(columns, columnLengths, ColumnProperty, ColumnSpanProperty, true), Desired(rows, rowLengths, RowProperty, RowSpanProperty, false));
        }

        /// <summary>The extent the grid asks for: pixel and auto tracks at their size, star tracks only as large as
        /// their largest one-track child, and at least what each spanning child needs with the tracks beside it.</summary>
        double Desired(double[] sizes, List<GridLength> lengths, DependencyProperty cell, DependencyProperty span, bool width)
        {
            var wanted = new double[sizes.Length];
            for (int i = 0; i < sizes.Length; i++)
            {
                bool star = lengths.Count == 0 || lengths[i].IsStar;
                wanted[i] = star ? Math.Min(sizes[i], MaxChild(cell, span, i, sizes.Length, width)) : sizes[i];
            }
            double total = Sum(wanted, 0, wanted.Length);
            foreach (UIElement child in Children)
            {
                int start = Cell(child, cell, sizes.Length), count = Span(child, span, start, sizes.Length);
                if (count > 1)
                {
                    double need = (width ? child.DesiredSize.Width : child.DesiredSize.Height) + total - Sum(wanted, start, count);
                    total = Math.Max(total, Math.Min(need, Sum(sizes, 0, sizes.Length)));
                }
            }
            return total;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Tracks(finalSize, false);
            for (int i = 0; i < RowDefinitions.Count && i < rows.Length; i++) { RowDefinitions[i].ActualHeight = rows[i]; }
            for (int i = 0; i < ColumnDefinitions.Count && i < columns.Length; i++) { ColumnDefinitions[i].ActualWidth = columns[i]; }
            foreach (UIElement child in Children)
            {
                int r = Cell(child, RowProperty, rows.Length), c = Cell(child, ColumnProperty, columns.Length);
                child.Arrange(new Rect(Sum(columns, 0, c), Sum(rows, 0, r),
                    Sum(columns, c, Span(child, ColumnSpanProperty, c, columns.Length)), Sum(rows, r, Span(child, RowSpanProperty, r, rows.Length))));
            }
            return finalSize;
        }
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(OnChildChanged));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Border), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Border), null);

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = (Border)d;
            border.RemoveLogicalChild(e.OldValue);
            border.RemoveVisualChild(e.OldValue as UIElement);
            border.AddLogicalChild(e.NewValue);
            border.AddVisualChild(e.NewValue as UIElement);
        }

        Thickness Inset { get { Thickness b = BorderThickness, p = Padding; return new Thickness(b.Left + p.Left, b.Top + p.Top, b.Right + p.Right, b.Bottom + p.Bottom); } }

        protected override Size MeasureOverride(Size availableSize)
        {
            Thickness inset = Inset;
            double w = inset.Left + inset.Right, h = inset.Top + inset.Bottom;
            if (Child != null)
            {
                Child.Measure(new Size(Math.Max(0, availableSize.Width - w), Math.Max(0, availableSize.Height - h)));
                w += Child.DesiredSize.Width;
                h += Child.DesiredSize.Height;
            }
            return new Size(w, h);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Thickness inset = Inset;
            if (Child != null)
            {
                Child.Arrange(new Rect(inset.Left, inset.Top, Math.Max(0, finalSize.Width - inset.Left - inset.Right), Math.Max(0, finalSize.Height - inset.Top - inset.Bottom)));
            }
            return finalSize;
        }
    }

    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata("", OnTextChanged));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(11.0, OnTextChanged));
        /// <summary>
        /// Only Text and FontSize are registered with a callback that calls
        /// LayoutManager.Invalidate; FontFamily, FontWeight, FontStyle, Padding and TextWrapping
        /// have none here, whereas in Silverlight they change the measured size of the text.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), null);
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextBlock), null);
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextBlock), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBlock), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(TextBlock), null);
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TextBlock), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public TextDecorationCollection TextDecorations { get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); } set { SetValue(TextDecorationsProperty, value); } }

        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { LayoutManager.Invalidate(); }

        /// <summary>No fonts are rendered: a character is taken as 0.6 of the font size wide and a line as 1.3 high.</summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Text is split only at '\n', and TextWrapping, font family, weight and style play no
            // part in the size, so the text never wraps to the available width as it does in
            // Silverlight; for example "abc" at the default size 11 gives 3*11*0.6 = 19.8 wide and
            // 1*11*1.3 = 14.3 high, plus padding.
            string[] lines = (Text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines) { longest = Math.Max(longest, line.Length); }
            Thickness p = Padding;
            return new Size(longest * FontSize * 0.6 + p.Left + p.Right, lines.Length * FontSize * 1.3 + p.Top + p.Bottom);
        }
    }

    /// <summary>
    /// Image overrides neither measure nor arrange in this stub and sets no size from its source or
    /// Stretch, whereas Silverlight sizes an Image from its source and its Stretch.
    /// </summary>
    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>A popup's child is laid out as a root of its own at the popup's offsets while it is open.</summary>
    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), new PropertyMetadata(OnChildChanged));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(false, OnIsOpenChanged));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(Popup), new PropertyMetadata(0.0, OnOffsetChanged));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(Popup), new PropertyMetadata(0.0, OnOffsetChanged));

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }

        public event EventHandler Opened;
        public event EventHandler Closed;

        static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var popup = (Popup)d;
            popup.RemoveLogicalChild(e.OldValue);
            popup.AddLogicalChild(e.NewValue);
            if (popup.IsOpen)
            {
                LayoutManager.ClosePopup(popup, e.OldValue as UIElement);
                LayoutManager.OpenPopup(popup, e.NewValue as UIElement);
            }
        }

        static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var popup = (Popup)d;
            if ((bool)e.NewValue)
            {
                LayoutManager.OpenPopup(popup, popup.Child);
                if (popup.Opened != null) { popup.Opened(popup, EventArgs.Empty); }
            }
            else
            {
                LayoutManager.ClosePopup(popup, popup.Child);
                if (popup.Closed != null) { popup.Closed(popup, EventArgs.Empty); }
            }
        }

        static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { LayoutManager.Invalidate(); }

        /// <summary>Where the child is placed: the popup's own position plus its offsets.</summary>
        internal Point ChildOffset
        {
            get
            {
                Point origin = VisualParent != null ? RootOffset() : new Point();
                return new Point(origin.X + HorizontalOffset, origin.Y + VerticalOffset);
            }
        }
    }
}
