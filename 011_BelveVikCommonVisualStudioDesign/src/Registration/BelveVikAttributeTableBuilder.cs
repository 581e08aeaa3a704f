/*
 * Builds the designer metadata table that links control types to initializers and sets their
 * toolbox visibility. The constructor stores the resolver and at once runs AddEditorsAttributes,
 * which turns each TypeIdentifier from MyPlatformTypes.Editors into a Type through the resolver
 * and queues attributes for it. Queuing goes through AddTypeAttributes, which wraps the attributes
 * in an AddCallback lambda, so they are attached when the designer asks for the type's metadata
 * rather than during construction. Initializer features go to the button, toolbar, color picker
 * and similar controls, while base types and child item types are marked as hidden from the
 * toolbox.
 */
using System;
using System.Windows.Controls;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using BelveVik.Common.VisualStudio.Design.Controls;
using RalleLio.Silverlight.Controls;

using BelveVik.Common.VisualStudio.Design.Infrastructure;
namespace BelveVik.Common.VisualStudio.Design.Registration
{
    /// <summary>
    /// The main registration class for Silverlight, containing the override to <see cref="AttributeTableBuilder"/>.
    /// </summary>
    /// <remarks>
    /// An instance of <see cref="RegistrationTypeResolver"/> is used to locate types in an assembly.  This is
    /// necessary for WPF and Silverlight implementations of this sample.
    /// </remarks>
    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        /// <summary>
        /// Set once by the constructor and read only by AddEditorsAttributes, which runs before the
        /// constructor returns.
        /// </summary>
        private RegistrationTypeResolver _registrationTypeResolver;


        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            _registrationTypeResolver = registrationTypeResolver;
            // Types are resolved here, so the resolver passed in must already be able to map every
            // identifier used below to a Type when the builder is constructed.
            AddEditorsAttributes();



        }


        /// <summary>
        /// Resolves each control type and attaches either a FeatureAttribute or a
        /// ToolboxBrowsableAttribute. A FeatureAttribute names a DefaultInitializer subclass, which
        /// the designer uses to set property values on newly created items. A
        /// ToolboxBrowsableAttribute shows or hides the type in the toolbox.
        /// </summary>
        private void AddEditorsAttributes()
        {
            #region Editors

            var ButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ButtonTypeId);
            // Button, ToggleButton and RepeatButton share ButtonInitializer, so all three start
            // with centered horizontal and vertical content alignment.
            AddTypeAttributes(ButtonType, new FeatureAttribute(typeof(ButtonInitializer)));


            var ToggleButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ToggleButtonTypeId);
            AddTypeAttributes(ToggleButtonType, new FeatureAttribute(typeof(ButtonInitializer)));

            var RepeatButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.RepeatButtonTypeId);
            AddTypeAttributes(RepeatButtonType, new FeatureAttribute(typeof(ButtonInitializer)));


            var TypeType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.TypeId);
            // Editors.TypeId names InputBase, so InputBase gets EditorsInitializer here and is
            // also hidden from the toolbox a few calls below.
            AddTypeAttributes(TypeType, new FeatureAttribute(typeof(EditorsInitializer)));

            var GroupBoxType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.GroupBoxTypeId);
            AddTypeAttributes(GroupBoxType, new FeatureAttribute(typeof(GroupBoxInitializer)));


            var ToolbarItemType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ToolbarItemTypeId);
            // ToolbarItem is hidden from the toolbox, yet ToolbarInitializer still creates one
            // inside each new Toolbar.
            AddTypeAttributes(ToolbarItemType, ToolboxBrowsableAttribute.No);

            var ChildWindowType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ChildWindowTypeID);
            AddTypeAttributes(ChildWindowType, ToolboxBrowsableAttribute.No);

            var ToolbarType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ToolbarTypeId);
            AddTypeAttributes(ToolbarType, new FeatureAttribute(typeof(ToolbarInitializer)));


            var InputBaseType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.InputBaseTypeId);
            AddTypeAttributes(InputBaseType, ToolboxBrowsableAttribute.No);

            // Its toolbox-hiding attribute is added further down, after the color picker
            // registration.
            var MaskInputBaseType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.MaskInputBaseTypeId);

            var SeparatorToolType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.SeparatorToolTypeId);
            AddTypeAttributes(SeparatorToolType, ToolboxBrowsableAttribute.No);


            // Item and inner part types such as ListBoxItem, ComboBoxItem and ComboBoxToggleButton
            // are hidden from the toolbox, while their containing controls are not given any
            // attribute here.
            var ListBoxItemType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ListBoxItemTypeId);
            AddTypeAttributes(ListBoxItemType, ToolboxBrowsableAttribute.No);


            var ComboBoxItemType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ComboBoxItemTypeId);
            AddTypeAttributes(ComboBoxItemType, ToolboxBrowsableAttribute.No);


            var ComboBoxToggleButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ComboBoxToggleButtonTypeId);
            AddTypeAttributes(ComboBoxToggleButtonType, ToolboxBrowsableAttribute.No);


            var PopupBaseType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.PopupBaseTypeId);
            AddTypeAttributes(PopupBaseType, ToolboxBrowsableAttribute.No);


            var SplitButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.SplitButtonTypeId);
            AddTypeAttributes(SplitButtonType, new FeatureAttribute(typeof(SplitButtonInitializer)));
            // A second AddTypeAttributes call on the same type registers a separate callback, so
            // SplitButton ends up with both the initializer feature and an explicit Yes for
            // toolbox visibility.
            AddTypeAttributes(SplitButtonType, ToolboxBrowsableAttribute.Yes); 

            var RotationElementType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.RotationElementTypeId);
            AddTypeAttributes(RotationElementType, ToolboxBrowsableAttribute.No);

            var DropDownButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.DropDownButtonTypeId);
            AddTypeAttributes(DropDownButtonType, new FeatureAttribute(typeof(DropDownButtonInitializer)));
            AddTypeAttributes(DropDownButtonType, ToolboxBrowsableAttribute.Yes);


            var ColorPickerType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ColorPickerTypeId);
            AddTypeAttributes(ColorPickerType, new FeatureAttribute(typeof(ColorPickerInitializer)));
            AddTypeAttributes(ColorPickerType, ToolboxBrowsableAttribute.Yes); 

            AddTypeAttributes(MaskInputBaseType, ToolboxBrowsableAttribute.No);

            var UpDownBaseType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.UpDownBaseTypeId);
            AddTypeAttributes(UpDownBaseType, ToolboxBrowsableAttribute.No);


            var ErrorWindowType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.ErrorWindowTypeId);
            AddTypeAttributes(ErrorWindowType, ToolboxBrowsableAttribute.No);


            var NumberEditor = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.NumberEditorTypeId);
            // The number, percentage, currency, fixed-point, decimal and mask editors each get an
            // explicit toolbox-visible setting and no initializer of their own in this method.
            AddTypeAttributes(NumberEditor, ToolboxBrowsableAttribute.Yes);

            var PercentageEditor = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.PercentageEditorTypeId);
            AddTypeAttributes(PercentageEditor, ToolboxBrowsableAttribute.Yes); 

            var CurrencyEditor = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.CurrencyEditorTypeId);
            AddTypeAttributes(CurrencyEditor, ToolboxBrowsableAttribute.Yes); 

            var FixedPointEditor = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.FixedPointEditorTypeId);
            AddTypeAttributes(FixedPointEditor, ToolboxBrowsableAttribute.Yes); 

            var DecimalEditor = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.DecimalEditorTypeId);
            AddTypeAttributes(DecimalEditor, ToolboxBrowsableAttribute.Yes); 

            var MaskEditorEditor = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Editors.MaskEditorEditorTypeId);
            AddTypeAttributes(MaskEditorEditor, ToolboxBrowsableAttribute.Yes); 

            #endregion
        }

        /// <summary>
        /// A helper method used for adding type attribute
        /// </summary>
        /// <param name="type">Type you want to add attributes for</param>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            // Through params, callers can pass one attribute or several. The lambda captures the
            // array and, when the designer builds metadata for the type, adds all of its
            // attributes in one call.
            AddCallback(type, builder =>
            {
                builder.AddCustomAttributes(attribs);
            });
        }

        /// <summary>
        /// A helper method used for adding type attribute
        /// </summary>
        /// <param name="type">Type you want to add attributes for</param>
        private void AddCategoryEditor(Type type, Type editorType)
        {
            // Attaches a category editor to the type by turning editorType into an editor
            // attribute inside the same deferred callback pattern.
            AddCallback(type, builder =>
            {
                builder.AddCustomAttributes(CategoryEditor.CreateEditorAttribute(editorType));
            });
        }

        /// <summary>
        /// A helper method used for adding member attribute
        /// </summary>
        /// <param name="type">Type you want to add attributes for</param>
        /// <param name="memberName">>Member you want to add attributes for</param>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            // Uses the same deferred pattern, but the attributes go on the member named memberName
            // rather than on the type itself.
            AddCallback(type, builder =>
            {

                builder.AddCustomAttributes(memberName, attribs);
            });
        }
    }
}
