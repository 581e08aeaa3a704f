using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a list of selectable items laid out by a ListPanel. The list can be filtered by a
    /// search text, and it serves as the drop-down list of the AutoCompleteEditor and the ComboBox.
    /// </summary>
    [TemplatePart(Name = ListBox.ScrollViewerName, Type = typeof(vScrollViewer))]
    [System.ComponentModel.Description("Represents a control that contains a list of selectable items.")]
    public class ListBox : System.Windows.Controls.ListBox
    {
        #region Fields

        /// <summary>
        /// The name of the scroll viewer that holds the items.
        /// </summary>
        private const string ScrollViewerName = "ScrollViewer";

        /// <summary>
        /// Identifies the ItemContainerStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ListBox), null);

        /// <summary>
        /// Identifies the LayoutMode dependency property; the ListPanel of the template follows it.
        /// </summary>
        public static readonly DependencyProperty LayoutModeProperty = DependencyProperty.Register("LayoutMode", typeof(LayoutModes), typeof(ListBox), new PropertyMetadata(LayoutModes.Vertical));

        /// <summary>
        /// Identifies the ColumnsWidth dependency property; the ListPanel of the template follows it.
        /// </summary>
        public static readonly DependencyProperty ColumnsWidthProperty = DependencyProperty.Register("ColumnsWidth", typeof(double), typeof(ListBox), new PropertyMetadata(100.0));

        /// <summary>
        /// Identifies the ColumnsCount dependency property; the ListPanel of the template follows it.
        /// </summary>
        public static readonly DependencyProperty ColumnsCountProperty = DependencyProperty.Register("ColumnsCount", typeof(int), typeof(ListBox), new PropertyMetadata(2));

        /// <summary>
        /// The AutoCompleteEditor whose drop-down list this is.
        /// </summary>
        internal AutoCompleteEditor associatedAutoCompleteEditor;

        /// <summary>
        /// The ComboBox whose drop-down list this is.
        /// </summary>
        internal ComboBox associatedComboBox;

        /// <summary>
        /// The items that match the search text, in list order.
        /// </summary>
        internal List<object> collection = new List<object>();

        /// <summary>
        /// The item containers as filtering last found them; null when they must be looked up again.
        /// A new container is given the visibility of its item when it is made.
        /// </summary>
        internal List<ListBoxItem> listboxItems;

        private EditFilterPredicate<string> filter = AutoCompleteSearch.GetFilter(EditFilterMode.Contains);
        private EditFilterMode filterMode = EditFilterMode.Contains;
        private string searchText = string.Empty;
        private bool showOnlyFilteredItems;
        private vScrollViewer scrollViewer;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the ListBox class.
        /// </summary>
        public ListBox()
        {
            this.DefaultStyleKey = typeof(ListBox);
        }

        #region Events

        /// <summary>
        /// Occurs when the mouse left button goes down over an item.
        /// </summary>
        public event EventHandler<ListBoxMouseEventArgs> ItemMouseDown;

        /// <summary>
        /// Occurs when the mouse left button goes up over an item.
        /// </summary>
        public event EventHandler<ListBoxMouseEventArgs> ItemMouseUp;

        /// <summary>
        /// Occurs when the items collection changes.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ItemsCollectionChanged;

        internal void OnItemMouseDown(ListBoxMouseEventArgs args)
        {
            if (this.ItemMouseDown != null)
            {
                this.ItemMouseDown(this, args);
            }
        }

        internal void OnItemMouseUp(ListBoxMouseEventArgs args)
        {
            if (this.ItemMouseUp != null)
            {
                this.ItemMouseUp(this, args);
            }
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the style given to the item containers the list makes.
        /// </summary>
        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets how the items are laid out.
        /// </summary>
        public LayoutModes LayoutMode
        {
            get { return (LayoutModes)GetValue(LayoutModeProperty); }
            set { SetValue(LayoutModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of a column in the wrapping and column layouts.
        /// </summary>
        public double ColumnsWidth
        {
            get { return (double)GetValue(ColumnsWidthProperty); }
            set { SetValue(ColumnsWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of columns of the column layout.
        /// </summary>
        public int ColumnsCount
        {
            get { return (int)GetValue(ColumnsCountProperty); }
            set { SetValue(ColumnsCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the filter that decides which items match the search text.
        /// </summary>
        public EditFilterPredicate<string> Filter
        {
            get { return this.filter; }
            set { this.filter = value; }
        }

        /// <summary>
        /// Gets or sets the filter mode. Setting it replaces Filter with the filter of the mode.
        /// </summary>
        public EditFilterMode FilterMode
        {
            get { return this.filterMode; }
            set
            {
                if (this.filterMode != value)
                {
                    this.filterMode = value;
                    this.Filter = AutoCompleteSearch.GetFilter(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the search text. The first item that matches it is selected.
        /// </summary>
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                this.searchText = value ?? string.Empty;
                this.ApplyFilter();
            }
        }

        /// <summary>
        /// Gets or sets whether the items that do not match the search text are hidden.
        /// </summary>
        public bool ShowOnlyFilteredItems
        {
            get { return this.showOnlyFilteredItems; }
            set
            {
                this.showOnlyFilteredItems = value;
                this.ApplyFilter();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the ListPanel that lays out the items, or null before the list is shown.
        /// </summary>
        public ListPanel GetListPanel()
        {
            return FindPanel(this);
        }

        private static ListPanel FindPanel(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ListPanel panel = child as ListPanel ?? FindPanel(child);
                if (panel != null)
                {
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// Filters the items by the search text: collection gets the matching items, the others are
        /// hidden when ShowOnlyFilteredItems is set, and the first match is selected.
        /// </summary>
        private void ApplyFilter()
        {
            if (this.listboxItems == null)
            {
                this.listboxItems = new List<ListBoxItem>();
                for (int i = 0; i < this.Items.Count; i++)
                {
                    this.listboxItems.Add(this.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem);
                }
            }
            this.collection.Clear();
            for (int i = 0; i < this.Items.Count; i++)
            {
                bool match = this.Filter == null || this.Filter(this.SearchText, this.GetItemText(i));
                if (match)
                {
                    this.collection.Add(this.Items[i]);
                }
                ListBoxItem container = i < this.listboxItems.Count ? this.listboxItems[i] : null;
                if (container != null)
                {
                    container.Visibility = this.IsShown(this.Items[i]) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            if (!string.IsNullOrEmpty(this.SearchText) && this.collection.Count > 0)
            {
                this.SelectedItem = this.collection[0];
            }
        }

        /// <summary>
        /// Returns whether the item is shown: every item is, unless only the items that match a
        /// search text are shown.
        /// </summary>
        private bool IsShown(object item)
        {
            return !this.ShowOnlyFilteredItems || string.IsNullOrEmpty(this.SearchText) || this.collection.Contains(item);
        }

        /// <summary>
        /// Returns the text an item is searched by: its container's Text, or the item as it is shown.
        /// </summary>
        private string GetItemText(int index)
        {
            ListBoxItem container = this.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (container != null && !string.IsNullOrEmpty(container.Text))
            {
                return container.Text;
            }
            object item = this.Items[index];
            ListBoxItem itemAsContainer = item as ListBoxItem;
            if (itemAsContainer != null)
            {
                return itemAsContainer.Text ?? (itemAsContainer.Content == null ? null : itemAsContainer.Content.ToString());
            }
            if (item != null && !string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                System.Reflection.PropertyInfo property = item.GetType().GetProperty(this.DisplayMemberPath);
                item = property == null ? item : property.GetValue(item, null);
            }
            return item == null ? null : item.ToString();
        }

        /// <summary>
        /// Moves the selection with the arrow, Home and End keys, over the items that are shown.
        /// </summary>
        /// <param name="e">The key event; it is marked handled when the selection moves.</param>
        public void HandleKeyboardNavigation(KeyEventArgs e)
        {
            int index;
            switch (e.Key)
            {
                case Key.Down:
                case Key.Right:
                    index = this.NextShownIndex(this.SelectedIndex, 1);
                    break;
                case Key.Up:
                case Key.Left:
                    index = this.NextShownIndex(this.SelectedIndex < 0 ? this.Items.Count : this.SelectedIndex, -1);
                    break;
                case Key.Home:
                    index = this.NextShownIndex(-1, 1);
                    break;
                case Key.End:
                    index = this.NextShownIndex(this.Items.Count, -1);
                    break;
                default:
                    return;
            }
            if (index >= 0)
            {
                this.SelectedIndex = index;
                this.ScrollIntoView(index);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the next index from start in the direction whose item is shown, or -1.
        /// </summary>
        private int NextShownIndex(int start, int step)
        {
            for (int i = start + step; i >= 0 && i < this.Items.Count; i += step)
            {
                UIElement container = this.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                if (container == null || container.Visibility == Visibility.Visible)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scrolls the list so that the item at the index is in view.
        /// </summary>
        /// <param name="index">The index of the item.</param>
        public void ScrollIntoView(int index)
        {
            FrameworkElement container = this.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
            ListPanel panel = this.GetListPanel();
            if (this.scrollViewer == null || container == null || panel == null)
            {
                return;
            }
            double top = container.TransformToVisual(panel).Transform(new Point()).Y;
            double bottom = top + container.ActualHeight;
            if (top < this.scrollViewer.VerticalOffset)
            {
                this.scrollViewer.ScrollToVerticalOffset(top);
            }
            else if (bottom > this.scrollViewer.VerticalOffset + this.scrollViewer.ViewportHeight)
            {
                this.scrollViewer.ScrollToVerticalOffset(bottom - this.scrollViewer.ViewportHeight);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.scrollViewer = GetTemplateChild(ScrollViewerName) as vScrollViewer;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled)
            {
                this.HandleKeyboardNavigation(e);
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            this.listboxItems = null;
            if (this.ItemsCollectionChanged != null)
            {
                this.ItemsCollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Makes the container the list's owner needs: an AutoCompleteEditorItem for an
        /// AutoCompleteEditor, a ComboBoxItem for a ComboBox, a ListBoxItem otherwise.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            if (this.associatedAutoCompleteEditor != null)
            {
                return new AutoCompleteEditorItem();
            }
            if (this.associatedComboBox != null)
            {
                return new ComboBoxItem();
            }
            return new ListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ListBoxItem container = element as ListBoxItem;
            if (container != null)
            {
                this.listboxItems = null;
                container.selector = this;
                container.Visibility = this.IsShown(item) ? Visibility.Visible : Visibility.Collapsed;
                if (this.ItemContainerStyle != null && container != item)
                {
                    container.Style = this.ItemContainerStyle;
                }
            }
        }

        #endregion Methods
    }
}
