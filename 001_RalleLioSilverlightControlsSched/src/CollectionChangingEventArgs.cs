using System;
using System.Collections.Specialized;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides data for the CollectionChanging event.
    /// </summary>
    public class CollectionChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// Setting Cancel, inherited from CancelEventArgs, stops the pending change; AddRange then
        /// adds nothing.
        /// </summary>
        private object[] newItems;
        private object[] oldItems;
        private NotifyCollectionChangedAction action;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionChangingEventArgs"/> class.
        /// </summary>
        public CollectionChangingEventArgs() { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionChangingEventArgs"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="oldItem">The old item.</param>
        /// <param name="newItem">The new item.</param>
        public CollectionChangingEventArgs(NotifyCollectionChangedAction action, object oldItem, object newItem)
        {
            // Each given item is wrapped in a one-element array; a null item leaves its array null.
            this.newItems = newItem != null ? new object[] { newItem } : null;
            this.oldItems = oldItem != null ? new object[] { oldItem } : null;
            this.action = action;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionChangingEventArgs"/> class.
        /// </summary>
        /// <param name="newItems">The new items.</param>
        /// <param name="oldItems">The old items.</param>
        /// <param name="action">The action.</param>
        public CollectionChangingEventArgs(object[] newItems, object[] oldItems, NotifyCollectionChangedAction action)
        {
            // The arrays are kept by reference, not copied.
            this.newItems = newItems;
            this.oldItems = oldItems;
            this.action = action;
        }

        /// <summary>
        /// Gets the array of items being added
        /// </summary>
        /// <value>The new items.</value>
        public object[] NewItems
        {
            get
            {
                // Null when no items were given.
                return newItems;
            }
        }

        /// <summary>
        /// Gets the array of items that left the collection
        /// </summary>
        /// <value>The old items.</value>
        public object[] OldItems
        {
            get
            {
                return oldItems;
            }
        }
        /// <summary>
        /// Gets the Action that occured
        /// </summary>
        /// <value>The action.</value>
        public NotifyCollectionChangedAction Action
        {
            get
            {
                return action;
            }
        }
    }
}
