using System.Collections;
using System.Collections.Generic;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The child items of a hierarchy or of a hierarchy item. It keeps two lists: the items in the
    /// order they were added (what the indexer and ItemIndex give) and the order they are rendered
    /// in (fixed items first, then as sorted or dragged).
    /// </summary>
    public class HierarchyItemsCollection : IEnumerable<HierarchyItem>
    {
        private CollectionStorage storage = new CollectionStorage();

        internal Hierarchy parentHierarchy;
        internal HierarchyItem ownerItem;

        internal HierarchyItemsCollection(HierarchyItem ownerItem, Hierarchy parentHierarchy)
        {
            this.ownerItem = ownerItem;
            this.parentHierarchy = parentHierarchy;
        }

        #region Sort and filter state
        internal bool isSorted
        {
            get { return storage.isSorted; }
            set { storage.isSorted = value; }
        }

        internal bool isFiltered
        {
            get { return storage.isFiltered; }
            set { storage.isFiltered = value; }
        }

        internal bool isSortOrderInSync
        {
            get { return storage.isSortOrderInSync; }
            set { storage.isSortOrderInSync = value; }
        }

        internal bool isFilteringInSync
        {
            get { return storage.isFilteringInSync; }
            set { storage.isFilteringInSync = value; }
        }
        #endregion

        /// <summary>
        /// The item that owns the collection, null for a hierarchy's top-level items.
        /// </summary>
        internal HierarchyItem OwnerItem
        {
            get { return ownerItem; }
            set { ownerItem = value; }
        }

        /// <summary>
        /// The items in rendering order.
        /// </summary>
        internal List<HierarchyItem> ItemsRendered
        {
            get { return storage.itemsRendered; }
        }

        internal int FixedItemsCount
        {
            get
            {
                int count = 0;
                foreach (HierarchyItem item in storage.items)
                    if (item.Fixed) count++;
                return count;
            }
        }

        public int Count
        {
            get { return storage.items.Count; }
        }

        public HierarchyItem this[int index]
        {
            get { return storage.items[index]; }
        }

        /// <summary>
        /// Adds a new item with the given text and returns it.
        /// </summary>
        public HierarchyItem Add(string text)
        {
            HierarchyItem item = new HierarchyItem(parentHierarchy, ownerItem, storage.items.Count, text);
            Add(item);
            return item;
        }

        /// <summary>
        /// Adds an item at the end.
        /// </summary>
        public void Add(HierarchyItem item)
        {
            Insert(storage.items.Count, item);
        }

        /// <summary>
        /// Inserts an item at the given index.
        /// </summary>
        public void Insert(int index, HierarchyItem item)
        {
            item.SetParentItem(ownerItem);
            if (parentHierarchy != null && item.Hierarchy != parentHierarchy)
                item.Hierarchy = parentHierarchy;
            storage.items.Insert(index, item);
            int renderedIndex = index >= storage.itemsRendered.Count ? storage.itemsRendered.Count
                : storage.itemsRendered.IndexOf(storage.items[index + 1]);
            storage.itemsRendered.Insert(renderedIndex, item);
            Changed();
        }

        public bool Remove(HierarchyItem item)
        {
            int index = storage.items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            HierarchyItem item = storage.items[index];
            storage.items.RemoveAt(index);
            storage.itemsRendered.Remove(item);
            Changed();
        }

        public int IndexOf(HierarchyItem item)
        {
            return storage.items.IndexOf(item);
        }

        public void Clear()
        {
            storage.items.Clear();
            storage.itemsRendered.Clear();
            Changed();
        }

        public HierarchyItem[] ToArray()
        {
            return storage.items.ToArray();
        }

        /// <summary>
        /// Rebuilds the rendering order with the fixed items first, each group keeping its order.
        /// </summary>
        internal void RePopulateRenderedItemsBasedOnFixedState()
        {
            List<HierarchyItem> rendered = new List<HierarchyItem>();
            foreach (HierarchyItem item in storage.itemsRendered)
                if (item.Fixed) rendered.Add(item);
            foreach (HierarchyItem item in storage.itemsRendered)
                if (!item.Fixed) rendered.Add(item);
            storage.itemsRendered.Clear();
            storage.itemsRendered.AddRange(rendered);
            if (parentHierarchy != null)
                parentHierarchy.PreRenderRequired = true;
        }

        // renumbers the items and has the hierarchy laid out again
        private void Changed()
        {
            for (int i = 0; i < storage.items.Count; i++)
                storage.items[i].SetItemIndex(i);
            isSortOrderInSync = false;
            isFilteringInSync = false;
            if (parentHierarchy != null)
                parentHierarchy.PreRenderRequired = true;
        }

        public IEnumerator<HierarchyItem> GetEnumerator()
        {
            return storage.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
