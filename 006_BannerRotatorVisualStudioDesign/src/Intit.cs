/*
 * Resolves two fully qualified type names to their Silverlight control types and passes that
 * resolver to an attribute table builder. The resulting table is exposed to the designer through
 * the explicitly implemented IProvideAttributeTable property.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;

namespace BannerRotator.VisualStudio.Design
{
	#region SilverlightTypeResolver

	internal class SilverlightTypeResolver : Common.VisualStudio.Design.RegistrationTypeResolver
	{
		public override Type GetPlatformType(TypeIdentifier id)
		{
			switch (id.Name)
			{
				case "RalleLio.Silverlight.Controls.BannerRotator":
					return typeof(RalleLio.Silverlight.Controls.BannerRotator);
				case "RalleLio.Silverlight.Controls.BannerItem":
					return typeof(RalleLio.Silverlight.Controls.BannerItem);
				default:
					// Any name other than the two above throws, reporting the unmatched name as
					// the actual value.
					throw new ArgumentOutOfRangeException("id.Name",
						id.Name, "Value not programmed");
			}
		}
	}

	#endregion

	#region RegisterMetadata

	internal class RegisterMetadata : IProvideAttributeTable
	{
		#region IProvideAttributeTable Members

		Microsoft.Windows.Design.Metadata.AttributeTable
			Microsoft.Windows.Design.Metadata.IProvideAttributeTable.AttributeTable
		{
			get
			{
				// A new resolver, builder and table are created on every read of this property.
				Common.VisualStudio.Design.BelveVikAttributeTableBuilder builder =
					new Common.VisualStudio.Design.BelveVikAttributeTableBuilder(
					new SilverlightTypeResolver());
				return builder.CreateTable();
			}
		}
		#endregion
	}

	#endregion
}
