/*
 * Supplies default property values and sample content when a tree view is created in the designer.
 * The attribute table builder attaches this initializer as a feature of the tree view type, and
 * the designer then calls InitializeDefaults on the new model item. The method applies the base
 * defaults first, then sets the border and size. It then adds two top-level items, the first
 * expanded with three children.
 */
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
using RalleLio.Silverlight.Controls;

namespace TreeView.Common.VisualStudio.Design
{
    internal class TreeViewControlInitializer : DefaultInitializer
    {

        /// <summary>
        /// Initializes a new instance of <see cref="TreeViewControlInitializer"/>.
        /// </summary>
        public TreeViewControlInitializer() : base() { }

        /// <summary>
        /// Initializes the default values of a newly created tree view model item.
        /// </summary>
        /// <param name="item">The model item to initialize.</param>
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            // The border properties are addressed through identifiers from MyPlatformTypes, while
            // the width, height and items are looked up by name with Find.
            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");          
            item.Properties.Find("Width").SetValue(200.0);
            item.Properties.Find("Height").SetValue(250.0);

            
            // These are runtime item objects that are built and nested before any of them touches
            // the model.
            TreeViewItem treeItem = new TreeViewItem("Tree Item 1");
            TreeViewItem secondTreeItem = new TreeViewItem("Tree Item 2");
            // Expanding the first item makes its three sub items show on the design surface.
            treeItem.IsExpanded = true;
            TreeViewItem subTreeItem = new TreeViewItem("Tree Sub Item 1");
            TreeViewItem subTreeItem2 = new TreeViewItem("Tree Sub Item 2");
            TreeViewItem subTreeItem3 = new TreeViewItem("Tree Sub Item 3");
            treeItem.Items.Add(subTreeItem);
            treeItem.Items.Add(subTreeItem2);
            treeItem.Items.Add(subTreeItem3);
            // Only the two top-level items go into the model's Items collection, and they are
            // added in order, first then second; the sub items are carried inside the first.
            item.Properties.Find("Items").Collection.Add(treeItem);
            item.Properties.Find("Items").Collection.Add(secondTreeItem);           
        }
    }
}
