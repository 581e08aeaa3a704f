// Stand-in for the Silverlight runtime: pointer and keyboard event data, keys, cursors and focus.
using System.Windows.Controls;

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4, Windows = 8, Apple = 8 }
    public enum KeyboardNavigationMode { Local, Cycle, Once }

    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, CapsLock = 7, Escape = 8, Space = 9,
        PageUp = 10, PageDown = 11, End = 12, Home = 13, Left = 14, Up = 15, Right = 16, Down = 17, Insert = 18, Delete = 19,
        D0 = 20, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 30, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 56, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        NumPad0 = 68, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 78, Add = 79, Subtract = 80, Decimal = 81, Divide = 82, Unknown = 255
    }

    public static class Keyboard
    {
        /// <summary>The modifier keys the host holds down.</summary>
        public static ModifierKeys Modifiers { get; internal set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point position;
        internal MouseEventArgs(Point position) { this.position = position; }
        public bool Handled { get { return IsHandled; } set { IsHandled = value; } }

        /// <summary>The pointer's position relative to the element, or to the window when it is null.</summary>
        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null) { return position; }
            Point at = relativeTo.RootOffset();
            return new Point(position.X - at.X, position.Y - at.Y);
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position) : base(position) { ClickCount = 1; }

        /// <summary>2 for the second press at the same place within half a second of the host's clock.</summary>
        public int ClickCount { get; internal set; }
    }

    public sealed class MouseWheelEventArgs : MouseEventArgs
    {
        internal MouseWheelEventArgs(Point position, int delta) : base(position) { Delta = delta; }
        public int Delta { get; private set; }
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key) { Key = key; PlatformKeyCode = VirtualKeyCode(key); }

        /// <summary>The key's Windows virtual-key code, which is what the plug-in reports on Windows.</summary>
        static int VirtualKeyCode(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9) { return '0' + (key - Key.D0); }
            if (key >= Key.A && key <= Key.Z) { return 'A' + (key - Key.A); }
            if (key >= Key.F1 && key <= Key.F12) { return 0x70 + (key - Key.F1); }
            if (key >= Key.NumPad0 && key <= Key.Divide) { return 0x60 + (key - Key.NumPad0) + (key >= Key.Subtract ? 1 : 0); }
            switch (key)
            {
                case Key.Back: return 0x08;
                case Key.Tab: return 0x09;
                case Key.Enter: return 0x0D;
                case Key.Shift: return 0x10;
                case Key.Ctrl: return 0x11;
                case Key.Alt: return 0x12;
                case Key.CapsLock: return 0x14;
                case Key.Escape: return 0x1B;
                case Key.Space: return 0x20;
                case Key.PageUp: return 0x21;
                case Key.PageDown: return 0x22;
                case Key.End: return 0x23;
                case Key.Home: return 0x24;
                case Key.Left: return 0x25;
                case Key.Up: return 0x26;
                case Key.Right: return 0x27;
                case Key.Down: return 0x28;
                case Key.Insert: return 0x2D;
                case Key.Delete: return 0x2E;
                // Every key not covered above gets 0 in this stub. The plug-in itself reports the
                // platform's own code for each key.
                default: return 0;
            }
        }
        public Key Key { get; private set; }
        public int PlatformKeyCode { get; private set; }
        public bool Handled { get { return IsHandled; } set { IsHandled = value; } }
    }

    public sealed class TextCompositionEventArgs : RoutedEventArgs
    {
        internal TextCompositionEventArgs(string text) { Text = text; }
        public string Text { get; private set; }
        public bool Handled { get { return IsHandled; } set { IsHandled = value; } }
    }

    public sealed class Cursor
    {
        internal Cursor(string name) { this.name = name; }
        readonly string name;
        public override string ToString() { return name; }
    }

    public static class Cursors
    {
        public static Cursor Arrow { get { return new Cursor("Arrow"); } }
        public static Cursor Hand { get { return new Cursor("Hand"); } }
        public static Cursor IBeam { get { return new Cursor("IBeam"); } }
        public static Cursor SizeNS { get { return new Cursor("SizeNS"); } }
        public static Cursor SizeWE { get { return new Cursor("SizeWE"); } }
        public static Cursor SizeNWSE { get { return new Cursor("SizeNWSE"); } }
        public static Cursor Wait { get { return new Cursor("Wait"); } }
        public static Cursor None { get { return new Cursor("None"); } }
    }
}

namespace System.Windows.Controls
{
    public static class FocusManager
    {
        internal static UIElement Focused;

        public static object GetFocusedElement() { return Focused; }

        internal static void SetFocus(UIElement element)
        {
            if (Focused == element) { return; }
            UIElement old = Focused;
            Focused = element;
            if (old != null) { old.Bubble(UIElement.LostFocusEvent, new RoutedEventArgs { OriginalSource = old }); }
            element.Bubble(UIElement.GotFocusEvent, new RoutedEventArgs { OriginalSource = element });
        }
    }
}
