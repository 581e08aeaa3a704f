// Stand-in for the Silverlight runtime: FrameworkElement with sizes, names, resources, styles and layout arithmetic.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows
{
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    public abstract class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnLayoutChanged));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnLayoutChanged));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0, OnLayoutChanged));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0, OnLayoutChanged));
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity, OnLayoutChanged));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity, OnLayoutChanged));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), new PropertyMetadata(new Thickness(), OnLayoutChanged));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch, OnLayoutChanged));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch, OnLayoutChanged));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(OnStyleChanged));
        public static readonly DependencyProperty CursorProperty = DependencyProperty.Register("Cursor", typeof(Cursor), typeof(FrameworkElement), null);
        public static readonly DependencyProperty FlowDirectionProperty = DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(FrameworkElement), null);
        /// <summary>
        /// This property is registered but never written; ActualWidth and ActualHeight read
        /// RenderSize instead, so GetValue on these two properties does not follow the laid-out
        /// size as it does in Silverlight.
        /// </summary>
        public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register("ActualWidth", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty ActualHeightProperty = DependencyProperty.Register("ActualHeight", typeof(double), typeof(FrameworkElement), null);

        static FrameworkElement()
        {
            DataContextProperty.Inherits = true;
        }

        internal FrameworkElement logicalParent;
        internal readonly List<FrameworkElement> logicalChildren = new List<FrameworkElement>();
        internal Dictionary<string, object> nameScope;
        internal Style themeStyle;
        bool themeStyleLooked;
        Size unclippedDesired;
        ResourceDictionary resources;

        protected FrameworkElement() { }

        #region Properties

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public Cursor Cursor { get { return (Cursor)GetValue(CursorProperty); } set { SetValue(CursorProperty, value); } }
        public FlowDirection FlowDirection { get { return (FlowDirection)GetValue(FlowDirectionProperty); } set { SetValue(FlowDirectionProperty, value); } }
        public double ActualWidth { get { return RenderSize.Width; } }
        public double ActualHeight { get { return RenderSize.Height; } }
        public DependencyObject Parent { get { return logicalParent; } }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        internal bool HasResources { get { return resources != null; } }

        /// <summary>The control whose template created this element.</summary>
        internal FrameworkElement TemplatedParent;

        #endregion

        #region Events

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        /// <summary>Raised after each layout pass on every live element that listens, as Silverlight does.</summary>
        public event EventHandler LayoutUpdated
        {
            add { layoutUpdated += value; if (!LayoutListeners.Contains(this)) { LayoutListeners.Add(this); } }
            remove { layoutUpdated -= value; if (layoutUpdated == null) { LayoutListeners.Remove(this); } }
        }

        EventHandler layoutUpdated;
        internal static readonly List<FrameworkElement> LayoutListeners = new List<FrameworkElement>();

        internal void RaiseLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        internal void RaiseLayoutUpdated()
        {
            if (layoutUpdated != null)
            {
                layoutUpdated(this, EventArgs.Empty);
            }
        }

        internal override void OnLeftLiveTree()
        {
            if (Unloaded != null)
            {
                Unloaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        #endregion

        #region Logical tree, names and bindings

        internal void AddLogicalChild(object child)
        {
            var element = child as FrameworkElement;
            if (element == null)
            {
                return;
            }
            if (element.logicalParent != null)
            {
                element.logicalParent.RemoveLogicalChild(element);
            }
            element.logicalParent = this;
            logicalChildren.Add(element);
            element.OnInheritanceParentChanged();
        }

        internal void RemoveLogicalChild(object child)
        {
            var element = child as FrameworkElement;
            if (element != null && element.logicalParent == this)
            {
                element.logicalParent = null;
                logicalChildren.Remove(element);
            }
        }

        internal override DependencyObject InheritanceParent { get { return (DependencyObject)logicalParent ?? VisualParent; } }

        internal override IEnumerable<DependencyObject> InheritanceChildren
        {
            get
            {
                var seen = new HashSet<DependencyObject>();
                foreach (FrameworkElement child in logicalChildren.ToArray())
                {
                    if (seen.Add(child)) { yield return child; }
                }
                foreach (UIElement child in VisualChildren is List<UIElement> ? ((List<UIElement>)VisualChildren).ToArray() : new UIElement[0])
                {
                    var fe = child as FrameworkElement;
                    if ((fe == null || fe.logicalParent == null || fe.logicalParent == this) && seen.Add(child)) { yield return child; }
                }
            }
        }

        internal override void OnInheritanceParentChanged()
        {
            // Inherited values (the DataContext) may now come from the new parent.
            if (ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
            {
                DependencyObject parent = InheritanceParent;
                object now = parent == null ? null : parent.GetValue(DataContextProperty);
                Changed(DataContextProperty, DataContextBefore, now);
            }
        }

        /// <summary>What the DataContext was before the parent changed (bindings compare against it).</summary>
        internal object DataContextBefore { get { return lastDataContext; } }
        object lastDataContext;

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == DataContextProperty)
            {
                lastDataContext = e.NewValue;
            }
            base.OnPropertyChangedInternal(e);
        }

        public object FindName(string name)
        {
            for (FrameworkElement scope = this; scope != null; scope = scope.logicalParent ?? scope.VisualParent as FrameworkElement)
            {
                object found;
                if (scope.nameScope != null)
                {
                    if (scope.nameScope.TryGetValue(name, out found))
                    {
                        return found;
                    }
                    return scope.FindInLogicalTree(name);
                }
            }
            return FindInLogicalTree(name);
        }

        /// <summary>Searches this element's own subtree (not templates) for an element of that name.</summary>
        internal object FindInLogicalTree(string name)
        {
            if (Name == name)
            {
                return this;
            }
            foreach (FrameworkElement child in logicalChildren)
            {
                object found = child.FindInLogicalTree(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal void RegisterName(string name, object element)
        {
            if (nameScope == null)
            {
                nameScope = new Dictionary<string, object>();
            }
            nameScope[name] = element;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            var expression = new BindingExpression(binding);
            SetBinding(dp, (BindingExpressionBase)expression);
            return expression;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpressionBase expression = null;
            if (bindings != null)
            {
                bindings.TryGetValue(dp, out expression);
            }
            return expression as BindingExpression;
        }

        /// <summary>Looks a resource key up in this element, its ancestors and the application.</summary>
        internal object FindResource(object key)
        {
            for (FrameworkElement e = this; e != null; e = e.logicalParent ?? e.VisualParent as FrameworkElement)
            {
                if (e.resources != null && e.resources.Contains(key))
                {
                    return e.resources[key];
                }
            }
            if (Application.Current != null && Application.Current.Resources.Contains(key))
            {
                return Application.Current.Resources[key];
            }
            return null;
        }

        #endregion

        #region Styles and templates

        static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).ApplyStyles();
        }

        internal void ApplyStyles()
        {
            var explicitStyle = Style;
            var applied = new HashSet<DependencyProperty>();
            if (explicitStyle != null)
            {
                explicitStyle.CollectValues(this, applied, false);
            }
            if (themeStyle != null)
            {
                themeStyle.CollectValues(this, applied, true);
            }
            if (explicitStyle != null)
            {
                explicitStyle.CollectValues(this, new HashSet<DependencyProperty>(), true);
            }
        }

        /// <summary>Finds and applies the default style (Themes/generic.xaml) once.</summary>
        internal void EnsureThemeStyle()
        {
            if (themeStyleLooked)
            {
                return;
            }
            themeStyleLooked = true;
            Type key = DefaultStyleKeyType;
            if (key == null)
            {
                return;
            }
            themeStyle = ThemeStyles.Find(key);
            if (themeStyle != null)
            {
                ApplyStyles();
            }
        }

        internal virtual Type DefaultStyleKeyType { get { return null; } }

        internal override void OnEnteringLiveTree()
        {
            EnsureThemeStyle();
        }

        public virtual void OnApplyTemplate() { }

        /// <summary>Creates the visual tree from the template when there is one (Control overrides it).</summary>
        internal virtual bool ApplyTemplateCore() { return false; }

        #endregion

        #region Layout

        protected virtual Size MeasureOverride(Size availableSize)
        {
            Size result = new Size();
            foreach (UIElement child in VisualChildren)
            {
                child.Measure(availableSize);
                result.Width = Math.Max(result.Width, child.DesiredSize.Width);
                result.Height = Math.Max(result.Height, child.DesiredSize.Height);
            }
            return result;
        }

        protected virtual Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in VisualChildren)
            {
                child.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            }
            return finalSize;
        }

        static double Clamp(double value, double min, double max) { return Math.Max(min, Math.Min(max, value)); }

        /// <summary>
        /// Sizes are not rounded to whole pixels: Silverlight's layout rounding is on by default,
        /// while this stub keeps fractions, so a width of 10.4 is measured and arranged as 10.4
        /// here.
        /// </summary>
        internal override Size MeasureCore(Size availableSize)
        {
            EnsureThemeStyle();
            ApplyTemplateCore();
            Thickness m = Margin;
            double width = Width, height = Height;
            double w = Math.Max(0, availableSize.Width - m.Left - m.Right);
            double h = Math.Max(0, availableSize.Height - m.Top - m.Bottom);
            w = Clamp(double.IsNaN(width) ? w : width, MinWidth, MaxWidth);
            h = Clamp(double.IsNaN(height) ? h : height, MinHeight, MaxHeight);
            Size desired = MeasureOverride(new Size(w, h));
            double dw = Clamp(double.IsNaN(width) ? desired.Width : width, MinWidth, MaxWidth);
            double dh = Clamp(double.IsNaN(height) ? desired.Height : height, MinHeight, MaxHeight);
            unclippedDesired = new Size(dw, dh);
            dw += m.Left + m.Right;
            dh += m.Top + m.Bottom;
            return new Size(Math.Max(0, Math.Min(dw, availableSize.Width)), Math.Max(0, Math.Min(dh, availableSize.Height)));
        }

        internal override void ArrangeCore(Rect finalRect)
        {
            Thickness m = Margin;
            double aw = Math.Max(0, finalRect.Width - m.Left - m.Right);
            double ah = Math.Max(0, finalRect.Height - m.Top - m.Bottom);
            double width = Width, height = Height;
            double w = double.IsNaN(width) ? (HorizontalAlignment == HorizontalAlignment.Stretch ? aw : Math.Min(unclippedDesired.Width, aw)) : width;
            double h = double.IsNaN(height) ? (VerticalAlignment == VerticalAlignment.Stretch ? ah : Math.Min(unclippedDesired.Height, ah)) : height;
            w = Clamp(w, MinWidth, MaxWidth);
            h = Clamp(h, MinHeight, MaxHeight);
            Size arranged = ArrangeOverride(new Size(w, h));
            double x = finalRect.X + m.Left, y = finalRect.Y + m.Top;
            if (HorizontalAlignment == HorizontalAlignment.Center) { x += (aw - arranged.Width) / 2; }
            else if (HorizontalAlignment == HorizontalAlignment.Right) { x += aw - arranged.Width; }
            if (VerticalAlignment == VerticalAlignment.Center) { y += (ah - arranged.Height) / 2; }
            else if (VerticalAlignment == VerticalAlignment.Bottom) { y += ah - arranged.Height; }
            VisualOffset = new Point(x, y);
            Size old = RenderSize;
            // No layout clip is set when the arranged size is smaller than the desired one;
            // Silverlight clips such an element to its layout slot.
            RenderSize = arranged;
            if (old != arranged && SizeChanged != null)
            {
                var handler = SizeChanged;
                LayoutManager.AfterLayout(() => handler(this, new SizeChangedEventArgs(old, arranged) { OriginalSource = this }));
            }
        }

        static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { LayoutManager.Invalidate(); }

        #endregion
    }
}
