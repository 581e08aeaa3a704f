using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Shows a strip of tab headers and the content of the selected tab. The strip sits on the
    /// side that TabAlignment names and scrolls when its headers don't fit.
    /// </summary>
    [TemplatePart(Name = TabControl.TabPositionElementName, Type = typeof(TabPositionElement))]
    [TemplatePart(Name = TabControl.ScrollViewerName, Type = typeof(AnimatedScrollViewer))]
    [TemplatePart(Name = TabControl.ItemsPresenterName, Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = TabControl.ContentPresenterName, Type = typeof(ContentPresenter))]
    public class TabControl : ItemsControl
    {
        #region Constants

        internal const string TabPositionElementName = "TabPositionElement";
        internal const string ScrollViewerName = "ScrollViewer";
        internal const string ItemsPresenterName = "ItemsPresenter";
        internal const string ContentPresenterName = "ContentPresenter";

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", typeof(int), typeof(TabControl), new PropertyMetadata(-1, OnSelectedIndexChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(TabControl), new PropertyMetadata(null, OnSelectedItemChanged));

        public static readonly DependencyProperty TabAlignmentProperty = DependencyProperty.Register(
            "TabAlignment", typeof(TabAlignment), typeof(TabControl), new PropertyMetadata(TabAlignment.Top, OnTabAlignmentChanged));

        #endregion

        #region Fields

        private TabPositionElement tabPositionElement;
        private AnimatedScrollViewer scrollViewer;
        private ItemsPresenter itemsPresenter;
        private ContentPresenter contentPresenter;

        /// <summary>
        /// Set while the selection is being brought in line, so the property callbacks don't
        /// start over.
        /// </summary>
        private bool updatingSelection;

        /// <summary>
        /// An index set before its item was added (as XAML sets it); it is selected once the item
        /// is there.
        /// </summary>
        private int pendingIndex = -1;

        #endregion

        #region Constructors

        public TabControl()
        {
            DefaultStyleKey = typeof(TabControl);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when another tab is selected.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Occurs when a tab's header is clicked.
        /// </summary>
        public event EventHandler<TabItemEventArgs> ItemClicked;

        #endregion

        #region Properties

        [Category("Common Properties")]
        [Description("Gets or sets the index of the selected tab, -1 when none is selected.")]
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        [Category("Common Properties")]
        [Description("Gets or sets the selected item.")]
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        [Category("Layout")]
        [Description("Gets or sets the side the tab strip is placed on.")]
        public TabAlignment TabAlignment
        {
            get { return (TabAlignment)GetValue(TabAlignmentProperty); }
            set { SetValue(TabAlignmentProperty, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            tabPositionElement = GetTemplateChild(TabPositionElementName) as TabPositionElement;
            scrollViewer = GetTemplateChild(ScrollViewerName) as AnimatedScrollViewer;
            itemsPresenter = GetTemplateChild(ItemsPresenterName) as ItemsPresenter;
            contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            UpdateTabAlignment();
            ShowSelectedContent();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TabItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            TabItem tab = (TabItem)element;
            if (tab != item && tab.Header == null)
            {
                tab.Header = item;
            }
            if (tab.IsSelected && SelectedItem == null)
            {
                SelectedItem = item;
            }
            else
            {
                tab.IsSelected = SelectedItem != null && Equals(item, SelectedItem);
            }
        }

        /// <summary>
        /// The selection stays with its item when others are added or removed; when the selected
        /// item itself is removed, the one that takes its place is selected.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            object selected = SelectedItem;
            int index = selected == null ? -1 : Items.IndexOf(selected);
            if (index >= 0)
            {
                SetSelection(index, selected);
            }
            else if (selected != null)
            {
                int next = Math.Min(SelectedIndex, Items.Count - 1);
                Select(next >= 0 ? Items[next] : null, selected);
            }
            else if (pendingIndex >= 0 && pendingIndex < Items.Count)
            {
                Select(Items[pendingIndex], null);
            }
        }

        /// <summary>
        /// The items panel lines the headers up along the strip.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            StackPanel panel = itemsPresenter != null && VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0
                ? VisualTreeHelper.GetChild(itemsPresenter, 0) as StackPanel : null;
            Orientation orientation = IsStripVertical ? Orientation.Vertical : Orientation.Horizontal;
            if (panel != null && panel.Orientation != orientation)
            {
                panel.Orientation = orientation;
            }
            return base.MeasureOverride(availableSize);
        }

        #endregion

        #region Methods

        private bool IsStripVertical
        {
            get { return TabAlignment == TabAlignment.Left || TabAlignment == TabAlignment.Right; }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabControl tabControl = (TabControl)d;
            if (tabControl.updatingSelection)
            {
                return;
            }
            int index = (int)e.NewValue;
            bool inRange = index >= 0 && index < tabControl.Items.Count;
            tabControl.Select(inRange ? tabControl.Items[index] : null, tabControl.SelectedItem);
            if (!inRange && index >= 0)
            {
                tabControl.pendingIndex = index;
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabControl tabControl = (TabControl)d;
            if (!tabControl.updatingSelection)
            {
                tabControl.Select(e.NewValue, e.OldValue);
            }
        }

        private static void OnTabAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabControl)d).UpdateTabAlignment();
        }

        /// <summary>
        /// Places the strip on its side, turns the scrolling with it, and opens the selected tab's
        /// border towards the content.
        /// </summary>
        private void UpdateTabAlignment()
        {
            if (tabPositionElement != null)
            {
                tabPositionElement.TabAlignment = TabAlignment;
            }
            if (scrollViewer != null)
            {
                scrollViewer.Orientation = IsStripVertical ? Orientation.Vertical : Orientation.Horizontal;
            }
            TabItem selected = ContainerOf(SelectedItem);
            if (selected != null)
            {
                selected.UpdateBorder();
            }
            InvalidateMeasure();
        }

        /// <summary>
        /// The tab that shows the item: the item itself or the container made for it.
        /// </summary>
        private TabItem ContainerOf(object item)
        {
            return item as TabItem ?? ItemContainerGenerator.ContainerFromItem(item) as TabItem;
        }

        /// <summary>
        /// Makes the item the selected one: index, item and tabs agree, the item's content is shown
        /// and SelectionChanged is raised when the item changed.
        /// </summary>
        private void Select(object item, object oldItem)
        {
            int index = item == null ? -1 : Items.IndexOf(item);
            if (index < 0)
            {
                item = null;
            }
            pendingIndex = -1;
            SetSelection(index, item);
            if (!Equals(oldItem, item))
            {
                OnSelectionChanged(new SelectionChangedEventArgs(
                    oldItem == null ? new object[0] : new[] { oldItem },
                    item == null ? new object[0] : new[] { item }));
            }
        }

        private void SetSelection(int index, object item)
        {
            updatingSelection = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = item;
                for (int i = 0; i < Items.Count; i++)
                {
                    TabItem tab = ContainerOf(Items[i]);
                    if (tab != null)
                    {
                        tab.IsSelected = i == index;
                    }
                }
            }
            finally
            {
                updatingSelection = false;
            }
            ShowSelectedContent();
        }

        /// <summary>
        /// A tab that was selected through its IsSelected property.
        /// </summary>
        internal void SelectContainer(TabItem tab)
        {
            if (updatingSelection)
            {
                return;
            }
            object item = ItemContainerGenerator.ItemFromContainer(tab);
            if (item != DependencyProperty.UnsetValue)
            {
                SelectedItem = item;
            }
        }

        /// <summary>
        /// Shows the selected tab's content in the content area; the other tabs' content is not
        /// shown.
        /// </summary>
        internal void ShowSelectedContent()
        {
            if (contentPresenter == null)
            {
                return;
            }
            TabItem selected = ContainerOf(SelectedItem);
            contentPresenter.ContentTemplate = selected == null ? null : selected.ContentTemplate;
            contentPresenter.Content = selected == null ? null : selected.Content;
        }

        /// <summary>
        /// A click on a tab's header selects it and then raises ItemClicked.
        /// </summary>
        internal void OnTabClicked(TabItem tab)
        {
            object item = ItemContainerGenerator.ItemFromContainer(tab);
            if (item == DependencyProperty.UnsetValue)
            {
                return;
            }
            SelectedItem = item;
            OnItemClicked(new TabItemEventArgs(tab));
        }

        /// <summary>
        /// Raises the ItemClicked event.
        /// </summary>
        protected virtual void OnItemClicked(TabItemEventArgs args)
        {
            if (ItemClicked != null)
            {
                ItemClicked(this, args);
            }
        }

        /// <summary>
        /// Raises the SelectionChanged event.
        /// </summary>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            Licensing.LICheck(this);
            if (SelectionChanged != null)
            {
                SelectionChanged(this, args);
            }
        }

        #endregion
    }
}
