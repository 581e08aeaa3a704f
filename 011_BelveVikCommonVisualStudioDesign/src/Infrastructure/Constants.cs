/*
 * Collects the fully qualified names of controls in the RalleLio.Silverlight.Controls namespace as
 * string constants, loosely grouped by kind: input and editor bases, editors, toolbar parts,
 * buttons, pickers, list controls and simple inputs. Because they are const, each value is copied
 * into calling code at compile time, so an edit here only reaches callers that are rebuilt.
 */
using System.Windows;

namespace BelveVik.Common.VisualStudio.Design.Infrastructure
{
    /// <summary>
    /// Holds only const members, so it has no state and needs no initialization.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Each value is plain text with no compile-time link to a type, so it must spell the
        /// namespace and type name exactly, including case; a typo shows up only when the string is
        /// used.
        /// </summary>
        public const string InputBase = "RalleLio.Silverlight.Controls.InputBase";
        public const string MaskInputBase = "RalleLio.Silverlight.Controls.MaskInputBase";

        public const string SpinEditor = "RalleLio.Silverlight.Controls.SpinEditor";
        public const string UpDownBase = "RalleLio.Silverlight.Controls.UpDownBase";
        public const string ErrorProvider = "RalleLio.Silverlight.Controls.ErrorProvider";
        public const string ErrorWindow = "RalleLio.Silverlight.Controls.ErrorWindow";
        public const string PromptTextBox = "RalleLio.Silverlight.Controls.PromptTextBox";

        //Editors
        public const string CurrencyEditor = "RalleLio.Silverlight.Controls.CurrencyEditor";
        public const string DateTimeEditor = "RalleLio.Silverlight.Controls.DateTimeEditor";
        /// <summary>
        /// The constant's name repeats Editor, but its value names the MaskEditor type, and callers
        /// get that value.
        /// </summary>
        public const string MaskEditorEditor = "RalleLio.Silverlight.Controls.MaskEditor";
        public const string PercentageEditor = "RalleLio.Silverlight.Controls.PercentageEditor";
        public const string NumberEditor = "RalleLio.Silverlight.Controls.NumberEditor";
        public const string DecimalEditor = "RalleLio.Silverlight.Controls.DecimalEditor";
        public const string FixedPointEditor = "RalleLio.Silverlight.Controls.FixedPointEditor";

        public const string Toolbar = "RalleLio.Silverlight.Controls.Toolbar";
        public const string ToolbarItem = "RalleLio.Silverlight.Controls.ToolbarItem";
        public const string SeparatorTool = "RalleLio.Silverlight.Controls.SeparatorTool";

        public const string ChildWindow = "RalleLio.Silverlight.Controls.ChildWindow";

        //Buttons
        public const string Button = "RalleLio.Silverlight.Controls.Button";
        public const string ToggleButton = "RalleLio.Silverlight.Controls.ToggleButton";
        public const string RepeatButton = "RalleLio.Silverlight.Controls.RepeatButton";
        public const string DropDownButton = "RalleLio.Silverlight.Controls.DropDownButton";
        public const string SplitButton = "RalleLio.Silverlight.Controls.SplitButton";

        public const string ColorPicker = "RalleLio.Silverlight.Controls.ColorPicker";
        public const string Palette = "RalleLio.Silverlight.Controls.Palette";

        public const string ComboBox = "RalleLio.Silverlight.Controls.ComboBox";
        public const string ListBox = "RalleLio.Silverlight.Controls.ListBox";
        public const string ListBoxItem = "RalleLio.Silverlight.Controls.ListBoxItem";
        public const string ComboBoxItem = "RalleLio.Silverlight.Controls.ComboBoxItem";
        /// <summary>
        /// This toggle button name sits with the list and combo box names rather than with the
        /// buttons above.
        /// </summary>
        public const string ComboBoxToggleButton = "RalleLio.Silverlight.Controls.ComboBoxToggleButton";

        public const string CheckedListBox = "RalleLio.Silverlight.Controls.CheckedListBox";

        public const string GroupBox = "RalleLio.Silverlight.Controls.GroupBox";

        public const string PopupBase = "RalleLio.Silverlight.Controls.PopupBase";

        public const string Slider = "RalleLio.Silverlight.Controls.Slider";

        public const string ProgressBar = "RalleLio.Silverlight.Controls.ProgressBar";

        public const string TextBox = "RalleLio.Silverlight.Controls.TextBox";
        public const string PasswordBox = "RalleLio.Silverlight.Controls.PasswordBox";

        public const string CheckBox = "RalleLio.Silverlight.Controls.CheckBox";
        public const string RadioButton = "RalleLio.Silverlight.Controls.RadioButton";

        public const string RotationElement = "RalleLio.Silverlight.Controls.RotationElement";
    }
}
