using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Examples.Menu
{
    /// <summary>
    /// This example shows how to create a menu at runtime from code.
    /// </summary>
    [CategoryAttribute("RalleLio.Silverlight.Examples")]
    public partial class CreateByCode : UserControl
    {
        #region Fields

        // caches the resource dictionaries
        private ResourceDictionary menuItemResourceDictionary;
        private ResourceDictionary menuResourceDictionary;

        // reference to menu control
        private RalleLio.Silverlight.Controls.Menu menu = new RalleLio.Silverlight.Controls.Menu();

        #endregion

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public CreateByCode()
        {
            InitializeComponent();

            // CreateMenu reads LayoutRoot and DisplayArea, which exist only after
            // InitializeComponent, so this call must stay after it.
            CreateMenu();
        }

        /// <summary>
        /// Creates the menu at runtime.
        /// </summary>
        private void CreateMenu()
        {
            // cache the resource dictionaries
            menuItemResourceDictionary = LayoutRoot.Resources.MergedDictionaries[0];
            // The merged dictionaries are read by index, so the item styles must stay first and
            // the menu styles second in the XAML; swapping them makes every style lookup below
            // fail.
            menuResourceDictionary = LayoutRoot.Resources.MergedDictionaries[1];

            // The menu is placed before its size and style are set; the Canvas.Left and Canvas.Top
            // values only take effect because DisplayArea hosts a Canvas.
            DisplayArea.Child = menu;

            //set the menu position inside the canvas
            menu.SetValue(Canvas.LeftProperty, 5d);
            menu.SetValue(Canvas.TopProperty, 5d);

            //set the menu width and height
            menu.Width = 375;
            menu.Height = 20;

            // set the alignment of the menu inside the containing panel(Canvas in this case)
            menu.VerticalAlignment = VerticalAlignment.Top;
            menu.HorizontalAlignment = HorizontalAlignment.Left;

            // apply theme's style to the menu
            menu.Style = (Style)menuResourceDictionary["OfficeBlackMenuStyle"];

            // create root menu items
            MenuItem rootItem1 = CreateRootMenuItem("File");
            // The root and sub items need menuItemResourceDictionary, so they can only be created
            // after the dictionaries are cached above.
            MenuItem rootItem2 = CreateRootMenuItem("Edit");

            // add the root menu items to the menu
            menu.Items.Add(rootItem1);
            menu.Items.Add(rootItem2);

            // add sub items to be part of the File menu item
            MenuItem subItem1 = CreateMenuItem("New");
            MenuItem subItem2 = CreateMenuItem("Open");
            MenuItem subItem3 = CreateMenuItem("Add");
            // An item with empty text acts purely as a separator; its text is never shown.
            MenuItem subItem4 = CreateMenuItem("");
            subItem4.IsSeparator = true;
            MenuItem subItem5 = CreateMenuItemWithImage("Save All", "images/mail.png");
            MenuItem subItem6 = CreateMenuItem("Close");
            MenuItem subItem7 = CreateMenuItem("");
            subItem7.IsSeparator = true;
            MenuItem subItem8 = CreateMenuItem("Exit");
            
            rootItem1.Items.Add(subItem1);
            rootItem1.Items.Add(subItem2);
            rootItem1.Items.Add(subItem3);
            rootItem1.Items.Add(subItem4);
            rootItem1.Items.Add(subItem5);
            // subItem6 ("Close") is created but not added, so the File menu shows New, Open, Add,
            // separator, Save All, separator, Exit.
            rootItem1.Items.Add(subItem7);
            rootItem1.Items.Add(subItem8);

            // add sub items to be part of the Edit menu item
            MenuItem subItem19 = CreateMenuItem("Undo");
            MenuItem subItem10 = CreateMenuItem("Redo");
            MenuItem subItem11 = CreateMenuItem("Cut");
            MenuItem subItem12 = CreateMenuItem("Copy");
            MenuItem subItem13 = CreateMenuItem("Paste");

            rootItem2.Items.Add(subItem19);
            rootItem2.Items.Add(subItem10);
            rootItem2.Items.Add(subItem11);
            rootItem2.Items.Add(subItem12);
            rootItem2.Items.Add(subItem13);

            Loaded += new RoutedEventHandler(CreateByCode_Loaded);
        }
        /// <summary>
        /// Occurs when the UserControl has been fully loaded.
        /// </summary>
        /// <param name="sender">The source of the event, that is the UserControl.</param>
        /// <param name="e">An instance of RoutedEventArgs that contains the event data.</param>
        void CreateByCode_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Creates menu item which represents the root menu item - one which hosts other items.
        /// </summary>
        /// <param name="text">The text in the new menu item.</param>
        /// <returns></returns>
        private MenuItem CreateRootMenuItem(string text)
        {
            // Root items get a padding of 3 on every side; sub items use 65 on the right to leave
            // room for shortcut text.
            return new MenuItem(text) { Padding = new Thickness(3, 3, 3, 3), Style = (Style)menuItemResourceDictionary["OfficeBlackMenuItemStyle"] };
        }
        /// <summary>
        /// Creates menu item with text and image.
        /// </summary>
        /// <param name="text">The text in the new menu item.</param>
        /// <param name="imagePath">The path to the image to show.</param>
        /// <returns></returns>
        private MenuItem CreateMenuItemWithImage(string text, string imagePath)
        {
            MenuItem item = new MenuItem(text);
            // set desired space between the text and the shortcut text
            item.Padding = new Thickness(5, 5, 65, 5);

            // apply theme's style to the menu item
            item.Style = (Style)menuItemResourceDictionary["OfficeBlackMenuItemStyle"];
            
            // load menu item template
            DataTemplate template = (DataTemplate)LayoutRoot.Resources["MenuWithImageTemplate"];
            // The template root must be a Grid whose first child is a TextBlock and whose second
            // is an Image; any other layout breaks the casts and indexes below.
            System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)template.LoadContent();

            // change the text and image
            TextBlock itemText = grid.Children[0] as TextBlock;
            Image itemIcon = grid.Children[1] as Image;

            itemText.Text = text;

            // The relative path resolves against the application package, so the image file must
            // ship with it.
            BitmapImage img = new BitmapImage(new Uri(imagePath, UriKind.Relative));
            itemIcon.Source = img;

            // set it as adata template which will host the image and the text
            item.Header = grid;

            return item;
        }
        /// <summary>
        /// Creates a menu item to be used inside the menu.
        /// </summary>
        /// <param name="text">The text in the new menu item.</param>
        /// <returns></returns>
        private MenuItem CreateMenuItem(string text)
        {
            MenuItem item = new MenuItem(text);

            // set desired space between the text and the shortcut text
            item.Padding = new Thickness(5, 5, 65, 5);

            // apply theme's style to the menu item
            item.Style = (Style)menuItemResourceDictionary["OfficeBlackMenuItemStyle"];
            // load menu item template
            DataTemplate template = (DataTemplate)LayoutRoot.Resources["MenuItemTemplate"];
            // Each call loads a fresh copy of the template, so no two items share a header
            // element.
            System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)template.LoadContent();

            // change the text
            TextBlock itemText = grid.Children[0] as TextBlock;

            // The template's first child must be a TextBlock, or the "as" cast yields null and
            // this line throws.
            itemText.Text = text;

            // set it as a data template which will host the text
            item.Header = grid;

            return item;
        }
        /// <summary>
        /// Occurs when shortcut has been pressed and application/menu must recognize it.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">ShortcutKeyEventArgs - defines event data for the event of 
        /// a shortcut key has been pressed.</param>
        private void Menu_ShortcutKeyPressed(object sender, ShortcutKeyEventArgs args)
        {
        }
    }
}
