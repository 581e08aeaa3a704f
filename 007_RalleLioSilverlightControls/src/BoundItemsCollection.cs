/*
 * Wraps Collection<T> so that every insert, remove, replace or clear, including Add and Clear,
 * which route through these overrides, raises CollectionChanged once the base change is done. The
 * event says only that something changed, not which item.
 */
using System;
using System.Collections.ObjectModel;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A collection of bound fields (or filters) that tells its owner when it changes.
    /// </summary>
    public class BoundItemsCollection<T> : Collection<T>
    {
        public event EventHandler CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // Raised after the base call, so handlers already see the new contents.
            OnCollectionChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnCollectionChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnCollectionChanged();
        }

        protected override void ClearItems()
        {
            // Clear raises the event even when the collection was already empty.
            base.ClearItems();
            OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            if (CollectionChanged != null)
                CollectionChanged(this, EventArgs.Empty);
        }
    }
}
