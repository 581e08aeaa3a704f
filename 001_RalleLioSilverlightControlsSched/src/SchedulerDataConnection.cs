/*
 * Wraps the IEnumerable that feeds a Scheduler and answers questions about it. Count and item
 * access go through IList when the source is one and fall back to enumeration otherwise. The first
 * record alone decides the data type, whether the data is primitive, and the reflected property
 * list, which is cached until ClearDataProperties. Edit calls are forwarded to items that
 * implement IEditableObject. WireEvents and UnWireEvents attach and detach a handler that rebinds
 * the scheduler on collection changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Specialized;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides functionality for data binding to the Scheduler that uses the DataSource property.
    /// </summary>
    public class SchedulerDataConnection
    {
        /// <summary>
        /// Cache for DataProperties. Null means not yet computed, or that the first record was
        /// missing or primitive, in which case it is computed again on the next access.
        /// </summary>
        private PropertyInfo[] properties;
        private Scheduler scheduler;
        private IEnumerable dataSource;

        /// <summary>
        /// Initializes the SchedulerDataConnection class
        /// </summary>
        /// <param name="scheduler">The scheduler object</param>
        /// <param name="dataSource">The data collection</param>
        public SchedulerDataConnection(Scheduler scheduler, IEnumerable dataSource)
        {
            this.scheduler = scheduler;
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Indicates whether the specified data collection allow editing.
        /// </summary>
        public bool AllowEdit
        {
            get
            {
                // A source that is not an IList, including a null source, is reported as editable.
                if (this.List == null)
                {
                    return true;
                }
                return !this.List.IsReadOnly;
            }
        }

        /// <summary>
        /// Gets the number of items in the referenced data collection.
        /// </summary>        
        public int Count
        {
            get
            {
                // An IList reports its count directly. Otherwise the whole sequence is walked on
                // every call: an iterator yielding three items gives 3, and a null source gives 0.
                IList list = List;
                if (list != null)
                {
                    return list.Count;
                }

                int count = 0;

                IEnumerable enumerable = DataSource;
                if (enumerable != null)
                {
                    IEnumerator it = enumerable.GetEnumerator();
                    if (it != null)
                    {
                        while (it.MoveNext())
                        {
                            count++;
                        }
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Indicates whether the referenced data collection is an collection of primitive data 
        /// items.
        /// </summary>
        public bool DataIsPrimitive
        {
            get
            {
                // Only the first record is checked, so an empty source gives false.
                object item = GetFirstRecord();
                return SchedulerDataConnection.IsPrimitiveType(item);
            }
        }

        /// <summary>
        /// List of properties for the collection items.
        /// </summary>
        public PropertyInfo[] DataProperties
        {
            get
            {
                // Once a property list is found it is kept, even if DataSource is replaced later,
                // until ClearDataProperties resets it.
                if ((this.properties == null) && (DataSource != null))
                {
                    object first = GetFirstRecord();
                    if ((first != null) && !SchedulerDataConnection.IsPrimitiveType(first))
                    {
                        // Uses the first record's runtime type, so properties declared on a
                        // derived type are included.
                        this.properties = first.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    }
                    else
                    {
                        this.properties = null;
                    }
                }
                return this.properties;
            }
        }

        /// <summary>
        /// Gets the IEnumerable list of items that are represented in the View  
        /// </summary>
        public IEnumerable DataSource
        {
            get
            {
                return dataSource;
            }
            // Replacing the source neither clears the cached properties nor moves event
            // subscriptions; ClearDataProperties and WireEvents/UnWireEvents do that separately.
            internal set
            {
                dataSource = value;
            }
        }

        /// <summary>
        /// Gets the Type of the data items.
        /// </summary>
        public Type DataType
        {
            get
            {
                object first = GetFirstRecord();
                if (first != null)
                {
                    return first.GetType();
                }

                return null;
            }
        }

        internal IList List
        {
            get
            {
                // Null when the source is not an IList, which sends Count and GetDataItem down the
                // enumeration path.
                return this.DataSource as IList;
            }
        }

        internal bool BeginEdit(object dataItem)
        {
            // Only a null item returns false. Items with or without IEditableObject both return
            // true.
            if (dataItem == null)
            {
                return false;
            }

            IEditableObject item = dataItem as IEditableObject;
            if (item != null)
            {
                item.BeginEdit();
                return true;
            }

            return true;
        }

        internal bool CancelEdit(object dataItem)
        {
            // A null item casts to null here and returns true.
            IEditableObject item = dataItem as IEditableObject;
            if (item != null)
            {
                item.CancelEdit();
                return true;
            }

            return true;
        }

        internal bool EndEdit(object dataItem)
        {
            IEditableObject item = dataItem as IEditableObject;
            if (item != null)
            {
                item.EndEdit();
                return true;
            }

            return true;
        }
        /// <summary>
        /// Gets the data item in the data source with the specified index.
        /// </summary>
        /// <param name="index">The data index .</param>
        public object GetDataItem(int index)
        {
            IList list = List;
            if (list != null)
            {
                // Index range checks are left to the IList implementation.
                return list[index];
            }
            else
            {
                IEnumerable enumerable = DataSource;
                if (enumerable != null)
                {
                    IEnumerator it = enumerable.GetEnumerator();
                    // Advances index + 1 times, so index 2 calls MoveNext three times and returns
                    // the third item.
                    for (int i = 0; i <= index; i++)
                    {
                        it.MoveNext();
                    }
                    return it.Current;
                }
            }
            return null;
        }
        internal void ClearDataProperties()
        {
            this.properties = null;
        }

        internal void UnWireEvents(IEnumerable value)
        {
            INotifyCollectionChanged notify = value as INotifyCollectionChanged;

            if (notify != null)
            {
                notify.CollectionChanged -= new NotifyCollectionChangedEventHandler(NotifyingDataSource_CollectionChanged);
            }
        }

        internal void WireEvents(IEnumerable value)
        {
            INotifyCollectionChanged notify = value as INotifyCollectionChanged;

            if (notify != null)
            {
                notify.CollectionChanged += new NotifyCollectionChangedEventHandler(NotifyingDataSource_CollectionChanged);
            }
        }

        private object GetFirstRecord()
        {
            if (this.DataSource == null)
            {
                return null;
            }

            // A fresh enumerator is taken on each call, so the source is enumerated again every
            // time.
            IEnumerator enumerator = this.DataSource.GetEnumerator();

            if (!enumerator.MoveNext())
            {
                return null;
            }

            return enumerator.Current;
        }

        private static bool IsPrimitiveType(object obj)
        {
            if (obj != null)
            {
                Type type = obj.GetType();
                // Besides CLR primitives such as int, double and bool, string, DateTime and
                // decimal also count as primitive.
                return (type.IsPrimitive || (type == typeof(string)) || (type == typeof(DateTime)) || (type == typeof(decimal)));
            }

            return false;
        }

        private void NotifyingDataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The bindingInProgress check keeps collection changes raised during DataBind from
            // starting another bind. Without AutoRefreshScheduler, changes are ignored here.
            if (!scheduler.bindingInProgress && scheduler.AutoRefreshScheduler)
            {
                scheduler.DataBind();
            }
        }

    }
}
