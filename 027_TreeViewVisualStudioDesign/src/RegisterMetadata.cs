/*
 * Supplies Visual Studio designer metadata for the Silverlight tree view controls. Reading the
 * attribute table builds it with a builder that is handed a resolver, which maps type identifiers
 * to the three control types and throws for any other name.
 */
using System;
using System.Windows;

using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;
using DesignTreeView = TreeView.Common.VisualStudio.Design;

namespace TreeView.VisualStudio.Design
{
    /// <summary>
    /// The TypeResolver used for resolving the controls inside VS Designer
    /// </summary>
    class SilverlightTypeResolver : DesignTreeView.RegistrationTypeResolver
    {
        /// <summary>
        /// Matches the full namespace-qualified name, so an identifier resolves only with the exact
        /// strings below.
        /// </summary>
        public override Type GetPlatformType(TypeIdentifier id)
        {
            switch (id.Name)
            {
                case "RalleLio.Silverlight.Controls.IndicatorButton":
                    return typeof(IndicatorButton);
                case "RalleLio.Silverlight.Controls.TreeView":
                    return typeof(RalleLio.Silverlight.Controls.TreeView);
                case "RalleLio.Silverlight.Controls.TreeViewItem":
                    return typeof(TreeViewItem);
            }

            // Unmatched names throw here instead of returning null.
            throw new ArgumentOutOfRangeException("id.Name",
                id.Name,
                "Value not programmed");
        }
    }

    class RegisterMetadata: IProvideAttributeTable
    {
        #region IProvideAttributeTable Members

        AttributeTable IProvideAttributeTable.AttributeTable
        {
            get
            {
                DesignTreeView.BelveVikAttributeTableBuilder builder;
                // A new builder and resolver are created on every read of the property.
                builder = new DesignTreeView.BelveVikAttributeTableBuilder
                    (new SilverlightTypeResolver());

                return builder.CreateTable();
            }
        }

        #endregion
    }
}
