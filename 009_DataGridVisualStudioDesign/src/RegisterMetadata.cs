/*
 * Supplies the design-time attribute table by passing a Silverlight type resolver to the table
 * builder and returning the table the builder creates.
 */
using DataGrid.Common.VisualStudio.Design;

namespace DataGrid.VisualStudio.Design
{
    class RegisterMetadata : Microsoft.Windows.Design.Metadata.IProvideAttributeTable
    {
        #region Metadata.IProvideAttributeTable Members

        /// <summary>
        /// Gets the AttributeTable
        /// </summary>
        Microsoft.Windows.Design.Metadata.AttributeTable Microsoft.Windows.Design.Metadata.IProvideAttributeTable.AttributeTable
        {
            get 
            {
                // A new builder and resolver are created on every read of this property, so no
                // table is cached between calls.
                BelveVikAttributeTableBuilder builder = new BelveVikAttributeTableBuilder(new SilverlightTypeResolver());
                return builder.CreateTable();
            }
        }

        #endregion
    }
}
