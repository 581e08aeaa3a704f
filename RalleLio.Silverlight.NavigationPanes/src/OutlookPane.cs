using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an Outlook-style pane: a header, the chosen item's content, and the items'
    /// buttons below, as many as fit; the others move into a bottom strip, where they can still be
    /// chosen. The pane collapses to CollapseWidth, showing the chosen item's status, and expands
    /// back to DefaultWidth, or without one to the width it had before.
    /// </summary>
    [TemplatePart(Name = OutlookPane.HeaderItemName, Type = typeof(OutlookPaneHeaderItem))]
    [TemplatePart(Name = OutlookPane.IndicatorButtonName, Type = typeof(PaneIndicatorButton))]
    [TemplatePart(Name = OutlookPane.ContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = OutlookPane.StatusName, Type = typeof(OutlookPaneStatus))]
    [TemplatePart(Name = OutlookPane.ItemsPresenterName, Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = OutlookPane.BottomStripName, Type = typeof(ItemsControl))]
    public class OutlookPane : ItemsControl
    {
        #region Fields

        private const string HeaderItemName = "HeaderItem";
        private const string IndicatorButtonName = "IndicatorButton";
        private const string ContentPresenterName = "ContentPresenter";
        private const string StatusName = "Status";
        private const string ItemsPresenterName = "ItemsPresenter";
        private const string BottomStripName = "BottomStrip";

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(OutlookPane), new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(OutlookPane), new PropertyMetadata(true, OnIsExpandedPropertyChanged));

        private OutlookPaneHeaderItem headerItem;
        private PaneIndicatorButton indicatorButton;
        private ContentPresenter contentPresenter;
        private OutlookPaneStatus status;
        private ItemsPresenter itemsPresenter;
        private ItemsControl bottomStrip;

        /// <summary>
        /// How many item buttons the layout panel found room for (-1 before its first arrange).
        /// </summary>
        private int fittingCount = -1;

        /// <summary>
        /// The chosen item of Items, which the selection follows when other items are added or removed.
        /// </summary>
        private object selectedItem;

        /// <summary>
        /// The pane's Width before it collapsed, which it expands back to when no DefaultWidth is given.
        /// </summary>
        private double savedWidth = double.NaN;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the OutlookPane class.
        /// </summary>
        public OutlookPane()
        {
            this.DefaultWidth = double.NaN;
            this.CollapseWidth = 25;
            this.DefaultStyleKey = typeof(OutlookPane);
        }

        #region Events

        /// <summary>
        /// Occurs when another item is chosen.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the width of the expanded pane (NaN: the width it had before it collapsed).
        /// </summary>
        public double DefaultWidth { get; set; }

        /// <summary>
        /// Gets or sets the width of the collapsed pane.
        /// </summary>
        public double CollapseWidth { get; set; }

        /// <summary>
        /// Gets or sets the index of the chosen item (-1: none).
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Gets the chosen item, or null.
        /// </summary>
        public OutlookPaneItem SelectedItem
        {
            get { return ItemAt(SelectedIndex); }
        }

        /// <summary>
        /// Gets or sets whether the pane is expanded (DefaultWidth wide, or as wide as before) or collapsed (CollapseWidth wide).
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        #endregion Properties

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.indicatorButton != null)
            {
                this.indicatorButton.Click -= IndicatorButton_Click;
            }
            this.headerItem = GetTemplateChild(HeaderItemName) as OutlookPaneHeaderItem;
            this.indicatorButton = GetTemplateChild(IndicatorButtonName) as PaneIndicatorButton;
            this.contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            this.status = GetTemplateChild(StatusName) as OutlookPaneStatus;
            this.itemsPresenter = GetTemplateChild(ItemsPresenterName) as ItemsPresenter;
            this.bottomStrip = GetTemplateChild(BottomStripName) as ItemsControl;
            if (this.indicatorButton != null)
            {
                this.indicatorButton.Click += IndicatorButton_Click;
            }
            UpdateView();
            FillBottomStrip();
            Licensing.LICheck(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is OutlookPaneItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new OutlookPaneItem();
        }

        /// <summary>
        /// As in a Selector, the chosen item stays chosen wherever it moves; once it is removed,
        /// none is chosen.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (this.selectedItem != null)
            {
                SelectedIndex = Items.IndexOf(this.selectedItem);
            }
            this.selectedItem = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
            UpdateView();
            FillBottomStrip();
        }

        #endregion Overrides

        #region Private Methods

        private OutlookPaneItem ItemAt(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return null;
            }
            return Items[index] as OutlookPaneItem ?? ItemContainerGenerator.ContainerFromIndex(index) as OutlookPaneItem;
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OutlookPane pane = (OutlookPane)d;
            pane.UpdateView();
            int index = (int)e.NewValue;
            object removed = pane.selectedItem;
            object added = index >= 0 && index < pane.Items.Count ? pane.Items[index] : null;
            pane.selectedItem = added;
            if (removed != added && pane.SelectionChanged != null)
            {
                pane.SelectionChanged(pane, new SelectionChangedEventArgs(removed == null ? new object[0] : new[] { removed }, added == null ? new object[0] : new[] { added }));
            }
        }

        private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OutlookPane pane = (OutlookPane)d;
            if (!pane.IsExpanded)
            {
                pane.savedWidth = pane.Width;
            }
            pane.Width = !pane.IsExpanded ? pane.CollapseWidth : double.IsNaN(pane.DefaultWidth) ? pane.savedWidth : pane.DefaultWidth;
            pane.UpdateView();
        }

        private void IndicatorButton_Click(object sender, RoutedEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }

        /// <summary>
        /// Marks the chosen item and shows its header and content, or, collapsed, its short
        /// header and its status in place of the content and the buttons.
        /// </summary>
        private void UpdateView()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                OutlookPaneItem item = ItemAt(i);
                if (item != null)
                {
                    item.IsSelected = i == SelectedIndex;
                }
            }
            if (this.headerItem == null || this.contentPresenter == null || this.status == null)
            {
                return;
            }
            OutlookPaneItem selected = SelectedItem;
            bool expanded = IsExpanded;
            this.headerItem.Content = selected == null ? null : expanded ? selected.DefaultHeader : selected.CollapsedDefaultHeader;
            this.contentPresenter.Content = selected == null ? null : selected.Content;
            this.status.Content = selected == null ? null : selected.CollapsedStatusContent;
            this.contentPresenter.Visibility = expanded ? Visibility.Visible : Visibility.Collapsed;
            this.status.Visibility = expanded ? Visibility.Collapsed : Visibility.Visible;
            if (this.itemsPresenter != null)
            {
                this.itemsPresenter.Visibility = this.contentPresenter.Visibility;
            }
            if (this.bottomStrip != null)
            {
                this.bottomStrip.Visibility = this.contentPresenter.Visibility;
            }
        }

        /// <summary>
        /// Called by the layout panel after it arranged the item buttons; when the number that
        /// fit changes, the bottom strip is filled anew once the layout pass is over.
        /// </summary>
        internal void OnItemsArranged(int count)
        {
            if (count != this.fittingCount)
            {
                this.fittingCount = count;
                Dispatcher.BeginInvoke(FillBottomStrip);
            }
        }

        /// <summary>
        /// Puts a button for each item that found no room in the bottom strip.
        /// </summary>
        private void FillBottomStrip()
        {
            if (this.bottomStrip == null)
            {
                return;
            }
            this.bottomStrip.Items.Clear();
            for (int i = this.fittingCount; i < Items.Count && this.fittingCount >= 0; i++)
            {
                OutlookPaneItem item = ItemAt(i);
                if (item == null)
                {
                    continue;
                }
                int index = i;
                Button button = new Button();
                button.Content = item.CollapsedDefaultHeader;
                ToolTipService.SetToolTip(button, item.MenuItemHeader);
                button.Click += (sender, e) => SelectedIndex = index;
                this.bottomStrip.Items.Add(button);
            }
        }

        #endregion Private Methods
    }
}
