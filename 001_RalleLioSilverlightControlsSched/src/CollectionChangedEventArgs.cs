/*
 * Carries the details of a collection change: the action, the new and old items and, internally,
 * the position and property name of a single changed item. Each constructor fills only some
 * fields. Unset fields keep their defaults, which are null arrays, index 0 and a null name.
 */
using System;
using System.Collections.Specialized;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// Event data for a change in a collection.
  /// </summary>
  public class CollectionChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Constructor for CollectionChangedEventArgs
    /// </summary>
    public CollectionChangedEventArgs()
    {
      
    }

    /// <summary>
    /// Wraps the one item as NewItems, while OldItems stays null.
    /// </summary>
    internal CollectionChangedEventArgs( NotifyCollectionChangedAction action, object item, int index, 
      string propertyName )
    {
      this.newItems = new object[ 1 ] { item };
      this.itemIndex = index;
      this.itemProperty = propertyName;
      this.action = action;
    }

    /// <summary>
    /// Constructor for CollectionChangedEventArgs
    /// </summary>
    /// <param name="action"></param>
    /// <param name="oldItem"></param>
    /// <param name="newItem"></param>
    public CollectionChangedEventArgs( NotifyCollectionChangedAction action, object oldItem, 
      object newItem )
    {
      // Both single items are wrapped in one-element arrays even when they are null, while
      // ItemIndex stays 0 and ItemProperty stays null.
      this.oldItems = new object[ 1 ] { oldItem };
      this.newItems = new object[ 1 ] { newItem };
      this.action = action;
    }

    /// <summary>
    /// Stores the arrays as given, with new items before old ones, which is the reverse of the
    /// parameter order in the constructor above.
    /// </summary>
    public CollectionChangedEventArgs( object[] newItems, object[] oldItems, 
      NotifyCollectionChangedAction action )
    {
      this.newItems = newItems;
      this.oldItems = oldItems;
      this.action = action;
    }

    public object[] NewItems
    {
      get
      {
        return newItems;
      }
    }

    public object[] OldItems
    {
      get
      {
        return oldItems;
      }
    }

    internal int ItemIndex
    {
      get
      {
        return this.itemIndex;
      }
    }

    internal string ItemProperty
    {
      get
      {
        return this.itemProperty;
      }
    }

    public NotifyCollectionChangedAction Action
    {
      get
      {
        return this.action;
      }
    }

    private object[] newItems;
    private object[] oldItems;
    private NotifyCollectionChangedAction action;
    private int itemIndex;
    private string itemProperty;
  }
}
