using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;

namespace TreeView.Common.VisualStudio.Design
{
    /// <summary>
    /// Applied to tree view items created in the designer.
    /// </summary>
    internal class TreeViewItemControlInitializer : DefaultInitializer
    {

        /// <summary>
        /// Initializes a new instance of <see cref="TreeViewItemControlInitializer"/>.
        /// </summary>
        public TreeViewItemControlInitializer() : base() { }

        /// <summary>
        /// Initializes the default values of a newly created tree view item model item.
        /// </summary>
        /// <param name="item">The model item to initialize.</param>
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            // Removes any local value so the property falls back to its default instead of being
            // set on the new item.
            item.Properties.Find("AllowDefaultIndicatorsRotation").ClearValue();
        }       
    }
}
