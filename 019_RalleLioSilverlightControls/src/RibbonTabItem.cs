using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a tab of the RibbonBar. Its header sits in the tab strip; its items are the RibbonGroups,
    /// shown below the strip while the tab is selected (or, on a minimized ribbon, in a popup after a click).
    /// </summary>
    [TemplatePart(Name = GroupsPopupName, Type = typeof(Popup))]
    [TemplatePart(Name = GroupsPanelName, Type = typeof(FrameworkElement))]
    public class RibbonTabItem : HeaderedItemsControl
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the IsSelected dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(RibbonTabItem), new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        /// <summary>
        /// Identifies the ContextualTabGroupName dependency property: the Name of the RibbonContextualTabGroup
        /// that the tab belongs to.
        /// </summary>
        public static readonly DependencyProperty ContextualTabGroupNameProperty =
            DependencyProperty.Register("ContextualTabGroupName", typeof(string), typeof(RibbonTabItem), new PropertyMetadata(null, OnContextualTabGroupNamePropertyChanged));

        /// <summary>
        /// Follows the Visibility of the tab's contextual group (bound by the RibbonBar), so the tab shows
        /// and hides with it.
        /// </summary>
        internal static readonly DependencyProperty GroupVisibilityProperty =
            DependencyProperty.Register("GroupVisibility", typeof(Visibility), typeof(RibbonTabItem), new PropertyMetadata(Visibility.Visible, OnGroupVisibilityPropertyChanged));

        #endregion

        #region Fields

        private const string GroupsPopupName = "GroupsPopup";
        private const string GroupsPanelName = "GroupsPanel";

        private Popup groupsPopup;
        private FrameworkElement groupsPanel;
        private bool isPopupShown;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RibbonTabItem class.
        /// </summary>
        public RibbonTabItem()
        {
            DefaultStyleKey = typeof(RibbonTabItem);
            Loaded += (sender, e) =>
            {
                IsLoaded = true;
                UpdateGroupsPopup();
            };
            // The groups' popup closes when the ribbon leaves the page.
            Unloaded += (sender, e) =>
            {
                if (groupsPopup != null)
                {
                    groupsPopup.IsOpen = false;
                }
            };
        }

        /// <summary>
        /// Initializes a new instance of the RibbonTabItem class with the given header.
        /// </summary>
        public RibbonTabItem(string header)
            : this()
        {
            Header = header;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs before the groups of a tab of a minimized ribbon open in a popup.
        /// </summary>
        [Category("Action")]
        public event EventHandler<RibbonTabItemEventArgs> PopupOpening;

        protected virtual void OnPopupOpening(RibbonTabItemEventArgs args)
        {
            if (PopupOpening != null)
            {
                PopupOpening(this, args);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the tab is the selected one.
        /// </summary>
        [Category("Behavior")]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Name of the contextual tab group that the tab belongs to.
        /// </summary>
        [Category("Behavior")]
        public string ContextualTabGroupName
        {
            get { return (string)GetValue(ContextualTabGroupNameProperty); }
            set { SetValue(ContextualTabGroupNameProperty, value); }
        }

        /// <summary>
        /// Gets the contextual tab group that the tab belongs to.
        /// </summary>
        public RibbonContextualTabGroup ContextualTabGroup { get; internal set; }

        /// <summary>
        /// Gets whether the tab belongs to a contextual tab group.
        /// </summary>
        public bool IsContextual
        {
            get { return ContextualTabGroup != null; }
        }

        /// <summary>
        /// Gets the RibbonBar that holds the tab.
        /// </summary>
        [Browsable(false)]
        public RibbonBar RibbonBar { get; internal set; }

        /// <summary>
        /// Gets the index of the tab in the ribbon's items.
        /// </summary>
        public int ItemIndex { get; internal set; }

        /// <summary>
        /// Gets the position of the tab in the tab strip, contextual tabs after the others.
        /// </summary>
        public int VisualIndex { get; internal set; }

        /// <summary>
        /// Gets whether the tab has loaded.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Gets whether the groups are shown (below the strip, or in the popup of a minimized ribbon).
        /// </summary>
        public bool AreGroupsVisible
        {
            get { return groupsPopup != null && (groupsPopup.IsOpen || groupsPanel != null && RibbonBar != null && RibbonBar.groupsArea != null && RibbonBar.groupsArea.Child == groupsPanel); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            groupsPopup = GetTemplateChild(GroupsPopupName) as Popup;
            groupsPanel = GetTemplateChild(GroupsPanelName) as FrameworkElement;
            UpdateGroupsPopup();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RibbonGroup;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RibbonGroup();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            RibbonGroup group = element as RibbonGroup;
            if (group != null)
            {
                group.ParentItemsControl = this;
                if (group != item)
                {
                    group.Content = item;
                }
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            RibbonGroup group = element as RibbonGroup;
            if (group != null)
            {
                group.ParentItemsControl = null;
            }
        }

        /// <summary>
        /// A click on the tab selects it; on a minimized ribbon it also opens or closes the groups' popup.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!IsEnabled || RibbonBar == null)
            {
                return;
            }
            e.Handled = true;
            bool wasSelected = IsSelected;
            RibbonBar.SelectedItem = RibbonBar.ItemContainerGenerator.ItemFromContainer(this);
            if (RibbonBar.IsMinimized)
            {
                if (isPopupShown && wasSelected)
                {
                    isPopupShown = false;
                }
                else
                {
                    OnPopupOpening(new RibbonTabItemEventArgs(this));
                    isPopupShown = true;
                }
                UpdateGroupsPopup();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the groups while the tab is selected and the ribbon is not minimized (or the minimized
        /// ribbon's tab was clicked), and fits them to the ribbon's width.
        /// </summary>
        internal void UpdateGroupsPopup()
        {
            if (!IsSelected || RibbonBar == null || !RibbonBar.IsMinimized)
            {
                isPopupShown = false;
            }
            if (groupsPopup == null)
            {
                return;
            }
            bool show = IsSelected && RibbonBar != null && (!RibbonBar.IsMinimized || isPopupShown);
            if (show)
            {
                groupsPopup.HorizontalOffset = -TransformToVisual(RibbonBar).Transform(new Point()).X;
                groupsPopup.VerticalOffset = ActualHeight;
                if (groupsPanel != null && RibbonBar.ActualWidth > 0)
                {
                    groupsPanel.Width = RibbonBar.ActualWidth;
                }
            }
            // While the ribbon is not minimized, the shown groups stand in the ribbon's own GroupsArea, inside
            // its visual tree, where the key tips find their controls; otherwise they belong to the popup.
            Border groupsArea = show && !RibbonBar.IsMinimized && groupsPanel != null ? RibbonBar.groupsArea : null;
            if (groupsArea != null)
            {
                groupsPopup.IsOpen = false;
                groupsPopup.Child = null;
                groupsArea.Child = groupsPanel;
            }
            else
            {
                if (groupsPanel != null && groupsPanel.Parent != groupsPopup)
                {
                    Border area = groupsPanel.Parent as Border;
                    if (area != null)
                    {
                        area.Child = null;
                    }
                    groupsPopup.Child = groupsPanel;
                }
                groupsPopup.IsOpen = show;
            }
            if (show)
            {
                Dispatcher.BeginInvoke(new Action(FitGroups));
            }
        }

        /// <summary>
        /// Shrinks the groups, the rightmost first, through their RibbonGroupMode sizes (Default, Medium when
        /// the group has a RibbonButtonGroup, then Collapsed) until they fit the ribbon's width. Groups whose
        /// mode is fixed, or was set before they loaded, keep it; separators keep their form.
        /// </summary>
        internal void FitGroups()
        {
            if (RibbonBar == null || !AreGroupsVisible || RibbonBar.ActualWidth <= 0)
            {
                return;
            }
            List<RibbonGroup> groups = Items.Select(i => ItemContainerGenerator.ContainerFromItem(i) as RibbonGroup)
                .Where(g => g != null && g.IsLoaded && !g.IsFixedMode && !g.isDefaultRibbonGroupModeSet && !g.IsSeparator).ToList();
            foreach (RibbonGroup group in groups)
            {
                group.RibbonGroupMode = RibbonGroupMode.Default;
            }
            double available = RibbonBar.ActualWidth;
            for (int i = groups.Count - 1; i >= 0 && GroupsWidth() > available; )
            {
                RibbonGroup group = groups[i];
                if (group.RibbonGroupMode == RibbonGroupMode.Default && group.HasMiddleSizeState)
                {
                    group.RibbonGroupMode = RibbonGroupMode.Medium;
                }
                else if (group.RibbonGroupMode != RibbonGroupMode.Collapsed)
                {
                    group.RibbonGroupMode = RibbonGroupMode.Collapsed;
                }
                else
                {
                    i--;
                }
            }
        }

        private double GroupsWidth()
        {
            double width = 0;
            foreach (object item in Items)
            {
                UIElement group = ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                if (group != null)
                {
                    group.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    width += group.DesiredSize.Width;
                }
            }
            return width;
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RibbonTabItem)d).UpdateGroupsPopup();
        }

        private static void OnGroupVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonTabItem tab = (RibbonTabItem)d;
            tab.Visibility = (Visibility)e.NewValue;
            if (tab.RibbonBar != null)
            {
                tab.RibbonBar.OnTabVisibilityChanged(tab);
            }
        }

        private static void OnContextualTabGroupNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonTabItem tab = (RibbonTabItem)d;
            if (tab.RibbonBar != null)
            {
                tab.RibbonBar.UpdateContextualTabs();
            }
        }

        #endregion
    }
}
