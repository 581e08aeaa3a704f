/*
 * Registers design-time metadata for the banner rotator types. The rotator gets the default-value
 * initializer as a feature, and the banner item is hidden from the toolbox. Each type is looked up
 * through the resolver passed to the constructor, using the identifiers in MyPlatformTypes.
 */
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System;
using Microsoft.Windows.Design.Policy;
using Microsoft.Windows.Design.Features;

namespace BannerRotator.Common.VisualStudio.Design
{
    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        private RegistrationTypeResolver _registrationTypeResolver;

        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            _registrationTypeResolver = registrationTypeResolver;
            // This runs inside the constructor, so the resolver field must be assigned before it.
            AddBanerRotatorAttributes();
        }

        private void AddBanerRotatorAttributes()
        {
            Type type = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.BannerRotator.BannerTypeId);
            AddTypeAttributes(type, 
                new FeatureAttribute(typeof(BannerRotatorControlInitializer)));

            Type itemType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.BannerRotator.BannerItemTypeId);

            AddTypeAttributes(itemType,
                ToolboxBrowsableAttribute.No);

        }

        /// <summary>
        /// Each helper wraps AddCallback, so the attributes are attached only when the designer
        /// builds metadata for that type, not at registration time.
        /// </summary>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            AddCallback(type, builder =>
            {
                builder.AddCustomAttributes(attribs);
            });
        }

        private void AddCategoryEditor(Type type, Type editorType)
        {
            AddCallback(type, builder =>
            {
                builder.AddCustomAttributes(CategoryEditor.CreateEditorAttribute(editorType));
            });
        }

        /// <summary>
        /// Attaches the attributes to the named member of the type rather than to the type itself.
        /// </summary>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            AddCallback(type, builder =>
            {
                builder.AddCustomAttributes(memberName, attribs);
            });
        }
    }
}
