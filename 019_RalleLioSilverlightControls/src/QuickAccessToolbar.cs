using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using RalleLio.Silverlight.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an quick access toolbar for the RibbonBar control.
    /// </summary>
    [TemplatePart(Name = "DropDownButton", Type = typeof(DropDownButton))]
    public class QuickAccessToolbar : ItemsControl
    {
        #region StaticFields
        /// <summary>
        /// PopupHeaderBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupHeaderBackgroundProperty =
         DependencyProperty.Register("PopupHeaderBackground",
         typeof(Brush),
         typeof(QuickAccessToolbar),
         new PropertyMetadata(
            new SolidColorBrush(Color.FromArgb(255, 240, 242, 245)), 
             PopupHeaderBackgroundPropertyChanged));

        /// <summary>
        /// The static MenuItemText proeprty.
        /// </summary>
        public static readonly DependencyProperty MenuItemTextProperty =
            DependencyProperty.RegisterAttached("MenuItemText",
            typeof(string),
            typeof(QuickAccessToolbar),
            new PropertyMetadata(null, OnItemTextChanged));

        /// <summary>
        /// The static ContextMenuStyle proeprty.
        /// </summary>
        public static readonly DependencyProperty ContextMenuStyleProperty = 
            DependencyProperty.Register("ContextMenuStyle",
            typeof(Style),
            typeof(QuickAccessToolbar),
            new PropertyMetadata(null));

        /// <summary>
        /// The static ContextMenuItemStyle property.
        /// </summary>
        public static readonly DependencyProperty ContextMenuItemStyleProperty =
            DependencyProperty.Register("ContextMenuItemStyle",
            typeof(Style),
            typeof(QuickAccessToolbar),
            new PropertyMetadata(OnAllowUserChangesPropertyChanged));

        /// <summary>
        /// The static AllowUserChanges property.
        /// </summary>
        public static readonly DependencyProperty AllowUserChangesProperty =
            DependencyProperty.Register("AllowUserChanges",
            typeof(bool),
            typeof(QuickAccessToolbar),
            new PropertyMetadata(true));

        /// <summary>
        /// The static DropDownButtonBackground property.
        /// </summary>
        public static readonly DependencyProperty DropDownButtonBackgroundProperty =
            DependencyProperty.Register("DropDownButtonBackground",
            typeof(Brush),
            typeof(QuickAccessToolbar),
            new PropertyMetadata(null));
        #endregion

        #region Fields

        /// <summary>
        /// The drop down button name.
        /// </summary>
        private const string DropDownButtonName = "DropDownButton";

        /// <summary>
        /// Represents the QuickAccessToolbar drop down button.
        /// </summary>
        private DropDownButton dropDownButton;

        /// <summary>
        /// Represents reference to the RibbonBar.
        /// </summary>
        private RibbonBar ribbonBar;

        /// <summary>
        /// Represents the quick access toolbar context menu.
        /// </summary>
        private ContextMenu contextMenu;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the drop down button of the toolbar.
        /// </summary>
        [Browsable(false)]
        public DropDownButton DropDownButton
        {
            // Null until OnApplyTemplate finds a DropDownButton template part named
            // "DropDownButton".
            get { return dropDownButton; }
        }

        /// <summary>
        /// Gets an reference to the parent RibbonBar.
        /// </summary>
        [Category("Behavior")]
        public RibbonBar RibbonBar
        {
            get
            {
                // A found RibbonBar is cached. If none is found, null is returned and the parent
                // chain is walked again on the next call.
                if (ribbonBar != null)
                {
                    return ribbonBar;
                }

                // The loop steps to the parent before testing, so the toolbar itself is never
                // taken as the RibbonBar.
                FrameworkElement parent = this as FrameworkElement;
                do
                {
                    // Only the logical Parent chain is followed. The walk ends when an element has
                    // no FrameworkElement parent.
                    parent = parent.Parent as FrameworkElement;
                    if (parent is RibbonBar)
                    {
                        ribbonBar = parent as RibbonBar;
                        break;
                    }
                } while (parent != null);

                return ribbonBar;
            }
            internal set
            {
                ribbonBar = value;
            }
        }

        /// <summary>
        /// PopupHeaderBackground changed 
        /// </summary>
        /// <param name="d">The control</param>
        /// <param name="e">Event args</param>
        private static void PopupHeaderBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets the PopupHeaderBackground
        /// </summary>
        public Brush PopupHeaderBackground
        {
            get { return (Brush)GetValue(PopupHeaderBackgroundProperty); }
            set { SetValue(PopupHeaderBackgroundProperty, value); }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of QuickAccessToolbar class.
        /// </summary>
        public QuickAccessToolbar()
        {
            // Makes the control pick up its default template from the theme keyed on this type.
            this.DefaultStyleKey = typeof(QuickAccessToolbar);
        }

        /// <summary>
        /// Called when the text of an item is changed.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The arguments.</param>
        private static void OnItemTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the text of the element.
        /// </summary>
        /// <param name="element">The DependencyObject.</param>
        /// <param name="value">The value.</param>
        public static void SetMenuItemText(UIElement element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Only items carrying this attached text are listed in the customize menu. A null
            // value keeps an item out, while an empty string still lists it.
            element.SetValue(QuickAccessToolbar.MenuItemTextProperty, value);
        }

        /// <summary>
        /// Gets the text of the element.
        /// </summary>
        /// <param name="element">The dependency object.</param>
        /// <returns>The string</returns>
        public static string GetMenuItemText(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (string)element.GetValue(QuickAccessToolbar.MenuItemTextProperty);
        }

        #region ContextMenuStyle
        /// <summary>
        /// Gets or sets ContextMenuStyle Property value.
        /// </summary>
        [Browsable(false)]
        public Style ContextMenuStyle
        {
            get { return GetValue(ContextMenuStyleProperty) as Style; }
            set { SetValue(ContextMenuStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets ContextMenuItemStyle Property value.
        /// </summary>
        [Browsable(false)]
        public Style ContextMenuItemStyle
        {
            get { return GetValue(ContextMenuItemStyleProperty) as Style; }
            set { SetValue(ContextMenuItemStyleProperty, value); }
        }

        #endregion

        /// <summary>
        /// Called when the user changes are allowed
        /// </summary>
        /// <param name="d">The DependencyObject</param>
        /// <param name="e">The new value</param>
        private static void OnAllowUserChangesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets AllowUserChanges Property value.
        /// </summary>
        [Browsable(false)]
        public bool AllowUserChanges
        {
            get { return (bool)GetValue(AllowUserChangesProperty); }
            set { SetValue(AllowUserChangesProperty, value); }
        }
        #endregion

        #region Overriden Members
        /// <summary>
        /// Overriden and called when the QuickAccessToolbar 
        /// control template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            dropDownButton = this.GetTemplateChild(DropDownButtonName) as DropDownButton;
            if (dropDownButton != null)
            {
                // The menu is rebuilt on every press, so its check marks match the items' current
                // visibility when it opens.
                this.DropDownButton.MouseLeftButtonDown += new MouseButtonEventHandler(dropDownButton_MouseLeftButtonDown);
            }

            // The toolbar's size feeds the title bar layout, so the title bar is remeasured once
            // the toolbar is loaded.
            RoutedEventHandler _HandleLoaded = (sender, args) => 
            {
                if (this.RibbonBar != null)
                {
                    RibbonTitleBar titleBar = this.RibbonBar.GetTitlebar();
                    if (titleBar != null)
                    {
                        titleBar.InvalidateMeasure();
                        titleBar.InvalidateArrange();
                        // The forced synchronous layout pass is skipped in the design tool. The
                        // invalidations above still run there.
                        if (DesignerProperties.IsInDesignTool) { return; }
                        titleBar.UpdateLayout();
                    }
                }
            };
            this.Loaded += _HandleLoaded;
        }
        /// <summary>
        /// Read each time the menu is rebuilt, so a change shows on the next open.
        /// </summary>
        private bool showDefaultMenuItems = true;

        /// <summary>
        /// Gets or sets a value indicating if the default menu items should be loaded.
        /// </summary>
        public bool ShowDefaultMenuItems
        {
            get { return showDefaultMenuItems; }
            set { showDefaultMenuItems = value; }
        }

        /// <summary>
        /// Handles the Mouse left button event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        void dropDownButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PrepareText();
        }

        /// <summary>
        /// Prepares the text for the context menu.
        /// </summary>
        protected virtual void PrepareText()
        {
            // The old menu is unhooked before it is replaced, so a discarded menu no longer
            // toggles items.
            if (contextMenu != null)
            {
                this.contextMenu.ItemClicked -= new MenuEventHandler(contextMenu_ItemClicked);
            }
            contextMenu = new ContextMenu();
            // The menu is hosted as the drop-down button's content rather than in its own popup.
            contextMenu.IsPopupEnabled = false;
            contextMenu.Background = new SolidColorBrush(Colors.Transparent);
            contextMenu.Style = ContextMenuStyle;
            contextMenu.ItemContainerStyle = ContextMenuItemStyle;

            if (contextMenu != null)
            {
                this.contextMenu.ItemClicked += new MenuEventHandler(contextMenu_ItemClicked);
            }

            // The header and the position items both need the RibbonBar's localization provider
            // and commands. With no RibbonBar, only the item list is shown.
            if (this.ShowDefaultMenuItems && this.RibbonBar != null)
            {
                MenuItem header = new MenuItem(this.RibbonBar.LocalizationProvider.GetString(RibbonLocalizationNames.CustomizeQuickAccessToolBar));
                header.IsImageAreaVisible = false;
                // The header is a caption only and cannot be clicked or checked.
                header.IsHitTestVisible = false;
                header.Background = this.PopupHeaderBackground;
                contextMenu.Items.Add(header);
            }

            // When user changes are off, the menu holds only the default entries.
            if (this.AllowUserChanges)
            {
                foreach (UIElement element in this.Items)
                {
                    string text = GetMenuItemText(element);
                    if (text != null)
                    {
                        MenuItem item = new MenuItem();
                        item.AllowCheckState = true;
                        // The Tag links the menu entry back to the toolbar item it shows or hides.
                        // Entries without a UIElement Tag are ignored by the click handler.
                        item.Tag = element;
                        item.Text = text;
                        item.VerticalAlignment = VerticalAlignment.Center;
                        item.VerticalContentAlignment = VerticalAlignment.Center;
                        // Checked means Visible. Both Collapsed and any other non-Visible state
                        // show as unchecked.
                        if (element.Visibility == Visibility.Visible)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                        item.Padding = new Thickness(5);
                        contextMenu.Items.Add(item);
                    }
                }
            }

            if (this.ShowDefaultMenuItems && this.RibbonBar != null)
            {
                MenuItem separator = new MenuItem();
                separator.IsSeparator = true;
                contextMenu.Items.Add(separator);

                // Offers the opposite of the current placement. When the strip is above the
                // ribbon, this item moves it below.
                MenuItem aboveRibbon = new MenuItem(this.RibbonBar.LocalizationProvider.GetString(RibbonLocalizationNames.ShowQuickAccessToolBarBelowRibbonMenuItem));
                aboveRibbon.Command = this.RibbonBar.ShowQuickAccessToolBarBelowRibbonCommand;
                if (this.RibbonBar.ShowQuickAccessToolBarBelowRibbon)
                {
                    // When the strip is already below the ribbon, the item is replaced so it
                    // offers to move the strip above instead.
                    aboveRibbon = new MenuItem(this.RibbonBar.LocalizationProvider.GetString(RibbonLocalizationNames.ShowQuickAccessToolBarAboveRibbonMenuItem));
                    aboveRibbon.Command = this.RibbonBar.ShowQuickAccessToolBarAboveRibbonCommand;
                }
                // The item has no Tag, so the click handler leaves it alone and only its Command
                // acts.
                aboveRibbon.AllowCheckState = true;
                contextMenu.Items.Add(aboveRibbon);
            }
            // Every entry added above is a MenuItem, so this cast holds. NaN lets each drop-down
            // size to its content.
            foreach (MenuItem _item in contextMenu.Items)
            {
                _item.DropDownWidth = double.NaN;
            }
            this.DropDownButton.Content = contextMenu;
        }

        /// <summary>
        /// Occurs when an item is clicked
        /// </summary>
        /// <param name="sender">Menu</param>
        /// <param name="args">Arguments</param>
        private void contextMenu_ItemClicked(object sender, MenuEventArgs args)
        {
            // The header, the separator and the position item carry no UIElement Tag, so clicking
            // them does not change visibility and the menu stays open.
            UIElement element = args.Item.Tag as UIElement;
            if (element != null)
            {
                // The item's check state is read after the click, so it gives the visibility the
                // user asked for.
                if (args.Item.IsChecked)
                {
                    element.Visibility = Visibility.Visible;
                }
                else
                {
                    element.Visibility = Visibility.Collapsed;
                }
                // Showing or hiding an item changes the toolbar's width, so the title bar is laid
                // out again.
                if (this.RibbonBar != null)
                {
                    this.RibbonBar.UpdateTitleBarLayout();
                }
                this.DropDownButton.Close();
            }
        }

        /// <summary>
        /// Occurs when the check state of a menu item is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkedListBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            UIElement element = e.Item.Tag as UIElement;
            if (element != null)
            {
                // IsChecked is nullable here. A null, indeterminate state counts as hidden.
                if (e.Item.IsChecked != null && e.Item.IsChecked.Value)
                {
                    element.Visibility = Visibility.Visible;
                }
                else
                {
                    element.Visibility = Visibility.Collapsed;
                }
                // The menu closes after each toggle, so the next open rebuilds it with fresh check
                // marks.
                this.DropDownButton.Close();
            }
        }

        #endregion
        #region Dependency Properties

        #region DropDownButtonBackground
        /// <summary>
        /// Gets or sets DropDownButtonBackground Property value.
        /// </summary>
        [Browsable(false)]
        public virtual Brush DropDownButtonBackground
        {
            get { return (Brush)GetValue(DropDownButtonBackgroundProperty); }
            set { SetValue(DropDownButtonBackgroundProperty, value); }
        }
        #endregion

        #endregion
    }
}
