using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item of a Menu or a ContextMenu: a text or any header, an optional check mark,
    /// or a separator line; its own items drop down when it is clicked.
    /// </summary>
    [TemplatePart(Name = HeaderPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = ImageAreaName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = CheckMarkName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = SeparatorName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = DropDownPopupName, Type = typeof(Popup))]
    [TemplatePart(Name = DropDownBorderName, Type = typeof(FrameworkElement))]
    public class MenuItem : ItemsControl
    {
        #region Fields

        private const string HeaderPresenterName = "HeaderPresenter";
        private const string ImageAreaName = "ImageArea";
        private const string CheckMarkName = "CheckMark";
        private const string SeparatorName = "Separator";
        private const string DropDownPopupName = "DropDownPopup";
        private const string DropDownBorderName = "DropDownBorder";

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(MenuItem), new PropertyMetadata("", OnAppearancePropertyChanged));

        /// <summary>
        /// Identifies the Header dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object),
            typeof(MenuItem), new PropertyMetadata(null, OnAppearancePropertyChanged));

        /// <summary>
        /// Identifies the IsSeparator dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSeparatorProperty = DependencyProperty.Register("IsSeparator", typeof(bool),
            typeof(MenuItem), new PropertyMetadata(false, OnAppearancePropertyChanged));

        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool),
            typeof(MenuItem), new PropertyMetadata(false, OnAppearancePropertyChanged));

        /// <summary>
        /// Identifies the AllowCheckState dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowCheckStateProperty = DependencyProperty.Register("AllowCheckState", typeof(bool),
            typeof(MenuItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsImageAreaVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsImageAreaVisibleProperty = DependencyProperty.Register("IsImageAreaVisible", typeof(bool),
            typeof(MenuItem), new PropertyMetadata(true, OnAppearancePropertyChanged));

        /// <summary>
        /// Identifies the DropDownWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double),
            typeof(MenuItem), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the UseBoundaryDetection dependency property.
        /// </summary>
        public static readonly DependencyProperty UseBoundaryDetectionProperty = DependencyProperty.Register("UseBoundaryDetection", typeof(bool),
            typeof(MenuItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the UseApplicationBoundariesDetection dependency property.
        /// </summary>
        public static readonly DependencyProperty UseApplicationBoundariesDetectionProperty = DependencyProperty.Register("UseApplicationBoundariesDetection", typeof(bool),
            typeof(MenuItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the Command dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand),
            typeof(MenuItem), new PropertyMetadata(null));

        private ContentPresenter headerPresenter;
        private FrameworkElement imageArea;
        private FrameworkElement checkMark;
        private FrameworkElement separator;
        private Popup dropDownPopup;
        private FrameworkElement dropDownBorder;
        private bool isDropDownOpen;

        #endregion

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public MenuItem()
        {
            DefaultStyleKey = typeof(MenuItem);
        }

        /// <summary>
        /// Creates a new item that shows a text.
        /// </summary>
        /// <param name="text">The text of the item.</param>
        public MenuItem(string text)
            : this()
        {
            Text = text;
        }

        #region Events

        /// <summary>
        /// Occurs when the item, which has no sub items, has been clicked.
        /// </summary>
        public event EventHandler Click;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text of the item, shown when it has no Header.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets what the item shows in place of its text: an element or a value.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the item is a separator line, which can't be chosen.
        /// </summary>
        public bool IsSeparator
        {
            get { return (bool)GetValue(IsSeparatorProperty); }
            set { SetValue(IsSeparatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the item shows its check mark.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether a click on the item turns its check mark on or off.
        /// </summary>
        public bool AllowCheckState
        {
            get { return (bool)GetValue(AllowCheckStateProperty); }
            set { SetValue(AllowCheckStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the column left of the header, where the check mark stands, is shown.
        /// </summary>
        public bool IsImageAreaVisible
        {
            get { return (bool)GetValue(IsImageAreaVisibleProperty); }
            set { SetValue(IsImageAreaVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the drop-down of the item's sub items; NaN sizes it to them.
        /// </summary>
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop-down is kept inside the application's bounds.
        /// </summary>
        public bool UseBoundaryDetection
        {
            get { return (bool)GetValue(UseBoundaryDetectionProperty); }
            set { SetValue(UseBoundaryDetectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop-down is kept inside the application's root visual.
        /// </summary>
        public bool UseApplicationBoundariesDetection
        {
            get { return (bool)GetValue(UseApplicationBoundariesDetectionProperty); }
            set { SetValue(UseApplicationBoundariesDetectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that a click on the item executes.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The menu that the item stands in, for a root item.
        /// </summary>
        internal Menu ParentMenu { get; set; }

        /// <summary>
        /// The item whose drop-down the item stands in, for a sub item.
        /// </summary>
        internal MenuItem ParentItem { get; set; }

        /// <summary>
        /// The menu at the top of the item's chain of parents.
        /// </summary>
        internal Menu RootMenu
        {
            get
            {
                MenuItem top = this;
                while (top.ParentItem != null)
                {
                    top = top.ParentItem;
                }
                return top.ParentMenu;
            }
        }

        /// <summary>
        /// Gets or sets whether the drop-down of the sub items is open; closing it closes theirs.
        /// </summary>
        internal bool IsDropDownOpen
        {
            get { return isDropDownOpen; }
            set
            {
                if (value && Items.Count == 0 || isDropDownOpen == value)
                {
                    return;
                }
                isDropDownOpen = value;
                if (!value)
                {
                    CloseSubItems(null);
                }
                ApplyDropDown();
            }
        }

        #endregion

        #region Template

        /// <summary>
        /// Finds the template's parts and shows the item's state in them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            headerPresenter = GetTemplateChild(HeaderPresenterName) as ContentPresenter;
            imageArea = GetTemplateChild(ImageAreaName) as FrameworkElement;
            checkMark = GetTemplateChild(CheckMarkName) as FrameworkElement;
            separator = GetTemplateChild(SeparatorName) as FrameworkElement;
            dropDownPopup = GetTemplateChild(DropDownPopupName) as Popup;
            dropDownBorder = GetTemplateChild(DropDownBorderName) as FrameworkElement;
            UpdateAppearance();
        }

        private static void OnAppearancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MenuItem)d).UpdateAppearance();
        }

        /// <summary>
        /// A separator shows its line alone; other items their header (or text) and check mark.
        /// </summary>
        private void UpdateAppearance()
        {
            if (headerPresenter != null)
            {
                headerPresenter.Content = Header ?? Text;
                headerPresenter.Visibility = IsSeparator ? Visibility.Collapsed : Visibility.Visible;
            }
            if (separator != null)
            {
                separator.Visibility = IsSeparator ? Visibility.Visible : Visibility.Collapsed;
            }
            if (imageArea != null)
            {
                imageArea.Visibility = IsImageAreaVisible && !IsSeparator ? Visibility.Visible : Visibility.Collapsed;
            }
            if (checkMark != null)
            {
                checkMark.Visibility = IsChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// The sub items learn the item they belong to.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.NewItems == null)
            {
                return;
            }
            foreach (object item in e.NewItems)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    menuItem.ParentItem = this;
                    menuItem.ParentMenu = null;
                }
            }
        }

        /// <summary>
        /// Closes the drop-downs of the sub items but one.
        /// </summary>
        private void CloseSubItems(MenuItem except)
        {
            foreach (object item in Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null && menuItem != except)
                {
                    menuItem.IsDropDownOpen = false;
                }
            }
        }

        #endregion

        #region Drop-down

        /// <summary>
        /// Opens or closes the popup: below a root item of a menu bar, right of any other item.
        /// </summary>
        private void ApplyDropDown()
        {
            ApplyTemplate();
            if (dropDownPopup == null)
            {
                return;
            }
            if (isDropDownOpen)
            {
                bool below = ParentItem == null && ParentMenu != null && !(ParentMenu is ContextMenu);
                dropDownPopup.HorizontalOffset = below ? 0 : ActualWidth;
                dropDownPopup.VerticalOffset = below ? ActualHeight : 0;
                if (dropDownBorder != null)
                {
                    dropDownBorder.Width = DropDownWidth;
                }
                if (UseBoundaryDetection || UseApplicationBoundariesDetection)
                {
                    KeepDropDownInside();
                }
            }
            dropDownPopup.IsOpen = isDropDownOpen;
        }

        /// <summary>
        /// A drop-down that would pass the right or bottom edge of the application's root visual
        /// is moved back inside it.
        /// </summary>
        private void KeepDropDownInside()
        {
            FrameworkElement root = Application.Current == null ? null : Application.Current.RootVisual as FrameworkElement;
            if (root == null || dropDownBorder == null)
            {
                return;
            }
            dropDownBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Point at = TransformToVisual(root).Transform(new Point(dropDownPopup.HorizontalOffset, dropDownPopup.VerticalOffset));
            double overRight = at.X + dropDownBorder.DesiredSize.Width - root.ActualWidth;
            double overBottom = at.Y + dropDownBorder.DesiredSize.Height - root.ActualHeight;
            if (overRight > 0)
            {
                dropDownPopup.HorizontalOffset -= overRight;
            }
            if (overBottom > 0)
            {
                dropDownPopup.VerticalOffset -= overBottom;
            }
        }

        #endregion

        #region Input

        /// <summary>
        /// The press belongs to the item: the elements under the menu don't take it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

        /// <summary>
        /// A click opens or closes the sub items' drop-down; on an item without sub items it is
        /// a choice. A separator or a disabled item can't be chosen.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled)
            {
                return;
            }
            e.Handled = true;
            if (!IsEnabled || IsSeparator)
            {
                return;
            }
            if (Items.Count > 0)
            {
                IsDropDownOpen = !IsDropDownOpen;
                if (IsDropDownOpen)
                {
                    if (ParentItem != null)
                    {
                        ParentItem.CloseSubItems(this);
                    }
                    else if (ParentMenu != null)
                    {
                        ParentMenu.NotifyDropDownOpened(this);
                    }
                }
                return;
            }
            OnClick();
        }

        /// <summary>
        /// Turns the check mark over when AllowCheckState is set, raises Click, executes the
        /// Command and lets the menu report the choice and close.
        /// </summary>
        protected virtual void OnClick()
        {
            if (AllowCheckState)
            {
                IsChecked = !IsChecked;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
            Menu menu = RootMenu;
            if (menu != null)
            {
                menu.NotifyItemClicked(this);
            }
        }

        /// <summary>
        /// Escape closes the menu that the item stands in.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Menu menu = RootMenu;
            if (menu != null)
            {
                menu.CloseOnEscape(e);
            }
        }

        #endregion
    }
}
