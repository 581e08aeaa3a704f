/*
 * Registers design-time metadata for the menu controls. The constructor stores the resolver and
 * builds the table at once, so the resolver must already map the menu type identifiers to real
 * types. Each attribute is registered as a callback on the table builder for the resolved type
 * rather than attached directly. The menu gets its initializer feature, and the menu item is
 * hidden from the toolbox and gets its own initializer.
 */
namespace Menu.Common.VisualStudio.Design
{
    using System;
    using Microsoft.Windows.Design.Metadata;
    using Microsoft.Windows.Design.Features;
    using Microsoft.Windows.Design;
    using Microsoft.Windows.Design.PropertyEditing;


    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        RegistrationTypeResolver _registrationTypeResolver;

        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            _registrationTypeResolver = registrationTypeResolver;

            // Runs after the resolver is stored; reversing these two lines would make the lookups
            // below run against a null field.
            AddMenuControlAttributes();
        }

        private void AddMenuControlAttributes()
        {
            // Menu

            Type menuType = _registrationTypeResolver.GetPlatformType( MyPlatformTypes.Menu.MenuTypeId );
            AddTypeAttributes( menuType, new FeatureAttribute( typeof( MenuControlInitializer ) ) );

            // MenuItem

            Type menuItemType = _registrationTypeResolver.GetPlatformType( MyPlatformTypes.Menu.MenuItemTypeId );
            // Hides menu items from the toolbox, so they are only added through a parent menu; the
            // next line adds a second callback for the same type.
            AddTypeAttributes( menuItemType, ToolboxBrowsableAttribute.No );
            AddTypeAttributes( menuItemType, new FeatureAttribute( typeof( MenuItemInitializer ) ) );
        }

        private void AddTypeAttributes( Type type, params Attribute[] attribs )
        {
            // The lambda captures attribs, so the array is read when the callback runs, not now.
            this.AddCallback( type, b => b.AddCustomAttributes( attribs ) );
        }

        private void AddCategoryEditor( Type type, Type editorType )
        {
            // Wraps the editor type in a category editor attribute for the given type.
            this.AddCallback( type, b => b.AddCustomAttributes( CategoryEditor.CreateEditorAttribute( editorType ) ) );
        }

        private void AddMemberAttributes( Type type, string memberName, params Attribute[] attribs )
        {
            // Scopes the attributes to one named member of the type instead of the type itself.
            this.AddCallback( type, b => b.AddCustomAttributes( memberName, attribs ) );
        }
    }
}
