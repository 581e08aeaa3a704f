/*
 * Supplies the designer's attribute table by handing a SilverlightTypeResolver to
 * BelveVikAttributeTableBuilder and returning the table it creates.
 */
using Microsoft.Windows.Design.Metadata;
using TabControl.Common.VisualStudio.Design;
using RalleLio.Silverlight.Controls;


namespace TabControl.VisualStudio.Design
{
    internal class RegisterMetadata : IProvideAttributeTable
    {

        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                // A new builder and table are made on every read of this property.
                BelveVikAttributeTableBuilder builder = new BelveVikAttributeTableBuilder(
                  new SilverlightTypeResolver());
                return builder.CreateTable();

            }
        }

    }
}
