/*
 * Registers design-time metadata for the pane controls. A resolver passed to the constructor maps
 * each type identifier to a runtime type. The two top-level panes each get a feature that names
 * their initializer, and their parts get a flag that keeps them out of the toolbox. Each attribute
 * is queued as a callback on the base builder rather than applied directly.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design;
using System.Windows;
using Microsoft.Windows.Design.Interaction;
using BelveVik.Common.VisualStudio.Design.Controls;
using RalleLio.Silverlight.Controls;
using System.Windows.Controls;
using BelveVik.Common.VisualStudio.Design.Infrastructure;


namespace BelveVik.Common.VisualStudio.Design.Registration
{
    /// <summary>
    /// This abstract hook lets callers decide how an identifier maps to a Type, and the builder
    /// only calls it and passes the result on.
    /// </summary>
    public abstract class RegistrationTypeResolver
    {
        public abstract Type GetPlatformType(TypeIdentifier id);
    }

    public class BelveVikAttributeTableBuilder : AttributeTableBuilder
    {
        private RegistrationTypeResolver _registrationTypeResolver;

        public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver) 
        {
            // The resolver is stored before registration because
            // AddNavigationPaneControlAttributes reads it. Swapping these two lines would
            // dereference a null field.
            _registrationTypeResolver = registrationTypeResolver;
            AddNavigationPaneControlAttributes();
        }

        /// <summary>
        /// Join Design time attributes to the corresponding CLR types for the NavigationPaneControl
        /// </summary>
        private void AddNavigationPaneControlAttributes()
        {
            
            // The two pane types get a FeatureAttribute that names their initializer, which the
            // designer uses to supply defaults when an instance is created.
            Type navigationPaneType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.TypeId);
            AddTypeAttributes(navigationPaneType, new FeatureAttribute(typeof(NavigationPaneInitializer)));
                
            Type navigationPaneItemType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.NavigationPaneItemTypeId);
            // Parts such as items, buttons, headers and the layout panel are marked not browsable,
            // so they do not appear as their own toolbox entries.
            AddTypeAttributes(navigationPaneItemType, ToolboxBrowsableAttribute.No);                       

            Type navigationPaneHeaderItemType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.NavLayoutPanelTypeId);
            AddTypeAttributes(navigationPaneHeaderItemType, ToolboxBrowsableAttribute.No);

            Type navigationIndicatorButtonType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.IndicatorButtonTypeId);
            AddTypeAttributes(navigationIndicatorButtonType, ToolboxBrowsableAttribute.No);

            Type outlookPaneType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.OutlookPaneTypeId);
            AddTypeAttributes(outlookPaneType, new FeatureAttribute(typeof(OutlookPaneInitializer)));

            Type outlookPaneHeaderType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.OutlookPaneHeaderTypeId);
            AddTypeAttributes(outlookPaneHeaderType, ToolboxBrowsableAttribute.No);

            Type outlookPaneStatusType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.OutlookPaneStatusTypeId);
            AddTypeAttributes(outlookPaneStatusType, ToolboxBrowsableAttribute.No);

            Type outlookPaneItemType = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.NavigationPane.OutlookPaneItemTypeId);
            AddTypeAttributes(outlookPaneItemType, ToolboxBrowsableAttribute.No);
        }

        /// <summary>
        /// Adds external attributes to specified CLR type
        /// </summary>
        /// <param name="type">CLR type</param>
        /// <param name="attribs">set of attributes</param>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            // The lambda captures attribs, so the builder passed in later receives all of them in
            // one AddCustomAttributes call for the whole type.
            AddCallback(type, b => b.AddCustomAttributes(attribs));
        }

        /// <summary>
        /// Adds a category editor attribute to specified CLR type
        /// </summary>
        /// <param name="type">CLR type</param>
        /// <param name="editorType">category editor type</param>
        private void AddCategoryEditor(Type type, Type editorType)
        {
            // It wraps the editor type in the attribute that CategoryEditor creates and attaches
            // it to the type through the same deferred callback.
            AddCallback(type, b => b.AddCustomAttributes(
                CategoryEditor.CreateEditorAttribute(editorType)
                ));
        }

        /// <summary>
        /// Adds external attributes to specified property member of CLR type
        /// </summary>
        /// <param name="type">CLR type</param>
        /// <param name="memberName">property member name</param>
        /// <param name="attribs">set of attributes</param>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            // Unlike AddTypeAttributes, the attributes attach to the named property rather than to
            // the type itself.
            AddCallback(type, b =>
                b.AddCustomAttributes(memberName,
                attribs));
        }
    }
}
