using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a ribbon: a title bar with the quick access toolbar, an application button that opens the
    /// backstage menu, and tabs (RibbonTabItem) whose groups are shown below the tab strip.
    /// </summary>
    [TemplatePart(Name = TitleBarName, Type = typeof(RibbonTitleBar))]
    [TemplatePart(Name = ApplicationButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = BackstagePopupName, Type = typeof(Popup))]
    [TemplatePart(Name = KeyTipServiceName, Type = typeof(KeyTipService))]
    [TemplatePart(Name = QuickAccessToolbarBelowHolderName, Type = typeof(Panel))]
    [TemplatePart(Name = GroupsAreaName, Type = typeof(Border))]
    public class RibbonBar : Selector
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the Text dependency property, the text of the title bar.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RibbonBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ApplicationButtonHeader dependency property.
        /// </summary>
        public static readonly DependencyProperty ApplicationButtonHeaderProperty =
            DependencyProperty.Register("ApplicationButtonHeader", typeof(object), typeof(RibbonBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ApplicationButtonContent dependency property, what the application button opens
        /// (a BackstageApplicationMenu).
        /// </summary>
        public static readonly DependencyProperty ApplicationButtonContentProperty =
            DependencyProperty.Register("ApplicationButtonContent", typeof(object), typeof(RibbonBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the IsApplicationMenuOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty IsApplicationMenuOpenProperty =
            DependencyProperty.Register("IsApplicationMenuOpen", typeof(bool), typeof(RibbonBar), new PropertyMetadata(false, OnIsApplicationMenuOpenPropertyChanged));

        /// <summary>
        /// Identifies the IsMinimized dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register("IsMinimized", typeof(bool), typeof(RibbonBar), new PropertyMetadata(false, OnIsMinimizedPropertyChanged));

        /// <summary>
        /// Identifies the ShowQuickAccessToolBarBelowRibbon dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowQuickAccessToolBarBelowRibbonProperty =
            DependencyProperty.Register("ShowQuickAccessToolBarBelowRibbon", typeof(bool), typeof(RibbonBar), new PropertyMetadata(false, OnShowQuickAccessToolBarBelowRibbonPropertyChanged));

        /// <summary>
        /// Identifies the KeyTipsActivationKey dependency property.
        /// </summary>
        public static readonly DependencyProperty KeyTipsActivationKeyProperty =
            DependencyProperty.Register("KeyTipsActivationKey", typeof(Key), typeof(RibbonBar), new PropertyMetadata(Key.F10));

        /// <summary>
        /// Identifies the KeyTipsDeActivationKey dependency property.
        /// </summary>
        public static readonly DependencyProperty KeyTipsDeActivationKeyProperty =
            DependencyProperty.Register("KeyTipsDeActivationKey", typeof(Key), typeof(RibbonBar), new PropertyMetadata(Key.Escape));

        /// <summary>
        /// Identifies the KeyTipStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty KeyTipStyleProperty =
            DependencyProperty.Register("KeyTipStyle", typeof(Style), typeof(RibbonBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the QuickAccessToolbarStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty QuickAccessToolbarStyleProperty =
            DependencyProperty.Register("QuickAccessToolbarStyle", typeof(Style), typeof(RibbonBar), new PropertyMetadata(null));

        #endregion

        #region Fields

        private const string TitleBarName = "TitleBar";
        private const string ApplicationButtonName = "ApplicationButton";
        private const string BackstagePopupName = "BackstagePopup";
        private const string KeyTipServiceName = "KeyTipService";
        private const string QuickAccessToolbarBelowHolderName = "QuickAccessToolbarBelowHolder";
        private const string GroupsAreaName = "GroupsArea";

        internal QuickAccessToolbar quickAccessToolbar;
        internal Border groupsArea;
        private RibbonTitleBar titleBar;
        private ButtonBase applicationButton;
        private Popup backstagePopup;
        private Panel quickAccessToolbarBelowHolder;
        private KeyTipService keyTipService;
        private RibbonBarLocalizationBase localizationProvider = new RibbonBarLocalization();
        private readonly ObservableCollection<UIElement> quickAccessItems = new ObservableCollection<UIElement>();
        private readonly ObservableCollection<RibbonContextualTabGroup> contextualTabGroups = new ObservableCollection<RibbonContextualTabGroup>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the RibbonBar class.
        /// </summary>
        public RibbonBar()
        {
            DefaultStyleKey = typeof(RibbonBar);
            ShowQuickAccessToolBarBelowRibbonCommand = new RibbonCommand(p => ShowQuickAccessToolBarBelowRibbon = true, p => true);
            ShowQuickAccessToolBarAboveRibbonCommand = new RibbonCommand(p => ShowQuickAccessToolBarBelowRibbon = false, p => true);
            contextualTabGroups.CollectionChanged += (sender, e) => UpdateContextualTabs();
            // The selected tab's groups follow the ribbon's width.
            SizeChanged += (sender, e) =>
            {
                RibbonTabItem tab = SelectedTab;
                if (tab != null)
                {
                    tab.UpdateGroupsPopup();
                }
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text shown in the title bar.
        /// </summary>
        [Category("Appearance")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header of the application button.
        /// </summary>
        [Category("Appearance")]
        public object ApplicationButtonHeader
        {
            get { return GetValue(ApplicationButtonHeaderProperty); }
            set { SetValue(ApplicationButtonHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets what the application button opens, usually a BackstageApplicationMenu.
        /// </summary>
        [Category("Behavior")]
        public object ApplicationButtonContent
        {
            get { return GetValue(ApplicationButtonContentProperty); }
            set { SetValue(ApplicationButtonContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the application button's content (the backstage menu) is shown.
        /// </summary>
        [Category("Behavior")]
        public bool IsApplicationMenuOpen
        {
            get { return (bool)GetValue(IsApplicationMenuOpenProperty); }
            set { SetValue(IsApplicationMenuOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the ribbon is minimized: only the tabs show, and a clicked tab shows its
        /// groups in a popup.
        /// </summary>
        [Category("Behavior")]
        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the quick access toolbar is shown below the ribbon instead of in the title bar.
        /// </summary>
        [Category("Behavior")]
        public bool ShowQuickAccessToolBarBelowRibbon
        {
            get { return (bool)GetValue(ShowQuickAccessToolBarBelowRibbonProperty); }
            set { SetValue(ShowQuickAccessToolBarBelowRibbonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the key that shows and hides the key tips (besides Alt and F10).
        /// </summary>
        [Category("Behavior")]
        public Key KeyTipsActivationKey
        {
            get { return (Key)GetValue(KeyTipsActivationKeyProperty); }
            set { SetValue(KeyTipsActivationKeyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the key that hides the key tips.
        /// </summary>
        [Category("Behavior")]
        public Key KeyTipsDeActivationKey
        {
            get { return (Key)GetValue(KeyTipsDeActivationKeyProperty); }
            set { SetValue(KeyTipsDeActivationKeyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the key tips.
        /// </summary>
        public Style KeyTipStyle
        {
            get { return (Style)GetValue(KeyTipStyleProperty); }
            set { SetValue(KeyTipStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the quick access toolbar.
        /// </summary>
        public Style QuickAccessToolbarStyle
        {
            get { return (Style)GetValue(QuickAccessToolbarStyleProperty); }
            set { SetValue(QuickAccessToolbarStyleProperty, value); }
        }

        /// <summary>
        /// Gets the elements of the quick access toolbar.
        /// </summary>
        [Category("Behavior")]
        public ObservableCollection<UIElement> QuickAccessItems
        {
            get { return quickAccessItems; }
        }

        /// <summary>
        /// Gets the contextual tab groups shown in the title bar over their tabs.
        /// </summary>
        [Category("Behavior")]
        public ObservableCollection<RibbonContextualTabGroup> ContextualTabGroups
        {
            get { return contextualTabGroups; }
        }

        /// <summary>
        /// Gets or sets the provider of the ribbon's texts.
        /// </summary>
        [Browsable(false)]
        public RibbonBarLocalizationBase LocalizationProvider
        {
            get { return localizationProvider; }
            set { localizationProvider = value ?? new RibbonBarLocalization(); }
        }

        /// <summary>
        /// Gets the command that moves the quick access toolbar below the ribbon.
        /// </summary>
        public ICommand ShowQuickAccessToolBarBelowRibbonCommand { get; private set; }

        /// <summary>
        /// Gets the command that moves the quick access toolbar above the ribbon.
        /// </summary>
        public ICommand ShowQuickAccessToolBarAboveRibbonCommand { get; private set; }

        /// <summary>
        /// Gets the quick access toolbar, once the title bar has loaded.
        /// </summary>
        public QuickAccessToolbar QuickAccessToolbar
        {
            get { return quickAccessToolbar; }
        }

        /// <summary>
        /// Gets the key tip service of the ribbon.
        /// </summary>
        public KeyTipService KeyTipService
        {
            get { return keyTipService; }
        }

        /// <summary>
        /// Gets the tabs in the order of their ItemIndex.
        /// </summary>
        public RibbonTabItem[] SortedItems
        {
            get { return Items.OfType<RibbonTabItem>().OrderBy(t => t.ItemIndex).ToArray(); }
        }

        /// <summary>
        /// Gets whether the tab strip is wider than the ribbon, so that it has to scroll.
        /// </summary>
        public bool CanScroll
        {
            get
            {
                RibbonTabItem first = Items.OfType<RibbonTabItem>().FirstOrDefault();
                UIElement panel = first == null ? null : VisualTreeHelper.GetParent(first) as UIElement;
                return panel != null && ActualWidth > 0 && panel.DesiredSize.Width > ActualWidth;
            }
        }

        /// <summary>
        /// Gets the selected tab.
        /// </summary>
        public RibbonTabItem SelectedTab
        {
            get { return SelectedItem as RibbonTabItem; }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            titleBar = GetTemplateChild(TitleBarName) as RibbonTitleBar;
            if (titleBar != null)
            {
                titleBar.RibbonBar = this;
                titleBar.ItemsSource = contextualTabGroups;
            }
            if (applicationButton != null)
            {
                applicationButton.Click -= applicationButton_Click;
            }
            applicationButton = GetTemplateChild(ApplicationButtonName) as ButtonBase;
            if (applicationButton != null)
            {
                applicationButton.Click += applicationButton_Click;
            }
            backstagePopup = GetTemplateChild(BackstagePopupName) as Popup;
            quickAccessToolbarBelowHolder = GetTemplateChild(QuickAccessToolbarBelowHolderName) as Panel;
            groupsArea = GetTemplateChild(GroupsAreaName) as Border;

            if (keyTipService != null)
            {
                keyTipService.Detach(this);
            }
            keyTipService = GetTemplateChild(KeyTipServiceName) as KeyTipService ?? new KeyTipService();
            keyTipService.Attach(this);

            UpdateBackstage();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RibbonTabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RibbonTabItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            RibbonTabItem tab = element as RibbonTabItem;
            if (tab != null)
            {
                tab.RibbonBar = this;
                if (tab != item)
                {
                    tab.Header = item;
                }
                tab.ItemIndex = Items.IndexOf(item);
                tab.IsSelected = item == SelectedItem;
                // A tab's key tip selects it, unless a command of its own is given.
                if (KeyTipService.GetCommand(tab) == null)
                {
                    KeyTipService.SetCommand(tab, new RibbonCommand(p => SelectedItem = item, p => true));
                }
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            for (int i = 0; i < Items.Count; i++)
            {
                RibbonTabItem tab = Items[i] as RibbonTabItem ?? ItemContainerGenerator.ContainerFromIndex(i) as RibbonTabItem;
                if (tab != null)
                {
                    tab.ItemIndex = i;
                }
            }
            if (SelectedIndex < 0 && Items.Count > 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (SelectedIndex < 0 && Items.Count > 0)
                    {
                        SelectedIndex = 0;
                    }
                }));
            }
            UpdateContextualTabs();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                RibbonTabItem tab = ItemContainerGenerator.ContainerFromIndex(i) as RibbonTabItem;
                if (tab != null)
                {
                    tab.IsSelected = i == SelectedIndex;
                }
            }
            base.OnSelectionChanged(e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the title bar of the ribbon.
        /// </summary>
        public RibbonTitleBar GetTitlebar()
        {
            return titleBar;
        }

        /// <summary>
        /// Lays the title bar out again, after the quick access toolbar or the contextual groups changed.
        /// </summary>
        public void UpdateTitleBarLayout()
        {
            if (titleBar != null)
            {
                titleBar.InvalidateMeasure();
                titleBar.InvalidateArrange();
            }
        }

        /// <summary>
        /// Puts the quick access toolbar in the title bar or below the ribbon, as
        /// ShowQuickAccessToolBarBelowRibbon says.
        /// </summary>
        public void UpdateQuickAccessToolBarPosition()
        {
            if (titleBar == null || quickAccessToolbar == null || quickAccessToolbarBelowHolder == null)
            {
                return;
            }
            if (ShowQuickAccessToolBarBelowRibbon)
            {
                if (!quickAccessToolbarBelowHolder.Children.Contains(quickAccessToolbar))
                {
                    titleBar.QuickAccessToolBar = null;
                    quickAccessToolbarBelowHolder.Children.Add(quickAccessToolbar);
                }
            }
            else if (quickAccessToolbarBelowHolder.Children.Contains(quickAccessToolbar))
            {
                quickAccessToolbarBelowHolder.Children.Remove(quickAccessToolbar);
                titleBar.QuickAccessToolBar = quickAccessToolbar;
            }
            UpdateTitleBarLayout();
        }

        /// <summary>
        /// Gives each contextual group the tabs that name it, and shows those tabs only while their group is
        /// visible.
        /// </summary>
        internal void UpdateContextualTabs()
        {
            foreach (RibbonContextualTabGroup group in contextualTabGroups)
            {
                group.RibbonTabItems.Clear();
            }
            foreach (RibbonTabItem tab in Items.OfType<RibbonTabItem>())
            {
                RibbonContextualTabGroup group = FindContextualTabGroup(tab.ContextualTabGroupName);
                tab.ContextualTabGroup = group;
                if (group != null)
                {
                    group.RibbonTabItems.Add(tab);
                    tab.SetBinding(RibbonTabItem.GroupVisibilityProperty, new Binding("Visibility") { Source = group });
                }
                else
                {
                    tab.ClearValue(RibbonTabItem.GroupVisibilityProperty);
                }
            }
            UpdateTitleBarLayout();
        }

        /// <summary>
        /// Selects the first tab that is not contextual, when the selected tab was hidden with its group, and lays
        /// the title bar out again once the tabs have moved.
        /// </summary>
        internal void OnTabVisibilityChanged(RibbonTabItem tab)
        {
            if (tab.Visibility != Visibility.Visible && tab.IsSelected)
            {
                SelectedIndex = Items.IndexOf(Items.OfType<RibbonTabItem>().FirstOrDefault(t => !t.IsContextual));
            }
            // The title bar places the contextual groups where their tabs stand, which the next layout pass
            // changes: it is laid out again after that pass.
            LayoutUpdated -= OnLayoutUpdatedAfterTabsMoved;
            LayoutUpdated += OnLayoutUpdatedAfterTabsMoved;
        }

        private void OnLayoutUpdatedAfterTabsMoved(object sender, EventArgs e)
        {
            LayoutUpdated -= OnLayoutUpdatedAfterTabsMoved;
            UpdateTitleBarLayout();
        }

        private RibbonContextualTabGroup FindContextualTabGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return contextualTabGroups.FirstOrDefault(g => g.Name == name);
        }

        private void applicationButton_Click(object sender, RoutedEventArgs e)
        {
            IsApplicationMenuOpen = !IsApplicationMenuOpen;
        }

        private void UpdateBackstage()
        {
            if (backstagePopup != null)
            {
                backstagePopup.IsOpen = IsApplicationMenuOpen;
            }
            BackstageApplicationMenu menu = ApplicationButtonContent as BackstageApplicationMenu;
            if (menu != null)
            {
                menu.RibbonBar = this;
            }
        }

        private static void OnIsApplicationMenuOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RibbonBar)d).UpdateBackstage();
        }

        private static void OnIsMinimizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonBar ribbon = (RibbonBar)d;
            foreach (RibbonTabItem tab in ribbon.Items.OfType<RibbonTabItem>())
            {
                tab.UpdateGroupsPopup();
            }
        }

        private static void OnShowQuickAccessToolBarBelowRibbonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RibbonBar)d).UpdateQuickAccessToolBarPosition();
        }

        #endregion
    }
}
