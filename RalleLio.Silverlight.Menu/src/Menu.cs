using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a menu bar: its root items stand in a row, and a click on one drops its sub items
    /// down. A click on an item without sub items raises ItemClicked and closes the drop-downs.
    /// </summary>
    public class Menu : ItemsControl
    {
        #region Fields

        /// <summary>
        /// Identifies the ItemContainerStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style),
            typeof(Menu), new PropertyMetadata(null, OnItemContainerStylePropertyChanged));

        // the element that a click outside the menu is watched on, while something is open
        private UIElement outsideClickRoot;
        private bool watchOutsideClicks;

        #endregion

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public Menu()
        {
            DefaultStyleKey = typeof(Menu);
        }

        #region Events

        /// <summary>
        /// Occurs when an item without sub items, at any level, has been clicked.
        /// </summary>
        public event MenuEventHandler ItemClicked;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the style that the menu's own items get when they have none.
        /// </summary>
        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        #endregion

        #region Items

        /// <summary>
        /// The items learn the menu they belong to.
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
                    menuItem.ParentMenu = this;
                    menuItem.ParentItem = null;
                }
            }
        }

        /// <summary>
        /// An item without a style of its own gets ItemContainerStyle.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            MenuItem menuItem = element as MenuItem;
            if (menuItem != null && menuItem.Style == null && ItemContainerStyle != null)
            {
                menuItem.Style = ItemContainerStyle;
            }
        }

        private static void OnItemContainerStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (object item in ((Menu)d).Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null && (menuItem.Style == null || menuItem.Style == e.OldValue))
                {
                    menuItem.Style = (Style)e.NewValue;
                }
            }
        }

        #endregion

        #region Opening and closing

        /// <summary>
        /// Raises the ItemClicked event.
        /// </summary>
        protected virtual void OnItemClicked(MenuEventArgs args)
        {
            if (ItemClicked != null)
            {
                ItemClicked(this, args);
            }
        }

        /// <summary>
        /// Called by an item without sub items when it has been clicked.
        /// </summary>
        internal void NotifyItemClicked(MenuItem item)
        {
            OnItemClicked(new MenuEventArgs(item));
            CloseMenu();
        }

        /// <summary>
        /// Called by a root item when its drop-down opens: the other root items close theirs.
        /// </summary>
        internal void NotifyDropDownOpened(MenuItem opened)
        {
            foreach (object item in Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null && menuItem != opened)
                {
                    menuItem.IsDropDownOpen = false;
                }
            }
            WatchOutsideClicks(true);
        }

        /// <summary>
        /// Closes what is open: for a menu bar, the drop-downs of its items.
        /// </summary>
        internal virtual void CloseMenu()
        {
            CloseDropDowns();
            WatchOutsideClicks(false);
        }

        /// <summary>
        /// Whether a drop-down of an item is open.
        /// </summary>
        internal virtual bool IsMenuOpen
        {
            get
            {
                foreach (object item in Items)
                {
                    MenuItem menuItem = item as MenuItem;
                    if (menuItem != null && menuItem.IsDropDownOpen)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Closes the drop-downs of the items, with their own.
        /// </summary>
        internal void CloseDropDowns()
        {
            foreach (object item in Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    menuItem.IsDropDownOpen = false;
                }
            }
        }

        /// <summary>
        /// While something is open, a left click on the page outside the menu closes it. The
        /// watch begins after the input that opened the menu has been handled.
        /// </summary>
        internal void WatchOutsideClicks(bool watch)
        {
            watchOutsideClicks = watch;
            if (outsideClickRoot != null)
            {
                outsideClickRoot.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnOutsideMouseLeftButtonDown));
                outsideClickRoot = null;
            }
            if (watch)
            {
                Dispatcher.BeginInvoke(new Action(BeginWatchingOutsideClicks));
            }
        }

        private void BeginWatchingOutsideClicks()
        {
            if (!watchOutsideClicks || outsideClickRoot != null || Application.Current == null || Application.Current.RootVisual == null)
            {
                return;
            }
            outsideClickRoot = Application.Current.RootVisual;
            outsideClickRoot.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnOutsideMouseLeftButtonDown), true);
        }

        private void OnOutsideMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            for (DependencyObject element = e.OriginalSource as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element == this)
                {
                    return;
                }
            }
            CloseMenu();
        }

        /// <summary>
        /// Escape closes what is open.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            CloseOnEscape(e);
        }

        /// <summary>
        /// Escape closes what is open; a key that closes nothing goes on.
        /// </summary>
        internal void CloseOnEscape(KeyEventArgs e)
        {
            if (!e.Handled && e.Key == Key.Escape && IsMenuOpen)
            {
                CloseMenu();
                e.Handled = true;
            }
        }

        #endregion
    }
}
