/*
 * Stores appointments and turns each appointment's property changes into collection change
 * notifications. Every path that adds, replaces or removes an item subscribes to or unsubscribes
 * from its PropertyChanged. Edits inside an appointment therefore reach collection listeners as a
 * Move change carrying the item, its index and the property name. AddRange adds many items under a
 * single cancellable changing notification and a single changed notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a collection for storing <see cref="IAppointment"/> items.
    /// </summary>
    public class SchedulerAppointmentCollection : SchedulerCollection<IAppointment>
    {
        /// <summary>
        /// Gets an appointment by its id.If Appointment is not found a null value is returned.
        /// </summary>
        /// <param name="id">A value to identity the Appointment.</param>
        public virtual IAppointment GetById(object id)
        {
            int c = this.Count;
            IAppointment e = null;
            // The search is linear and skips items whose Id is null; the first match by Equals
            // wins, so with duplicate ids the lowest index is returned.
            for (int i = 0; i < c; i++)
            {
                e = this[i];
                if (e.Id != null)
                    if (e.Id.Equals(id))
                        return e;
            }
            return null;
        }

        /// <summary>
        /// Wires up an appointment item
        /// </summary>
        protected virtual void WireItem(IAppointment item)
        {
            if (item == null)
                return;

            item.PropertyChanged += OnItemPropertyChanged;
        }

        protected virtual void OnExceptionsCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            OnCollectionChanged(e);
        }

        /// <summary>
        /// Detaches an appointment item
        /// </summary>
        protected virtual void UnwireItem(IAppointment item)
        {
            if (item == null)
                return;
            item.PropertyChanged -= OnItemPropertyChanged;

        }

        /// <summary>
        /// Invoked when a PropertyChanged occurs on an appointment item
        /// </summary>
        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is IAppointment))
                throw new ArgumentException("Invalid Arguments");

            IAppointment item = sender as IAppointment;
            int index = this.IndexOf(item);

            // An item that is no longer in the collection but still raises events is unsubscribed
            // here instead of producing a change.
            if (item == null || index == -1)
            {
                this.UnwireItem(item);
                return;
            }

            // Move is used here to report a change to one of the item's properties; the item keeps
            // its position.
            this.OnCollectionChanged(new CollectionChangedEventArgs(
                NotifyCollectionChangedAction.Move,
                item,
                index,
                e.PropertyName));
        }
        /// <summary>
        /// Adds a range
        /// </summary>
        public virtual void AddRange(IEnumerable<IAppointment> eventCollection)
        {
            // The input is copied once, so it is enumerated a single time and the same items go to
            // both notifications.
            List<IAppointment> temp = new List<IAppointment>(eventCollection);
            CollectionChangingEventArgs collArgs = new CollectionChangingEventArgs(
                temp.ToArray(),
                null,
                NotifyCollectionChangedAction.Add);

            // Listeners may cancel before anything is added, in which case the collection is left
            // untouched.
            bool cancel = this.OnCollectionChanging(collArgs);
            if (cancel)
                return;

            var enumerator = temp.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Adding through Items skips InsertItem, so each item is wired here one by one.
                this.Items.Add(enumerator.Current);
                this.WireItem(enumerator.Current);
            }
            this.OnCollectionChanged(new CollectionChangedEventArgs(temp.ToArray(),
                null,
                NotifyCollectionChangedAction.Add));
        }

        protected override void InsertItem(int index, IAppointment item)
        {
            base.InsertItem(index, item);
            this.WireItem(item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is unwired before removal, while the index still points at it.
            this.UnwireItem(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, IAppointment item)
        {
            this.UnwireItem(this[index]);
            this.WireItem(item);
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            // Every item is unwired before clearing, so cleared appointments stop raising
            // collection changes.
            for (int i = 0; i < this.Count; i++)
            {
                this.UnwireItem(this[i]);
            }
            base.ClearItems();
        }
    }
}
