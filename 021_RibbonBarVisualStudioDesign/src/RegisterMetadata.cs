/*
 * Supplies the designer's attribute table by building a fresh one on every read, using the shared
 * table builder with the Silverlight type resolver below.
 */
using Microsoft.Windows.Design.Metadata;
using RibbonBar.Common.VisualStudio.Design;

namespace RibbonBar.VisualStudio.Design
{
    internal class RegisterMetadata : IProvideAttributeTable
    {
        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                var builder = new BelveVikAttributeTableBuilder(new SilverlightTypeResolver());

                return builder.CreateTable();
            }
        }
    }
}
