/*
 * Supplies the designer's attribute table, built by BelveVikAttributeTableBuilder with a
 * SilverlightTypeResolver that maps registered names to concrete types.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using RalleLio.Utilities;
using RalleLio.Silverlight.Controls;
using BelveVik.Common.VisualStudio.Design.Metadata;
using BelveVik.Common.VisualStudio.Design.Registration;

namespace BelveVik.VisualStudio.Design
{
    class RegisterMetadata : IProvideAttributeTable
    {

        #region IProvideAttributeTable Members

        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                // Nothing is cached: each read of the property creates a new builder, resolver and
                // table.
                BelveVikAttributeTableBuilder builder =
                    new BelveVikAttributeTableBuilder(new SilverlightTypeResolver());
                return builder.CreateTable();
            }
        }

        #endregion
    }
}
