using System;
using RalleLio.Silverlight.Menu;
using System.ComponentModel;
using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the collection of resources in the Scheduler control
    /// </summary>
    public class SchedulerResourcesCollection : SchedulerCollection<IResource>
    {
        /// <summary>
        /// Gets the resource by given Id
        /// </summary>
        /// <param name="id">Id of the resource</param>
        /// <returns>Resource</returns>
        public virtual IResource GetById(object id)
        {
            // A linear search whose first match wins. Items with a null Id are skipped, and null
            // is returned when nothing matches. The match follows the Id type's Equals.
            int count = base.Count;
            IResource exceptionToRemove = null;
            for (int i = 0; i < count; i++)
            {
                exceptionToRemove = base[i];

                if (exceptionToRemove.Id != null && exceptionToRemove.Id.Equals(id))
                {
                    return exceptionToRemove;
                }
            }

            return null;
        }

        #region Events processing
        #region wire-unwire
        /// <summary>
        /// Wire the item events
        /// </summary>
        /// <param name="item">IResource</param>
        protected virtual void WireItem(IResource item)
        {
            // Null items can be stored and get no handler.
            if (item == null)
            {
                return;
            }

            // Every property change of a stored resource is reported as a Replace change of this
            // collection.
            item.PropertyChanged += new PropertyChangedEventHandler(OnItemPropertyChanged);
        }

        /// <summary>
        /// Fire the collection changed event if a change is proccessed in the 
        /// items event
        /// </summary>
        protected virtual void OnExceptionsCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            this.OnCollectionChanged(e);
        }

        /// <summary>
        /// Unwire the item events
        /// </summary>
        /// <param name="item">IResource</param>
        protected virtual void UnwireItem(IResource item)
        {
            if (item == null)
            {
                return;
            }

            item.PropertyChanged -= new PropertyChangedEventHandler(OnItemPropertyChanged);
        }
        #endregion  wire-unwire
        #region Event processing

        /// <summary>
        /// Event handler for the item property changed event
        /// </summary>
        /// <param name="sender">Item being changed</param>
        /// <param name="e">Event args</param>
        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Throws ArgumentException when the sender is not an IResource.
            if (!(sender is IResource))//check for right type
            {
                throw new ArgumentException("Invalid Arguments");
            }

            //find the item in the collection
            IResource item = sender as IResource;

            // A resource that raises after being removed is detached instead of reported.
            int index = IndexOf(item);

            if (item == null || index == -1)//item can't be found
            {
                UnwireItem(item);
                return;
            }
            else
            {
                // throw collection changed event sothat the owner knows the item has 
                // been changed.
                this.OnCollectionChanged(new CollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, index, e.PropertyName));
            }
        }

        #endregion Event processing

        /// <summary>
        /// The source is enumerated once; the copy is what is added and reported. Items go into
        /// base.Items directly, which bypasses InsertItem and its events, so WireItem is called
        /// here instead.
        /// </summary>
        public virtual void AddRange(IEnumerable<IResource> eventCollection)
        {
            List<IResource> collection = new List<IResource>(eventCollection);

            CollectionChangingEventArgs canceleventargs = new
                CollectionChangingEventArgs(collection.ToArray(), null, NotifyCollectionChangedAction.Add);

            bool stop = this.OnCollectionChanging(canceleventargs);


            //if (stop) is done in order to prevent adding of the items
            //if the insertion of one of them is canceled
            if (stop)
            {
                return;
            }

            IEnumerator<IResource> enumerator = collection.GetEnumerator();

            while (enumerator.MoveNext())
            {
                base.Items.Add(enumerator.Current);
                this.WireItem(enumerator.Current);
            }

            // A single Add change reports the whole batch.
            this.OnCollectionChanged(new CollectionChangedEventArgs(collection.ToArray(), null, NotifyCollectionChangedAction.Add));
        }
        /// <summary>
        /// Process insert operation
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="item">IResource</param>
        protected override void InsertItem(int index, IResource item)
        {
            base.InsertItem(index, item);

            WireItem(item);
        }

        /// <summary>
        /// Process remove operation
        /// </summary>
        /// <param name="index">Index</param>
        protected override void RemoveItem(int index)
        {
            // Unwire first, while the item is still reachable at index.
            UnwireItem(base[index]);

            base.RemoveItem(index);
        }

        /// <summary>
        /// Process replace operation
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="item">new value</param>
        protected override void SetItem(int index, IResource item)
        {
            UnwireItem(base[index]);

            WireItem(item);

            base.SetItem(index, item);
        }

        /// <summary>
        /// Process clear(remove all) operation
        /// </summary>
        protected override void ClearItems()
        {
            // Every item is unwired before the list is emptied, so removed resources stop raising
            // changes into it.
            for (int index = 0; index < this.Count; index++)
            {
                UnwireItem(this[index]);
            }

            base.ClearItems();
        }
        #endregion events processing
    }
}
