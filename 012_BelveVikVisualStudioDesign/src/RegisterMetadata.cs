/*
 * Supplies the designer's attribute table on demand: each read of the property builds a fresh
 * builder around a WPFTypeResolver and returns its table.
 */
using Microsoft.Windows.Design.Metadata;
using BelveVik.Common.VisualStudio.Design.Registration;

namespace BelveVik.VisualStudio.Design
{
	internal class RegisterMetadata : IProvideAttributeTable
	{
		#region IProvideAttributeTable Members

		AttributeTable IProvideAttributeTable.AttributeTable
		{
			get
			{
				BelveVikAttributeTableBuilder builder = new BelveVikAttributeTableBuilder(
										new WPFTypeResolver());

				return builder.CreateTable();
			}
		}

		#endregion
	}
}
