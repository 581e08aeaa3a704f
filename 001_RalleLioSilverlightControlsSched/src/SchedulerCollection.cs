/*
 * Wraps Collection<T> so that every add, insert, replace, remove and clear first raises
 * CollectionChanging, which a handler can cancel, and then CollectionChanged once the change is
 * made. Single-item edits arrive through the InsertItem, RemoveItem and SetItem overrides;
 * AddRange writes straight to Items and raises one pair of events for the whole batch. Two nesting
 * counters, one raised by SuspendUpdate and one by SuspendItemUpdate, silence both events while
 * either is above zero; the matching EndUpdate or ResumeItemUpdate call raises one catch-up
 * notification. The non-generic IList and ICollection members adapt object arguments to T, and
 * mostly ignore values that are not T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class SchedulerCollection<T>: 
        Collection<T>, IList, ICollection, IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Event occurs when a collection has been changed.
        /// </summary>
        public event EventHandler<CollectionChangedEventArgs> CollectionChanged;

        /// <summary>
        /// Event occurs when a collection is changing and could be cancelled.
        /// </summary>
        public event EventHandler<CollectionChangingEventArgs> CollectionChanging;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes instance of the SchedulerCollection class.
        /// </summary>
        public SchedulerCollection()
            : base()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a range of items to the collection.
        /// </summary>
        /// <param name="items"></param>
        public virtual void AddRange(T[] items)
        {
            // The input is copied once, so the event arguments and the loop below see the same
            // items. A null array makes the List constructor throw before any event is raised.
            List<T> list = new List<T>(items);
            CollectionChangingEventArgs args = new CollectionChangingEventArgs(NotifyCollectionChangedAction.Add, null, list.ToArray());

            // While updates are suspended this returns false without asking any handler, so the
            // batch is still added, just silently.
            bool cancel = OnCollectionChanging(args);

            if (cancel)
                return;

            // Adding through Items bypasses InsertItem, so no per-item Changing or Changed events
            // fire; listeners get only the single batch event below.
            foreach (T item in list)
            {
                Items.Add(item);
            }

            this.OnCollectionChanged(new CollectionChangedEventArgs(NotifyCollectionChangedAction.Add, null, list.ToArray()));
        }

        /// <summary>
        /// Adds a range of items to the collection.
        /// </summary>
        /// <param name="collection"></param>
        public virtual void AddRange(IEnumerable<T> collection)
        {
            // The sequence is enumerated exactly once here, so a lazy or one-shot IEnumerable is
            // safe to pass.
            List<T> list = new List<T>(collection);
            CollectionChangingEventArgs args = new CollectionChangingEventArgs(NotifyCollectionChangedAction.Add, null, list.ToArray());

            bool cancel = OnCollectionChanging(args);

            if (cancel)
                return;

            foreach (T item in list)
            {
                Items.Add(item);
            }

            this.OnCollectionChanged(new CollectionChangedEventArgs(NotifyCollectionChangedAction.Add, null, list.ToArray()));
        }


        protected override void ClearItems()
        {
            // If a handler cancels the reset, nothing is removed.
            bool cancel = OnCollectionReseting();

            if (cancel)
                return;

            // The snapshot has to be taken before base.ClearItems empties the list, so that
            // OnCollectionReset, which subclasses may override, can receive the removed items.
            T[] array = new T[Count];
            Items.CopyTo(array, 0);

            base.ClearItems();
            this.OnCollectionReset(array);
        }

        /// <summary>
        /// Collection&lt;T&gt;.Add and Insert both arrive here, so every single-item addition
        /// passes through the cancellable path.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            this.InsertItem(index, item, null);
        }

        /// <summary>
        /// approvedAction runs only after the change is approved and before the item is stored, so
        /// it never sees a cancelled item.
        /// </summary>
        protected virtual void InsertItem(int index, T item, Action<T> approvedAction)
        {
            bool cancel = OnCollectionChanging(NotifyCollectionChangedAction.Add, null, item, index);

            if (cancel)
                return;

            if (approvedAction != null)
                approvedAction(item);
            

            base.InsertItem(index, item);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Add, null, item, index);            
        }

        /// <summary>
        /// Nesting depths: each Suspend call increments one of these, and each End or Resume call
        /// decrements it.
        /// </summary>
        int suspendUpdate;
        int suspendItemUpdate;

        public virtual void SuspendUpdate()
        {
            this.suspendUpdate++;
        }

        public virtual void SuspendItemUpdate()
        {
            this.suspendItemUpdate++;
        }

        public void ResumeItemUpdate()
        {
            ResumeItemUpdate(true);
        }

        /// <summary>
        /// Example: two SuspendItemUpdate calls followed by one resume leave the count at 1 and
        /// raise nothing; the second resume reaches 0 and raises a CollectionChanged with default
        /// arguments.
        /// </summary>
        public virtual void ResumeItemUpdate(bool shouldUpdate)
        {
            this.suspendItemUpdate--;
            // An extra resume is clamped back to 0 and returns without raising any notification.
            if (this.suspendItemUpdate < 0)
            {
                this.suspendItemUpdate = 0;
                return;
            }

			if (this.suspendItemUpdate == 0) 
			{
				// Even at zero, OnCollectionChanged drops this notification while suspendUpdate is
				// still above zero.
				if (shouldUpdate)
					this.OnCollectionChanged (new CollectionChangedEventArgs ());
			}
        }

        /// <summary>
        /// This is the counterpart of SuspendUpdate; at depth zero it raises a Reset so listeners
        /// can rebuild from the current contents.
        /// </summary>
        public virtual void EndUpdate(bool shouldUpdate)
        {
            this.suspendUpdate--;
            if (this.suspendUpdate < 0)
            {
                this.suspendUpdate = 0;
                return;
            }

            if (this.suspendUpdate == 0)
            {
                if (shouldUpdate)
                    this.OnCollectionChanged(new CollectionChangedEventArgs(NotifyCollectionChangedAction.Reset, null, null));
            }
        }

        public void EndUpdate()
        {
            this.EndUpdate(true);
        }

        /// <summary>
        /// Reflects only suspendUpdate; an active SuspendItemUpdate does not make this false.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return this.suspendUpdate == 0;
            }
        }

        protected virtual void OnCollectionChanged(CollectionChangedEventArgs e)
        {
            // Notifications raised during suspension are dropped, not queued; the Reset or default
            // event at resume stands in for them.
            if (this.suspendUpdate == 0 && this.suspendItemUpdate == 0)
            {
                this.NotifyListenersCollectionChanged(e);
            }
        }

        protected virtual void NotifyListenersCollectionChanged(CollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
                this.CollectionChanged(this, e);
        }

        /// <summary>
        /// Unlike OnCollectionChanged, this ignores both suspension counters and lets the caller
        /// choose the sender.
        /// </summary>
        protected internal void CallCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
                this.CollectionChanged(sender, e);
        }

        protected virtual bool OnCollectionChanging(CollectionChangingEventArgs e)
        {
            if (this.suspendUpdate == 0 && this.suspendItemUpdate == 0)
            {
                this.NotifyListenersCollectionChanging(e);
                // Cancel is read after every handler has run, so the last handler to set it
                // decides.
                return e.Cancel;
            }
            return false;
        }

        protected virtual void NotifyListenersCollectionChanging(CollectionChangingEventArgs e)
        {
            if (this.CollectionChanging != null)
                this.CollectionChanging(this, e);
        }

        protected internal void CallCollectionChanging(object sender, CollectionChangingEventArgs e)
        {
            if (this.CollectionChanging != null)
                this.CollectionChanging(sender, e);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so the events can report it; an out-of-range index
            // throws here, before any event is raised.
            T item = this[index];

            bool cancel = OnCollectionChanging(NotifyCollectionChangedAction.Remove, null, item, index);

            if (cancel)
                return;

            base.RemoveItem(index);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Remove, null, item, index);
        }

        protected override void SetItem(int index, T item)
        {
            // The replaced value is captured first so both events can carry the old and new items.
            T oldValue = this[index];

            bool cancel = OnCollectionChanging(NotifyCollectionChangedAction.Replace, oldValue, item, index);

            if (cancel)
                return;

            base.SetItem(index, item);

            this.OnCollectionChanged(NotifyCollectionChangedAction.Replace, oldValue, item, index);
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            // The index is not forwarded; listeners receive only the action and the items.
            this.OnCollectionChanged(new CollectionChangedEventArgs(action, oldItem, newItem));
        }

        protected virtual void OnCollectionReset(System.Collections.IList oldItems)
        {
            this.OnCollectionChanged(NotifyCollectionChangedAction.Reset, null, null, -1);
        }

        protected bool OnCollectionChanging(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            // Single items are wrapped in one-element arrays, so handlers see the same array shape
            // as for a batch.
            CollectionChangingEventArgs e = new CollectionChangingEventArgs(new object[] { oldItem }, new object[] { newItem }, action);

            return OnCollectionChanging(e);
        }

        protected bool OnCollectionReseting()
        {
            CollectionChangingEventArgs e = new CollectionChangingEventArgs(null, null, NotifyCollectionChangedAction.Reset);

            return OnCollectionChanging(e);
        }

        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event occurs when property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnNotifyPropertyChanged(string propertyName)
        {
            OnNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called when property has been changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnNotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion

        #region IList Members

        int IList.Add(object value)
        {
            // A null value fails the is T test even when T is a reference type, so null is ignored
            // and -1 is returned.
            if (value is T)
            {
                Add((T)value);
                // IndexOf returns the first match, so with duplicates this is the earlier
                // position; if a handler cancelled the add, it is the index of an existing equal
                // item, or -1.
                return IndexOf((T)value);
            }

            return -1;
        }

        void IList.Clear()
        {
            Clear();
        }

        bool IList.Contains(object value)
        {
            // Non-T values, null included, report false without searching.
            return (value is T) && Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            if (value is T)
                return IndexOf((T)value);

            return -1;
        }

        void IList.Insert(int index, object value)
        {
            // Values that are not T are dropped silently instead of throwing.
            if (value is T)
                Insert(index, (T)value);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        void IList.Remove(object value)
        {
            if (value is T)
                Remove((T)value);
        }

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                // Reads Items directly, so no events are involved.
                return this.Items[index];
            }
            set
            {
                // Goes through SetItem, so Changing and Changed are raised and the replace can be
                // cancelled; values that are not T are ignored.
                if (value is T)
                    this[index] = (T)value;
            }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("Invalid Arguments");

            if (index < 0)
                throw new ArgumentOutOfRangeException("Invalid Arguments");

            // Example: with Count 3, a four-slot array and index 2 leaves 2 free slots, fewer than
            // 3, so this throws.
            if (array.Length - index < Count)
                throw new ArgumentOutOfRangeException("Invalid Arguments");

            // A T[] target gets a direct copy; any other array must be an object[], such as an
            // object[] for a collection of strings, and is filled element by element.
            T[] targetArray = array as T[];
            if (targetArray != null)
            {
                Items.CopyTo(targetArray, index);
            }
            else
            {
                object[] objects = array as object[];
                if (objects == null)
                    throw new ArgumentException("Invalid Arguments");

                // Assigning into a covariant array of an incompatible element type throws
                // ArrayTypeMismatchException, which is rethrown as ArgumentException; elements
                // copied before the failure stay in the array.
                try
                {
                    for (int i = 0; i < Items.Count; i++)
                        objects[index++] = Items[i];
                }
                catch (ArrayTypeMismatchException)
                {
                    throw new ArgumentException("Invalid Arguments");
                }
            }
        }

        int ICollection.Count
        {
            get { return Items.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // Returns null, so callers cannot lock on a sync root supplied by this collection.
            get { return null; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates Items directly, so enumeration raises no events.
            return Items.GetEnumerator();
            
        }

        #endregion
    }
}
