/*
 * Registers design-time metadata for the tab control library in the designer's attribute table.
 * The constructor stores the resolver and then builds the table, so the field must be set before
 * AddTabControlAttributes runs. Each control type is looked up through the resolver by its
 * TypeIdentifier. Attributes are attached through AddCallback, which defers the work until the
 * designer asks for that type's metadata. The tab control gains an initializer feature, and the
 * helper element types are hidden from the toolbox.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.PropertyEditing;
using RalleLio.Silverlight.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TabControl.Common.VisualStudio.Design
{
    /// <summary>
    /// Attribute table builder whose whole content is registered in its constructor.
    /// </summary>
    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        /// <summary>
        /// Holds a reference to the platform type resolver instance.
        /// </summary>
        private RegistrationTypeResolver _registrationTypeResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="BelveVikAttributeTableBuilder"/> class.
        /// </summary>
        /// <param name="registrationTypeResolver">Retrieves types that might not exist durring design time.</param>
        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            _registrationTypeResolver = registrationTypeResolver;
            // Runs after the resolver is stored, because every lookup below goes through it.
            AddTabControlAttributes();
        }

        private void AddTabControlAttributes()
        {
            // The tab control gets a FeatureAttribute naming TabControlInitializer, so the
            // designer applies those defaults when it creates a new instance.
            Type tabType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.TabTypeId);
            AddTypeAttributes(tabType, new FeatureAttribute(typeof(TabControlInitializer)));

            // TabItem
            Type tabItemType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.TabItemTypeId);
            AddTypeAttributes(tabItemType, ToolboxBrowsableAttribute.No);

            // TabItemBase
            Type tabItemBaseType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.TabItemBaseTypeId);
            AddTypeAttributes(tabItemBaseType, ToolboxBrowsableAttribute.No);

            // TabPositionElement
            Type tabPositionElementType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.TabPositionElementTypeId);
            Type animatedPanelContentPresenterType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.AnimatedPanelContentPresenterTypeId);
            Type animatedScrollViewerType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.AnimatedScrollViewerTypeId);
            Type animatedScrollElementType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Tab.AnimatedScrollElementTypeId);


            // These helper types make up the tab control's internals and are kept out of the
            // toolbox so users do not drop them on their own.
            AddTypeAttributes(animatedPanelContentPresenterType, ToolboxBrowsableAttribute.No);
            AddTypeAttributes(animatedScrollViewerType, ToolboxBrowsableAttribute.No);
            AddTypeAttributes(animatedScrollElementType, ToolboxBrowsableAttribute.No);
            AddTypeAttributes(tabPositionElementType, ToolboxBrowsableAttribute.No);
        }

        /// <summary>
        /// Attaches type-level attributes through a callback. The params array is captured by the
        /// lambda and read only when the designer invokes the callback.
        /// </summary>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            base.AddCallback(type, b =>
            {
                b.AddCustomAttributes(attribs);
            });
        }


        /// <summary>
        /// Attaches a category editor attribute built by CategoryEditor.CreateEditorAttribute for
        /// the given editor type.
        /// </summary>
        private void AddCategoryEditor(Type type, Type editorType)
        {
            base.AddCallback(type, b =>
                {
                    b.AddCustomAttributes(CategoryEditor.CreateEditorAttribute(editorType));
                });
        }

        /// <summary>
        /// Same deferred pattern as AddTypeAttributes, but the attributes are bound to the named
        /// member of the type rather than to the type itself.
        /// </summary>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            base.AddCallback(type, b =>
            {
                b.AddCustomAttributes(memberName, attribs);
            });
        }
    }
}
