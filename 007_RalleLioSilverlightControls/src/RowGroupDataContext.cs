/*
 * Holds a group name, a row's hierarchy item and details text as settable properties, with no
 * logic of its own.
 */
namespace RalleLio.Silverlight.Controls
{
    public class RowGroupDataContext
    {
        public string GroupName { get; set; }

        public HierarchyItem RowItem { get; set; }

        public string DetailsText { get; set; }
    
    }
}
