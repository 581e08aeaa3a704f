// Stand-in for the Silverlight browser plug-in's side: what the launcher and the tests call to run an
// application (start it, pump the dispatcher, advance the clock, give pointer and keyboard input).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Silverlight.Host
{
    public static class Plugin
    {
        /// <summary>The size of the plug-in's window that the root visual is laid out in.</summary>
        public static Size WindowSize = new Size(1024, 768);

        /// <summary>The host's clock that DispatcherTimers and the licence dialog's timing run on.</summary>
        public static TimeSpan Now { get; private set; }

        /// <summary>Raises the application's Startup and pumps until the page is laid out and loaded.</summary>
        public static void Start(Application app)
        {
            app.RaiseStartup();
            Pump();
        }

        /// <summary>Runs queued dispatcher work and layout passes until nothing is left to do.</summary>
        public static void Pump()
        {
            for (int i = 0; i < 1000; i++)
            {
                Queue<Action> queue = Dispatcher.Main.queue;
                int count = queue.Count;
                for (int n = 0; n < count; n++)
                {
                    queue.Dequeue()();
                }
                LayoutManager.UpdateLayout(true);
                if (queue.Count == 0 && !LayoutManager.IsDirty)
                {
                    return;
                }
            }
        }

        /// <summary>Advances the clock, ticking each timer as it falls due.</summary>
        public static void Advance(TimeSpan time)
        {
            TimeSpan end = Now + time;
            Pump();
            while (true)
            {
                DispatcherTimer next = null;
                foreach (DispatcherTimer timer in DispatcherTimer.Running)
                {
                    if (timer.Due <= end && (next == null || timer.Due < next.Due)) { next = timer; }
                }
                if (next == null) { break; }
                Now = next.Due;
                next.RaiseTick();
                Pump();
            }
            Now = end;
        }

        /// <summary>The laid-out roots: the root visual, then each open popup's child.</summary>
        public static IList<UIElement> Roots
        {
            get
            {
                var roots = new List<UIElement>();
                if (Application.Current != null && Application.Current.RootVisual != null) { roots.Add(Application.Current.RootVisual); }
                foreach (var open in LayoutManager.OpenPopups) { roots.Add(open.Value); }
                return roots;
            }
        }

        public static void MouseMove(Point point) { InputManager.Move(point); Pump(); }
        public static void MouseDown(Point point) { InputManager.Button(point, true, true); Pump(); }
        public static void MouseUp(Point point) { InputManager.Button(point, false, true); Pump(); }
        public static void RightClick(Point point) { InputManager.Button(point, true, false); InputManager.Button(point, false, false); Pump(); }
        public static void KeyDown(Key key) { InputManager.Key(key, true); Pump(); }
        public static void KeyUp(Key key) { InputManager.Key(key, false); Pump(); }
        public static void TypeText(string text) { InputManager.Text(text); Pump(); }

        /// <summary>The centre of an element in window coordinates.</summary>
        public static Point CenterOf(UIElement element)
        {
            Point at = element.RootOffset();
            return new Point(at.X + element.RenderSize.Width / 2, at.Y + element.RenderSize.Height / 2);
        }

        /// <summary>Presses and releases the left button over the element's centre.</summary>
        public static void Click(UIElement element)
        {
            Point center = CenterOf(element);
            MouseDown(center);
            MouseUp(center);
        }

        /// <summary>The element's visual children (template parts included).</summary>
        public static IList<UIElement> ChildrenOf(UIElement element) { return element.VisualChildren; }
    }
}
