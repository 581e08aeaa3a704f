/*
 * Builds the design-time metadata for the data grid controls. The constructor stores the resolver
 * and registers everything at once, so all the work happens during construction. For each control,
 * the resolver turns a TypeIdentifier into a runtime Type. A callback registered on the base
 * AttributeTableBuilder then attaches that type's attributes. The grid, groups header and pivot
 * design receive a FeatureAttribute naming an initializer that sets a default size, while the
 * inner element types are kept off the toolbox.
 */
using System;
using Microsoft.Windows.Design;

using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Metadata;

namespace DataGrid.Common.VisualStudio.Design
{
    /// <summary>
    /// This class provides the metadata for the custom controls.
    /// </summary>
    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        #region Fields

        /// <summary>
        /// The registration type resolver instance
        /// </summary>
        private RegistrationTypeResolver _registrationTypeResolver;
        #endregion

        #region Ctors
        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
        {
            this._registrationTypeResolver = registrationTypeResolver;
            // Must follow the field assignment, because every registration resolves its type
            // through the resolver.
            AddDataGridControlAttributes();
        }
        #endregion

        #region Methods

        private void AddDataGridControlAttributes()
        {
            // The pivot design gets its own initializer, which sets 250 instead of 200 for Width
            // and Height.
            Type dataGridPivotDesignType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.PivotDesign);
            AddTypeAttributes(dataGridPivotDesignType, new Attribute[] { new FeatureAttribute(typeof(DataGridPivotDesignControlInitializer)) });

            Type dataGridGroupsHeaderType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.GroupsHeader);
            // The groups header shares the grid's initializer and therefore gets the same 200 by
            // 200 default.
            AddTypeAttributes(dataGridGroupsHeaderType, new Attribute[] { new FeatureAttribute(typeof(DataGridControlInitializer)) });

            Type dataGridType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.TypeId);
            AddTypeAttributes(dataGridType, new Attribute[] { new FeatureAttribute(typeof(DataGridControlInitializer)) });

            Type dataGridGroupsHeaderItemType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.GroupsHeaderItem);
            // ToolboxBrowsableAttribute.No hides this and the following element types from the
            // toolbox, and they receive no initializer.
            AddTypeAttributes(dataGridGroupsHeaderItemType, new Attribute[] { ToolboxBrowsableAttribute.No });

            Type hierarchyType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.HierarchyItemElementTypeId);
            AddTypeAttributes(hierarchyType, new Attribute[] { ToolboxBrowsableAttribute.No });

            Type gridCellType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.GridCellElementTypeId);
            AddTypeAttributes(gridCellType, new Attribute[] { ToolboxBrowsableAttribute.No });

            Type gridRowType = _registrationTypeResolver.GetPlatformType(MyPlatformTypes.DataGrid.RowGroupHeaderTypeId);
            AddTypeAttributes(gridRowType, new Attribute[] { ToolboxBrowsableAttribute.No });
        }

        private void AddTypeAttributes(Type type, params System.Attribute[] attribs)
        {
            // The delegate captures attribs, so the attributes are added only when the base
            // builder runs the callback for this type, not at this call.
            this.AddCallback(type, delegate(AttributeCallbackBuilder builder)
            {
                builder.AddCustomAttributes(attribs);
            });
        }

        /// <summary>
        /// Registers a category editor attribute created from editorType on the given type.
        /// </summary>
        private void AddCategoryEditor(Type type, Type editorType)
        {
            this.AddCallback(type, delegate(AttributeCallbackBuilder builder)
            {
                builder.AddCustomAttributes(new Attribute[] { CategoryEditor.CreateEditorAttribute(editorType) });
            });
        }

        /// <summary>
        /// Attaches the attributes to the named member of the type rather than to the type itself.
        /// </summary>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            this.AddCallback(type, delegate(AttributeCallbackBuilder builder)
            {
                builder.AddCustomAttributes(memberName, attribs);
            });
        }
        #endregion Methods
    }
}
