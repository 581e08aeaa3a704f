using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A tree of <see cref="TreeViewItem"/>s: items expand and collapse by click or double click (or
    /// their indicator button), are selected one or several at a time, may carry check boxes or radio
    /// buttons, are found by typing (incremental search) and, where allowed, have their text edited.
    /// </summary>
    [TemplatePart(Name = "ScrollViewer", Type = typeof(vScrollViewer))]
    public class TreeView : ItemsControl
    {
        /// <summary>
        /// Handles a change of an item's state (selection, expansion, edit).
        /// </summary>
        public delegate void ItemStateChangedHandler(object sender, TreeViewEventArgs args);

        #region Dependency properties

        public static readonly DependencyProperty ExpandTypeProperty =
            DependencyProperty.Register("ExpandType", typeof(ExpandType), typeof(TreeView), new PropertyMetadata(ExpandType.DoubleClick));

        public static readonly DependencyProperty ListItemTypeProperty =
            DependencyProperty.Register("ListItemType", typeof(ListItemType), typeof(TreeView), new PropertyMetadata(ListItemType.None, OnListItemTypeChanged));

        public static readonly DependencyProperty EnableTriStateCheckBoxesProperty =
            DependencyProperty.Register("EnableTriStateCheckBoxes", typeof(bool), typeof(TreeView), new PropertyMetadata(false, OnEnableTriStateCheckBoxesChanged));

        public static readonly DependencyProperty IncrementalSearchModeProperty =
            DependencyProperty.Register("IncrementalSearchMode", typeof(IncrementalSearchMode), typeof(TreeView), new PropertyMetadata(IncrementalSearchMode.ShowAllItems, OnIncrementalSearchModeChanged));

        public static readonly DependencyProperty AllowEditProperty =
            DependencyProperty.Register("AllowEdit", typeof(bool), typeof(TreeView), new PropertyMetadata(false));

        private static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register("VerticalOffset", typeof(double), typeof(TreeView), new PropertyMetadata(0.0, OnOffsetChanged));

        private static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(TreeView), new PropertyMetadata(0.0, OnOffsetChanged));

        #endregion

        #region Members

        private readonly Collection<TreeViewItem> selectedItems = new Collection<TreeViewItem>();
        private string searchText = "";

        #endregion

        #region Constructors

        public TreeView()
        {
            this.DefaultStyleKey = typeof(TreeView);
        }

        #endregion

        #region Events

        /// <summary>Occurs when the user selected an item.</summary>
        public event ItemStateChangedHandler ItemSelectionChanged;

        /// <summary>Occurs after an item was expanded or collapsed; the args' Action says which.</summary>
        public event ItemStateChangedHandler ItemExpandedChanged;

        /// <summary>Occurs after an item's text was edited (TreeViewAction.Edit).</summary>
        public event ItemStateChangedHandler ItemEdited;

        /// <summary>Occurs after an item's check state changed.</summary>
        public event EventHandler<TreeViewCheckEventArgs> ItemChecked;

        /// <summary>Occurs when an item was clicked.</summary>
        public event EventHandler<TreeViewMouseEventArgs> ItemClick;

        /// <summary>Occurs when an item was double-clicked.</summary>
        public event EventHandler<TreeViewMouseEventArgs> ItemDoubleClick;

        /// <summary>Occurs when the tree's content was scrolled.</summary>
        public event EventHandler<ScrollChangedEventArgs> ScrollChanged;

        #endregion

        #region Properties

        /// <summary>Gets or sets whether items expand and collapse by a single or by a double click.</summary>
        public ExpandType ExpandType
        {
            get { return (ExpandType)GetValue(ExpandTypeProperty); }
            set { SetValue(ExpandTypeProperty, value); }
        }

        /// <summary>Gets or sets whether the items carry check boxes, radio buttons or neither.</summary>
        public ListItemType ListItemType
        {
            get { return (ListItemType)GetValue(ListItemTypeProperty); }
            set { SetValue(ListItemTypeProperty, value); }
        }

        /// <summary>Gets or sets whether a parent's check box shows the third state when only some of its children are checked.</summary>
        public bool EnableTriStateCheckBoxes
        {
            get { return (bool)GetValue(EnableTriStateCheckBoxesProperty); }
            set { SetValue(EnableTriStateCheckBoxesProperty, value); }
        }

        /// <summary>Gets or sets whether incremental search shows all items or only the matching ones.</summary>
        public IncrementalSearchMode IncrementalSearchMode
        {
            get { return (IncrementalSearchMode)GetValue(IncrementalSearchModeProperty); }
            set { SetValue(IncrementalSearchModeProperty, value); }
        }

        /// <summary>Gets or sets whether the user may edit an item's text (F2).</summary>
        public bool AllowEdit
        {
            get { return (bool)GetValue(AllowEditProperty); }
            set { SetValue(AllowEditProperty, value); }
        }

        /// <summary>
        /// Gets the selected items. After changing it in code, call <see cref="UpdateSelectedItems"/>.
        /// </summary>
        public Collection<TreeViewItem> SelectedItems
        {
            get { return this.selectedItems; }
        }

        /// <summary>Gets the item selected last, or null.</summary>
        public TreeViewItem SelectedItem
        {
            get { return this.selectedItems.LastOrDefault(); }
        }

        /// <summary>Gets the text typed so far for the incremental search.</summary>
        public string SearchText
        {
            get { return this.searchText; }
        }

        /// <summary>Gets all items of the tree, depth first (their containers made now where they were not yet).</summary>
        public IEnumerable<TreeViewItem> AllItems
        {
            get { return TreeViewItem.ContainersOf(this).SelectMany(item => item.SelfAndDescendants()); }
        }

        #endregion

        #region Template and items

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Licensing.LICheck(this);
            vScrollViewer scrollViewer = GetTemplateChild("ScrollViewer") as vScrollViewer;
            if (scrollViewer != null)
            {
                SetBinding(VerticalOffsetProperty, new Binding("VerticalOffset") { Source = scrollViewer });
                SetBinding(HorizontalOffsetProperty, new Binding("HorizontalOffset") { Source = scrollViewer });
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            TreeViewItem.Prepare(this, (TreeViewItem)element, item, this.ItemTemplate);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            TreeViewItem.Adopt(this, e);
        }

        #endregion

        #region Selection

        /// <summary>
        /// Makes each item's selection agree with <see cref="SelectedItems"/>.
        /// </summary>
        public void UpdateSelectedItems()
        {
            foreach (TreeViewItem item in this.AllItems)
            {
                item.IsSelected = this.selectedItems.Contains(item);
            }
        }

        /// <summary>
        /// Selects the item: alone, or with add (Ctrl+click) in addition to the selected ones, where a
        /// selected one is unselected again. Raises ItemSelectionChanged.
        /// </summary>
        public void SelectItem(TreeViewItem item, bool add)
        {
            if (!add)
            {
                this.selectedItems.Clear();
            }
            if (add && this.selectedItems.Contains(item))
            {
                this.selectedItems.Remove(item);
            }
            else
            {
                this.selectedItems.Add(item);
            }
            this.UpdateSelectedItems();
            if (this.ItemSelectionChanged != null)
            {
                this.ItemSelectionChanged(this, new TreeViewEventArgs(item, TreeViewAction.None));
            }
        }

        /// <summary>A click on an item's header: selects it, and expands or collapses it by the ExpandType.</summary>
        internal void OnItemClicked(TreeViewItem item, MouseButtonEventArgs e)
        {
            Licensing.LICheck(this);
            this.SelectItem(item, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            TreeViewMouseEventArgs args = new TreeViewMouseEventArgs(item, e, MouseButton.Left);
            if (this.ItemClick != null)
            {
                this.ItemClick(this, args);
            }
            bool doubleClick = e.ClickCount == 2;
            if (doubleClick && this.ItemDoubleClick != null)
            {
                this.ItemDoubleClick(this, args);
            }
            if (item.Items.Count > 0 && (this.ExpandType == ExpandType.SingleClick || doubleClick))
            {
                item.IsExpanded = !item.IsExpanded;
            }
        }

        #endregion

        #region Item events

        internal void OnItemExpandedChanged(TreeViewItem item, TreeViewAction action)
        {
            if (this.ItemExpandedChanged != null)
            {
                this.ItemExpandedChanged(this, new TreeViewEventArgs(item, action));
            }
        }

        internal void OnItemChecked(TreeViewCheckEventArgs args)
        {
            if (this.ItemChecked != null)
            {
                this.ItemChecked(this, args);
            }
        }

        internal void OnItemEdited(TreeViewItem item)
        {
            if (this.ItemEdited != null)
            {
                this.ItemEdited(this, new TreeViewEventArgs(item, TreeViewAction.Edit));
            }
        }

        private static void OnListItemTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (TreeViewItem item in ((TreeView)d).AllItems)
            {
                item.UpdateParts();
            }
        }

        /// <summary>
        /// Turned on, each parent shows its children's state (the deepest first); turned off, a
        /// partly checked parent is unchecked and its children keep their checks.
        /// </summary>
        private static void OnEnableTriStateCheckBoxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeView tree = (TreeView)d;
            foreach (TreeViewItem item in tree.AllItems.Reverse())
            {
                if (tree.EnableTriStateCheckBoxes)
                {
                    item.UpdateCheckFromChildren();
                }
                else if (item.IsChecked == null)
                {
                    item.pushingCheckDown = true;
                    item.IsChecked = false;
                    item.pushingCheckDown = false;
                }
            }
        }

        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeView tree = (TreeView)d;
            if (tree.ScrollChanged == null)
            {
                return;
            }
            double change = (double)e.NewValue - (double)e.OldValue;
            bool vertical = e.Property == VerticalOffsetProperty;
            tree.ScrollChanged(tree, new ScrollChangedEventArgs
            {
                HorizontalOffset = (double)tree.GetValue(HorizontalOffsetProperty),
                VerticalOffset = (double)tree.GetValue(VerticalOffsetProperty),
                HorizontalChange = vertical ? 0 : change,
                VerticalChange = vertical ? change : 0
            });
        }

        #endregion

        #region Keyboard and incremental search

        /// <summary>
        /// F2 edits the selected item, Space checks or unchecks it; Escape ends the search, Back takes
        /// its last letter away.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            TreeViewItem selected = this.SelectedItem;
            if (e.Handled || (selected != null && selected.IsEditing))
            {
                return;
            }
            if (e.Key == Key.F2 && selected != null && this.AllowEdit)
            {
                e.Handled = true;
                selected.BeginEdit();
            }
            else if (e.Key == Key.Space && selected != null && this.ListItemType != ListItemType.None)
            {
                e.Handled = true;
                selected.IsChecked = this.ListItemType == ListItemType.RadioButton || selected.IsChecked != true;
            }
            else if (e.Key == Key.Escape && this.searchText.Length > 0)
            {
                e.Handled = true;
                this.Search("");
            }
            else if (e.Key == Key.Back && this.searchText.Length > 0)
            {
                e.Handled = true;
                this.Search(this.searchText.Substring(0, this.searchText.Length - 1));
            }
        }

        /// <summary>Typed letters extend the search text.</summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled || string.IsNullOrEmpty(e.Text))
            {
                return;
            }
            e.Handled = true;
            this.Search(this.searchText + e.Text);
        }

        /// <summary>
        /// Selects the first item whose text starts with the search text, expanding the items above
        /// it. With ShowOnlyFilteredItems only the matching items and those above them stay visible.
        /// </summary>
        public void Search(string text)
        {
            this.searchText = text ?? "";
            TreeViewItem first = null;
            foreach (TreeViewItem root in TreeViewItem.ContainersOf(this))
            {
                TreeViewItem found = this.Filter(root);
                first = first ?? found;
            }
            if (first != null && this.searchText.Length > 0)
            {
                for (TreeViewItem parent = first.ParentItem; parent != null; parent = parent.ParentItem)
                {
                    parent.IsExpanded = true;
                }
                this.SelectItem(first, false);
            }
        }

        /// <summary>Shows or hides the item and those below it; returns the first match among them.</summary>
        private TreeViewItem Filter(TreeViewItem item)
        {
            bool matches = this.searchText.Length > 0 && item.HeaderText.StartsWith(this.searchText, StringComparison.CurrentCultureIgnoreCase);
            TreeViewItem first = matches ? item : null;
            foreach (TreeViewItem child in item.ChildItems)
            {
                TreeViewItem found = this.Filter(child);
                first = first ?? found;
            }
            bool show = this.IncrementalSearchMode == IncrementalSearchMode.ShowAllItems || this.searchText.Length == 0 || first != null;
            item.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            return first;
        }

        private static void OnIncrementalSearchModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeView tree = (TreeView)d;
            if (tree.searchText.Length > 0)
            {
                tree.Search(tree.searchText);
            }
        }

        #endregion
    }
}
