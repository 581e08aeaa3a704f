// Stand-in for the Silverlight runtime: the dispatcher, the layout pass, popups, pointer and keyboard input.
// The host (the launcher, or a test) drives it in place of the browser plug-in.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher();
        internal readonly Queue<Action> queue = new Queue<Action>();

        /// <summary>
        /// This stub answers true from any thread, unlike Silverlight, whose CheckAccess is false
        /// off the UI thread.
        /// </summary>
        public bool CheckAccess() { return true; }

        public DispatcherOperation BeginInvoke(Action a)
        {
            queue.Enqueue(a);
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            queue.Enqueue(() => d.DynamicInvoke(args));
            return new DispatcherOperation();
        }
    }

    public sealed class DispatcherOperation { }

    /// <summary>Ticks on the host's clock, as the host advances it.</summary>
    public class DispatcherTimer
    {
        internal static readonly List<DispatcherTimer> Running = new List<DispatcherTimer>();
        internal TimeSpan Due;

        TimeSpan interval;

        /// <summary>Setting it while the timer runs starts the wait anew with the new interval.</summary>
        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                if (IsEnabled)
                {
                    Due = Silverlight.Host.Plugin.Now + (value > TimeSpan.Zero ? value : TimeSpan.FromMilliseconds(1));
                }
            }
        }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = Silverlight.Host.Plugin.Now + (Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1));
            if (!IsEnabled)
            {
                IsEnabled = true;
                Running.Add(this);
            }
        }

        public void Stop()
        {
            IsEnabled = false;
            Running.Remove(this);
        }

        internal void RaiseTick()
        {
            Due += Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows
{
    /// <summary>Runs the layout pass over the root visual and the open popups, and raises Loaded and SizeChanged after it.</summary>
    internal static class LayoutManager
    {
        static bool dirty;
        static bool inLayout;
        static readonly List<FrameworkElement> loadedQueue = new List<FrameworkElement>();
        static readonly List<Action> afterLayout = new List<Action>();
        internal static readonly List<KeyValuePair<Popup, UIElement>> OpenPopups = new List<KeyValuePair<Popup, UIElement>>();

        internal static bool IsDirty { get { return dirty || loadedQueue.Count > 0 || afterLayout.Count > 0; } }

        internal static void Invalidate() { dirty = true; }

        internal static void QueueLoaded(UIElement element)
        {
            var fe = element as FrameworkElement;
            if (fe != null) { loadedQueue.Add(fe); }
            dirty = true;
        }

        internal static void AfterLayout(Action action) { afterLayout.Add(action); }

        internal static void OpenPopup(Popup popup, UIElement child)
        {
            if (child == null) { return; }
            OpenPopups.Add(new KeyValuePair<Popup, UIElement>(popup, child));
            if (child.VisualParent != null) { child.VisualParent.RemoveVisualChild(child); }
            child.SetLive(true);
            dirty = true;
        }

        internal static void ClosePopup(Popup popup, UIElement child)
        {
            int index = OpenPopups.FindIndex(p => p.Key == popup && p.Value == child);
            if (index < 0) { return; }
            OpenPopups.RemoveAt(index);
            if (child.IsLive) { child.SetLive(false); }
            dirty = true;
        }

        /// <summary>Runs the layout passes; Loaded is raised only when the host runs them (as in Silverlight, after
        /// a layout pass, not from within an UpdateLayout that an element's own code calls).</summary>
        internal static void UpdateLayout(bool raiseLoaded)
        {
            if (inLayout) { return; }
            inLayout = true;
            try
            {
                // The loop stops quietly after ten passes, even while the tree is still dirty.
                // Silverlight instead reports a layout cycle error when layout keeps invalidating
                // itself.
                for (int pass = 0; pass < 10 && (raiseLoaded ? IsDirty : dirty || afterLayout.Count > 0); pass++)
                {
                    dirty = false;
                    Size window = Silverlight.Host.Plugin.WindowSize;
                    UIElement root = Application.Current == null ? null : Application.Current.RootVisual;
                    if (root != null)
                    {
                        root.Measure(window);
                        root.Arrange(new Rect(0, 0, window.Width, window.Height));
                    }
                    foreach (var open in OpenPopups.ToArray())
                    {
                        open.Value.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        Point at = open.Key.ChildOffset;
                        open.Value.Arrange(new Rect(at.X, at.Y, open.Value.DesiredSize.Width, open.Value.DesiredSize.Height));
                    }
                    // As in Silverlight, SizeChanged comes before Loaded.
                    var after = afterLayout.ToArray();
                    afterLayout.Clear();
                    foreach (Action action in after) { action(); }
                    if (raiseLoaded)
                    {
                        var loaded = loadedQueue.ToArray();
                        loadedQueue.Clear();
                        foreach (FrameworkElement element in loaded)
                        {
                            if (element.IsLive) { element.RaiseLoaded(); }
                        }
                    }
                    foreach (FrameworkElement element in FrameworkElement.LayoutListeners.ToArray())
                    {
                        if (element.IsLive) { element.RaiseLayoutUpdated(); }
                    }
                }
            }
            finally
            {
                inLayout = false;
            }
        }
    }
}

namespace System.Windows.Input
{
    /// <summary>Delivers the host's pointer and keyboard input to the element under the pointer, the captured element or the focused one.</summary>
    internal static class InputManager
    {
        internal static UIElement Captured;
        internal static Point Position;
        internal static UIElement Over;
        static Point lastPress = new Point(double.NaN, double.NaN);
        static TimeSpan lastPressTime;
        static int clicks;

        /// <summary>
        /// Capture here succeeds whether or not a mouse button is held. In Silverlight,
        /// CaptureMouse fails unless the left button is down.
        /// </summary>
        internal static bool Capture(UIElement element)
        {
            if (Captured != null && Captured != element) { return false; }
            Captured = element;
            return true;
        }

        internal static void Release(UIElement element)
        {
            if (Captured != element) { return; }
            Captured = null;
            element.Bubble(UIElement.LostMouseCaptureEvent, new MouseEventArgs(Position));
        }

        /// <summary>Collects the elements at a point, outermost first.</summary>
        internal static void HitTest(UIElement element, Point point, List<UIElement> found)
        {
            if (element.Visibility != Visibility.Visible || !element.IsHitTestVisible) { return; }
            // A popup draws nothing where it stands: its child is hit as a root of its own.
            if (element is Popup) { return; }
            Point at = element.RootOffset();
            Rect bounds = new Rect(at.X, at.Y, element.RenderSize.Width, element.RenderSize.Height);
            bool inside = bounds.Contains(point);
            if (inside) { found.Add(element); }
            // The topmost child is hit last: by Canvas.ZIndex, then by order.
            foreach (UIElement child in element.VisualChildren.OrderBy(c => Canvas.GetZIndex(c)))
            {
                int before = found.Count;
                HitTest(child, point, found);
                if (found.Count > before && !inside)
                {
                    // A child that sticks out of its parent is still hit.
                }
            }
        }

        internal static UIElement ElementAt(Point point)
        {
            for (int i = LayoutManager.OpenPopups.Count - 1; i >= 0; i--)
            {
                UIElement hit = Deepest(LayoutManager.OpenPopups[i].Value, point);
                if (hit != null) { return hit; }
            }
            return Application.Current == null || Application.Current.RootVisual == null ? null : Deepest(Application.Current.RootVisual, point);
        }

        static UIElement Deepest(UIElement root, Point point)
        {
            var found = new List<UIElement>();
            HitTest(root, point, found);
            return found.Count == 0 ? null : found[found.Count - 1];
        }

        internal static void Move(Point point)
        {
            Position = point;
            UIElement target = ElementAt(point);
            if (target != Over)
            {
                var oldPath = Ancestors(Over);
                var newPath = Ancestors(target);
                foreach (UIElement e in oldPath) { if (!newPath.Contains(e)) { e.RaiseOn(UIElement.MouseLeaveEvent, new MouseEventArgs(point) { OriginalSource = Over }); } }
                foreach (UIElement e in newPath) { if (!oldPath.Contains(e)) { e.RaiseOn(UIElement.MouseEnterEvent, new MouseEventArgs(point) { OriginalSource = target }); } }
                Over = target;
            }
            UIElement receiver = Captured ?? target;
            if (receiver != null) { receiver.Bubble(UIElement.MouseMoveEvent, new MouseEventArgs(point)); }
        }

        static List<UIElement> Ancestors(UIElement element)
        {
            var list = new List<UIElement>();
            for (UIElement e = element; e != null; e = e.VisualParent) { list.Add(e); }
            return list;
        }

        internal static void Button(Point point, bool down, bool left)
        {
            Move(point);
            UIElement receiver = Captured ?? ElementAt(point);
            if (receiver == null) { return; }
            if (down)
            {
                for (UIElement e = receiver; e != null; e = e.VisualParent)
                {
                    var control = e as Control;
                    if (control != null && control.IsTabStop && control.IsEnabled) { control.Focus(); break; }
                }
            }
            if (down)
            {
                TimeSpan now = Silverlight.Host.Plugin.Now;
                clicks = point.Equals(lastPress) && now - lastPressTime <= TimeSpan.FromMilliseconds(500) ? clicks + 1 : 1;
                lastPress = point;
                lastPressTime = now;
            }
            RoutedEvent routed = left ? (down ? UIElement.MouseLeftButtonDownEvent : UIElement.MouseLeftButtonUpEvent) : (down ? UIElement.MouseRightButtonDownEvent : UIElement.MouseRightButtonUpEvent);
            receiver.Bubble(routed, new MouseButtonEventArgs(point) { ClickCount = clicks });
        }

        internal static void Key(Key key, bool down)
        {
            // Ctrl, Shift and Alt are held from their key down to their key up
            ModifierKeys modifier = key == System.Windows.Input.Key.Ctrl ? ModifierKeys.Control : key == System.Windows.Input.Key.Shift ? ModifierKeys.Shift
                : key == System.Windows.Input.Key.Alt ? ModifierKeys.Alt : ModifierKeys.None;
            Keyboard.Modifiers = down ? Keyboard.Modifiers | modifier : Keyboard.Modifiers & ~modifier;
            UIElement receiver = FocusManager.Focused ?? (Application.Current == null ? null : Application.Current.RootVisual);
            if (receiver != null) { receiver.Bubble(down ? UIElement.KeyDownEvent : UIElement.KeyUpEvent, new KeyEventArgs(key)); }
        }

        internal static void Text(string text)
        {
            UIElement receiver = FocusManager.Focused;
            if (receiver != null) { receiver.Bubble(UIElement.TextInputEvent, new TextCompositionEventArgs(text)); }
        }
    }
}
