/*
 * Adjusts tree view items once the tree loads. The tree's Loaded handler walks every item
 * recursively and attaches per-item Loaded and VisualStateChanged handlers. On load, an item's
 * header gets a narrowed icon column and left-aligned image and text. On a visual state change,
 * the text is underlined while the mouse is over the item. Selecting a nested item also adds its
 * root item to SelectedItems.
 */
namespace RalleLio.Silverlight.Examples.TreeView
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using RalleLio.Silverlight.Controls;


    [System.ComponentModel.Category("RalleLio.Silverlight.Examples")]
    public partial class CustomStyle : UserControl
    {
        public CustomStyle()
        {
            InitializeComponent();

            this.TreeView.Loaded += new RoutedEventHandler(TreeView_Loaded);
            this.TreeView.ItemSelectionChanged += new Controls.TreeView.ItemStateChangedHandler(TreeView_ItemSelectionChanged);
        }

        private void TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            SubscribeToChangeVisualStateEvent(this.TreeView.Items);
        }

        /// <summary>
        /// Depth-first: each item gets both handlers before its children are visited; items added
        /// after this walk get none.
        /// </summary>
        public void SubscribeToChangeVisualStateEvent(ItemCollection items)
        {
            foreach (TreeViewItem item in items)
            {
                item.VisualStateChanged += new EventHandler(item_VisualStateChanged);
                item.Loaded += new RoutedEventHandler(item_Loaded);

                SubscribeToChangeVisualStateEvent(item.Items);
            }
        }

        private void item_Loaded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;

            if (item != null)
            {
                if (item.DefaultHeader != null)
                {
                    // Root items (level 0) keep a 16-pixel icon column, while any deeper item gets
                    // 0, which collapses that column.
                    item.DefaultHeader.ColumnDefinitions[0].MaxWidth = 16;

                    if (item.Level > 0)
                    {
                        item.DefaultHeader.ColumnDefinitions[0].MaxWidth = 0;
                    }

                    // Expects the header's first child to be the Image and its second the
                    // TextBlock.
                    Image image = item.DefaultHeader.Children[0] as Image;
                    image.HorizontalAlignment = HorizontalAlignment.Left;

                    TextBlock text = item.DefaultHeader.Children[1] as TextBlock;
                    text.TextAlignment = TextAlignment.Left;
                    text.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
        }

        private void TreeView_ItemSelectionChanged(object sender, TreeViewEventArgs args)
        {
            // Selecting a root item changes nothing here; for a nested item, its root is added to
            // SelectedItems as well.
            if (args.Item.Level > 0)
            {
                this.TreeView.SelectedItems.Add(args.Item.RootItem);
                this.TreeView.UpdateSelectedItems();
            }
        }

        private void item_VisualStateChanged(object sender, EventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;

            if (item != null)
            {
                if (item.DefaultHeader != null)
                {
                    TextBlock text = item.DefaultHeader.Children[1] as TextBlock;
                    if (item.IsMouseOver)
                    {
                        text.TextDecorations = TextDecorations.Underline;
                    }
                    else
                    {
                        text.TextDecorations = null;
                    }
                }
            }
        }
    }
}
