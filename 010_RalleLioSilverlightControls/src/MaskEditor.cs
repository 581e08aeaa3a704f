/*
 * Provides a Silverlight masked text box: the mask string is parsed into a list of per-position
 * descriptors, each either editable with a pattern or fixed with a set character, and the
 * displayed Text is always rebuilt from that list. OnKeyDown turns each key into a character and
 * writes it into the next position that accepts it. The resulting string is assigned to Value, and
 * the edit is kept only when Value reads back the same string; otherwise the old character is
 * restored. Ctrl+C, X and V go through the clipboard helpers, Delete and Backspace reset positions
 * to the prompt character, and the TextChanged handler overwrites any other change to Text.
 * Setting Mask rebuilds the list and drops what was typed, while setting PromptChar swaps the old
 * prompt for the new one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    #region Mask editor 
    /// <summary> 
    /// Represents a mask editor control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Description("Represents a mask editor control.")]
    public class MaskEditor : MaskInputBase
    {
        /// <summary>
        /// Gets or sets the prompt char used in the control.
        /// </summary>
        [Description("Gets or sets the prompt char used in the control.")]
        [Category("Behavior")]
        public char PromptChar
        {
            get
            {
                return (char)GetValue(PromptCharProperty);
            }
            set
            {
                if (this.PromptChar != value)
                {
                    this.SetValue(MaskEditor.PromptCharProperty, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the mask string of the control.
        /// </summary>
        [Description("Gets or sets the mask string of the control.")]
        [Category("Behavior")]
        public string Mask
        {
            get
            {
                return (string)GetValue(MaskProperty);
            }
            set
            {
                if (this.Mask != value)
                {
                    this.SetValue(MaskEditor.MaskProperty, value);
                }
            }
        }

        /// <summary>
        /// Defaults to an empty string, and each change runs OnMaskPropertyChanged, which rebuilds
        /// the positions from the new mask.
        /// </summary>
        public static readonly DependencyProperty MaskProperty =
         DependencyProperty.Register("Mask", typeof(string),
         typeof(MaskEditor), new PropertyMetadata("", OnMaskPropertyChanged));

        /// <summary>
        /// Defaults to '_', and each change runs OnPromptCharPropertyChanged, which replaces the
        /// old prompt character in editable positions that still hold it.
        /// </summary>
        public static readonly DependencyProperty PromptCharProperty =
         DependencyProperty.Register("PromptChar", typeof(char),
         typeof(MaskEditor), new PropertyMetadata('_', OnPromptCharPropertyChanged));           

        
        /// <summary>
        /// Set from the casing of the stray character found by the TextChanged handler, and cleared
        /// in OnKeyUp when Shift is the only modifier held.
        /// </summary>
        private bool upperCase;
        /// <summary>
        /// Backing field that the EnteredValue getter rebuilds from scratch on every read.
        /// </summary>
        private string enteredValue;


        /// <summary>
        /// Text is first synced from the items, so the loop bound equals the item count. Only
        /// editable positions still showing the old prompt are changed, which keeps characters
        /// already typed. The new string then goes through Value, and Text is refreshed only if
        /// Value reads it back unchanged, the same acceptance check used by the editing paths.
        /// </summary>
        private static void OnPromptCharPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskEditor editor = d as MaskEditor;
            if (editor != null)
            {
                editor.Text = editor.GetString();
                int j = 0;
                
                int count = editor.Text.Length;
                while ((j < editor.items.Count) && (j < count))
                {
                    if (editor.items[j].CanEdit)
                    {
                        if (editor.items[j].Character.Equals((char)e.OldValue))
                            editor.items[j].Character = editor.PromptChar;
                    }
                    j++;
                }
                string str = editor.GetString();
                editor.Value = str;
                if (editor.Value != null && editor.Value.ToString() == str)
                {
                    editor.Text = editor.GetString();
                }
                editor.OnPropertyChanged(new PropertyChangedEventArgs("PromptChar"));
            }
        }


        /// <summary>
        /// Rebuilding discards everything typed so far, because InitializeItems clears the list and
        /// fills every slot with the prompt character. The Mask change notification is raised
        /// before Licensing.LICheck is called with the editor.
        /// </summary>
        private static void OnMaskPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskEditor editor = d as MaskEditor;
            if (editor != null)
            {
                editor.InitializeItems(editor.Mask);
                editor.OnPropertyChanged(new PropertyChangedEventArgs("Mask"));

                Licensing.LICheck(editor);
            }
        }

        
        public MaskEditor()
        {
                        
            // Any change to Text that differs from the item rendering is reverted by this handler.
            this.TextChanged += new TextChangedEventHandler(SuperMaskEditor_TextChanged);
            this.SelectionChanged += new RoutedEventHandler(SuperMaskEditor_SelectionChanged);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Gets the literal descriptors of the control.
        /// </summary>
        public List<LiteralDescriptor> GetMaskItems()
        {
            // Returns the live list rather than a copy, so a caller that edits these descriptors
            // changes what the editor shows and accepts.
            return items;
        }

        /// <summary>
        /// Gets the unmasked string.
        /// </summary>
        public string GetUnMaskedString()
        {
            // Keeps editable characters that are not the prompt and skips fixed positions. For
            // example, mask "99/99" showing "12/3_" gives "123". The walk stops at the shorter of
            // the item count and the Text length.
            int j = 0;
            int count = this.Text.Length;
            string str = "";
            while ((j < items.Count) && (j < count))
            {
                if (items[j].CanEdit)
                {
                    char c = items[j].Character;
                    if (!(c.ToString().Equals(this.PromptChar.ToString())))
                        str+=(items[j].Character);
                }
                j++;
            }

            return str;
        }

        /// <summary>
        /// Clears the value in the control.
        /// </summary>
        public void Clear()
        {
            // Only Value is reset here; ClearText is the method that puts editable positions back
            // to the prompt character.
            Value = null;
        }

        internal void ClearText()
        {
            // Fixed positions keep their characters, and Text is rebuilt afterwards so the display
            // matches the list.
            int j = 0;
            int count = this.Text.Length;
            while ((j < items.Count) && (j < count))
            {
                if (items[j].CanEdit)
                {
                    items[j].Character = this.PromptChar;
                }
                j++;
            }
            this.Text = GetString();
        }

        void SuperMaskEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text counts as changed from outside whenever it differs from the string rendered
            // from the items.
            string actualStr = GetString();
            if (!this.Text.Equals(actualStr))
            {
                string s = Text;
                int j;
                // Finds the first character of Text that appears nowhere in the rendering. For
                // example, rendered "12/__" against Text "12/x__" gives "x". If none is found, s
                // keeps the whole Text and its first character is tested instead.
                for (j = 0; j < s.Length; j++)
                {
                    if (!actualStr.Contains(s[j].ToString()))
                    {
                        s = s[j].ToString();
                        break;
                    }
                }
                if (s.Length > 0)
                    upperCase = Char.IsUpper(s, 0);

                // The caret is saved and restored around the rewrite. Assigning Text raises
                // TextChanged again, but that call finds the strings equal and does nothing, which
                // ends the recursion.
                int selectionStart = this.SelectionStart;
                this.Text = actualStr;
                this.SelectionStart = selectionStart;
            }
        }


        /// <summary>
        /// Initializes the mask items of the control.
        /// </summary>
        /// <param name="format">The mask string.</param>
        public void InitializeItems(string format)
        {
            // Each pass consumes one mask character, or two for a backslash escape.
            // InitializeFields has already appended a descriptor holding the prompt character, so
            // there is one position per consumed unit. For example, "(999) 999-9999" yields 14
            // positions, ten of them editable digits.
            items.Clear();         
            string str = format;
            string str2;
            for (; str.Length > 0; str = str2)
            {
                string _indexer_Symbol;
                int _indexer_Position;
                char literal;
                LiteralDescriptor descriptor;


                InitializeFields(str, out str2, out literal, out descriptor);
                // Inizialize field
                switch (literal)
                {
                    // Accepts a digit, a plus sign or a minus sign.
                    case '#':
                        InitializeNumericDescriptor(descriptor);
                        continue;

                    // Shows the last character of the current UI culture's currency symbol as a
                    // fixed position. The loop after the switch sets Regex once per symbol
                    // character, so the pattern of the last character is the one kept. With an
                    // empty symbol the position keeps the prompt character.
                    case '$':
                        InitializeCurrencyDescriptor(CultureInfo.CurrentUICulture, descriptor, out _indexer_Symbol, out _indexer_Position);
                        descriptor.CanEdit = false;
                        break;

                    // A fixed '/' that does not depend on culture; the loop runs once and leaves
                    // the index at the end, so the loop after the switch does nothing.
                    case '/':
                        _indexer_Symbol = "/";
                        _indexer_Position = 0;
                        descriptor.Character = '/';
                        descriptor.CanEdit = false;
                        while (_indexer_Position < _indexer_Symbol.Length)
                        {
                            char str5 = _indexer_Symbol[_indexer_Position];
                            descriptor.Regex=(str5.ToString());
                            _indexer_Position++;
                        }
                        break;

                    // Both '0' and '9' give a position that takes a single digit.
                    case '0':
                    case '9':
                        InitializeDigitDescriptor(descriptor);
                        continue;

                    // The helper already fixes the character to ':'. This loop sets the pattern
                    // and leaves the index at the end, so the loop after the switch is a no-op.
                    case ':':
                        InitializeSeparatorDescriptor(descriptor, out _indexer_Symbol, out _indexer_Position);
                        while (_indexer_Position < _indexer_Symbol.Length)
                        {
                            char str3 = _indexer_Symbol[_indexer_Position];
                            descriptor.Regex=(str3.ToString());
                            _indexer_Position++;
                        }
                        break;

                    // Takes one regex word character: a letter, a digit or an underscore.
                    case 'A':
                    case 'a':
                        InitializeWordDescriptor(descriptor);
                        continue;

                    // Takes any single character.
                    case 'C':
                    case 'c':
                        descriptor.CanEdit = true;
                        descriptor.Regex = ".";
                        continue;

                    // Takes one Unicode letter.
                    case 'L':
                    case 'l':
                        InitializeLiteralDescriptor(descriptor);
                        continue;

                    // The character after the backslash is consumed here. It yields an editable
                    // position whose pattern is that character and which starts out showing the
                    // prompt.
                    case '\\':
                        literal = str2[0];
                        str2 = str2.Substring(1);
                        descriptor.CanEdit = true;
                        descriptor.Regex=(literal.ToString());
                        continue;

                    // Any other mask character becomes a fixed position that shows itself.
                    default:
                        descriptor.CanEdit = false;
                        descriptor.Character = literal;
                        descriptor.Regex=(literal.ToString());
                        continue;
                }
                // Reached only from the cases that break; for '/' and ':' the index is already at
                // the end, so only '$' does work here.
                while (_indexer_Position < _indexer_Symbol.Length)
                {
                    char str4 = _indexer_Symbol[_indexer_Position];
                    descriptor.Regex=(str4.ToString());
                    _indexer_Position++;
                }
            }
            InitializeFirstDescriptor();
            // Renders the new positions so Text matches the rebuilt list.
            Text = GetString();
        }

        private static void InitializeCurrencyDescriptor(CultureInfo culture, LiteralDescriptor descriptor, out string symbol, out int position)
        {
            symbol = culture.NumberFormat.CurrencySymbol;
            position = 0;
            if (symbol.Length > 0)
                descriptor.Character = symbol[symbol.Length - 1];
            descriptor.CanEdit = false;
        }

        private static void InitializeSeparatorDescriptor(LiteralDescriptor descriptor, out string symbol, out int position)
        {
            symbol = ":";
            position = 0;
            descriptor.Character = ':';
            descriptor.CanEdit = false;
        }

        private static void InitializeLiteralDescriptor(LiteralDescriptor descriptor)
        {
            descriptor.CanEdit = true;
            descriptor.Regex =("\\p{L}");
        }

        private static void InitializeWordDescriptor(LiteralDescriptor descriptor)
        {
            descriptor.CanEdit = true;
            descriptor.Regex = "\\w";
        }

        private static void InitializeDigitDescriptor(LiteralDescriptor descriptor)
        {
            descriptor.CanEdit = true;
            descriptor.Regex = "\\d";
        }

        private static void InitializeNumericDescriptor(LiteralDescriptor descriptor)
        {
            descriptor.CanEdit = true;
            descriptor.Regex = "(\\d|[+]|[-])";
        }

        private void InitializeFirstDescriptor()
        {
            if (this.items.Count == 0)
            {
                LiteralDescriptor descriptor = new LiteralDescriptor();
                descriptor.CanEdit = true;
                descriptor.Regex = ".";
            }
        }

        private void InitializeFields(string str, out string currentString, out char literal, out LiteralDescriptor descriptor)
        {
            // Peels off the first mask character and returns the rest. A new descriptor is
            // appended before the caller configures it, so list order follows mask order.
            literal = str[0];
            currentString = str.Substring(1);
            descriptor = new LiteralDescriptor();
            items.Add(descriptor);
            descriptor.Character = this.PromptChar;
        }

        private void SuperMaskEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies only editable characters from the selection, so copying "12/34" puts "1234" on
        /// the clipboard, and keeps clones in savedItems. For a cut, those positions become the
        /// prompt and the result goes through the Value check, which is skipped if the rendering is
        /// empty. The indexes assume the selection lies within the items.
        /// </summary>
        private void SaveString(bool delete, int selectionStart, int selectionLength)
        {
            savedItems.Clear();
            string text = "";
            for (int i = selectionStart; i < (selectionStart + selectionLength); i++)
            {
                LiteralDescriptor item = items[i];
                if (item.CanEdit)
                {
                    savedItems.Add(item.Clone());
                    text += item.Clone().Character;
                    if (delete)
                    {
                        items[i].Character = this.PromptChar;
                    }
                }
            }

            System.Windows.Clipboard.SetText(text);

            if (delete)
            {
                string str = GetString();
                if (!String.IsNullOrEmpty(str))
                {
                    Value = str;
                    if (Value != null && Value.ToString() == str)
                    {
                        this.Text = GetString();
                    }
                }
            }
        }

        private void PasteString(int selectionStart)
        {
            // Each saved character uses up one editable position whether or not it passes Match; a
            // failing one leaves that position as it was. The caret returns to selectionStart
            // afterwards.
            int index = 0;
            LiteralDescriptor item;
            for (int i = selectionStart; i < items.Count; i++)
            {
                if (i < items.Count)
                {
                    item = items[i];
                    if (item.CanEdit)
                    {
                        if (index >= savedItems.Count)
                            break;

                        if (item.Match(savedItems[index].Character))
                        {
                            item.Character = savedItems[index].Character;
                        }
                        index++;
                    }
                }
            }
            
            string str = GetString();
            if (!String.IsNullOrEmpty(str))
            {
                Value = str;
                if (Value != null && Value.ToString() == str)
                {
                    this.Text = GetString();
                }
            }
            this.SelectionStart = selectionStart;
        }

        public string EnteredValue
        {
            get
            {
                // Includes prompt characters, so "12/3_" gives "123_", whereas GetUnMaskedString
                // gives "123".
                enteredValue = string.Empty;
                for (int i = 0; i < items.Count; i++)
                {
                    LiteralDescriptor item = items[i];
                    if (item.CanEdit)
                    {
                        enteredValue += item.Character;
                    }
                }
                return enteredValue;
            }
        }

        /// <summary>
        /// Indicates whether the Ctrl key is pressed
        /// </summary>
        /// <returns>true if the Ctrl key is pressed</returns>
        private bool IsCtrlDown()
        {
            // Tests the Control bit, so other held modifiers do not matter. The escape check in
            // OnKeyDown instead requires Control alone.
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }

        /// <summary>
        /// Indicates whether the Shift key is pressed
        /// </summary>
        /// <returns>true if the Shift key is pressed</returns>
        private bool IsShiftDown()
        {
            return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }

        #region Implementation

        /// <summary>
        /// One descriptor per rendered character; index i here is character i of GetString and of
        /// Text, which the caret-based code relies on.
        /// </summary>
        private List<LiteralDescriptor> items = new List<LiteralDescriptor>();
        /// <summary>
        /// Clones filled by SaveString and written back by PasteString.
        /// </summary>
        private List<LiteralDescriptor> savedItems = new List<LiteralDescriptor>();


        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A read-only editor gets only the base handling: no masking, no clipboard handling
            // and no deletes.
            if (this.IsReadOnly)
            {
                base.OnKeyDown(e);
                return;
            }

            this.OnEditorKeyPressed(e);

            // The selection is captured before base.OnKeyDown runs; k and caretPosition are read
            // after it.
            int selectionLength = this.SelectionLength;
            int selectionStart = this.SelectionStart;
            base.OnKeyDown(e);

            if (e.Key == Key.Tab)
                return;

            // k is one-based, so items[k - 1] is the position at the caret.
            int k = SelectionStart + 1;
            int caretPosition = SelectionStart;
            
            // Handle special / platform specific characters
            int virtualKCode = e.PlatformKeyCode;
            // The platform key code becomes the candidate character, and the numpad keys below are
            // replaced by their digits directly.
            char unicodeChar = Convert.ToChar(virtualKCode);

            // HANDLE NUMPAD DIGITS
            switch (e.Key)
            {
                case Key.NumPad0:
                    unicodeChar = '0';
                    break;
                case Key.NumPad1:
                    unicodeChar = '1';
                    break;
                case Key.NumPad2:
                    unicodeChar = '2';
                    break;
                case Key.NumPad3:
                    unicodeChar = '3';
                    break;
                case Key.NumPad4:
                    unicodeChar = '4';
                    break;
                case Key.NumPad5:
                    unicodeChar = '5';
                    break;
                case Key.NumPad6:
                    unicodeChar = '6';
                    break;
                case Key.NumPad7:
                    unicodeChar = '7';
                    break;
                case Key.NumPad8:
                    unicodeChar = '8';
                    break;
                case Key.NumPad9:
                    unicodeChar = '9';
                    break;
            }

            char prevChar = unicodeChar;

            // Ctrl combinations go only to clipboard handling, so Ctrl with a letter never inserts
            // a character.
            if (IsCtrlDown())
            {
                DoCutCopyPaste(e, selectionLength, selectionStart);
                return;
            }

            // lower the char unless Shift is pressed
            if (!IsShiftDown())
                unicodeChar = Char.ToLower(unicodeChar);

            // stop when escape, arrow keys, space or control are pressed
            if (e.Key == Key.Escape ||
                e.Key == Key.Left ||
                e.Key == Key.Right ||
                e.Key == Key.Up ||
                e.Key == Key.Down ||
                e.Key == Key.Space ||
                Keyboard.Modifiers == ModifierKeys.Control
                )
                return;

            // empty the entry
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // Text is re-rendered first, and DoDelete receives k, which it lowers by one to
                // get the caret index.
                Text = GetString();
                DoDelete(e, k, selectionLength, ref prevChar);
                return;
            }

            // empty existing selection
            if (selectionLength > 0)
            {
                // Typing over a selection first clears its editable positions; the do-while clears
                // at least the first index.
                Text = GetString();
                int index = selectionStart;
                int num5 = selectionStart + selectionLength;
                do
                {
                    if (index < items.Count && items[index].CanEdit)
                    {
                        items[index].Character = PromptChar;
                    }
                    index++;
                } while (index < num5);
            }

            // find index of the next good location for a digit and become default char
            int placingIndex = -1;

            // avoid casting before array boundaries
            if (k <= items.Count && k > 0)
            {
                // jump over separators and readonly fields
                while (!(items[k - 1].Match(unicodeChar) || items[k - 1].CanEdit))
                {
                    // Skips fixed positions that the key does not match. For mask "99/99" with the
                    // caret at 2 and '5' typed, k starts at 3; items[2] is the fixed '/', so k
                    // becomes 4 and the digit lands in items[3].
                    k++;
                    if (k >= items.Count)
                        break;
                }

                if (k <= items.Count)
                {
                    if (items[k - 1].Match(unicodeChar))
                    {
                        // The old character is kept in prevChar so the write can be undone if
                        // Value rejects the new string.
                        prevChar = items[k - 1].Character;
                        placingIndex = k - 1;
                        items[k - 1].Character = items[k - 1].GetCorrectChar(unicodeChar);
                        e.Handled = true;
                    }
                    else
                    {
                        // An editable position that rejects the key leaves the caret where it was.
                        k = caretPosition;
                        e.Handled = true;
                    }
                }
            }

            var strr = GetString();
            // The edit is kept only if Value reads back the same string; the caret then goes to k,
            // just past the written position.
            Value = strr;
            if (Value != null && Value.ToString() == strr)
            {
                Text = GetString();
                this.SelectionStart = k;
                return;
            }

            if (placingIndex >= 0)
                items[placingIndex].Character = prevChar;

            Text = GetString();
            if (caretPosition > 0)
                this.SelectionStart = caretPosition - 1;
        }

        private void DoCutCopyPaste(KeyEventArgs e, int selectionLength, int selectionStart)
        {
            // Copy and cut work on the selection captured before base handling. A paste goes to
            // that selection start. The key is marked handled only when something was done, so
            // empty clipboard text leaves it unhandled.
            if (e.Key == Key.C || e.Key == Key.X)
            {
                bool delete = false;
                if (e.Key == Key.X)
                    delete = true;

                this.SaveString(delete, selectionStart, selectionLength);
                e.Handled = true;
            }
            if (e.Key == Key.V)
            {
                object data = Clipboard.GetText();
                if (data != null)
                {
                    string text = data.ToString();
                    if (text.Length > 0)
                    {
                        this.SelectionStart = selectionStart;
                        PasteText(text);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Paste the specified text into the control.
        /// </summary>
        /// <param name="text">The text to paste.</param>
        public void PasteText(string text)
        {
            // Walks editable positions from the caret, with each text character using up one
            // position. A character that fails Match leaves its position unchanged. For "1a3"
            // pasted at 0 into "99/99", '1' is tried at 0, 'a' at 1 and '3' at 3, because the '/'
            // is skipped.
            int i = this.SelectionStart;
            int index = 0;
            LiteralDescriptor item;
            for (int k = i; k < items.Count; k++)
            {
                if (k < items.Count)
                {
                    item = items[k];
                    if (item.CanEdit)
                    {
                        if (index >= text.Length)
                            break;

                        if (item.Match(text[index]))
                        {
                            item.Character = text[index];
                        }
                        index++;
                    }
                }
            }
            string str2 = GetString();
            if (!String.IsNullOrEmpty(str2))
            {
                Value = str2;
                if (Value != null && Value.ToString() == str2)
                {
                    this.Text = GetString();
                }
            }
            this.SelectionStart = i;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (this.IsReadOnly)
                return;
            // upperCase is cleared only when Shift is the only modifier down at key-up.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                upperCase = false;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Every focus puts the caret at the start.
            this.SelectionStart = 0;
        }

        private bool DoDelete(KeyEventArgs e, int caretPosition, int selectionLen, ref char undoChar)
        {
            // caretPosition arrives as k, the caret index plus one, so after this it is the caret
            // index.
            caretPosition--;

            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // empty the selected range (or the previous char)
                int index = caretPosition;
                int num6 = selectionLen + caretPosition;
                // The do-while clears at least the position at the caret even with no selection;
                // fixed positions are left alone.
                do
                {
                    if (index < items.Count && items[index].CanEdit)
                    {
                        items[index].Character = PromptChar;
                    }
                    index++;
                } while (index < num6);

               Text = GetString();

                // position the caret
                string str2 = GetString();
                Value = str2;
                // Backspace leaves the caret on the cleared index, and Delete puts it one past.
                if (e.Key == Key.Back)
                    SelectionStart = caretPosition;
                else
                    SelectionStart = caretPosition + 1;
            }

            return false;
        }


        public string GetString()
        {
            string text = "";
            for (int i = 0; i < items.Count; i++)
            {
                // Character holds the result of GetCorrectChar, so each item adds one character
                // and the string's length equals items.Count. This is the text that Text is
                // compared with and reset from.
                text =String.Concat(text, items[i].GetCorrectChar(items[i].Character));
            }
            return text;
        }

        private static bool IsPrintableChar(char c)
        {
            // True for letters, digits, punctuation, symbols and the space character; control
            // characters such as tab give false.
            return Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || Char.IsSymbol(c)
                || c == ' '
            ;
        }

        #endregion
    }
    #endregion
} 
