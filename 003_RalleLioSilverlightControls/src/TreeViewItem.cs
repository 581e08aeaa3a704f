using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// An item of a tree: a header and its child items.
    /// </summary>
    public class TreeViewItem : HeaderedItemsControl
    {
    }
}
