using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a menu whose items stand in a column, shown at a point by Open and hidden by
    /// Close, a click on an item or a click outside it. With IsPopupEnabled false it stands where
    /// it is placed, as the content of another control.
    /// </summary>
    public class ContextMenu : Menu
    {
        #region Fields

        /// <summary>
        /// Identifies the IsPopupEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPopupEnabledProperty = DependencyProperty.Register("IsPopupEnabled", typeof(bool),
            typeof(ContextMenu), new PropertyMetadata(true, OnIsPopupEnabledPropertyChanged));

        // hosts a menu that stands in no page
        private Popup popup;

        #endregion

        /// <summary>
        /// Creates a new instance of the class; it is hidden until it is opened.
        /// </summary>
        public ContextMenu()
        {
            DefaultStyleKey = typeof(ContextMenu);
            Visibility = Visibility.Collapsed;
        }

        #region Properties

        /// <summary>
        /// Gets or sets whether the menu is shown by Open and hidden by Close (true), or always
        /// stands where it is placed (false).
        /// </summary>
        public bool IsPopupEnabled
        {
            get { return (bool)GetValue(IsPopupEnabledProperty); }
            set { SetValue(IsPopupEnabledProperty, value); }
        }

        /// <summary>
        /// Gets whether the menu has been opened and not closed since.
        /// </summary>
        public bool IsOpened { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the menu at a point: a menu that stands in no page opens in its own popup, at the
        /// point in the root visual's coordinates; a menu placed in a Canvas moves to the point.
        /// </summary>
        /// <param name="point">Where the menu's top left corner goes.</param>
        public void Open(Point point)
        {
            if (IsPopupEnabled)
            {
                if (Parent == null || Parent == popup)
                {
                    if (popup == null)
                    {
                        popup = new Popup();
                    }
                    popup.HorizontalOffset = point.X;
                    popup.VerticalOffset = point.Y;
                    popup.Child = this;
                    popup.IsOpen = true;
                }
                else
                {
                    Canvas.SetLeft(this, point.X);
                    Canvas.SetTop(this, point.Y);
                }
                Visibility = Visibility.Visible;
            }
            IsOpened = true;
            WatchOutsideClicks(true);
            // keys come to the menu, so Escape closes it
            Focus();
        }

        /// <summary>
        /// Hides the menu and the drop-downs of its items.
        /// </summary>
        public void Close()
        {
            CloseDropDowns();
            WatchOutsideClicks(false);
            if (popup != null)
            {
                popup.IsOpen = false;
            }
            if (IsPopupEnabled)
            {
                Visibility = Visibility.Collapsed;
            }
            IsOpened = false;
        }

        internal override bool IsMenuOpen
        {
            get { return IsOpened || base.IsMenuOpen; }
        }

        internal override void CloseMenu()
        {
            Close();
        }

        private static void OnIsPopupEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu menu = (ContextMenu)d;
            menu.Visibility = (bool)e.NewValue && !menu.IsOpened ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
