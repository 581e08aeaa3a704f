/*
 * Registers design-time metadata for a date-time picker and its calendar parts. Each control's
 * Type comes from the injected resolver, and its attributes are attached through callbacks on the
 * base builder rather than directly. The date-time picker gets a feature attribute naming its
 * initializer. The calendar button, day button, calendar item and picker text box are hidden from
 * the toolbox.
 */
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System;

namespace Extensions.Common.VisualStudio.Design
{
	public class BelveVikAttributeTableBuilder : AttributeTableBuilder
	{
		private RegistrationTypeResolver _registrationTypeResolver;

		public BelveVikAttributeTableBuilder(RegistrationTypeResolver registrationTypeResolver)
		{
			// Stored first because the next call resolves every control type through this
			// resolver.
			this._registrationTypeResolver = registrationTypeResolver;
			this.AddExtensionsControlAttributes();
		}

		private void AddExtensionsControlAttributes()
		{
			Type type = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.Extensions.DateTimePickerTypeId);
			this.AddTypeAttributes(type, 
				new FeatureAttribute(typeof(ExtensionsControlInitializer)));

			Type type2 = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.Extensions.CalendarButtonTypeId);
			this.AddTypeAttributes(type2, new Attribute[]
			{
				ToolboxBrowsableAttribute.No
			});

			Type type3 = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.Extensions.CalendarDayButtonTypeId);
			this.AddTypeAttributes(type3, new Attribute[]
			{
				ToolboxBrowsableAttribute.No
			});

			Type type4 = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.Extensions.CalendarItemTypeId);
			this.AddTypeAttributes(type4, new Attribute[]
			{
				ToolboxBrowsableAttribute.No
			});

			Type type5 = this._registrationTypeResolver.GetPlatformType(MyPlatformTypes.Extensions.DateTimePickerTextBoxTypeId);
			this.AddTypeAttributes(type5, new Attribute[]
			{
				ToolboxBrowsableAttribute.No
			});
		}

		private void AddTypeAttributes(Type type, params Attribute[] attribs)
		{
			// The attribute array is captured by the callback and handed to the builder when the
			// callback runs.
			base.AddCallback(type, delegate(AttributeCallbackBuilder builder)
			{
				builder.AddCustomAttributes(attribs);
			});
		}

		private void AddCategoryEditor(Type type, Type editorType)
		{
			base.AddCallback(type, delegate(AttributeCallbackBuilder builder)
			{
				// Turns the editor type into the attribute form the property-editing framework
				// expects.
				builder.AddCustomAttributes(new Attribute[]
				{
					CategoryEditor.CreateEditorAttribute(editorType)
				});
			});
		}

		private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
		{
			base.AddCallback(type, delegate(AttributeCallbackBuilder builder)
			{
				// Attaches the attributes to the named member of the type instead of to the type
				// itself.
				builder.AddCustomAttributes(memberName, attribs);
			});
		}
	}
}
