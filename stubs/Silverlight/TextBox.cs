// Stand-in for the Silverlight runtime: TextBox (text, caret and selection, typing through TextInput and the
// editing keys), its TextChanged event and the clipboard.
using System.Windows.Input;

namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
        internal TextChangedEventArgs() { }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata("", OnTextChanged));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));

        int selectionStart, selectionLength;

        public string Text { get { return (string)GetValue(TextProperty) ?? ""; } set { SetValue(TextProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        /// <summary>Whether Enter starts a new line ("\r", as the plug-in writes it).</summary>
        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }
        /// <summary>Kept for the template; no text is laid out in lines here.</summary>
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }

        public event TextChangedEventHandler TextChanged;
        public event RoutedEventHandler SelectionChanged;

        /// <summary>The caret, or the start of the selection.</summary>
        public int SelectionStart
        {
            get { return selectionStart; }
            set { Select(value, 0); }
        }

        public int SelectionLength
        {
            get { return selectionLength; }
            set { Select(selectionStart, value); }
        }

        public string SelectedText { get { return Text.Substring(selectionStart, selectionLength); } }

        public void Select(int start, int length)
        {
            if (start < 0 || length < 0) { throw new ArgumentOutOfRangeException(start < 0 ? "start" : "length"); }
            int textLength = Text.Length;
            start = Math.Min(start, textLength);
            length = Math.Min(length, textLength - start);
            if (start == selectionStart && length == selectionLength) { return; }
            selectionStart = start;
            selectionLength = length;
            if (SelectionChanged != null) { SelectionChanged(this, new RoutedEventArgs { OriginalSource = this }); }
        }

        public void SelectAll() { Select(0, Text.Length); }

        /// <summary>A new text puts the caret at the start; TextChanged is raised at once.</summary>
        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)d;
            box.Select(0, 0);
            LayoutManager.Invalidate();
            if (box.TextChanged != null) { box.TextChanged(box, new TextChangedEventArgs { OriginalSource = box }); }
        }

        /// <summary>Replaces the selection with the text and puts the caret after it.</summary>
        void Replace(string text)
        {
            string current = Text;
            int start = selectionStart;
            Text = current.Substring(0, start) + text + current.Substring(start + selectionLength);
            Select(start + text.Length, 0);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled || IsReadOnly || string.IsNullOrEmpty(e.Text)) { return; }
            e.Handled = true;
            Replace(e.Text);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) { return; }
            int caret = selectionStart;
            // Only these keys do anything here, and modifiers are ignored, so Shift does not
            // extend the selection and Ctrl+A, Ctrl+C, Ctrl+V, Ctrl+X, Up and Down do nothing,
            // unlike Silverlight's TextBox, which handles all of them.
            switch (e.Key)
            {
                case Key.Left: Select(Math.Max(0, caret - 1), 0); break;
                case Key.Right: Select(caret + Math.Max(1, selectionLength), 0); break;
                case Key.Home: Select(0, 0); break;
                case Key.End: Select(Text.Length, 0); break;
                case Key.Back:
                    if (IsReadOnly) { return; }
                    if (selectionLength == 0 && caret > 0) { Select(caret - 1, 1); }
                    Replace("");
                    break;
                case Key.Delete:
                    if (IsReadOnly) { return; }
                    if (selectionLength == 0) { Select(caret, 1); }
                    Replace("");
                    break;
                case Key.Enter:
                    if (IsReadOnly || !AcceptsReturn) { return; }
                    Replace("\r");
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        /// <summary>A press puts the caret at the character under the pointer.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled) { return; }
            e.Handled = true;
            Focus();
            // The caret index comes from a fixed width of 0.6 times FontSize per character and a
            // 2-pixel inset, not from the laid-out glyphs as in Silverlight, so for proportional
            // text it only approximates the pressed character.
            double characterWidth = FontSize * 0.6;
            Select((int)Math.Max(0, Math.Round((e.GetPosition(this).X - 2) / characterWidth)), 0);
        }

        /// <summary>Without a template the text is measured as a TextBlock would be, with a small inset.</summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (TemplateRoot != null)
            {
                return base.MeasureOverride(availableSize);
            }
            return new Size(Text.Length * FontSize * 0.6 + 4, FontSize * 1.3 + 4);
        }
    }
}

namespace System.Windows
{
    /// <summary>The clipboard: text kept for the process.</summary>
    public static class Clipboard
    {
        static string text = "";

        /// <summary>
        /// Text is kept in a static field of this process. Silverlight instead writes to the system
        /// clipboard and throws SecurityException when the call is not user-initiated or the user
        /// denies access.
        /// </summary>
        public static void SetText(string text) { Clipboard.text = text ?? ""; }
        public static string GetText() { return text; }
        public static bool ContainsText() { return text.Length > 0; }
    }
}
