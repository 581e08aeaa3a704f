/*
 * Lets a user lay out a pivot table at run time by moving fields between an available-fields list
 * and row, column, filter and data areas, and pushes that layout into a bound DataGrid.
 * UpdateFields reads the grid's bound collections into the five list boxes. UpdatePivotTable does
 * the reverse: it clears those collections, refills them from the list items, then rebinds and
 * refreshes the grid. Each ListBoxItem carries its field object in Tag and its text in Key, and
 * both directions rely on that pairing. Drag-and-drop, a lazily built item context menu and the
 * update button all end in UpdatePivotTable, while isUpdating keeps the grid's change events from
 * rebuilding the lists mid-update.
 */
using RalleLio.Silverlight.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
namespace RalleLio.Silverlight.Controls
{
    using System;
	using System.ComponentModel;
	using System.IO;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Collections.Generic;
	using RalleLio.Silverlight.Utilities;
	using System.Windows.Media.Imaging;
	using System.Windows.Resources;

    /// <summary>
    /// DataGridPivotDesign - allows runtime PivotTables design
    /// </summary>
    public class DataGridPivotDesign : Control
    {

        /// <summary>
        /// DataTemplate for ListBox items
        /// </summary>
        public static DependencyProperty ItemTemplateProperty = 
            DependencyProperty.Register("ItemTemplate",
            typeof(System.Windows.DataTemplate),
            typeof(DataGridPivotDesign), null);
        /// <summary>
        /// Style for ContextMenu
        /// </summary>
        public static DependencyProperty ContextMenuItemStyleProperty =
            DependencyProperty.Register("ContextMenuItemStyle",
            typeof(System.Windows.Style),
            typeof(DataGridPivotDesign), null);
        /// <summary>
        /// Style for the list boxes
        /// </summary>
        public static DependencyProperty ListBoxStyleProperty =
            DependencyProperty.Register("ListBoxStyle",
            typeof(System.Windows.Style),
            typeof(DataGridPivotDesign), null);
        /// <summary>
        /// Style for the items within the list boxes
        /// </summary>
        public static DependencyProperty ListBoxItemStyleProperty =
            DependencyProperty.Register("ListBoxItemStyle",
            typeof(System.Windows.Style),
            typeof(DataGridPivotDesign), null);
        /// <summary>
        /// Display mode - fields and areas stacked, only areas stacked, only areas vertical
        /// </summary>
        public static DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode",
            typeof(PivotDesignDisplayMode),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(
            PivotDesignDisplayMode.FieldsAndAreasStacked,new PropertyChangedCallback(OnDisplayModePropertyChanged)));
        /// <summary>
        /// Visibility of row area
        /// </summary>
        public static DependencyProperty RowAreaVisibilityProperty =
            DependencyProperty.Register("RowAreaVisibility",
            typeof(System.Windows.Visibility),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Visibility of column area
        /// </summary>
        public static DependencyProperty ColumnAreaVisibilityProperty =
            DependencyProperty.Register("ColumnAreaVisibility",
            typeof(System.Windows.Visibility),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Visibility of data area
        /// </summary>
        public static DependencyProperty DataAreaVisibilityProperty =
            DependencyProperty.Register("DataAreaVisibility",
            typeof(System.Windows.Visibility),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Visibility of filter area
        /// </summary>
        public static DependencyProperty FilterAreaVisibilityProperty =
            DependencyProperty.Register("FilterAreaVisibility",
            typeof(System.Windows.Visibility),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Visibility of fields area
        /// </summary>
        public static DependencyProperty FieldsAreaVisibilityProperty =
            DependencyProperty.Register("FieldsAreaVisibility",
            typeof(System.Windows.Visibility),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Pivot table - this property must be the same as the bound DataGrid
        /// </summary>
        public static DependencyProperty DataGridProperty =
            DependencyProperty.Register("DataGrid",
            typeof(DataGrid),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(
            new PropertyChangedCallback(OnDataGridPropertyChanged)));

        /// <summary>
        /// Area list boxes, all template parts that stay null until OnApplyTemplate. After each
        /// rebuild, data-area items carry BoundValueField tags and the row and column areas carry
        /// BoundField tags; filter-area tags are BoundFields whose own Tag holds the
        /// BoundFieldFilter.
        /// </summary>
        ListBox listBoxRowArea;
        ListBox listBoxColumnArea;
        ListBox listBoxFilterArea;
        ListBox listBoxDataArea;
        /// <summary>
        /// Available fields, filled from DataGrid.BoundFields. A drag out of this list copies the
        /// item rather than moving it, so a field stays listed while it is in use.
        /// </summary>
        ListBox listBoxFieldsArea;
        /// <summary>
        /// When checked, UpdatePivotTable ignores every change except one started by the update
        /// button.
        /// </summary>
        CheckBox deferCheckBox;
        Button updateButton;
        /// <summary>
        /// Backing field for LocalizationProvider; it is null until the property is first read or
        /// set.
        /// </summary>
        DataGridPivotDesignLocalizationProviderBase localizationProvider;
        /// <summary>
        /// Grid holding the four area grids. ApplyDisplayMode rewrites its row heights and the
        /// areas' row, column and span values for each display mode.
        /// </summary>
        Grid BottomLayout;

        Grid filterAreaLayout;
        Grid columnAreaLayout;
        Grid rowAreaLayout;
        Grid dataAreaLayout;
        /// <summary>
        /// The menu object is created with the control, but its entries are only added on the first
        /// item mouse-down, so Items.Count == 0 means it has not been built yet.
        /// </summary>
        ContextMenu listItemContextMenu = new ContextMenu();
        /// <summary>
        /// Registrations are cleared and redone after every change to the list items, because the
        /// items are created, moved and discarded freely and stale entries would point at removed
        /// elements.
        /// </summary>
        DragDropManager dragDropManager = new DragDropManager();
        /// <summary>
        /// Set between BeginUpdate and EndUpdate. While it is true UpdateFields returns at once.
        /// This stops the CollectionChanged events raised while UpdatePivotTable clears and refills
        /// the grid collections from rebuilding the list boxes it is reading.
        /// </summary>
        bool isUpdating = false;
        /// <summary>
        /// True only while the update button's click runs UpdatePivotTable, so that one call gets
        /// past the deferred-update check.
        /// </summary>
        bool updateFromButton = false;

        /// <summary>
        /// Tags of the item context menu. FindMenuItemByTag compares tags by their ToString text,
        /// so these names must stay distinct from the PivotFieldFunction names used as tags in the
        /// Function submenu, or a search could stop at the wrong entry.
        /// </summary>
        private enum MenuItemsMain
        {
            RemoveField,
            Function,
            SelectItems,
            MoveUp,
            MoveDown,
            MoveToRowArea,
            MoveToColumnArea,
            MoveToFilterArea,
            MoveToDataArea
        }

        /// <summary>
        /// Creates new instance of the <see cref="DataGridPivotDesign"/> class.
        /// </summary>
        public DataGridPivotDesign()
        {
            // DefaultStyleKey lets the platform pick a theme style. The dictionary load below
            // replaces it with the style from the DataGrid theme assembly when that resource can
            // be reached.
            DefaultStyleKey = typeof(DataGridPivotDesign);
            // Unloading closes both menus so that no popup stays open after the control leaves the
            // visual tree.
            this.Unloaded += new RoutedEventHandler(DataGridPivotDesign_Unloaded);

            // If the dictionary cannot be loaded, or it has no "DataGridPivotDesign" style, the
            // exception or null result leaves the DefaultStyleKey style in effect.
            try
            {
                ResourceDictionary resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = new Uri("/RalleLio.Silverlight.DataGrid;component/Themes/DataGridPivotDesign.xaml", UriKind.Relative);
                Style defaultStyle = resourceDictionary["DataGridPivotDesign"] as Style;
                if (defaultStyle != null)
                {
                    Style = defaultStyle;
                }
            }
            catch (Exception ex)
            {
                // exceptions occur if the theme assembly is not in the directory or the assemblies
                // are not loaded into the XAP
            }
        }

        private void DataGridPivotDesign_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both menus must exist: the popup menu is a template part and is null before
            // OnApplyTemplate has run.
            if (this.popupContextMenu != null && listItemContextMenu != null)
            {
                listItemContextMenu.Close();
                this.popupContextMenu.Close();
            }
        }

        /// <summary>
        /// Localization provider for all texts
        /// </summary>
        public DataGridPivotDesignLocalizationProviderBase LocalizationProvider
        {
            get
            {
                // Lazily creates the built-in provider, so the getter never returns null. Even
                // after null is assigned, the next read creates a fresh default provider.
                if (localizationProvider == null)
                {
                    localizationProvider = new DataGridPivotDesignLocalizationProvider();
                }
                return localizationProvider;
            }
            set
            {
                // Setting a provider reapplies every text at once. The item menu's click handler
                // matches entries by comparing their text with this provider's strings, so the
                // texts and the provider have to change together.
                localizationProvider = value;
                UpdateTextsWithLocalizationNames();
            }
        }

        /// <summary>
        /// ContextMenu instance
        /// </summary>
        public ContextMenu ContextMenu
        {
            get
            {
                // Exposes the item menu, which has no entries until the first item mouse-down.
                // ContextMenuInitialized signals the moment it has been filled.
                return listItemContextMenu;
            }
        }

        /// <summary>
        /// ContextMenu initialized event
        /// </summary>
        public event EventHandler ContextMenuInitialized;

        /// <summary>
        /// Called when context menu is initialized
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        protected virtual void OnContextMenuInitialized(object sender, EventArgs e)
        {
            // Raised at the end of InitializeListItemContextMenu, after the entries and their
            // localized texts are in place, so a handler can add or adjust entries.
            if (this.ContextMenuInitialized != null)
            {
                this.ContextMenuInitialized(sender, e);
            }
        }

        /// <summary>
        /// Updates the texts from the localization provider
        /// </summary>
        protected virtual void UpdateTextsWithLocalizationNames()
        {
            // Skipped in a design tool, where the template parts and menus are not set up.
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            try
            {
                // Each caption is set only if the template supplies that text block.
                if (fieldsTextBlock != null)
                {
                    fieldsTextBlock.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.DragFieldsToAreasBelow);
                }
                if (rowAreaBlock != null)
                {
                    rowAreaBlock.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.RowAreaName);
                }
                if (columnAreaBlock != null)
                {
                    columnAreaBlock.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.ColumnAreaName);
                }
                if (dataAreaBlock != null)
                {
                    dataAreaBlock.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.DataAreaName);
                }
                if (filterAreaBlock != null)
                {
                    filterAreaBlock.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.FilterAreaName);
                }
                if (betweenAreasBlock != null)
                {
                    betweenAreasBlock.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.DragFieldsBetweenAreas);
                }
                if (updateButton != null)
                {
                    updateButton.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Update);
                }
                if (deferCheckBox != null)
                {
                    deferCheckBox.Content = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.DeferLayoutUpdate);
                }
                if (dropDownButton != null && popupContextMenu != null)
                {
                    // Popup entries are addressed by position: 0 is fields-and-areas stacked, 1 is
                    // areas-only stacked and 2 is areas-only vertical.
                    // popupContextMenu_ItemClicked maps indexes to DisplayMode values in the same
                    // order.
                    MenuItem visibilityMenuItem = popupContextMenu.Items[0] as MenuItem;
                    MenuItem stackedMenuItem = popupContextMenu.Items[1] as MenuItem;
                    MenuItem areasVertMenuItem = popupContextMenu.Items[2] as MenuItem;

                    visibilityMenuItem.DropDownWidth = double.NaN;
                    stackedMenuItem.DropDownWidth = double.NaN;
                    areasVertMenuItem.DropDownWidth = double.NaN;

                    visibilityMenuItem.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.FieldsSectionAndAreasSectionStackad);
                    areasVertMenuItem.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.AreasSectionOnlyVertical);
                    stackedMenuItem.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.AreasSectionOnlyStacked);
                }
                // Until the item menu has been built, FindMenuItemByTag returns null and the first
                // of these lines throws. The catch below absorbs that, and
                // InitializeListItemContextMenu calls this method again once the entries exist.
                // The click handler matches entries by text, so these texts must be exactly the
                // provider strings it compares against.
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveUp).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveUp);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveDown).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveDown);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToRowArea).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToRowArea);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToRowArea).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToRowArea);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToColumnArea).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToColumnArea);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToDataArea).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToDataArea);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToFilterArea).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToFilterArea);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.RemoveField).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.RemoveField);
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.SelectItems).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.SelectItems);
                // Submenu entries are tagged with PivotFieldFunction values and are found by the
                // same name match, searched only inside the Function entry.
                MenuItem functionItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.Function);
                functionItem.Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Function);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Count).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Count);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Sum).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Sum);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Average).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Average);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Product).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Product);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Min).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Min);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Max).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Max);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.StDev).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.StDev);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.StDevP).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.StDevP);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.Var).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.Var);
                FindMenuItemByTag(functionItem.Items, PivotFieldFunction.VarP).Text = this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.VarP);
            }
            catch(Exception ex)
            {
                // ignore exceptions - they will occur if the contextmenu is not initialized properly
                // this will be shown on the xaml designer
            }
        }

        /// <summary>
        /// Gets or sets the item template for the list box items
        /// </summary>
        [Category("Behavior")]
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the context menu item style
        /// </summary>
        [Category("Appearance")]
        public Style ContextMenuItemStyle
        {
            // ContextMenuItemStyle, ListBoxStyle and ListBoxItemStyle are registered without a
            // change callback. They only reach the template parts when UpdateStyles runs, which
            // happens in OnApplyTemplate.
            get
            {
                return (Style)GetValue(ContextMenuItemStyleProperty);
            }
            set
            {
                SetValue(ContextMenuItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the list box style
        /// </summary>
        [Category("Appearance")]
        public Style ListBoxStyle
        {
            get
            {
                return (Style)GetValue(ListBoxStyleProperty);
            }
            set
            {
                SetValue(ListBoxStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the list box item style
        /// </summary>
        [Category("Appearance")]
        public Style ListBoxItemStyle
        {
            get
            {
                return (Style)GetValue(ListBoxItemStyleProperty);
            }
            set
            {
                SetValue(ListBoxItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the display mode
        /// </summary>
        [Category("Appearance")]
        public PivotDesignDisplayMode DisplayMode
        {
            get
            {
                return (PivotDesignDisplayMode)GetValue(DisplayModeProperty);
            }
            set
            {
                SetValue(DisplayModeProperty, value);
            }
        }

        private static void OnDisplayModePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Outside a designer the new mode is applied at once if the template is in place.
            // Otherwise ApplyDisplayMode returns early, and the call at the end of OnApplyTemplate
            // picks up the mode later.
            DataGridPivotDesign control = d as DataGridPivotDesign;
            if (control != null)
            {
                if (DesignerProperties.IsInDesignTool)
                {
                    return;
                }
                control.ApplyDisplayMode();
            }

        }

        private void ApplyDisplayMode()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            // layout is looked up near the end of OnApplyTemplate, so before that there is nothing
            // to arrange.
            if (layout == null)
            {
                return;
            }
            // Puts the top row back to star height, zeroes the splitter tracking values and clears
            // the min and max limits set by a splitter drag, so a previous drag does not carry
            // into the new mode. The forced measure and layout pass applies this reset before the
            // mode-specific sizes below are set.
            layout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            lastY = 0;
            lastDelta = 0;
            layout.InvalidateMeasure();
            layout.UpdateLayout();
            layout.RowDefinitions[0].MinHeight = 0;
            layout.RowDefinitions[0].MaxHeight = double.PositiveInfinity;
            switch (DisplayMode)
            {
                // Areas-only vertical: the four area grids span both columns and the fields list,
                // its caption and the splitter are hidden. The top row shrinks to a fixed 30
                // pixels. Later assignments win, so the data grid ends up in row 4, the column
                // grid in row 3 and the row grid in row 2. The filter grid keeps the row it
                // already had. BottomLayout rows 1 to 4 share the height equally, and row 0 sizes
                // to its content.
                case PivotDesignDisplayMode.AreasSectionOnlyVertical:
                    dataAreaLayout.SetValue(Grid.ColumnSpanProperty, 2);
                    rowAreaLayout.SetValue(Grid.ColumnSpanProperty, 2);
                    columnAreaLayout.SetValue(Grid.ColumnSpanProperty, 2);
                    filterAreaLayout.SetValue(Grid.ColumnSpanProperty, 2);

                    dataAreaLayout.SetValue(Grid.RowProperty, 2);
                    dataAreaLayout.SetValue(Grid.ColumnProperty, 0);
                    columnAreaLayout.SetValue(Grid.RowProperty, 3);
                    columnAreaLayout.SetValue(Grid.ColumnProperty, 0);
                    rowAreaLayout.SetValue(Grid.RowProperty, 2);
                    rowAreaLayout.SetValue(Grid.ColumnProperty, 0);
                    dataAreaLayout.SetValue(Grid.RowProperty, 4);
                    dataAreaLayout.SetValue(Grid.ColumnProperty, 0);

                    this.listBoxFieldsArea.Visibility = Visibility.Collapsed;
                    this.fieldsTextBlock.Visibility = Visibility.Collapsed;
                    layout.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    splitter.Visibility = Visibility.Collapsed;

                    BottomLayout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    BottomLayout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Star);
                    break;
                // Areas-only stacked: the fields list, its caption and the splitter are hidden and
                // the top row is fixed at 30 pixels. The areas take the two-column arrangement:
                // columns at row 1 column 1, rows at row 2 column 0 and data at row 2 column 1,
                // each spanning one column. Rows 3 and 4 of BottomLayout size to their content.
                case PivotDesignDisplayMode.AreasSectionOnlyStacked:
                    this.listBoxFieldsArea.Visibility = Visibility.Collapsed;
                    this.fieldsTextBlock.Visibility = Visibility.Collapsed;
                    layout.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    splitter.Visibility = Visibility.Collapsed;
                    
                    dataAreaLayout.SetValue(Grid.RowProperty, 2);
                    dataAreaLayout.SetValue(Grid.ColumnProperty, 1);
                    columnAreaLayout.SetValue(Grid.RowProperty, 1);
                    columnAreaLayout.SetValue(Grid.ColumnProperty, 1);
                    rowAreaLayout.SetValue(Grid.RowProperty, 2);
                    rowAreaLayout.SetValue(Grid.ColumnProperty, 0);
                    dataAreaLayout.SetValue(Grid.RowProperty, 2);
                    dataAreaLayout.SetValue(Grid.ColumnProperty, 1);
                    dataAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);
                    rowAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);
                    columnAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);
                    filterAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);

                    BottomLayout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    BottomLayout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Auto);
                    BottomLayout.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Auto);
                    break;
                // Default mode: the fields list, its caption and the splitter are shown again, and
                // the top row returns to star height so the splitter can resize it. The areas get
                // the same placement as the areas-only stacked mode.
                case PivotDesignDisplayMode.FieldsAndAreasStacked:
                    this.listBoxFieldsArea.Visibility = Visibility.Visible;
                    this.fieldsTextBlock.Visibility = Visibility.Visible;
                    this.lastY = 0;
                    this.lastDelta = 0;
                    layout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    splitter.Visibility = Visibility.Visible;

                    dataAreaLayout.SetValue(Grid.RowProperty, 2);
                    dataAreaLayout.SetValue(Grid.ColumnProperty, 1);
                    columnAreaLayout.SetValue(Grid.RowProperty, 1);
                    columnAreaLayout.SetValue(Grid.ColumnProperty, 1);
                    rowAreaLayout.SetValue(Grid.RowProperty, 2);
                    rowAreaLayout.SetValue(Grid.ColumnProperty, 0);
                    dataAreaLayout.SetValue(Grid.RowProperty, 2);
                    dataAreaLayout.SetValue(Grid.ColumnProperty, 1);
                    dataAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);
                    rowAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);
                    columnAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);
                    filterAreaLayout.SetValue(Grid.ColumnSpanProperty, 1);

                    BottomLayout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    BottomLayout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                    BottomLayout.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Auto);
                    BottomLayout.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Auto);
                    break;
            }
            // Remeasures every list box for its new slot. Closing the drop-down here is what
            // dismisses it after a choice in the display-mode popup.
            listBoxDataArea.InvalidateMeasure();
            listBoxFieldsArea.InvalidateMeasure();
            listBoxFilterArea.InvalidateMeasure();
            listBoxRowArea.InvalidateMeasure();
            listBoxColumnArea.InvalidateMeasure();
            this.dropDownButton.IsDropDownOpen = false;
        }

        /// <summary>
        /// Gets or sets the visibility of the rows area
        /// </summary>
        [Category("Appearance")]
        public System.Windows.Visibility RowAreaVisibility
        {
            get
            {
                return (Visibility)GetValue(RowAreaVisibilityProperty);
            }
            set
            {
                SetValue(RowAreaVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the columns area
        /// </summary>
        [Category("Appearance")]
        public System.Windows.Visibility ColumnAreaVisibility
        {
            get
            {
                return (Visibility)GetValue(ColumnAreaVisibilityProperty);
            }
            set
            {
                SetValue(ColumnAreaVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the data area
        /// </summary>
        [Category("Appearance")]
        public System.Windows.Visibility DataAreaVisibility
        {
            get
            {
                return (Visibility)GetValue(DataAreaVisibilityProperty);
            }
            set
            {
                SetValue(DataAreaVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the filters area
        /// </summary>
        [Category("Appearance")]
        public System.Windows.Visibility FilterAreaVisibility
        {
            get
            {
                return (Visibility)GetValue(FilterAreaVisibilityProperty);
            }
            set
            {
                SetValue(FilterAreaVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the fields area
        /// </summary>
        [Category("Appearance")]
        public System.Windows.Visibility FieldsAreaVisibility
        {
            get
            {
                return (Visibility)GetValue(FieldsAreaVisibilityProperty);
            }
            set
            {
                SetValue(FieldsAreaVisibilityProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the DataGrid - must be the same instance as the bound DataGrid
        /// </summary>
        public DataGrid DataGrid
        {
            get
            {
                return (DataGrid)GetValue(DataGridProperty);
            }
            set
            {
                SetValue(DataGridProperty, value);
            }
        }

        private static void OnDataGridPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Acts only when a grid is assigned. Handlers move from the old grid to the new one
            // and the lists are reloaded from it. Assigning null changes nothing here.
            DataGridPivotDesign control = d as DataGridPivotDesign;
            DataGrid dataGrid = e.NewValue as DataGrid;
            if (dataGrid != null)
            {
            // we will have to wire our updating events
                if (e.OldValue != null)
                {
                    control.UnwireEvents(e.OldValue as DataGrid);
                }

                if (e.NewValue != null)
                {
                    control.WireEvents();
                }
                control.UpdateFields();
            }
        }
        void WireEvents()
        {
            // A change to the grid's fields, pivot columns, pivot rows or pivot values collection
            // reloads the lists through UpdateFields, except while isUpdating is set.
            // BoundFieldsFilters is not watched.
            if (this.DataGrid != null)
            {
                this.DataGrid.BoundFields.CollectionChanged += new EventHandler(BoundFields_CollectionChanged);
                this.DataGrid.BoundPivotColumns.CollectionChanged += new EventHandler(BoundPivotColumns_CollectionChanged);
                this.DataGrid.BoundPivotRows.CollectionChanged += new EventHandler(BoundPivotRows_CollectionChanged);
                this.DataGrid.BoundPivotValues.CollectionChanged += new EventHandler(BoundPivotValues_CollectionChanged);
            }
        }

        private MenuItem FindMenuItemByTag(ItemCollection items, object itemTag)
        {

            // Depth-first search: each entry's tag is compared through ToString with the wanted
            // tag, and its sub-entries are searched before the next sibling. Enum tags therefore
            // match by name; MenuItemsMain.Function matches the entry whose tag prints as
            // "Function". Returns null when nothing matches.
            foreach (MenuItem item in items)
            {
                if (item.Tag.ToString().Equals(itemTag.ToString()))
                {
                    return item;
                }
                MenuItem findItem = FindMenuItemByTag(item.Items, itemTag);
                if (findItem != null)
                {
                    return findItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the fields in the design
        /// </summary>
        public void UpdateFields()
        {
            // Returns early in a design tool, while an update is in progress, without a grid, or
            // before the template list boxes exist. In those cases the lists keep their current
            // items.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (isUpdating)
            {
                return;
            }
            if (this.DataGrid == null)
            {
                return;
            }
            if (listBoxFieldsArea == null)
            {
                return;
            }
            if (listBoxFilterArea == null)
            {
                return;
            }
            if (listBoxRowArea == null)
            {
                return;
            }
            if (listBoxColumnArea == null)
            {
                return;
            }

            // All five lists are rebuilt from scratch. Any arrangement made while updates were
            // deferred, and not yet pushed to the grid, is lost when a collection change triggers
            // this reload.
            this.listBoxFieldsArea.Items.Clear();
            this.listBoxColumnArea.Items.Clear();
            this.listBoxDataArea.Items.Clear();
            this.listBoxRowArea.Items.Clear();
            this.listBoxFilterArea.Items.Clear();

            // Data area first. Each value field keeps its BoundValueField, including its function,
            // as Tag, and its current Text serves as both display content and Key.
            foreach (BoundValueField field in this.DataGrid.BoundPivotValues)
            {
                ListBoxItem newItem = new ListBoxItem();
                newItem.Content = field.Text;
                newItem.ContentTemplate = this.ItemTemplate;
                newItem.Tag = field;
                newItem.Key = field.Text;
                listBoxDataArea.Items.Add(newItem);
            }
            // A column field is added unless a plain BoundField with the same DataField already
            // sits in any area. ContainsDataField skips value-field tags, so sharing a DataField
            // with a data-area entry does not block it.
            foreach (BoundField field in this.DataGrid.BoundPivotColumns)
            {
                if (!ContainsDataField(listBoxDataArea, field.DataField) &&
                    !ContainsDataField(listBoxColumnArea, field.DataField) &&
                    !ContainsDataField(listBoxFilterArea, field.DataField) &&
                    !ContainsDataField(listBoxRowArea, field.DataField))
                {
                    ListBoxItem newItem = new ListBoxItem();
                    newItem.ContentTemplate = this.ItemTemplate;
                    newItem.Content = field.Text;
                    newItem.Key = field.Text;
                    newItem.Tag = field;
                    listBoxColumnArea.Items.Add(newItem);
                }
            }
            // Rows are read after columns, so a DataField listed in both pivot columns and pivot
            // rows appears only in the column area.
            foreach (BoundField field in this.DataGrid.BoundPivotRows)
            {
                if (!ContainsDataField(listBoxDataArea, field.DataField) &&
                    !ContainsDataField(listBoxColumnArea, field.DataField) &&
                    !ContainsDataField(listBoxRowArea, field.DataField) &&
                    !ContainsDataField(listBoxFilterArea, field.DataField))
                {
                    ListBoxItem newItem = new ListBoxItem();
                    newItem.ContentTemplate = this.ItemTemplate;
                    newItem.Content = field.Text;
                    newItem.Key = field.Text;
                    newItem.Tag = field;
                    listBoxRowArea.Items.Add(newItem);
                }
            }

            // Filters are stored on the grid as BoundFieldFilter objects, so each one is wrapped
            // in a new BoundField whose Tag is the filter itself. UpdatePivotTable later copies
            // the filter conditions back out of that Tag. When the filter's Tag is set it supplies
            // the display text; otherwise the DataField name is shown.
            foreach (BoundFieldFilter boundFilter in this.DataGrid.BoundFieldsFilters)
            {
                if (!ContainsDataField(listBoxDataArea, boundFilter.DataField) &&
                    !ContainsDataField(listBoxColumnArea, boundFilter.DataField) &&
                    !ContainsDataField(listBoxRowArea, boundFilter.DataField) &&
                    !ContainsDataField(listBoxFilterArea, boundFilter.DataField))
                {
                    BoundField boundField = new BoundField(boundFilter.DataField, boundFilter.DataField);

                    if (boundFilter.Tag != null)
                    {
                        boundField.Text = boundFilter.Tag.ToString();
                    }

                    boundField.Tag = boundFilter;


                    ListBoxItem filterItem = new ListBoxItem();
                    if (boundFilter.Tag != null)
                    {
                        filterItem.Content = boundFilter.Tag.ToString();
                        filterItem.Key = boundField.Text;
                    }
                    else
                    {
                        filterItem.Content = boundFilter.DataField;
                        filterItem.Key = boundField.DataField;
                    }

                    filterItem.Tag = boundField;
                    filterItem.ContentTemplate = this.ItemTemplate;
                    listBoxFilterArea.Items.Add(filterItem);
                }
            }
            // The fields list only checks against itself, so every bound field is listed,
            // including fields already placed in an area. Unlike area items, these items get no
            // ContentTemplate.
            foreach (BoundField field in this.DataGrid.BoundFields)
            {
                if (!ContainsDataField(listBoxFieldsArea, field.DataField))
                {
                    ListBoxItem newItem = new ListBoxItem();
                    newItem.Content = field.Text;
                    newItem.Key = field.Text;
                    newItem.Tag = field;
                    listBoxFieldsArea.Items.Add(newItem);
                }
            }
            // The items were just replaced, so the drag registrations are rebuilt for all five
            // lists.
            dragDropManager.Clear();
            InitializeDragDrop(listBoxRowArea);
            InitializeDragDrop(listBoxFilterArea);
            InitializeDragDrop(listBoxFieldsArea);
            InitializeDragDrop(listBoxDataArea);
            InitializeDragDrop(listBoxColumnArea);
        }

        /// <summary>
        /// Removing a newly created delegate works because delegate equality compares target and
        /// method, so these lines detach the handlers that WireEvents added for this control.
        /// </summary>
        void UnwireEvents(DataGrid dataGrid)
        {
            if (dataGrid != null)
            {
                dataGrid.BoundFields.CollectionChanged -= new EventHandler(BoundFields_CollectionChanged);
                dataGrid.BoundPivotColumns.CollectionChanged -= new EventHandler(BoundPivotColumns_CollectionChanged);
                dataGrid.BoundPivotRows.CollectionChanged -= new EventHandler(BoundPivotRows_CollectionChanged);
                dataGrid.BoundPivotValues.CollectionChanged -= new EventHandler(BoundPivotValues_CollectionChanged);
            }
        }

        /// <summary>
        /// Each of the four collection handlers simply reloads the lists, and each does nothing
        /// while isUpdating is set.
        /// </summary>
        void BoundPivotValues_CollectionChanged(object sender, EventArgs e)
        {
            this.UpdateFields();
        }

        void BoundPivotRows_CollectionChanged(object sender, EventArgs e)
        {
            this.UpdateFields();
        }

        void BoundPivotColumns_CollectionChanged(object sender, EventArgs e)
        {
            this.UpdateFields();
        }

        void BoundFields_CollectionChanged(object sender, EventArgs e)
        {
            this.UpdateFields();
        }

        /// <summary>
        /// Gets or sets the visibility of the <see cref="PivotDesignDisplayMode"/> button
        /// </summary>
        public System.Windows.Visibility DisplayModeComboBoxVisibility
        {
            get
            {
                return (Visibility)GetValue(DisplayModeComboBoxVisibilityProperty);
            }
            set
            {
                SetValue(DisplayModeComboBoxVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Identifies the DisplayModeComboBoxVisibility dependency property.
        /// </summary>
        public static DependencyProperty DisplayModeComboBoxVisibilityProperty =
            DependencyProperty.Register("DisplayModeComboBoxVisibility",
            typeof(System.Windows.Visibility),
            typeof(DataGridPivotDesign),
            new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// Gets or sets Gets or sets the splitter brush.
        /// </summary>
        /// <remarks>
        /// Default value: null.
        /// </remarks>
        /// <value>
        /// The splitter background.
        /// </value>
        [Category("Appearance"),
        Description("Gets or sets the splitter background.")]
        public Brush SplitterBackground
        {
            get
            {
                return (Brush)GetValue(SplitterBackgroundProperty);
            }
            set
            {
                SetValue(SplitterBackgroundProperty, value);
            }
        }
        /// <summary>
        /// Identifies the SplitterBackground dependency property.
        /// </summary>
        public static DependencyProperty SplitterBackgroundProperty =
            DependencyProperty.Register(
                "SplitterBackground",
                typeof(Brush),
                typeof(DataGridPivotDesign), null);

        /// <summary>
        /// Loads the drop-down arrow from a resource embedded in this assembly. It returns null in
        /// a design tool, when the resource is missing or when loading throws, leaving the button
        /// with an empty image. The stream is closed in every case.
        /// </summary>
        BitmapImage GetBitmapImage()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                return null;
            }
            Stream stream = null;
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                stream = assembly.GetManifestResourceStream("RalleLio.Silverlight.DataGrid.PivotDesign.DropDownImage.png");
                if (stream != null)
                {
                    BitmapImage image = new BitmapImage();
                    image.SetSource(stream);
                    return image;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Template parts for the display-mode drop-down and the area captions. They are null until
        /// OnApplyTemplate and are checked before use in UpdateTextsWithLocalizationNames.
        /// </summary>
        ContextMenu popupContextMenu;
        DropDownButton dropDownButton;
        TextBlock filterAreaBlock;
        TextBlock dataAreaBlock;
        TextBlock columnAreaBlock;
        TextBlock rowAreaBlock;
        TextBlock fieldsTextBlock;
        TextBlock betweenAreasBlock;
        /// <summary>
        /// When overridden in a derived class, is invoked wheneverapplication code or internal processes (such as a rebuilding layout pass) calls <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The parts needed for texts and layout are fetched before the design-tool check, so
            // the designer can still find them. Event wiring, styling and the display mode are
            // only applied at run time.
            base.OnApplyTemplate();
            
            popupContextMenu = this.GetTemplateChild("ContextMenu") as ContextMenu;
            dropDownButton = this.GetTemplateChild("DropDownButton") as DropDownButton;
            filterAreaBlock = this.GetTemplateChild("FilterAreaBlock") as TextBlock;
            rowAreaBlock = this.GetTemplateChild("RowAreaBlock") as TextBlock;
            columnAreaBlock = this.GetTemplateChild("ColumnAreaBlock") as TextBlock;
            dataAreaBlock = this.GetTemplateChild("DataAreaBlock") as TextBlock;
            betweenAreasBlock = this.GetTemplateChild("DragFieldsBetweenAreasBlock") as TextBlock;
            fieldsTextBlock = this.GetTemplateChild("FieldsTextBlock") as TextBlock;
            BottomLayout = this.GetTemplateChild("BottomLayout") as Grid;
            rowAreaLayout = this.GetTemplateChild("RowAreaLayout") as Grid;
            columnAreaLayout = this.GetTemplateChild("ColumnAreaLayout") as Grid;
            dataAreaLayout = this.GetTemplateChild("DataAreaLayout") as Grid;
            filterAreaLayout = this.GetTemplateChild("FilterAreaLayout") as Grid;
            

            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            if (dropDownButton != null)
            {
                Image image = new Image();
                image.Width = 16;
                image.Height = 16;
                image.Source = GetBitmapImage();
                dropDownButton.ToggleButtonContent = image;
            }
            if (popupContextMenu != null)
            {
                popupContextMenu.ItemClicked += new MenuEventHandler(popupContextMenu_ItemClicked);
            }
            splitter = this.GetTemplateChild("Splitter") as Border;
            if (splitter != null)
            {
                splitter.MouseMove += new MouseEventHandler(splitter_MouseMove);
                splitter.MouseLeftButtonDown += new MouseButtonEventHandler(splitter_MouseLeftButtonDown);
                splitter.MouseLeftButtonUp += new MouseButtonEventHandler(splitter_MouseLeftButtonUp);
            }
            deferCheckBox = this.GetTemplateChild("DeferCheckBox") as CheckBox;
            updateButton = this.GetTemplateChild("UpdateButton") as Button;
            listBoxFilterArea = this.GetTemplateChild("FilterAreaListBox") as ListBox;
            listBoxFieldsArea = this.GetTemplateChild("FieldsAreaListBox") as ListBox;
            listBoxDataArea = this.GetTemplateChild("DataAreaListBox") as ListBox;
            listBoxColumnArea = this.GetTemplateChild("ColumnAreaListBox") as ListBox;
            listBoxRowArea = this.GetTemplateChild("RowAreaListBox") as ListBox;

            // Only the four area list boxes are wired to open the item context menu; the fields
            // list takes part through drag-and-drop only.
            listBoxFilterArea.ItemMouseDown += new EventHandler<ListBoxMouseEventArgs>(listBox_ItemMouseDown);
            listBoxDataArea.ItemMouseDown += new EventHandler<ListBoxMouseEventArgs>(listBox_ItemMouseDown);
            listBoxColumnArea.ItemMouseDown += new EventHandler<ListBoxMouseEventArgs>(listBox_ItemMouseDown);
            listBoxRowArea.ItemMouseDown += new EventHandler<ListBoxMouseEventArgs>(listBox_ItemMouseDown);


            layout = this.GetTemplateChild("Layout") as Grid;
            
            // Runs once all parts are known. The item menu is still empty at this point, so only
            // the captions, the buttons and the popup entries receive texts.
            UpdateTextsWithLocalizationNames();

            // These handlers turn completed drags into list changes and build the drag image. The
            // drop feedback border gets square corners and a 2-pixel gray edge.
            dragDropManager.DragDrop += new EventHandler<DragEventArgs>(dragDropManager_DragDrop);
            dragDropManager.ItemDragStarting += new EventHandler<DragCancelEventArgs>(dragDropManager_ItemDragStarting);
            dragDropManager.ItemDragging += new EventHandler<DragFeedbackEventArgs>(dragDropManager_ItemDragging);
            dragDropManager.FeedbackBorder.CornerRadius = new CornerRadius(0);
            dragDropManager.FeedbackBorder.BorderThickness = new Thickness(2);
            dragDropManager.FeedbackBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
            if (updateButton != null)
            {
                updateButton.Content = "";
                updateButton.Text = "Update";
                updateButton.Click += new RoutedEventHandler(updateButton_Click);
            }
            // UpdateStyles needs the list boxes. ApplyDisplayMode also needs layout, the splitter
            // and the area grids, so both run last.
            this.UpdateStyles();
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            this.ApplyDisplayMode();
        }

        void updateButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag lets this one call through the deferred-update check in UpdatePivotTable
            // and is cleared right after it, so automatic updates stay deferred.
            updateFromButton = true;
            UpdatePivotTable();
            updateFromButton = false;
        }

        /// <summary>
        /// Shorthand overloads: the entry is visible, and it has no image unless a path is given.
        /// </summary>
        MenuItem AddMenuItem(ItemCollection items, string text, object tag)
        {
            return AddMenuItem(items, text, tag, Visibility.Visible, "");
        }
        MenuItem AddMenuItem(ItemCollection items, string text, object tag, string imagePath)
        {
            return AddMenuItem(items, text, tag, Visibility.Visible, imagePath);
        }
        MenuItem AddMenuItem(ItemCollection items, string text, 
            object tag, Visibility visibility, string imagePath)
        {
            // Menu entries are created by the grid, so without a grid none is made and null is
            // returned.
            if (this.DataGrid == null)
            {
                return null;
            }
            MenuItem item = this.DataGrid.CreateMenuItemWithImage(text,imagePath);
            item.UseApplicationBoundariesDetection = true;
            item.UseBoundaryDetection = true;
            // The tag is what FindMenuItemByTag matches on. Visibility is set after the entry has
            // been added to its collection.
            item.Tag = tag;
            items.Add(item);
            item.Visibility = visibility;
            return item;
        }

        /// <summary>
        /// Called to initialize the context menu when a list item has been right-clicked
        /// </summary>
        protected virtual void InitializeListItemContextMenu()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            // Top-level order is Remove Field, Select Items, Function, Move Up, Move Down, then
            // the four move-to entries, which start collapsed. The English texts here are replaced
            // with localized ones at the end of this method.
            AddMenuItem(listItemContextMenu.Items, "Remove Field", 
                MenuItemsMain.RemoveField,
                "/RalleLio.Silverlight.DataGrid;component/Themes/icon_remove.png");
            AddMenuItem(listItemContextMenu.Items, "Select Items", 
                MenuItemsMain.SelectItems, 
                "/RalleLio.Silverlight.DataGrid;component/Themes/icon_filter.png");
            MenuItem functionItem = AddMenuItem(listItemContextMenu.Items, "Function", MenuItemsMain.Function);
            AddMenuItem(listItemContextMenu.Items, "Move Up", MenuItemsMain.MoveUp, 
                "/RalleLio.Silverlight.DataGrid;component/Themes/icon_arrow_up.png");
            AddMenuItem(listItemContextMenu.Items, "Move Down", MenuItemsMain.MoveDown, 
                "/RalleLio.Silverlight.DataGrid;component/Themes/icon_arrow_down.png");
            AddMenuItem(listItemContextMenu.Items, "Move to Row Area", MenuItemsMain.MoveToRowArea, Visibility.Collapsed,"");
            AddMenuItem(listItemContextMenu.Items, "Move to Column Area", MenuItemsMain.MoveToColumnArea, Visibility.Collapsed, "");
            AddMenuItem(listItemContextMenu.Items, "Move to Data Area", MenuItemsMain.MoveToDataArea, Visibility.Collapsed, "");
            AddMenuItem(listItemContextMenu.Items, "Move to Filter Area", MenuItemsMain.MoveToFilterArea, Visibility.Collapsed, "");

            // Function submenu: one checkable entry per aggregate, each tagged with its
            // PivotFieldFunction value so that a click can write the function straight into the
            // value field.
            AddMenuItem(functionItem.Items, "Count", PivotFieldFunction.Count);
            AddMenuItem(functionItem.Items, "Sum", PivotFieldFunction.Sum);
            AddMenuItem(functionItem.Items, "Average", PivotFieldFunction.Average);
            AddMenuItem(functionItem.Items, "Product", PivotFieldFunction.Product);
            AddMenuItem(functionItem.Items, "Min", PivotFieldFunction.Min);
            AddMenuItem(functionItem.Items, "Max", PivotFieldFunction.Max);
            AddMenuItem(functionItem.Items, "StDev", PivotFieldFunction.StDev);
            AddMenuItem(functionItem.Items, "StDevP", PivotFieldFunction.StDevP);
            AddMenuItem(functionItem.Items, "Var", PivotFieldFunction.Var);
            AddMenuItem(functionItem.Items, "VarP", PivotFieldFunction.VarP);
            foreach (MenuItem item in functionItem.Items)
            {
                item.AllowCheckState = true;
                item.Click += new EventHandler(MenuItemFunction_Click);
            }
            foreach (MenuItem item in listItemContextMenu.Items)
            {
                item.DropDownWidth = double.NaN;
            }
            // Only the Function entry gets a fixed drop-down width, 150, for its submenu.
            functionItem.DropDownWidth = 150;
            // Top-level clicks are dispatched by text in listItemContextMenu_ItemClicked, which is
            // why the localized texts are applied immediately after. Function clicks go through
            // MenuItemFunction_Click instead.
            listItemContextMenu.ItemClicked += new MenuEventHandler(listItemContextMenu_ItemClicked);
            UpdateTextsWithLocalizationNames();
            OnContextMenuInitialized(listItemContextMenu, EventArgs.Empty);
        }

        void MenuItemFunction_Click(object sender, EventArgs e)
        {
            // activeItem is the item last clicked in listBox_ItemMouseDown. Only the chosen
            // aggregate ends up checked, and its value is written to that item's BoundValueField.
            // The menu then closes, and the rebuild passes the function on to the new value field
            // UpdatePivotTable creates.
            MenuItem functionMenuItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.Function);
            MenuItem functionItem = sender as MenuItem;
            foreach (MenuItem item in functionMenuItem.Items)
            {
                if (item == functionItem)
                {
                    item.IsChecked = true;
                    (activeItem.Tag as BoundValueField).Function = (PivotFieldFunction)item.Tag;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            listItemContextMenu.Close();
             UpdatePivotTable();
        }

        void listItemContextMenu_ItemClicked(object sender, MenuEventArgs args)
        {
            // activeListBox and activeItem were recorded when the menu opened. The clicked entry
            // is identified by comparing its text with the provider strings, so an entry whose
            // text matches none of them does nothing.
            int index = activeListBox.Items.IndexOf(activeItem);
            if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveUp)))
            {
                // Move Up removes the item and reinserts it one slot higher; an item at index 2
                // ends up at 1. The first item cannot move, and a moved item triggers a grid
                // rebuild.
                if (index > 0 && activeListBox.Items.Count > 1)
                {
                    activeListBox.Items.Remove(activeItem);
                    activeListBox.Items.Insert(--index, activeItem);
                    activeListBox.SelectedItem = activeItem;
                    UpdatePivotTable();
                    return;
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveDown)))
            {
                // Move Down needs an index no greater than Count - 2. With 4 items, index 2 moves
                // to 3 and index 3 stays put. The item is removed first, so inserting at index + 1
                // places it exactly one slot lower.
                if (index >= 0 && activeListBox.Items.Count > 1)
                {
                    int activeItemIndex = index;
                    if (activeItemIndex <= (activeListBox.Items.Count - 2))
                    {
                        activeListBox.Items.Remove(activeItem);
                        activeListBox.Items.Insert(++index, activeItem);
                        activeListBox.SelectedItem = activeItem;
                        UpdatePivotTable();
                        return;
                    }
                    return;
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToFilterArea)))
            {
                if (activeListBox != this.listBoxRowArea)
                {
                    if (activeItem.Tag != null && ContainsDataField(this.listBoxFilterArea, (activeItem.Tag as BoundField).DataField))
                    {
                        return;
                    }
                    if (activeListBox != listBoxFieldsArea)
                    {
                        activeListBox.Items.Remove(activeItem);
                    }
                    this.listBoxFilterArea.Items.Add(activeItem);
                    this.listBoxFilterArea.SelectedItem = activeItem;
                    UpdatePivotTable();
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToRowArea)))
            {
                // Skipped when the item is already in the row area, or a plain BoundField with the
                // same DataField is already there. Otherwise the item leaves its current list,
                // unless that list is the fields list, and is appended to the row area before the
                // grid is rebuilt.
                if (activeListBox != this.listBoxRowArea)
                {
                    if (activeItem.Tag != null && activeItem.Tag is BoundField && ContainsDataField(this.listBoxRowArea, (activeItem.Tag as BoundField).DataField))
                    {
                        return;
                    }
                    if (activeListBox != listBoxFieldsArea)
                    {
                        activeListBox.Items.Remove(activeItem);
                    }
                    this.listBoxRowArea.Items.Add(activeItem);
                    this.listBoxRowArea.SelectedItem = activeItem;
                    UpdatePivotTable();
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToColumnArea)))
            {
                // Same rules as the row move, applied to the column area.
                if (activeListBox != this.listBoxColumnArea)
                {
                    if (activeItem.Tag != null && activeItem.Tag is BoundField && ContainsDataField(this.listBoxColumnArea, (activeItem.Tag as BoundField).DataField))
                    {
                        return;
                    }
                    if (activeListBox != listBoxFieldsArea)
                    {
                        activeListBox.Items.Remove(activeItem);
                    }
                    this.listBoxColumnArea.Items.Add(activeItem);
                    this.listBoxColumnArea.SelectedItem = activeItem;
                    UpdatePivotTable();
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.MoveToDataArea)))
            {
                // Moving into the data area has no duplicate check. UpdatePivotTable turns a plain
                // BoundField tag into a BoundValueField with the Sum function.
                if (activeListBox != this.listBoxDataArea)
                {
                    if (activeListBox != listBoxFieldsArea)
                    {
                        activeListBox.Items.Remove(activeItem);
                    }
                    this.listBoxDataArea.Items.Add(activeItem);
                    this.listBoxDataArea.SelectedItem = activeItem;
                    UpdatePivotTable();
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.RemoveField)))
            {
                // Removing from an area returns the field to the fields list only if that list
                // lacks it. UpdateFields lists every bound field there, so usually the item simply
                // leaves the area.
                if (activeListBox != this.listBoxFieldsArea)
                {
                    activeListBox.Items.Remove(activeItem);
                    if (activeItem.Tag != null && activeItem.Tag is BoundField && !ContainsDataField(this.listBoxFieldsArea, (activeItem.Tag as BoundField).DataField))
                    {
                        this.listBoxFieldsArea.Items.Add(activeItem);
                        this.listBoxFieldsArea.SelectedItem = activeItem;
                    }
                    UpdatePivotTable();
                }
                return;
            }
            else if (args.Item.Text.Equals(this.LocalizationProvider.GetString(DataGridPivotDesignLocalizationNames.SelectItems)))
            {
                // Opens the grid's filter form for the item's field. A BoundValueField tag also
                // passes the cast, because it is used as a BoundField elsewhere in this class.
                DisplayFilterWindow(activeItem.Tag as BoundField);
                return;
            }
        }

        private void DisplayFilterWindow(BoundField boundField)
        {
            this.DataGrid.ShowFilterForm(boundField);
        }

        /// <summary>
        /// Matches only tags whose exact runtime type is BoundField. Value-field tags in the data
        /// area are never counted, so this answers "is this field placed as a dimension or filter"
        /// rather than "is it anywhere".
        /// </summary>
        private bool ContainsDataField(ListBox listBox, string dataField)
        {
            foreach (object obj in listBox.Items)
            {
                ListBoxItem item = (ListBoxItem)obj;
                if (item.Tag != null && item.Tag.GetType() == typeof(BoundField))
                {
                    if ((item.Tag as BoundField).DataField == dataField)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the <see cref="DataGridPivotDesign.DataGrid"/>
        /// </summary>
        public virtual void UpdatePivotTable()
        {
            // Returns without effect in design mode, without a grid, or while updates are deferred
            // and the call did not come from the update button.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (this.DataGrid == null)
            {
                return;
            }
            if (this.deferCheckBox.IsChecked.Value && !updateFromButton)
            {
                return;
            }
            try
            {
                // BeginUpdate comes first because clearing and refilling the grid collections
                // raises CollectionChanged. Without it, UpdateFields would clear and rebuild the
                // very list boxes being read here.
                BeginUpdate();
                this.DataGrid.BoundPivotColumns.Clear();
                this.DataGrid.BoundPivotRows.Clear();
                this.DataGrid.BoundPivotValues.Clear();
                this.DataGrid.BoundFieldsFilters.Clear();
                
                
                // An item dragged from the data area still holds a BoundValueField. It is swapped
                // for a plain BoundField built from its Key, or from the value field's Text when
                // Key is null, plus its DataField, so the column collection only receives
                // dimension fields.
                foreach (ListBoxItem item in this.listBoxColumnArea.Items)
                {
                    if (item.Tag != null)
                    {
                        if (item.Tag is BoundValueField)
                        {
                            BoundValueField valueField = (BoundValueField)item.Tag;
                            item.Tag = new BoundField(item.Key == null ? valueField.Text : item.Key.ToString(), valueField.DataField);
                            item.Content = (string)item.Key;
                        }
                        this.DataGrid.BoundPivotColumns.Add((BoundField)item.Tag);
                    }
                }

                // Same conversion as the column loop, this time feeding BoundPivotRows.
                foreach (ListBoxItem item in this.listBoxRowArea.Items)
                {
                    if (item.Tag != null)
                    {
                        if (item.Tag is BoundValueField)
                        {
                            BoundValueField valueField = (BoundValueField)item.Tag;
                            item.Tag = new BoundField(item.Key == null ? valueField.Text : item.Key.ToString(), valueField.DataField);
                            item.Content = (string)item.Key;
                        }
                        this.DataGrid.BoundPivotRows.Add((BoundField)item.Tag);
                    }
                }

                // Every filter item gets a fresh BoundFieldFilter whose DataField and Tag come
                // from the item's field. Conditions already chosen are copied from the
                // BoundFieldFilter stored in the field's Tag, so the selection survives the
                // rebuild. The item's Tag is replaced so the next pass starts from this new
                // filter.
                foreach (ListBoxItem item in this.listBoxFilterArea.Items)
                {
                    if (item.Tag != null)
                    {
                        BoundFieldFilter boundFilter = new BoundFieldFilter();
                        if (item.Tag is BoundField)
                        {
                            BoundField sourceBoundField = (BoundField)item.Tag;
                            BoundField boundField = new BoundField(sourceBoundField.Text, sourceBoundField.DataField);
                            boundFilter.DataField = sourceBoundField.DataField;
                            boundFilter.Tag = sourceBoundField.Text;

                            if (sourceBoundField.Tag != null && sourceBoundField.Tag is BoundFieldFilter)
                            {
                                foreach (IFilterBase filter in ((BoundFieldFilter)sourceBoundField.Tag).Filters)
                                {
                                    boundFilter.Filters.Add(filter);
                                }
                            }
                            boundField.Tag = boundFilter;
                            item.Tag = boundField;
                            item.Content = (string)item.Key;
                        }
                        this.DataGrid.BoundFieldsFilters.Add(boundFilter);
                    }
                }

                // A data item's tag may be a plain BoundField, just dropped from another list, or
                // a BoundValueField from an earlier pass. Plain fields default to Sum; value
                // fields keep their chosen function.
                foreach (ListBoxItem item in this.listBoxDataArea.Items)
                {
                    if (item.Tag != null)
                    {
                        BoundField boundField = item.Tag as BoundField;
                        if (boundField == null)
                        {
                            boundField = item.Tag as BoundValueField;
                        }
                        PivotFieldFunction function = PivotFieldFunction.Sum;
                        if (item.Tag is BoundValueField)
                        {
                            function = (item.Tag as BoundValueField).Function;
                        }
                        BoundValueField boundValueField = new BoundValueField(
                            (string)item.Key, boundField.DataField,function);
                        // Text derivation: if no handler claims the field,
                        // OnPivotValueFieldTextNeeded prefixes the function, for example Sum of
                        // Amount. Then, when Key differs from the DataField, Key replaces that
                        // text. With Key "Revenue" and DataField "Amount" the result is "Revenue";
                        // with Key "Amount" the prefixed text stays.
                        bool handled = OnPivotValueFieldTextNeeded(boundValueField);
                        if (!handled)
                        {
                            if (item.Key != null && !(item.Key.ToString().Equals(boundValueField.DataField)))
                            {
                                boundValueField.Text = item.Key.ToString();
                            }
                        }
                        
                        item.Tag = boundValueField;
                        item.Content = boundValueField.Text;
                        item.ContentTemplate = this.ItemTemplate;
                        this.DataGrid.BoundPivotValues.Add(boundValueField);
                    }
                }
                // Rebinds the grid with the new collections. With no pivot rows or columns the
                // result is a flat table, so every column is auto-sized to fit.
                this.DataGrid.DataBind();
                if (this.DataGrid.BoundPivotRows.Count == 0 && this.DataGrid.BoundPivotColumns.Count == 0)
                {
                    this.DataGrid.ColumnsHierarchy.AutoResize(AutoResizeMode.FIT_ALL);
                }
                // The guard is released before drag registrations are rebuilt, since the
                // conversions above may have changed item tags.
                EndUpdate();
                dragDropManager.Clear();
                InitializeDragDrop(listBoxRowArea);
                InitializeDragDrop(listBoxFilterArea);
                InitializeDragDrop(listBoxFieldsArea);
                InitializeDragDrop(listBoxDataArea);
                InitializeDragDrop(listBoxColumnArea);
                this.DataGrid.Refresh();

            }
            catch (Exception e)
            {
                // On any exception the guard is still released so later collection changes reload
                // the lists again. The exception is not rethrown.
                EndUpdate();
            }
            // These run whether or not the rebuild succeeded, and PivotTableUpdated is raised in
            // both cases.
            UpdateListBoxItems(listBoxFieldsArea);
            UpdateListBoxItems(listBoxFilterArea);
            UpdateListBoxItems(listBoxDataArea);
            UpdateListBoxItems(listBoxColumnArea);
            UpdateListBoxItems(listBoxRowArea);
            OnPivotTableUpdated();
        }

        /// <summary>
        /// Refreshes each item's visual state after its Tag, Content or list has changed.
        /// </summary>
        private void UpdateListBoxItems(ListBox listBox)
        {
            foreach (ListBoxItem item in listBox.Items)
            {
                item.UpdateVisualStates();
            }
        }

        /// <summary>
        /// Begins updating of the design - the DataGrid won't be updated until <see cref="DataGridPivotDesign.EndUpdate"/> is called
        /// </summary>
        public void BeginUpdate()
        {
            // Calls do not nest: a single EndUpdate clears the flag however many BeginUpdate calls
            // came before it.
            this.isUpdating = true;
        }

        /// <summary>
        /// Ends updating of the design
        /// </summary>
        public void EndUpdate()
        {
            this.isUpdating = false;
        }
        ListBox activeListBox;
        ListBoxItem activeItem;
        private void listBox_ItemMouseDown(object sender, ListBoxMouseEventArgs e)
        {
            // The menu is built on first use, when the grid is more likely to be set, since
            // entries come from DataGrid.CreateMenuItemWithImage.
            if (listItemContextMenu.Items.Count == 0)
            {
                InitializeListItemContextMenu();
            }
            // Opens on a right click, or on a click within 15 pixels of the item's right edge; on
            // a 200-pixel-wide item, any X above 185 counts. Any other click closes the menu.
            if (e.MouseArgs.GetPosition(e.HitItem).X > (e.HitItem.ActualWidth-15) ||
                e.ChangedButton == MouseButton.Right)
            {
                

                // A second qualifying click while the menu is open only closes it, so the same
                // gesture toggles the menu.
                if (listItemContextMenu.IsOpened)
                {
                    listItemContextMenu.Close();
                    return;
                }
                // Re-enables every top-level entry before the per-area visibility rules run.
                foreach (MenuItem menuItem in listItemContextMenu.Items)
                {
                    menuItem.IsEnabled = true;
                }


                ListBox box = sender as ListBox;
                activeListBox = box;
                activeItem = (ListBoxItem)e.HitItem;
                MenuItem functionMenuItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.Function);
                // Move Up is shown only when the item is not first, and Move Down only when it is
                // not last. In a one-item list both are hidden.
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveUp).Visibility = box.Items.IndexOf(activeItem) > 0 ? Visibility.Visible : Visibility.Collapsed;
                FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveDown).Visibility = box.Items.IndexOf(activeItem) < box.Items.Count - 1 ? Visibility.Visible : Visibility.Collapsed;
                // Hides the move-to entry for the item's own area. The Function entry is shown
                // only for data-area items, since only those hold a BoundValueField.
                if (box == this.listBoxDataArea)
                {
                    MenuItem moveItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToDataArea);
                    moveItem.Visibility = Visibility.Collapsed;
                    functionMenuItem.Visibility = Visibility.Visible;
                }
                else if (box == this.listBoxColumnArea)
                {
                    MenuItem dataMenuItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToColumnArea);
                    dataMenuItem.Visibility = Visibility.Collapsed;
                    functionMenuItem.Visibility = Visibility.Collapsed;
                }
                else if (box == this.listBoxFilterArea)
                {
                    MenuItem filterMenuItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToFilterArea);
                    filterMenuItem.Visibility = Visibility.Collapsed;
                    functionMenuItem.Visibility = Visibility.Collapsed;
                    
                }
                else if (box == this.listBoxRowArea)
                {
                    MenuItem rowsMenuItem = FindMenuItemByTag(listItemContextMenu.Items, MenuItemsMain.MoveToRowArea);
                    rowsMenuItem.Visibility = Visibility.Collapsed;
                    functionMenuItem.Visibility = Visibility.Collapsed;
                }
                // The position is taken relative to the application root so the menu opens under
                // the pointer wherever this control sits.
                Point point = e.MouseArgs.GetPosition(Application.Current.RootVisual);
                listItemContextMenu.Open(point);
            }
            else
            {
                listItemContextMenu.Close();
            }
        }

        private void popupContextMenu_ItemClicked(object sender, MenuEventArgs args)
        {
            // Index 0 and 1 pick the two stacked modes, and any other index picks areas-only
            // vertical. Setting DisplayMode runs ApplyDisplayMode through its change callback.
            int index = popupContextMenu.Items.IndexOf(args.Item);
            if (index == 0)
            {
                this.DisplayMode = PivotDesignDisplayMode.FieldsAndAreasStacked;
                return;
            }
            if (index == 1)
            {
                this.DisplayMode = PivotDesignDisplayMode.AreasSectionOnlyStacked;
                return;
            }
            this.DisplayMode = PivotDesignDisplayMode.AreasSectionOnlyVertical;
        }

        /// <summary>
        /// Called when each style has been changed
        /// </summary>
        protected virtual void UpdateStyles()
        {
            // Needs the popup menu and the row and column list boxes. The other three list boxes
            // are used further down without their own check.
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            if (this.popupContextMenu == null)
            {
                return;
            }
            if (listBoxColumnArea == null)
            {
                return;
            }
            if (listBoxRowArea == null)
            {
                return;
            }
            popupContextMenu.ItemContainerStyle = this.ContextMenuItemStyle;
            // With no ListBoxStyle set, the style is taken from the editors assembly's theme. If
            // loading fails, the property stays null and the list boxes get a null style.
            if (this.ListBoxStyle == null)
            {
                try
                {
                    ResourceDictionary resourceDictionary = new ResourceDictionary();
                    resourceDictionary.Source = new Uri("/RalleLio.Silverlight.Editors;component/Themes/ListBoxStyle.xaml", UriKind.Relative);
                    Style defaultStyle = resourceDictionary["ListBoxStyle"] as Style;
                    if (defaultStyle != null)
                    {
                        ListBoxStyle = defaultStyle;
                    }
                }
                catch (Exception ex)
                {
                    // exceptions occur if the editors assembly is not in the directory or the assemblies
                    // are not loaded into the XAP
                }
            }


            // All five lists get the same list and item styles. A later change to these properties
            // does not restyle them unless this method runs again.
            listBoxColumnArea.Style = this.ListBoxStyle;
            listBoxColumnArea.ItemContainerStyle = this.ListBoxItemStyle;

            listBoxRowArea.Style = this.ListBoxStyle;
            listBoxRowArea.ItemContainerStyle = this.ListBoxItemStyle;

            listBoxFilterArea.Style = this.ListBoxStyle;
            listBoxFilterArea.ItemContainerStyle = this.ListBoxItemStyle;

            listBoxDataArea.Style = this.ListBoxStyle;
            listBoxDataArea.ItemContainerStyle = this.ListBoxItemStyle;

            listBoxFieldsArea.Style = this.ListBoxStyle;
            listBoxFieldsArea.ItemContainerStyle = this.ListBoxItemStyle;
        }
        /// <summary>
        /// Builds the drag image on each drag step and switches to the hand cursor. The cursor
        /// returns to the arrow in the drop handler.
        /// </summary>
        void dragDropManager_ItemDragging(object sender, DragFeedbackEventArgs e)
        {
            Border feedback = InitFeedback(e);
            e.FeedbackContent = feedback;
            this.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// The drag image is a bordered copy of the dragged item's content and template, so the
        /// original item stays in its list while it is dragged.
        /// </summary>
        private static Border InitFeedback(DragFeedbackEventArgs e)
        {
            Border feedback = new Border();
            feedback.Background = new SolidColorBrush(Color.FromArgb(255, 230, 230, 230));
            feedback.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 130, 130));
            feedback.BorderThickness = new Thickness(1);
            ContentPresenter cp = new ContentPresenter();
            ListBoxItem item = e.DragElement as ListBoxItem;
            ListBoxItem newItem = new ListBoxItem(item.Content);
            newItem.ContentTemplate = item.ContentTemplate;
            cp.Content = newItem;
            feedback.Child = cp;
            return feedback;
        }
        void dragDropManager_ItemDragStarting(object sender, DragCancelEventArgs e)
        { 
            // The dragged item's field object travels as the drag data.
            e.Data = e.DragElement.Tag;
        }
        void dragDropManager_DragDrop(object sender, DragEventArgs e)
        {
            // DropElement is expected to be a list box, since items are registered with AllowDrop
            // off. A drop elsewhere changes no list but still runs UpdatePivotTable.
            ListBox box = e.DropElement as ListBox;
            ListBoxItem item = e.DragElement as ListBoxItem;
            if (box != null)
            {
                // From the fields list: the drop is refused if the field already sits as a plain
                // BoundField in any area. Otherwise a new item with the same Content, Tag and Key
                // is added to the target, leaving the original in the fields list.
                if (item.ListBox == this.listBoxFieldsArea)
                {
                    if (e.DragElement.Tag != null)
                    {
                        if (ContainsDataField(this.listBoxFilterArea, (e.DragElement.Tag as BoundField).DataField))
                        {
                            return;
                        }
                        if (ContainsDataField(this.listBoxDataArea, (e.DragElement.Tag as BoundField).DataField))
                        {
                            return;
                        }
                        if (ContainsDataField(this.listBoxRowArea, (e.DragElement.Tag as BoundField).DataField))
                        {
                            return;
                        }
                        if (ContainsDataField(this.listBoxColumnArea, (e.DragElement.Tag as BoundField).DataField))
                        {
                            return;
                        }
                    }
                    // Dropping back onto the fields list does nothing. The new item needs its own
                    // drag registration, so every list is registered again before the rebuild.
                    if (box != item.ListBox)
                    {
                        ListBoxItem newItem = new ListBoxItem(item.Content);
                        newItem.ContentTemplate = this.ItemTemplate;
                        box.Items.Add(newItem);
                        newItem.Tag = item.Tag;
                        newItem.Key = item.Key;
                        dragDropManager.Clear();
                        InitializeDragDrop(listBoxRowArea);
                        InitializeDragDrop(listBoxFilterArea);
                        InitializeDragDrop(listBoxFieldsArea);
                        InitializeDragDrop(listBoxDataArea);
                        InitializeDragDrop(listBoxColumnArea);
                        UpdatePivotTable();
                    }  
                    return;
                }
                else
                {
                    // From an area: if the target already holds the field, the drop is refused,
                    // except when the target is the fields list, where the item just leaves its
                    // area. Otherwise the item moves to the end of the target, or is dropped
                    // entirely when the target is the fields list.
                    if (e.DragElement.Tag != null && ContainsDataField(box, (e.DragElement.Tag as BoundField).DataField))
                    {
                        if (box == this.listBoxFieldsArea && item.ListBox != this.listBoxFieldsArea)
                        {
                            item.ListBox.Items.Remove(item);
                            UpdatePivotTable();
                        }
                        return;
                    }
                    item.ListBox.Items.Remove(item);
                    if (box != listBoxFieldsArea)
                    {
                        box.Items.Add(item);
                    }
                }
                
            }
            UpdatePivotTable();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Makes listbox drag-drop able
        /// </summary>
        /// <param name="listBox">List box</param>
        public void InitializeDragDrop(ListBox listBox)
        {
            // The list box is registered as a drop target and each item as a drag source. Items
            // have AllowDrop off so that drops land on the list box, which is what the drop
            // handler expects.
            dragDropManager.AddDragDropElement(listBox, false);
            listBox.AllowDrop = true;
            foreach (ListBoxItem item in listBox.Items)
            {
                dragDropManager.AddDragDropElement(item);
                item.AllowDrop = false;
            }
        }

        Border splitter;
        Grid layout;

        /// <summary>
        /// Ends a resize. The min and max limits set at mouse-down stay on the row until
        /// ApplyDisplayMode clears them.
        /// </summary>
        private void splitter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            splitter.ReleaseMouseCapture();
            this.isSplitterResizing = false;
        }

        private void splitter_MouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            // Captures the mouse so the drag keeps tracking outside the splitter. Limits the top
            // row to between a quarter and three quarters of the control height: with ActualHeight
            // 400, that is 100 to 300. A pixel-sized row records its offset from the midpoint, so
            // a 250-pixel row gives initialDelta 50. A star-sized row keeps the previous offset,
            // which starts at 0.
            this.isSplitterResizing = true;
            this.splitter.CaptureMouse();
            this.splitterY = e.GetPosition(this).Y;

            GridLength height = layout.RowDefinitions[0].Height;

            layout.RowDefinitions[0].MinHeight = this.ActualHeight / 4;
            layout.RowDefinitions[0].MaxHeight = 3*this.ActualHeight / 4;
            if (height.GridUnitType == GridUnitType.Pixel)
            {
                this.initialDelta = height.Value - this.ActualHeight / 2;
            }

        }

        bool isSplitterResizing = false;
        double splitterY = 0;
        /// <summary>
        /// Occurs on a mouse move event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void splitter_MouseMove(object sender, MouseEventArgs e)
        {
            // Height is half the control height plus the drag distance plus the starting offset,
            // never below 0. Continuing the example, dragging 30 pixels down gives 200 + 30 + 50 =
            // 280. A 100-pixel drag would give 350, which the row's MaxHeight keeps at 300.
            if (this.isSplitterResizing)
            {
                double newY = e.GetPosition(this).Y;
                double delta = newY - splitterY;
                GridLength currentHeight = layout.RowDefinitions[0].Height;

                this.lastDelta = newY-this.lastY;
                this.lastY = newY;
                
                layout.RowDefinitions[0].Height = new GridLength(
                    Math.Max(0,this.ActualHeight/2 + delta + this.initialDelta),
                    GridUnitType.Pixel);
            }
            // The layout pass runs on every mouse move over the splitter, even when no resize is
            // in progress.
            layout.InvalidateMeasure();
            layout.UpdateLayout();
        }


        /// <summary>
        /// Occurs when the pivot table has been updated
        /// </summary>
        [Category("Action")]
        public event EventHandler PivotTableUpdated;


        /// <summary>
        /// Called when the pivot table has been updated
        /// </summary>
        protected virtual void OnPivotTableUpdated()
        {
            if (this.PivotTableUpdated != null)
            {
                this.PivotTableUpdated(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// lastDelta and lastY are updated on each drag step and zeroed by ApplyDisplayMode.
        /// initialDelta holds the top row's offset from half the control height at the start of a
        /// drag.
        /// </summary>
        double lastDelta = 0;
        double lastY = 0;
        double initialDelta = 0;

        /// <summary>
        /// Occurs when a value field text is needed
        /// </summary>
        [Category("Action")]
        public event PivotValueFieldTextNeededEventHandler PivotValueFieldTextNeeded;

        /// <summary>
        /// Called when a value field text is needed
        /// </summary>
        /// <param name="field">Value field</param>
        /// <returns>True if the need for the text is handled</returns>
        protected virtual bool OnPivotValueFieldTextNeeded(BoundValueField field)
        {
            // A subscriber can supply the text by setting Field.Text and Handled. Then this
            // returns true, and UpdatePivotTable leaves that text untouched.
            if (PivotValueFieldTextNeeded != null)
            {
                PivotValueFieldTextNeededEventArgs args = new PivotValueFieldTextNeededEventArgs();
                args.Field = field;
                args.Handled = false;
                this.PivotValueFieldTextNeeded(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            // Default text is the function name followed by the current text, formatted with the
            // current culture. A Function that prints as Sum on a field with text Amount gives
            // "Sum of Amount". Returning false lets UpdatePivotTable still replace the result with
            // a Key that differs from the DataField.
            field.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} of {1}", field.Function.ToString(), field.Text);
            return false;
        }

        /// <summary>
        /// Delegate defining the needed event handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        public delegate void PivotValueFieldTextNeededEventHandler(object sender,PivotValueFieldTextNeededEventArgs e);

        /// <summary>
        /// Event arguments
        /// </summary>
        public class PivotValueFieldTextNeededEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets a value indicating whether event is handled
            /// </summary>
            public bool Handled
            {
                // True tells OnPivotValueFieldTextNeeded that the handler has set Field.Text, so
                // neither the default prefix nor the Key override in UpdatePivotTable is applied.
                get;
                set;
            }
            /// <summary>
            /// Gets or sets the value field
            /// </summary>
            public BoundValueField Field
            {
                // The value field being built, already carrying its DataField and function. A
                // handler changes only its Text.
                get;
                set;
            }
        }
    }

}
