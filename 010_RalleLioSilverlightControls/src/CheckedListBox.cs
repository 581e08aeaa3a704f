namespace RalleLio.Silverlight.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System;
    using RalleLio.Silverlight.Utilities;
    using System.Windows.Input;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a control that contains a list of checkable items. 
    /// </summary>
    [TemplatePart(Name = "ScrollViewer", Type = typeof(vScrollViewer))]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
    [System.ComponentModel.Description("Represents a control that contains a list of checkable items.")]
    public class CheckedListBox : ListBox
    {
        // The dependency property which determines the CheckOnClick property
        public static readonly DependencyProperty CheckOnClickProperty = DependencyProperty.Register("CheckOnClick", typeof(bool), typeof(CheckedListBox), new PropertyMetadata(true));

        /// <summary>
        /// Occurs when a CheckedListBoxItem is checked or unchecked
        /// </summary>
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        /// <summary>
        /// Initializes a new instance of CheckedListBox
        /// </summary>
        public CheckedListBox()
        {
            // Any failure loading the theme dictionary is swallowed, leaving the default ListBox
            // style in place.
            try
            {
                System.Windows.ResourceDictionary resDic = new System.Windows.ResourceDictionary() { Source = new Uri("/RalleLio.Silverlight.Editors;component/Themes/ListBoxStyle.xaml", UriKind.Relative) };
                Style st = (resDic["CheckedListBoxStyle"] as Style);
                // A dictionary without "CheckedListBoxStyle" also leaves the current style
                // unchanged.
                if (st != null)
                {
                    this.Style = st;
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Raises the CheckedChanged event
        /// </summary>
        /// <param name="args">A EventArgs that contains the event data.</param>
        protected internal virtual void OnCheckedChanged(CheckedChangedEventArgs args)
        {
            Licensing.LICheck(this);
            if (this.CheckedChanged != null)
            {
                this.CheckedChanged(this, args);
            }
        }

        /// <summary>
        /// Prepares the element to display the specified item.
        /// </summary>
        /// <param name="element">The element used to display the specified item.</param>
        /// <param name="item">The item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is CheckedListBoxItem)
            {
                CheckedListBoxItem listBoxItem = (element as CheckedListBoxItem);
                // Gives every container, subclass or not, a reference back to this list.
                listBoxItem.checkedListBox = this;

                // The exact type match lets subclasses of CheckedListBoxItem keep their own
                // template and style instead of taking the list's ItemTemplate and
                // ItemContainerStyle.
                if (listBoxItem.GetType() == typeof(CheckedListBoxItem))
                {
                    if (this.ItemTemplate != null)
                    {
                        listBoxItem.ContentTemplate = this.ItemTemplate;
                        listBoxItem.Content = item;
                    }
                    if (this.ItemContainerStyle != null)
                    {
                        listBoxItem.Style = this.ItemContainerStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the element that is used to display the given item.
        /// </summary>
        /// <returns>
        /// Returns the element that is used to display the given item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {            
            // Every generated container is a CheckedListBoxItem, which is what the check and
            // uncheck methods cast to.
            return new CheckedListBoxItem();
        }

        /// <summary>
        /// Determines whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>
        /// true if the item is its own container; otherwise, false.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckedListBoxItem;
        }

        /// <summary>
        /// Gets or sets the value which determines whether the items will be checked when the items are clicked.
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Gets or sets the value which determines whether the items will be checked when the items are clicked.")]
        public bool CheckOnClick
        {
            get { return (bool)GetValue(CheckOnClickProperty); }
            set { SetValue(CheckOnClickProperty, value); }
        }

        /// <summary>
        /// Raises the OnKeyDown event.
        /// </summary>
        /// <param name="e">The KeyEventArgs instance containing the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base ListBox handles the key first, so selection and navigation are updated
            // before Space toggles the check.
            base.OnKeyDown(e);
            if (e.Key == Key.Space)
            {
                // Only a selected item that is itself a CheckedListBoxItem is toggled; when data
                // objects are bound, SelectedItem is the data object, the cast gives null and
                // Space does nothing here.
                CheckedListBoxItem item = this.SelectedItem as CheckedListBoxItem;
                if (item != null)
                {
                    // IsChecked true becomes false; both false and null (indeterminate) become
                    // true, so the first Space on an indeterminate item checks it.
                    if (item.IsChecked.HasValue && (!item.IsChecked.HasValue || item.IsChecked.Value))
                    {
                        item.IsChecked = false;
                    }
                    else
                    {
                        item.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the item at the specified index
        /// </summary>
        /// <param name="itemIndex">The index of the item which to be checked</param>
        public virtual void CheckItem(int itemIndex)
        {
            Licensing.LICheck(this);
            // An out-of-range index is ignored without an exception.
            if (itemIndex >= 0 && itemIndex < this.Items.Count)
            {
                // ContainerFromIndex gives null for items with no generated container, so those
                // indexes are skipped silently.
                CheckedListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(itemIndex) as CheckedListBoxItem;
                if (item != null)
                {
                    item.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Unchecks the item at the specified index
        /// </summary>
        /// <param name="itemIndex">The index of the item which to be unchecked</param>
        public virtual void UnCheckItem(int itemIndex)
        {
            // An out-of-range index is ignored without an exception.
            if (itemIndex >= 0 && itemIndex < this.Items.Count)
            {
                CheckedListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(itemIndex) as CheckedListBoxItem;
                if (item != null)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Checks all items in the list
        /// </summary>
        public void CheckAllItems()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Only items with a generated container are checked; any others keep their state.
                CheckedListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(i) as CheckedListBoxItem;
                if (item != null)
                {
                    item.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Unchecks all items in the list
        /// </summary>
        public void UnCheckAllItems()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                CheckedListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(i) as CheckedListBoxItem;
                if (item != null)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Returns all checked items in the list
        /// </summary>
        /// <returns>Returns all checked items in the list</returns>
        public List<CheckedListBoxItem> GetCheckedItems()
        {
            List<CheckedListBoxItem> checkedItems = new List<CheckedListBoxItem>();
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Items without a generated container, or not held in a CheckedListBoxItem, never
                // appear in the result.
                CheckedListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(i) as CheckedListBoxItem;
                // Indeterminate (null) items count as not checked.
                if (item != null && item.IsChecked != null && item.IsChecked.Value == true)
                {
                    checkedItems.Add(item);
                }
            }
            // Returns the containers, not the bound data objects, in index order; an empty list
            // when nothing is checked.
            return checkedItems;
        }
    }
}
