/*
 * Registers design-time metadata for the control types named in MyPlatformTypes.Utilities. The
 * constructor stores the resolver and immediately resolves each TypeIdentifier to a Type. It then
 * queues one callback per type through AddCallback, and each callback attaches its attributes when
 * the designer requests that type's metadata. The ScrollablePanel type gets a feature that runs
 * UtilitieslInitializer, and eleven other types are marked as not browsable in the toolbox.
 */
using System;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using BelveVik.Common.VisualStudio.Design.Controls;
using BelveVik.Common.VisualStudio.Design.Infrastructure;




namespace BelveVik.Common.VisualStudio.Design.Registration
{
    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        /// <summary>
        /// This field is set once in the constructor and is read only while the attribute table is
        /// being filled.
        /// </summary>
        RegistrationTypeResolver _registrationTypeResolver;

        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            // This must be assigned before AddUtilitiesAttributes runs, because every registration
            // step resolves its type through this field.
            _registrationTypeResolver = registrationTypeResolver;

            AddUtilitiesAttributes();
        }

        private void AddUtilitiesAttributes()
        {
            // Utilities.TypeId resolves to the ScrollablePanel type, so the initializer's border
            // defaults are tied to ScrollablePanel.
            Type utilitiesType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.TypeId);
            AddTypeAttributes(utilitiesType, new FeatureAttribute(typeof(UtilitieslInitializer)));

            // ToolboxBrowsableAttribute.No keeps this type and each type registered after it out
            // of the designer toolbox.
            Type trialFormType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.TrialFormTypeId);
            this.AddTypeAttributes(trialFormType, ToolboxBrowsableAttribute.No);

            Type wrapPanelType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.WrapPanelId);
            this.AddTypeAttributes(wrapPanelType, ToolboxBrowsableAttribute.No);

            Type vScrollViewerContentPresenterType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.vScrollViewerContentPresenterId);
            this.AddTypeAttributes(vScrollViewerContentPresenterType, ToolboxBrowsableAttribute.No);

            Type animatedContentControlType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.AnimatedContentControlId);
            this.AddTypeAttributes(animatedContentControlType, ToolboxBrowsableAttribute.No);

            Type headeredContentControlType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.HeaderedContentControlTypeId);
            this.AddTypeAttributes(headeredContentControlType, ToolboxBrowsableAttribute.No);

            Type headeredItemsControlType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.HeaderedItemsControlTypeId);
            this.AddTypeAttributes(headeredItemsControlType, ToolboxBrowsableAttribute.No);

            Type layoutTransformerType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.LayoutTransformerTypeId);
            this.AddTypeAttributes(layoutTransformerType, ToolboxBrowsableAttribute.No);

            Type scrollButtonType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.ScrollButtonTypeId);
            this.AddTypeAttributes(scrollButtonType, ToolboxBrowsableAttribute.No);

            Type scrollElementType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.ScrollElementTypeId);
            this.AddTypeAttributes(scrollElementType, ToolboxBrowsableAttribute.No);

            Type panelContentPresenter = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.PanelContentPresenterTypeId);
            this.AddTypeAttributes(panelContentPresenter, ToolboxBrowsableAttribute.No);

            Type expandableContentControlType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.Utilities.ExpandableContentControlTypeId);
            this.AddTypeAttributes(expandableContentControlType, ToolboxBrowsableAttribute.No);            


        }

        /// <summary>
        /// The attributes are wrapped in a callback instead of being added right away. The params
        /// array is captured by the closure and attached to the type when the callback is invoked.
        /// </summary>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            this.AddCallback(type, delegate(AttributeCallbackBuilder builder)
            {
                builder.AddCustomAttributes(attribs);
            });
        }

        /// <summary>
        /// Builds a category editor attribute from editorType and attaches it to the type through
        /// the same deferred callback mechanism.
        /// </summary>
        private void AddCategoryEditor(Type type, Type editorType)
        {
            this.AddCallback(type, delegate(AttributeCallbackBuilder builder)
            {
                builder.AddCustomAttributes(
                    new Attribute[] { CategoryEditor.CreateEditorAttribute(editorType) }
                    );
            });
        }

        /// <summary>
        /// Works like AddTypeAttributes, but attaches the attributes to the member named memberName
        /// on the type rather than to the type itself.
        /// </summary>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            this.AddCallback(type, delegate(AttributeCallbackBuilder builder)
            {
                builder.AddCustomAttributes(memberName, attribs);
            });
        }
    }
}
