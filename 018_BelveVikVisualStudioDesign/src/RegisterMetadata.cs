/*
 * Builds the designer's attribute table on demand, handing the shared table builder a
 * Silverlight-specific resolver so the builder can map type identifiers to actual control types.
 */
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;
using BelveVik.Common.VisualStudio.Design.Registration;

namespace BelveVik.VisualStudio.Design
{
    class RegisterMetadata : IProvideAttributeTable
    {
        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                // A new builder and table are made on every read of the property; nothing is
                // cached between reads.
                BelveVikAttributeTableBuilder builder = new BelveVikAttributeTableBuilder(new SilverlightTypeResolver());
                return builder.CreateTable();
            }
        }
    }
}
