/*
 * Maps a type identifier's full name to the matching compiled control type by exact string
 * comparison, so registration code that works with identifiers gets concrete types.
 * RegisterMetadata hands an instance to the attribute table builder, which is the only caller
 * shown. Any name without a case here makes the lookup throw rather than return null.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using BelveVik.Common.VisualStudio.Design.Registration;

namespace BelveVik.VisualStudio.Design
{
	internal class WPFTypeResolver : RegistrationTypeResolver
	{
		/// <summary>
		/// Only id.Name is consulted, so two identifiers with the same name resolve to the same
		/// type whatever else they carry.
		/// </summary>
		public override Type GetPlatformType(TypeIdentifier id)
		{
			// A C# string switch compares ordinally and case-sensitively, and it needs the full
			// namespace-qualified name. "RalleLio.Silverlight.Controls.Button" returns the Button
			// type, while "Button" or "ralleLio.silverlight.controls.button" falls through to
			// default. A null name also matches no case and reaches default.
			switch (id.Name)
			{
				// Each case pairs a literal name with typeof of the same type. The typeof side is
				// checked at compile time, so a removed or renamed control breaks the build, but a
				// typo in the string only shows up at runtime as the default exception. Keep both
				// sides identical when adding a control.
				case "RalleLio.Silverlight.Controls.InputBase":
					return typeof(RalleLio.Silverlight.Controls.InputBase);

				case "RalleLio.Silverlight.Controls.MaskInputBase":
					return typeof(RalleLio.Silverlight.Controls.MaskInputBase);

				case "RalleLio.Silverlight.Controls.UpDownBase":
					return typeof(RalleLio.Silverlight.Controls.UpDownBase);

				case "RalleLio.Silverlight.Controls.NumberEditor":
					return typeof(RalleLio.Silverlight.Controls.NumberEditor);

				case "RalleLio.Silverlight.Controls.CurrencyEditor":
					return typeof(RalleLio.Silverlight.Controls.CurrencyEditor);

				case "RalleLio.Silverlight.Controls.PercentageEditor":
					return typeof(RalleLio.Silverlight.Controls.PercentageEditor);

				case "RalleLio.Silverlight.Controls.DecimalEditor":
					return typeof(RalleLio.Silverlight.Controls.DecimalEditor);

				case "RalleLio.Silverlight.Controls.DateTimeEditor":
					return typeof(RalleLio.Silverlight.Controls.DateTimeEditor);

				case "RalleLio.Silverlight.Controls.MaskEditor":
					return typeof(RalleLio.Silverlight.Controls.MaskEditor);

				case "RalleLio.Silverlight.Controls.ErrorProvider":
					return typeof(RalleLio.Silverlight.Controls.ErrorProvider);

				case "RalleLio.Silverlight.Controls.ErrorWindow":
					return typeof(RalleLio.Silverlight.Controls.ErrorWindow);

				case "RalleLio.Silverlight.Controls.SpinEditor":
					return typeof(RalleLio.Silverlight.Controls.SpinEditor);

				case "RalleLio.Silverlight.Controls.FixedPointEditor":
					return typeof(RalleLio.Silverlight.Controls.FixedPointEditor);

				case "RalleLio.Silverlight.Controls.Toolbar":
					return typeof(RalleLio.Silverlight.Controls.Toolbar);

				case "RalleLio.Silverlight.Controls.ToolbarItem":
					return typeof(RalleLio.Silverlight.Controls.ToolbarItem);

				// Names such as Button, TextBox and ComboBox here refer to the RalleLio controls
				// and not to framework controls with the same short name, because every case label
				// and typeof is fully qualified.
				case "RalleLio.Silverlight.Controls.Button":
					return typeof(RalleLio.Silverlight.Controls.Button);

				case "RalleLio.Silverlight.Controls.ToggleButton":
					return typeof(RalleLio.Silverlight.Controls.ToggleButton);

				case "RalleLio.Silverlight.Controls.RepeatButton":
					return typeof(RalleLio.Silverlight.Controls.RepeatButton);

				case "RalleLio.Silverlight.Controls.DropDownButton":
					return typeof(RalleLio.Silverlight.Controls.DropDownButton);

				case "RalleLio.Silverlight.Controls.SplitButton":
					return typeof(RalleLio.Silverlight.Controls.SplitButton);

				case "RalleLio.Silverlight.Controls.ColorPicker":
					return typeof(RalleLio.Silverlight.Controls.ColorPicker);

				case "RalleLio.Silverlight.Controls.Palette":
					return typeof(RalleLio.Silverlight.Controls.Palette);

				case "RalleLio.Silverlight.Controls.ComboBox":
					return typeof(RalleLio.Silverlight.Controls.ComboBox);

				case "RalleLio.Silverlight.Controls.ListBox":
					return typeof(RalleLio.Silverlight.Controls.ListBox);

				case "RalleLio.Silverlight.Controls.ListBoxItem":
					return typeof(RalleLio.Silverlight.Controls.ListBoxItem);

				case "RalleLio.Silverlight.Controls.ComboBoxItem":
					return typeof(RalleLio.Silverlight.Controls.ComboBoxItem);

				case "RalleLio.Silverlight.Controls.ComboBoxToggleButton":
					return typeof(RalleLio.Silverlight.Controls.ComboBoxToggleButton);

				case "RalleLio.Silverlight.Controls.CheckedListBox":
					return typeof(RalleLio.Silverlight.Controls.CheckedListBox);

				case "RalleLio.Silverlight.Controls.PopupBase":
					return typeof(RalleLio.Silverlight.Controls.PopupBase);

				case "RalleLio.Silverlight.Controls.GroupBox":
					return typeof(RalleLio.Silverlight.Controls.GroupBox);

				case "RalleLio.Silverlight.Controls.Slider":
					return typeof(RalleLio.Silverlight.Controls.Slider);

				case "RalleLio.Silverlight.Controls.ProgressBar":
					return typeof(RalleLio.Silverlight.Controls.ProgressBar);

				case "RalleLio.Silverlight.Controls.TextBox":
					return typeof(RalleLio.Silverlight.Controls.TextBox);

				case "RalleLio.Silverlight.Controls.PasswordBox":
					return typeof(RalleLio.Silverlight.Controls.PasswordBox);

				case "RalleLio.Silverlight.Controls.CheckBox":
					return typeof(RalleLio.Silverlight.Controls.CheckBox);

				case "RalleLio.Silverlight.Controls.RadioButton":
					return typeof(RalleLio.Silverlight.Controls.RadioButton);

				case "RalleLio.Silverlight.Controls.RotationElement":
					return typeof(RalleLio.Silverlight.Controls.RotationElement);

				case "RalleLio.Silverlight.Controls.SeparatorTool":
					return typeof(RalleLio.Silverlight.Controls.SeparatorTool);

				case "RalleLio.Silverlight.Controls.ChildWindow":
					return typeof(RalleLio.Silverlight.Controls.ChildWindow);

				// Unlisted names throw ArgumentOutOfRangeException with "id.Name" as the parameter
				// name and the rejected name as the actual value, so the failing identifier is
				// visible in the exception.
				default:
					throw new ArgumentOutOfRangeException("id.Name", id.Name, "Value not programmed");
			}
		}
	}
}
