/*
 * Supplies the designer's attribute table by building a new one on each read of the property, with
 * a builder that resolves types through the Silverlight resolver.
 */
using Microsoft.Windows.Design.Metadata;
using Menu.VisualStudio.Design;
using Menu.Common.VisualStudio.Design;

namespace Menu.VisualStudio.Design
{
    internal class RegisterMetadata : IProvideAttributeTable
    {
        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                // A new builder and resolver are made per access, so no table is cached between
                // reads.
                BelveVikAttributeTableBuilder builder1 = new BelveVikAttributeTableBuilder((RegistrationTypeResolver)new SilverlightTypeResolver());
                return ((AttributeTableBuilder)builder1).CreateTable();
            }
        }
    }
}
