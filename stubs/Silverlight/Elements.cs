// Stand-in for the Silverlight runtime: shapes, images, geometry, buttons, range controls and items controls.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    [System.ComponentModel.TypeConverter(typeof(XamlTypeConverter))]
    public abstract class ImageSource : DependencyObject { }

    public sealed class PointCollection : Collection<Point> { }

    [System.ComponentModel.TypeConverter(typeof(XamlTypeConverter))]
    public abstract class Geometry : DependencyObject { }

    /// <summary>Keeps path data as text: nothing is drawn.</summary>
    public sealed class PathGeometry : Geometry
    {
        /// <summary>
        /// Silverlight's PathGeometry keeps its shape in Figures and a FillRule and has no Data
        /// string; this stub stores the path markup text as given and builds no figures from it.
        /// </summary>
        public string Data { get; set; }
    }

    public sealed class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
        public Rect Bounds { get { return Rect; } }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        /// <summary>Takes the image from a stream (nothing is decoded here).</summary>
        public void SetSource(IO.Stream streamSource) { }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Shape), new PropertyMetadata(1.0));
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public Stretch Stretch { get; set; }
    }

    public sealed class Rectangle : Shape
    {
    }

    public sealed class Ellipse : Shape { }

    public sealed class Line : Shape
    {
        /// <summary>
        /// X1 to Y2 are plain properties here, whereas Silverlight backs them with dependency
        /// properties, so in this stub they take no binding or style setter and raise no change
        /// callback.
        /// </summary>
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public sealed class Polygon : Shape
    {
        private PointCollection points = new PointCollection();
        public PointCollection Points { get { return points; } set { points = value; } }
    }

    public sealed class Path : Shape
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(Path), null);
        public Geometry Data { get { return (Geometry)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
    }
}

namespace System.Windows.Controls.Primitives
{
    public enum PlacementMode { Bottom, Right, Mouse, Left, Top }

    public enum ScrollEventType { SmallDecrement, SmallIncrement, LargeDecrement, LargeIncrement, ThumbPosition, ThumbTrack, First, Last, EndScroll }

    public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

    public sealed class ScrollEventArgs : RoutedEventArgs
    {
        public ScrollEventArgs(ScrollEventType scrollEventType, double newValue) { ScrollEventType = scrollEventType; NewValue = newValue; }
        public ScrollEventType ScrollEventType { get; private set; }
        public double NewValue { get; private set; }
    }

