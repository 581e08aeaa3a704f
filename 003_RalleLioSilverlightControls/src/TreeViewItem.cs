using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// An item of a tree: a header (its own, or the default one of image and text) and its child items,
    /// shown while the item is expanded.
    /// </summary>
    [TemplatePart(Name = "Indicator", Type = typeof(IndicatorButton))]
    [TemplatePart(Name = "CheckBox", Type = typeof(CheckBox))]
    [TemplatePart(Name = "RadioButton", Type = typeof(RadioButton))]
    [TemplatePart(Name = "HeaderPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "EditBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "ItemsHost", Type = typeof(ItemsPresenter))]
    public class TreeViewItem : HeaderedItemsControl
    {
        #region Dependency properties

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TreeViewItem), new PropertyMetadata(OnDefaultHeaderChanged));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(TreeViewItem), new PropertyMetadata(OnDefaultHeaderChanged));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnIsExpandedChanged));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnVisualPropertyChanged));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(TreeViewItem), new PropertyMetadata(false, OnIsCheckedChanged));

        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnVisualPropertyChanged));

        public static readonly DependencyProperty AllowDefaultIndicatorsRotationProperty =
            DependencyProperty.Register("AllowDefaultIndicatorsRotation", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(true, OnVisualPropertyChanged));

        #endregion

        #region Members

        private IndicatorButton indicator;
        private CheckBox checkBox;
        private RadioButton radioButton;
        private ContentPresenter headerPresenter;
        private TextBox editBox;
        private ItemsPresenter itemsHost;
        private Grid defaultHeader;
        /// <summary>
        /// Set while the item pushes its check down to its children (they leave its check alone),
        /// and while it drops its third state (its children keep theirs).
        /// </summary>
        internal bool pushingCheckDown;

        #endregion

        #region Constructors

        public TreeViewItem()
        {
            this.DefaultStyleKey = typeof(TreeViewItem);
        }

        /// <summary>
        /// A new item with the given text in its default header.
        /// </summary>
        public TreeViewItem(string text)
            : this()
        {
            this.Text = text;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs after the item went to another visual state (mouse over, selection, expansion).
        /// </summary>
        public event EventHandler VisualStateChanged;

        #endregion

        #region Properties

        /// <summary>Gets or sets the text of the default header.</summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>Gets or sets the image of the default header.</summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>Gets or sets the check state; null is the third (partly checked) state.</summary>
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>Gets whether the mouse is over the item.</summary>
        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            private set { SetValue(IsMouseOverProperty, value); }
        }

        /// <summary>Gets or sets whether the indicator button turns by 90 degrees while the item is expanded.</summary>
        public bool AllowDefaultIndicatorsRotation
        {
            get { return (bool)GetValue(AllowDefaultIndicatorsRotationProperty); }
            set { SetValue(AllowDefaultIndicatorsRotationProperty, value); }
        }

        /// <summary>
        /// Gets the default header: a grid with the image in its first column and the text in its
        /// second. It is null when the item shows a header of its own.
        /// </summary>
        public Grid DefaultHeader
        {
            get
            {
                if (this.defaultHeader == null && this.Header == null && this.HeaderTemplate == null)
                {
                    this.defaultHeader = new Grid();
                    this.defaultHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    this.defaultHeader.ColumnDefinitions.Add(new ColumnDefinition());
                    this.defaultHeader.Children.Add(new Image { Source = this.ImageSource, Margin = new Thickness(0, 0, 3, 0) });
                    TextBlock text = new TextBlock { Text = this.Text ?? "" };
                    Grid.SetColumn(text, 1);
                    this.defaultHeader.Children.Add(text);
                }
                return this.defaultHeader;
            }
        }

        /// <summary>Gets the item or tree that holds this item.</summary>
        public ItemsControl ParentItemsControl { get; internal set; }

        /// <summary>Gets the item that holds this item, or null for a root item.</summary>
        public TreeViewItem ParentItem
        {
            get { return this.ParentItemsControl as TreeViewItem; }
        }

        /// <summary>Gets the tree the item belongs to.</summary>
        public TreeView ParentTreeView
        {
            get
            {
                TreeViewItem root = this.RootItem;
                return root.ParentItemsControl as TreeView;
            }
        }

        /// <summary>Gets the root item above this item (the item itself at level 0).</summary>
        public TreeViewItem RootItem
        {
            get
            {
                TreeViewItem item = this;
                while (item.ParentItem != null)
                {
                    item = item.ParentItem;
                }
                return item;
            }
        }

        /// <summary>Gets the depth of the item: 0 for a root item.</summary>
        public int Level
        {
            get
            {
                int level = 0;
                for (TreeViewItem item = this.ParentItem; item != null; item = item.ParentItem)
                {
                    level++;
                }
                return level;
            }
        }

        /// <summary>Gets whether the item's text is being edited.</summary>
        public bool IsEditing { get; private set; }

        /// <summary>
        /// Gets the item's child items (their containers, made now where they were not yet).
        /// </summary>
        public IEnumerable<TreeViewItem> ChildItems
        {
            get { return ContainersOf(this); }
        }

        /// <summary>Gets the text the item shows: its own, or the texts of its header.</summary>
        internal string HeaderText
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Text) || this.Header == null)
                {
                    return this.Text ?? "";
                }
                UIElement header = this.Header as UIElement;
                if (header == null)
                {
                    this.ApplyTemplate();
                    header = this.headerPresenter;
                }
                return header == null ? this.Header.ToString() : TextOf(header);
            }
        }

        #endregion

        #region Template

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.indicator != null)
            {
                this.indicator.Click -= this.Indicator_Click;
            }
            this.indicator = GetTemplateChild("Indicator") as IndicatorButton;
            if (this.indicator != null)
            {
                this.indicator.Click += this.Indicator_Click;
            }
            this.checkBox = GetTemplateChild("CheckBox") as CheckBox;
            this.radioButton = GetTemplateChild("RadioButton") as RadioButton;
            foreach (ToggleButton button in new ToggleButton[] { this.checkBox, this.radioButton })
            {
                if (button != null)
                {
                    button.Checked += this.CheckPart_Changed;
                    button.Unchecked += this.CheckPart_Changed;
                    button.Indeterminate += this.CheckPart_Changed;
                }
            }
            this.headerPresenter = GetTemplateChild("HeaderPresenter") as ContentPresenter;
            if (this.headerPresenter != null)
            {
                this.headerPresenter.ContentTemplate = this.HeaderTemplate;
                this.headerPresenter.Content = (object)this.DefaultHeader ?? this.Header;
            }
            this.editBox = GetTemplateChild("EditBox") as TextBox;
            this.itemsHost = GetTemplateChild("ItemsHost") as ItemsPresenter;
            this.UpdateParts();
        }

        /// <summary>Shows the parts as the item's state and its tree's settings say.</summary>
        internal void UpdateParts()
        {
            if (this.indicator != null)
            {
                this.indicator.Visibility = this.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                this.indicator.IsChecked = this.IsExpanded;
                this.indicator.RenderTransform = this.IsExpanded && this.AllowDefaultIndicatorsRotation ? new RotateTransform { Angle = 90 } : null;
            }
            if (this.itemsHost != null)
            {
                this.itemsHost.Visibility = this.IsExpanded ? Visibility.Visible : Visibility.Collapsed;
            }
            TreeView tree = this.ParentTreeView;
            ListItemType type = tree == null ? ListItemType.None : tree.ListItemType;
            if (this.checkBox != null)
            {
                this.checkBox.Visibility = type == ListItemType.CheckBox ? Visibility.Visible : Visibility.Collapsed;
                this.checkBox.IsChecked = this.IsChecked;
            }
            if (this.radioButton != null)
            {
                this.radioButton.Visibility = type == ListItemType.RadioButton ? Visibility.Visible : Visibility.Collapsed;
                this.radioButton.IsChecked = this.IsChecked;
            }
            if (this.headerPresenter != null)
            {
                this.headerPresenter.Visibility = this.IsEditing ? Visibility.Collapsed : Visibility.Visible;
            }
            if (this.editBox != null)
            {
                this.editBox.Visibility = this.IsEditing ? Visibility.Visible : Visibility.Collapsed;
            }
            VisualStateManager.GoToState(this, this.IsMouseOver ? "MouseOver" : "Normal", false);
            VisualStateManager.GoToState(this, this.IsSelected ? "Selected" : "Unselected", false);
            VisualStateManager.GoToState(this, this.IsExpanded ? "Expanded" : "Collapsed", false);
            if (this.VisualStateChanged != null)
            {
                this.VisualStateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Items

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
            Prepare(this, (TreeViewItem)element, item, this.ItemTemplate);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            Adopt(this, e);
            this.UpdateParts();
        }

        /// <summary>Links the child items that were added to the control that holds them.</summary>
        internal static void Adopt(ItemsControl owner, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (TreeViewItem item in e.NewItems.OfType<TreeViewItem>())
                {
                    item.ParentItemsControl = owner;
                }
            }
        }

        /// <summary>
        /// Makes the container show a data item: through the item template, and when it is a
        /// HierarchicalDataTemplate, with the item's children from its ItemsSource.
        /// </summary>
        internal static void Prepare(ItemsControl owner, TreeViewItem container, object item, DataTemplate template)
        {
            container.ParentItemsControl = owner;
            if (container == item)
            {
                return;
            }
            container.HeaderTemplate = template;
            container.Header = item;
            HierarchicalDataTemplate hierarchical = template as HierarchicalDataTemplate;
            if (hierarchical != null && hierarchical.ItemsSource != null)
            {
                container.ItemTemplate = hierarchical.ItemTemplate ?? hierarchical;
                container.SetBinding(ItemsSourceProperty, new Binding(hierarchical.ItemsSource.Path.Path) { Source = item });
            }
        }

        /// <summary>The containers of a tree's or an item's items, made now where they were not yet.</summary>
        internal static IEnumerable<TreeViewItem> ContainersOf(ItemsControl owner)
        {
            owner.ApplyTemplate();
            foreach (object item in owner.Items.ToList())
            {
                TreeViewItem container = item as TreeViewItem ?? owner.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (container != null)
                {
                    yield return container;
                }
            }
        }

        /// <summary>This item and all items below it, depth first.</summary>
        internal IEnumerable<TreeViewItem> SelfAndDescendants()
        {
            yield return this;
            foreach (TreeViewItem child in this.ChildItems)
            {
                foreach (TreeViewItem item in child.SelfAndDescendants())
                {
                    yield return item;
                }
            }
        }

        private static string TextOf(UIElement element)
        {
            TextBlock block = element as TextBlock;
            string text = block != null ? block.Text : "";
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                UIElement child = VisualTreeHelper.GetChild(element, i) as UIElement;
                if (child != null)
                {
                    text += TextOf(child);
                }
            }
            return text;
        }

        #endregion

        #region Expanding, checking and editing

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)d;
            item.UpdateParts();
            TreeView tree = item.ParentTreeView;
            if (tree != null)
            {
                tree.OnItemExpandedChanged(item, (bool)e.NewValue ? TreeViewAction.Expanded : TreeViewAction.Collapsed);
            }
        }

        private static void OnVisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TreeViewItem)d).UpdateParts();
        }

        private static void OnDefaultHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)d;
            if (item.defaultHeader != null)
            {
                ((Image)item.defaultHeader.Children[0]).Source = item.ImageSource;
                ((TextBlock)item.defaultHeader.Children[1]).Text = item.Text ?? "";
            }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TreeViewItem)d).OnIsCheckedChanged((bool?)e.NewValue);
        }

        /// <summary>
        /// Check boxes: the children take a parent's new state, and with tri-state check boxes the
        /// parent shows whether all, none or some of its children are checked. Radio buttons: a
        /// checked item unchecks its siblings.
        /// </summary>
        private void OnIsCheckedChanged(bool? value)
        {
            this.UpdateParts();
            TreeView tree = this.ParentTreeView;
            if (tree == null)
            {
                return;
            }
            if (tree.ListItemType == ListItemType.RadioButton && value == true)
            {
                foreach (TreeViewItem sibling in ContainersOf(this.ParentItemsControl))
                {
                    if (sibling != this)
                    {
                        sibling.IsChecked = false;
                    }
                }
            }
            else if (tree.ListItemType == ListItemType.CheckBox)
            {
                if (value.HasValue && !this.pushingCheckDown)
                {
                    this.pushingCheckDown = true;
                    foreach (TreeViewItem child in this.ChildItems)
                    {
                        child.IsChecked = value;
                    }
                    this.pushingCheckDown = false;
                }
                TreeViewItem parent = this.ParentItem;
                if (tree.EnableTriStateCheckBoxes && parent != null && !parent.pushingCheckDown)
                {
                    parent.UpdateCheckFromChildren();
                }
            }
            tree.OnItemChecked(new TreeViewCheckEventArgs(this, TreeViewAction.None, value));
        }

        /// <summary>Checked when all children are, unchecked when none is, else the third state.</summary>
        internal void UpdateCheckFromChildren()
        {
            List<bool?> states = this.ChildItems.Select(child => child.IsChecked).Distinct().ToList();
            if (states.Count > 0)
            {
                this.IsChecked = states.Count == 1 ? states[0] : null;
            }
        }

        private void CheckPart_Changed(object sender, RoutedEventArgs e)
        {
            this.IsChecked = ((ToggleButton)sender).IsChecked;
        }

        private void Indicator_Click(object sender, RoutedEventArgs e)
        {
            this.IsExpanded = !this.IsExpanded;
        }

        /// <summary>Shows the edit box over the header, where the tree allows editing.</summary>
        public void BeginEdit()
        {
            TreeView tree = this.ParentTreeView;
            this.ApplyTemplate();
            if (tree == null || !tree.AllowEdit || this.editBox == null || this.IsEditing)
            {
                return;
            }
            this.IsEditing = true;
            this.editBox.Text = this.HeaderText;
            this.UpdateParts();
            this.editBox.Focus();
            this.editBox.SelectAll();
        }

        /// <summary>Ends editing: the text is kept when commit is true, else dropped.</summary>
        public void EndEdit(bool commit)
        {
            if (!this.IsEditing)
            {
                return;
            }
            this.IsEditing = false;
            this.UpdateParts();
            if (commit)
            {
                this.Text = this.editBox.Text;
                TreeView tree = this.ParentTreeView;
                if (tree != null)
                {
                    tree.OnItemEdited(this);
                }
            }
            this.Focus();
        }

        #endregion

        #region Input

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.IsMouseOver = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.IsMouseOver = false;
        }

        /// <summary>
        /// A click on the header (not taken by the indicator or the check box) goes to the tree: it
        /// selects, and expands or collapses by the tree's ExpandType.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            TreeView tree = this.ParentTreeView;
            if (e.Handled || tree == null || this.IsEditing)
            {
                return;
            }
            e.Handled = true;
            tree.OnItemClicked(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!this.IsEditing)
            {
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                e.Handled = true;
                this.EndEdit(e.Key == Key.Enter);
            }
        }

        #endregion
    }
}
