// Stand-in for the Silverlight runtime: UIElement with its visual tree, routed events and layout slots.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name) { Name = name; }
        internal string Name;
        public override string ToString() { return Name; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs() { }
        public object OriginalSource { get; internal set; }
        internal bool IsHandled;
    }

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible, OnLayoutPropertyChanged));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Register("AllowDrop", typeof(bool), typeof(UIElement), null);
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);

        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent("MouseLeftButtonDown");
        public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent("MouseLeftButtonUp");
        public static readonly RoutedEvent MouseRightButtonDownEvent = new RoutedEvent("MouseRightButtonDown");
        public static readonly RoutedEvent MouseRightButtonUpEvent = new RoutedEvent("MouseRightButtonUp");
        public static readonly RoutedEvent MouseMoveEvent = new RoutedEvent("MouseMove");
        public static readonly RoutedEvent MouseWheelEvent = new RoutedEvent("MouseWheel");
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent("KeyDown");
        public static readonly RoutedEvent KeyUpEvent = new RoutedEvent("KeyUp");
        public static readonly RoutedEvent TextInputEvent = new RoutedEvent("TextInput");
        internal static readonly RoutedEvent MouseEnterEvent = new RoutedEvent("MouseEnter");
        internal static readonly RoutedEvent MouseLeaveEvent = new RoutedEvent("MouseLeave");
        internal static readonly RoutedEvent GotFocusEvent = new RoutedEvent("GotFocus");
        internal static readonly RoutedEvent LostFocusEvent = new RoutedEvent("LostFocus");
        internal static readonly RoutedEvent LostMouseCaptureEvent = new RoutedEvent("LostMouseCapture");

        struct Handler
        {
            public Delegate Callback;
            public bool HandledEventsToo;
        }

        readonly Dictionary<RoutedEvent, List<Handler>> handlers = new Dictionary<RoutedEvent, List<Handler>>();
        readonly List<UIElement> visualChildren = new List<UIElement>();
        internal UIElement VisualParent;
        internal Point VisualOffset;
        internal bool IsLive;

        #region Properties

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public bool AllowDrop { get { return (bool)GetValue(AllowDropProperty); } set { SetValue(AllowDropProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }
        public Size DesiredSize { get; private set; }
        public Size RenderSize { get; internal set; }
        /// <summary>
        /// This is a plain auto-property that defaults to false, and the Measure and Arrange code
        /// in this class never reads it. Silverlight defaults it to true and then rounds sizes and
        /// positions to whole pixels.
        /// </summary>
        public bool UseLayoutRounding { get; set; }

        #endregion

        #region Visual tree

        internal IList<UIElement> VisualChildren { get { return visualChildren; } }

        internal void AddVisualChild(UIElement child) { InsertVisualChild(visualChildren.Count, child); }

        internal void InsertVisualChild(int index, UIElement child)
        {
            if (child == null)
            {
                return;
            }
            if (child.VisualParent != null)
            {
                child.VisualParent.RemoveVisualChild(child);
            }
            visualChildren.Insert(index, child);
            child.VisualParent = this;
            child.OnInheritanceParentChanged();
            if (IsLive)
            {
                child.SetLive(true);
            }
            LayoutManager.Invalidate();
        }

        internal void RemoveVisualChild(UIElement child)
        {
            if (child == null || !visualChildren.Remove(child))
            {
                return;
            }
            child.VisualParent = null;
            if (child.IsLive)
            {
                child.SetLive(false);
            }
            LayoutManager.Invalidate();
        }

        internal void SetLive(bool live)
        {
            IsLive = live;
            if (live)
            {
                OnEnteringLiveTree();
                LayoutManager.QueueLoaded(this);
            }
            foreach (UIElement child in visualChildren.ToArray())
            {
                child.SetLive(live);
            }
            if (!live)
            {
                if (Controls.FocusManager.Focused == this)
                {
                    Controls.FocusManager.Focused = null;
                }
                if (InputManager.Captured == this)
                {
                    InputManager.Captured = null;
                }
                OnLeftLiveTree();
            }
        }

        internal virtual void OnEnteringLiveTree() { }
        internal virtual void OnLeftLiveTree() { }
        internal virtual void OnInheritanceParentChanged() { }

        internal override DependencyObject InheritanceParent { get { return VisualParent; } }

        internal override IEnumerable<DependencyObject> InheritanceChildren
        {
            get { foreach (UIElement child in visualChildren.ToArray()) { yield return child; } }
        }

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            Point me = RootOffset(), other = visual == null ? new Point() : visual.RootOffset();
            // Only translations carry through, because RootOffset adds just TranslateTransform
            // offsets and the offsets of a MatrixTransform. Scale, rotation, skew, a matrix's
            // linear part and any other transform type are ignored, unlike Silverlight, which
            // composes the full transforms.
            return new GeneralTransform { OffsetX = me.X - other.X, OffsetY = me.Y - other.Y };
        }

        /// <summary>The position of this element in the coordinates of its layout root.</summary>
        internal Point RootOffset()
        {
            double x = 0, y = 0;
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                x += e.VisualOffset.X;
                y += e.VisualOffset.Y;
                var translate = e.RenderTransform as TranslateTransform;
                if (translate != null)
                {
                    x += translate.X;
                    y += translate.Y;
                }
                var matrix = e.RenderTransform as MatrixTransform;
                if (matrix != null)
                {
                    x += matrix.Matrix.OffsetX;
                    y += matrix.Matrix.OffsetY;
                }
            }
            return new Point(x, y);
        }

        #endregion

        #region Layout

        bool measureInProgress;

        /// <summary>
        /// MeasureCore runs on every call. Silverlight instead skips an element whose measure is
        /// still valid and whose available size is unchanged.
        /// </summary>
        public void Measure(Size availableSize)
        {
            measureInProgress = true;
            try
            {
                DesiredSize = Visibility == Visibility.Collapsed ? new Size() : MeasureCore(availableSize);
            }
            finally
            {
                measureInProgress = false;
            }
        }

        public void Arrange(Rect finalRect)
        {
            if (Visibility == Visibility.Collapsed)
            {
                VisualOffset = new Point(finalRect.X, finalRect.Y);
                RenderSize = new Size();
                return;
            }
            ArrangeCore(finalRect);
        }

        internal virtual Size MeasureCore(Size availableSize) { return new Size(); }

        internal virtual void ArrangeCore(Rect finalRect)
        {
            VisualOffset = new Point(finalRect.X, finalRect.Y);
            RenderSize = new Size(finalRect.Width, finalRect.Height);
        }

        /// <summary>Asked while its own measure or an ancestor's runs (a parent invalidates the child it measures
        /// next), the element needs no other pass: that measure ends with what it has now.</summary>
        public void InvalidateMeasure()
        {
            if (!InMeasure())
            {
                LayoutManager.Invalidate();
            }
        }
        public void InvalidateArrange()
        {
            if (!InMeasure())
            {
                LayoutManager.Invalidate();
            }
        }

        bool InMeasure()
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (e.measureInProgress) { return true; }
            }
            return false;
        }
        public void UpdateLayout() { LayoutManager.UpdateLayout(false); }

        static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((UIElement)d).InvalidateMeasure(); }

        #endregion

        #region Input

        public bool CaptureMouse() { return InputManager.Capture(this); }
        public void ReleaseMouseCapture() { InputManager.Release(this); }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            List<Handler> list;
            if (!handlers.TryGetValue(routedEvent, out list))
            {
                handlers[routedEvent] = list = new List<Handler>();
            }
            list.Add(new Handler { Callback = handler, HandledEventsToo = handledEventsToo });
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            List<Handler> list;
            if (handlers.TryGetValue(routedEvent, out list))
            {
                int index = list.FindIndex(h => Equals(h.Callback, handler));
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }
            }
        }

        /// <summary>Calls this element's class handler and then its instance handlers for the event.</summary>
        internal void RaiseOn(RoutedEvent routedEvent, RoutedEventArgs e)
        {
            OnRoutedEvent(routedEvent, e);
            List<Handler> list;
            if (!handlers.TryGetValue(routedEvent, out list))
            {
                return;
            }
            foreach (Handler h in list.ToArray())
            {
                if (!e.IsHandled || h.HandledEventsToo)
                {
                    h.Callback.DynamicInvoke(this, e);
                }
            }
        }

        /// <summary>Raises the event on this element and each visual ancestor in turn.</summary>
        internal void Bubble(RoutedEvent routedEvent, RoutedEventArgs e)
        {
            if (e.OriginalSource == null)
            {
                e.OriginalSource = this;
            }
            for (UIElement element = this; element != null; element = element.BubbleParent)
            {
                element.RaiseOn(routedEvent, e);
            }
        }

        internal virtual UIElement BubbleParent { get { return VisualParent; } }

        internal virtual void OnRoutedEvent(RoutedEvent routedEvent, RoutedEventArgs e) { }

        void Add(RoutedEvent e, Delegate h) { AddHandler(e, h, false); }
        void Remove(RoutedEvent e, Delegate h) { RemoveHandler(e, h); }

        public event MouseButtonEventHandler MouseLeftButtonDown { add { Add(MouseLeftButtonDownEvent, value); } remove { Remove(MouseLeftButtonDownEvent, value); } }
        public event MouseButtonEventHandler MouseLeftButtonUp { add { Add(MouseLeftButtonUpEvent, value); } remove { Remove(MouseLeftButtonUpEvent, value); } }
        public event MouseButtonEventHandler MouseRightButtonDown { add { Add(MouseRightButtonDownEvent, value); } remove { Remove(MouseRightButtonDownEvent, value); } }
        public event MouseButtonEventHandler MouseRightButtonUp { add { Add(MouseRightButtonUpEvent, value); } remove { Remove(MouseRightButtonUpEvent, value); } }
        public event MouseEventHandler MouseMove { add { Add(MouseMoveEvent, value); } remove { Remove(MouseMoveEvent, value); } }
        public event MouseEventHandler MouseEnter { add { Add(MouseEnterEvent, value); } remove { Remove(MouseEnterEvent, value); } }
        public event MouseEventHandler MouseLeave { add { Add(MouseLeaveEvent, value); } remove { Remove(MouseLeaveEvent, value); } }
        public event MouseWheelEventHandler MouseWheel { add { Add(MouseWheelEvent, value); } remove { Remove(MouseWheelEvent, value); } }
        public event MouseEventHandler LostMouseCapture { add { Add(LostMouseCaptureEvent, value); } remove { Remove(LostMouseCaptureEvent, value); } }
        public event KeyEventHandler KeyDown { add { Add(KeyDownEvent, value); } remove { Remove(KeyDownEvent, value); } }
        public event KeyEventHandler KeyUp { add { Add(KeyUpEvent, value); } remove { Remove(KeyUpEvent, value); } }
        public event RoutedEventHandler GotFocus { add { Add(GotFocusEvent, value); } remove { Remove(GotFocusEvent, value); } }
        public event RoutedEventHandler LostFocus { add { Add(LostFocusEvent, value); } remove { Remove(LostFocusEvent, value); } }
        public event TextCompositionEventHandler TextInput { add { Add(TextInputEvent, value); } remove { Remove(TextInputEvent, value); } }

        #endregion
    }
}
