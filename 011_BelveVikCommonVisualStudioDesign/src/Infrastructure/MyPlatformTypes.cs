/*
 * Holds the identifiers that the designer code uses to find control types and properties by name.
 * Control names the platform's base Control type through its XAML namespace and name, and its two
 * PropertyIdentifiers name BorderBrush and BorderThickness on that type. Editors inherits from
 * Control, so those property identifiers can also be reached as Editors members, and it adds one
 * TypeIdentifier for each control, given by full type name. The table builder turns these
 * identifiers into Types through a RegistrationTypeResolver, and the initializers use
 * BorderThicknessProperty as a key into a model item's properties.
 */
using Microsoft.Windows.Design.Metadata;

namespace BelveVik.Common.VisualStudio.Design.Infrastructure
{
    public class MyPlatformTypes
    {
        public class Control
        {

            /// <summary>
            /// Identified by XAML namespace plus name rather than by a CLR type name, so it refers
            /// to whichever Control type that namespace maps to on the platform being designed.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(
            "http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");

            /// <summary>
            /// Pairs Control's TypeId with a property name, so the property is named as it is
            /// declared on Control rather than on any single derived control.
            /// </summary>
            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");
            /// <summary>
            /// Used as the indexer key when the ColorPicker, DropDownButton, SplitButton and
            /// Toolbar initializers set a border thickness of 1.
            /// </summary>
            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId, "BorderThickness");
        }

        /// <summary>
        /// Derives from Control to share its static members: Editors.BorderThicknessProperty
        /// resolves to the field declared on Control, while Editors.TypeId hides Control.TypeId.
        /// </summary>
        public class Editors: Control
        {

            /// <summary>
            /// Names the same type as InputBaseTypeId; the table builder registers
            /// EditorsInitializer for the type resolved from this identifier.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.InputBase");

            #region Controls

            /// <summary>
            /// Each field from here to the end of the region names one control by its full CLR type
            /// name. The builder resolves the ones it uses and gives each an initializer or a
            /// toolbox visibility setting.
            /// </summary>
            public static readonly TypeIdentifier InputBaseTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.InputBase");
            /// <summary>
            /// Resolved by the builder and hidden from the toolbox, as are the other base types
            /// InputBase, UpDownBase and PopupBase.
            /// </summary>
            public static readonly TypeIdentifier MaskInputBaseTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.MaskInputBase");

            public static readonly TypeIdentifier SpinEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.SpinBox");
            public static readonly TypeIdentifier UpDownBaseTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.UpDownBase");
            public static readonly TypeIdentifier ErrorProviderTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ErrorProvider");
            public static readonly TypeIdentifier CurrencyEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.CurrencyEditor");
            public static readonly TypeIdentifier MaskEditorEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.MaskEditor");
            public static readonly TypeIdentifier PercentageEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.PercentageEditor");

            /// <summary>
            /// NumberEditor, DecimalEditor and FixedPointEditor, together with PercentageEditor,
            /// CurrencyEditor and MaskEditor above, are marked as visible in the toolbox by the
            /// builder.
            /// </summary>
            public static readonly TypeIdentifier NumberEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.NumberEditor");
            public static readonly TypeIdentifier DecimalEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.DecimalEditor");
            public static readonly TypeIdentifier DateTimeEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.DateTimeEditor");
            public static readonly TypeIdentifier FixedPointEditorTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.FixedPointEditor");
            public static readonly TypeIdentifier ErrorWindowTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ErrorWindow");
            /// <summary>
            /// Toolbar gets ToolbarInitializer, which places a ToolbarItem inside it, while
            /// ToolbarItem itself is hidden from the toolbox.
            /// </summary>
            public static readonly TypeIdentifier ToolbarTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.Toolbar");
            public static readonly TypeIdentifier ToolbarItemTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ToolbarItem");
            public static readonly TypeIdentifier GroupBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.GroupBox");
            public static readonly TypeIdentifier PasswordBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.PasswordBox");
            public static readonly TypeIdentifier TextBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.TextBox");
            public static readonly TypeIdentifier SliderTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.Slider");
            public static readonly TypeIdentifier ProgressBarTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ProgressBar");
            /// <summary>
            /// ColorPicker receives both its own initializer and an explicit toolbox-visible
            /// setting in the builder.
            /// </summary>
            public static readonly TypeIdentifier ColorPickerTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ColorPicker");
            public static readonly TypeIdentifier PaletteTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.Palette");
            public static readonly TypeIdentifier ButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.Button");
            public static readonly TypeIdentifier ToggleButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ToggleButton");
            public static readonly TypeIdentifier RepeatButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.RepeatButton");
            public static readonly TypeIdentifier DropDownButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.DropDownButton");
            public static readonly TypeIdentifier SplitButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.SplitButton");
            public static readonly TypeIdentifier ComboBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ComboBox");
            public static readonly TypeIdentifier ComboBoxItemTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ComboBoxItem");
            public static readonly TypeIdentifier ComboBoxToggleButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ComboBoxToggleButton");
            public static readonly TypeIdentifier PopupBaseTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.PopupBase");
            public static readonly TypeIdentifier ListBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ListBox");
            public static readonly TypeIdentifier ListBoxItemTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.ListBoxItem");
            public static readonly TypeIdentifier CheckedListBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.CheckedListBox");
            public static readonly TypeIdentifier RadioButtonTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.RadioButton");
            public static readonly TypeIdentifier CheckBoxTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.CheckBox");


            public static readonly TypeIdentifier RotationElementTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.RotationElement");
            public static readonly TypeIdentifier SeparatorToolTypeId = new TypeIdentifier("RalleLio.Silverlight.Controls.SeparatorTool");

            /// <summary>
            /// The builder hides ChildWindow from the toolbox through this identifier.
            /// </summary>
            public static readonly TypeIdentifier ChildWindowTypeID = new TypeIdentifier("RalleLio.Silverlight.Controls.ChildWindow");

            #endregion
        }
    }
}
