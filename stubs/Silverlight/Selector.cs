// Stand-in for the Silverlight runtime: Selector, ListBox and ListBoxItem (selection by click or by index).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (ListBoxItem)d;
            var owner = ItemsControl.ItemsControlFromItemContainer(item) as Primitives.Selector;
            // Only a change to true reaches the owner here, so setting IsSelected to false on the
            // selected item leaves SelectedItem and SelectedIndex as they were, unlike
            // Silverlight, where this clears the selection.
            if (owner != null && (bool)e.NewValue)
            {
                owner.SelectContainer(item);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && IsEnabled)
            {
                e.Handled = true;
                IsSelected = true;
            }
        }
    }

    /// <summary>
    /// Silverlight's ListBox offers SelectionMode, SelectedItems and arrow-key navigation, but this
    /// stub has none of them: it keeps one selected item, which is changed only by a click, an
    /// index, an item or IsSelected.
    /// </summary>
    public class ListBox : Primitives.Selector
    {
        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(OnSelectedItemChanged));

        bool updating;

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;

        static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (Selector)d;
            int index = (int)e.NewValue;
            selector.Select(index >= 0 && index < selector.Items.Count ? selector.Items[index] : null);
        }

        static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Selector)d).Select(e.NewValue, e.OldValue);
        }

        internal void SelectContainer(DependencyObject container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item != DependencyProperty.UnsetValue)
            {
                Select(item);
            }
        }

        /// <summary>Makes the item the selected one: index, item and containers agree, and SelectionChanged is raised once.</summary>
        void Select(object item)
        {
            Select(item, SelectedItem);
        }

        /// <summary>As above; old is the item selected before (when SelectedItem itself was set, it holds the new one already).</summary>
        void Select(object item, object old)
        {
            if (updating)
            {
                return;
            }
            updating = true;
            try
            {
                int index = item == null ? -1 : Items.IndexOf(item);
                if (index < 0) { item = null; }
                SelectedIndex = index;
                SelectedItem = item;
                for (int i = 0; i < Items.Count; i++)
                {
                    var container = ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (container != null) { container.IsSelected = i == index; }
                }
            }
            finally
            {
                updating = false;
            }
            if (!Equals(old, item))
            {
                OnSelectionChanged(new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, item == null ? new object[0] : new[] { item }));
            }
        }

        /// <summary>As in Silverlight, the selection is cleared when its item leaves the items (Items.Clear() clears it).</summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex >= 0 && !Items.Contains(SelectedItem))
            {
                Select(null);
            }
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }
    }
}