    public abstract class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(ButtonBase), null);
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(ButtonBase), null);
        public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), null);

        public ClickMode ClickMode { get { return (ClickMode)GetValue(ClickModeProperty); } set { SetValue(ClickModeProperty, value); } }
        public bool IsPressed { get { return (bool)GetValue(IsPressedProperty); } protected internal set { SetValue(IsPressedProperty, value); } }
        public bool IsMouseOver { get { return (bool)GetValue(IsMouseOverProperty); } protected internal set { SetValue(IsMouseOverProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public bool IsFocused { get { return FocusManager.Focused == this; } }

        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs { OriginalSource = this });
            }
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Silverlight raises Click as the pointer enters a button whose ClickMode is Hover; this
        /// stub only sets IsMouseOver on entering.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e) { base.OnMouseEnter(e); IsMouseOver = true; }
        protected override void OnMouseLeave(MouseEventArgs e) { base.OnMouseLeave(e); IsMouseOver = false; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!IsEnabled) { return; }
            e.Handled = true;
            IsPressed = true;
            CaptureMouse();
            if (ClickMode == ClickMode.Press) { OnClick(); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            bool wasPressed = IsPressed;
            IsPressed = false;
            ReleaseMouseCapture();
            if (!IsEnabled || !wasPressed) { return; }
            e.Handled = true;
            Point p = e.GetPosition(this);
            if (ClickMode == ClickMode.Release && p.X >= 0 && p.Y >= 0 && p.X <= ActualWidth && p.Y <= ActualHeight) { OnClick(); }
        }

        /// <summary>
        /// Enter and Space both click at once on key down here, whatever the ClickMode; in
        /// Silverlight, Space presses the button on key down and clicks on key up.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (IsEnabled && (e.Key == Key.Enter || e.Key == Key.Space)) { e.Handled = true; OnClick(); }
        }
    }

    public abstract class RangeBase : Control
    {
        /// <summary>
        /// No value is checked for NaN or infinity; Silverlight's RangeBase throws an
        /// ArgumentException for such a Minimum, Maximum or Value.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnMinimumPropertyChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0, OnMaximumPropertyChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnValuePropertyChanged));
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(RangeBase), new PropertyMetadata(0.1));
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double SmallChange { get { return (double)GetValue(SmallChangeProperty); } set { SetValue(SmallChangeProperty, value); } }
        public double LargeChange { get { return (double)GetValue(LargeChangeProperty); } set { SetValue(LargeChangeProperty, value); } }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnRangeChanged(d, e);
            ((RangeBase)d).OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnRangeChanged(d, e);
            ((RangeBase)d).OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum) { }
        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum) { }

        static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var range = (RangeBase)d;
            if (range.Maximum < range.Minimum) { range.Maximum = range.Minimum; }
            if (range.Value < range.Minimum) { range.Value = range.Minimum; }
            else if (range.Value > range.Maximum) { range.Value = range.Maximum; }
        }

        static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var range = (RangeBase)d;
            double value = (double)e.NewValue;
            if (value < range.Minimum) { range.Value = range.Minimum; return; }
            if (value > range.Maximum) { range.Value = range.Maximum; return; }
            range.OnValueChanged((double)e.OldValue, value);
        }

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }
    }

    public sealed class ScrollBar : RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBar), new PropertyMetadata(Orientation.Vertical));
        public static readonly DependencyProperty ViewportSizeProperty = DependencyProperty.Register("ViewportSize", typeof(double), typeof(ScrollBar), null);

        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public double ViewportSize { get { return (double)GetValue(ViewportSizeProperty); } set { SetValue(ViewportSizeProperty, value); } }

        public event ScrollEventHandler Scroll;

        /// <summary>A click on the bar: the first quarter steps back a line, the second a page, the third forward a page, the last forward a line.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            // Silverlight decides a click by its templated thumb and repeat buttons and raises
            // ThumbTrack while the thumb is dragged; here only the quarter of the bar that was hit
            // counts, so a click at 30 on a 100-high vertical bar gives 0.3 and steps back by
            // LargeChange, and there is no drag.
            double at = Orientation == Orientation.Vertical ? p.Y / Math.Max(1, ActualHeight) : p.X / Math.Max(1, ActualWidth);
            ScrollEventType type = at < 0.25 ? ScrollEventType.SmallDecrement : at < 0.5 ? ScrollEventType.LargeDecrement : at < 0.75 ? ScrollEventType.LargeIncrement : ScrollEventType.SmallIncrement;
            double step = type == ScrollEventType.SmallDecrement || type == ScrollEventType.SmallIncrement ? SmallChange : LargeChange;
            double sign = type == ScrollEventType.SmallDecrement || type == ScrollEventType.LargeDecrement ? -1 : 1;
            Value = Math.Max(Minimum, Math.Min(Maximum, Value + sign * step));
            e.Handled = true;
            if (Scroll != null)
            {
                Scroll(this, new ScrollEventArgs(type, Value));
            }
        }
    }
}

namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }
}

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
        public Button() { }

        /// <summary>Without a template a button shows its content directly.</summary>
        protected override void OnClick() { base.OnClick(); }
    }

    public class HyperlinkButton : ButtonBase { }

    public sealed class ItemCollection : ObservableCollection<object> { }

    /// <summary>Maps items to the containers that their ItemsControl made for them.</summary>
    public sealed class ItemContainerGenerator
    {
        internal readonly Dictionary<object, DependencyObject> containers = new Dictionary<object, DependencyObject>();
        internal readonly List<object> order = new List<object>();

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < order.Count ? ContainerFromItem(order[index]) : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            DependencyObject container;
            return item != null && containers.TryGetValue(item, out container) ? container : null;
        }

        public object ItemFromContainer(DependencyObject container)
        {
            foreach (var pair in containers) { if (pair.Value == container) { return pair.Key; } }
            return DependencyProperty.UnsetValue;
        }

        public int IndexFromContainer(DependencyObject container)
        {
            object item = ItemFromContainer(container);
            return order.IndexOf(item);
        }
    }

    /// <summary>Shows Items (or ItemsSource) in its items panel, each in a container made by the overrides.</summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), null);

        readonly ItemCollection items = new ItemCollection();
        readonly ItemContainerGenerator generator = new ItemContainerGenerator();
        internal Panel ItemsHost;
        bool fromSource;

        public ItemsControl()
        {
            // Items stays writable while ItemsSource is set; Silverlight throws an
            // InvalidOperationException on changing Items while ItemsSource is in use.
            items.CollectionChanged += (s, e) =>
            {
                OnItemsChanged(e);
                Regenerate();
            };
        }

        public ItemCollection Items { get { return items; } }
        public ItemContainerGenerator ItemContainerGenerator { get { return generator; } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            var oldNotify = e.OldValue as INotifyCollectionChanged;
            if (oldNotify != null) { oldNotify.CollectionChanged -= control.OnSourceChanged; }
            var newNotify = e.NewValue as INotifyCollectionChanged;
            if (newNotify != null) { newNotify.CollectionChanged += control.OnSourceChanged; }
            control.CopySource();
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) { CopySource(); }

        void CopySource()
        {
            fromSource = true;
            items.Clear();
            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource) { items.Add(item); }
            }
            fromSource = false;
        }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }
        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }
        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var presenter = element as ContentPresenter;
            if (presenter != null && presenter != item)
            {
                presenter.ContentTemplate = ItemTemplate;
                presenter.Content = DisplayValue(item);
                return;
            }
            var content = element as ContentControl;
            if (content != null && content != item)
            {
                if (ItemTemplate != null && content.ReadLocalValue(ContentControl.ContentTemplateProperty) == DependencyProperty.UnsetValue) { content.ContentTemplate = ItemTemplate; }
                content.Content = DisplayValue(item);
            }
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item) { }

        object DisplayValue(object item)
        {
            string path = DisplayMemberPath;
            if (string.IsNullOrEmpty(path) || item == null) { return item; }
            // Only one public property of that exact name is read, by reflection; Silverlight
            // treats DisplayMemberPath as a binding path, so a dotted path such as Address.City
            // shows a nested value there but finds no property here and shows the item itself.
            var property = item.GetType().GetProperty(path);
            return property == null ? item : property.GetValue(item, null);
        }

        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            var element = container as FrameworkElement;
            for (UIElement e = element == null ? null : element.VisualParent; e != null; e = e.VisualParent)
            {
                var items = e as ItemsControl;
                if (items != null && items.generator.ItemFromContainer(container) != DependencyProperty.UnsetValue) { return items; }
            }
            return null;
        }

        internal override bool ApplyTemplateCore()
        {
            bool applied = base.ApplyTemplateCore();
            if (ItemsHost == null)
            {
                ItemsPresenter presenter = FindPresenter(TemplateRoot);
                Panel panel = ItemsPanel != null ? ItemsPanel.Instantiate(this) as Panel : null;
                ItemsHost = panel ?? new StackPanel();
                if (presenter != null) { presenter.SetPanel(ItemsHost); }
                else if (TemplateRoot == null) { AddVisualChild(ItemsHost); }
                Regenerate();
            }
            return applied;
        }

        static ItemsPresenter FindPresenter(UIElement element)
        {
            if (element == null) { return null; }
            var presenter = element as ItemsPresenter;
            if (presenter != null) { return presenter; }
            foreach (UIElement child in element.VisualChildren)
            {
                presenter = FindPresenter(child);
                if (presenter != null) { return presenter; }
            }
            return null;
        }

        /// <summary>Rebuilds the containers in the items panel.</summary>
        void Regenerate()
        {
            if (ItemsHost == null) { return; }
            foreach (var pair in generator.containers)
            {
                if (pair.Value != pair.Key) { ClearContainerForItemOverride(pair.Value, pair.Key); }
            }
            var old = new Dictionary<object, DependencyObject>(generator.containers);
            ItemsHost.Children.Clear();
            generator.containers.Clear();
            generator.order.Clear();
            foreach (object item in items)
            {
                DependencyObject container;
                bool fresh = !old.TryGetValue(item, out container);
                if (fresh)
                {
                    container = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
                }
                generator.order.Add(item);
                if (!generator.containers.ContainsKey(item)) { generator.containers[item] = container; }
                var element = container as UIElement;
                if (element != null)
                {
                    var parent = element is FrameworkElement ? ((FrameworkElement)element).logicalParent : null;
                    if (parent is Panel && parent != ItemsHost) { ((Panel)parent).Children.Remove(element); }
                    ItemsHost.Children.Add(element);
                }
                // As in Silverlight, a new container is prepared once it stands in the items panel.
                if (fresh)
                {
                    PrepareContainerForItemOverride(container, item);
                }
            }
        }
    }

    /// <summary>Marks where an ItemsControl's template puts the items panel.</summary>
    public sealed class ItemsPresenter : FrameworkElement
    {
        internal void SetPanel(Panel panel)
        {
            while (VisualChildren.Count > 0) { RemoveVisualChild(VisualChildren[0]); }
            AddVisualChild(panel);
        }

        /// <summary>A presenter that joins the tree after its owner's template did (the content of a scroll
        /// viewer in the template) takes the owner's items panel when it is laid out.</summary>
        internal override bool ApplyTemplateCore()
        {
            var owner = TemplatedParent as ItemsControl;
            if (owner != null && owner.ItemsHost != null && owner.ItemsHost.VisualParent == null)
            {
                SetPanel(owner.ItemsHost);
            }
            return false;
        }
    }

    /// <summary>Shown in a popup under the pointer while open.</summary>
    public class ToolTip : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ToolTip), new PropertyMetadata(false, OnIsOpenChanged));

        Primitives.Popup popup;

        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public UIElement PlacementTarget { get; set; }
        public PlacementMode Placement { get; set; }

        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tip = (ToolTip)d;
            if (tip.popup == null) { tip.popup = new Primitives.Popup { Child = tip }; }
            // Placement and PlacementTarget are ignored: the popup always sits at the pointer, 20
            // below it, whereas Silverlight places it by Placement, which defaults to Mouse there
            // and to Bottom here.
            tip.popup.HorizontalOffset = InputManager.Position.X;
            tip.popup.VerticalOffset = InputManager.Position.Y + 20;
            tip.popup.IsOpen = (bool)e.NewValue;
            RoutedEventHandler handler = (bool)e.NewValue ? tip.Opened : tip.Closed;
            if (handler != null) { handler(tip, new RoutedEventArgs { OriginalSource = tip }); }
        }
    }

    /// <summary>An element's tool tip opens while the pointer is over the element.</summary>
    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), new PropertyMetadata(OnToolTipChanged));

        static void OnToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null || e.OldValue != null) { return; }
            // The tip opens as soon as the pointer enters and closes only when it leaves;
            // Silverlight's ToolTipService waits an initial delay before opening and closes the
            // tip again after a fixed time.
            element.MouseEnter += (s, args) =>
            {
                object value = GetToolTip(element);
                var tip = value as ToolTip;
                if (tip == null && value != null)
                {
                    tip = new ToolTip { Content = value };
                    SetToolTip(element, tip);
                }
                if (tip != null) { tip.IsOpen = true; }
            };
            element.MouseLeave += (s, args) =>
            {
                var tip = GetToolTip(element) as ToolTip;
                if (tip != null) { tip.IsOpen = false; }
            };
        }

        public static object GetToolTip(DependencyObject element) { return element.GetValue(ToolTipProperty); }
        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }
    }
}
