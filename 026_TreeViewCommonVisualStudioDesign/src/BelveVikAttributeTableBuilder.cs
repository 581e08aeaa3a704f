/*
 * Registers design-time metadata for the tree view control types in the designer's attribute
 * table. The constructor uses an abstract resolver to map each platform-neutral type identifier to
 * a runtime Type. It then queues an AddCallback for each type, so the attributes are attached when
 * the designer requests that type's metadata. The tree view gets an initializer feature, the
 * indicator button is hidden from the toolbox, and the item type gets both treatments.
 */
using System;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;

namespace TreeView.Common.VisualStudio.Design
{
    public abstract class RegistrationTypeResolver
    {
        /// <summary>
        /// Returns the runtime Type for a type identifier; the builder calls it once per control
        /// type while it is being constructed.
        /// </summary>
        public abstract Type GetPlatformType(TypeIdentifier id);
    }


    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        private RegistrationTypeResolver _registrationTypeResolver;

        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            _registrationTypeResolver = registrationTypeResolver;

            // Runs inside the constructor and reads the resolver field, so the field must be
            // assigned first.
            AddTreeViewControlAttributes();
        }

        private void AddTreeViewControlAttributes()
        {
            Type tDataGrid = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.TreeView.TreeViewTypeId);
            // The feature attribute links TreeViewControlInitializer to the tree view type, so a
            // newly created tree view receives its default values and sample items.
            AddTypeAttributes(tDataGrid, new FeatureAttribute(typeof(TreeViewControlInitializer)));

            Type tDataGridColumn = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.TreeView.IndicatorButtonTypeId);
            // Keeps the indicator button out of the toolbox.
            AddTypeAttributes(tDataGridColumn, ToolboxBrowsableAttribute.No);

            Type tDataGridColumnCollection = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.TreeView.TreeViewItemTypeId);
            AddTypeAttributes(tDataGridColumnCollection, ToolboxBrowsableAttribute.No, new FeatureAttribute(typeof(TreeViewItemControlInitializer)));
        }

        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            // The lambda captures the attribute array, and the attributes are added only when the
            // designer invokes this callback for the type.
            this.AddCallback(type, b => b.AddCustomAttributes(attribs));
        }

        private void AddCategoryEditor(Type type, Type editorType)
        {
            this.AddCallback(type, b => b.AddCustomAttributes(CategoryEditor.CreateEditorAttribute(editorType)));
        }

        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            this.AddCallback(type, b => b.AddCustomAttributes(memberName, attribs));
        }

    }
}
