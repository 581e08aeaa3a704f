/*
 * A list box item with a check state, which it toggles on left mouse clicks. It copies its
 * IsThreeState value into the CheckBox template part and reports every IsChecked change to the
 * owning CheckedListBox. On a click it first notes whether the owner's SelectedIndex moved since
 * this item's last click, then lets the base class handle the click. DoCheck then decides whether
 * to toggle: always when the owner's CheckOnClick is true, otherwise only when the click leaves
 * the selection unchanged on an item that is already selected. While the checkedListBox link is
 * null, clicks never toggle and changes go unreported.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
namespace RalleLio.Silverlight.Controls
{
    public class CheckedListBoxItem : ListBoxItem
    {
        #region Fields

        private const string CheckBoxName = "CheckBox";
        internal CheckedListBox checkedListBox;
        private CheckBox checkBox;
        /// <summary>
        /// Set on a click when the owner's selection differs from the index recorded at this item's
        /// previous click; DoCheck reads it and clears it.
        /// </summary>
        private bool selectionChanged;
        /// <summary>
        /// Owner SelectedIndex recorded after this item's last click; it is 0 before any click.
        /// </summary>
        private int selectedIndex;

        #endregion

        #region Static

        /// <summary>
        /// IsThreeState dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty =
            DependencyProperty.Register("IsThreeState", typeof(bool), typeof(CheckedListBoxItem),
            new PropertyMetadata(false,
            new PropertyChangedCallback(OnIsThreeStatePropertyChanged)));

        /// <summary>
        /// IsChecked dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(CheckedListBoxItem),
            new PropertyMetadata(false,
            new PropertyChangedCallback(OnIsCheckedChanged)));

        /// <summary>
        /// Called when the value of the IsThreeState dependency property changes.
        /// </summary>
        private static void OnIsThreeStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckedListBoxItem item = (CheckedListBoxItem)d;
            // The template part is missing until OnApplyTemplate runs, so the value is copied
            // there as well.
            if (item != null && item.CheckBox != null)
            {
                item.CheckBox.IsThreeState = item.IsThreeState;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the item has 3 states.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets whether the item has 3 states.")]
        public bool IsThreeState
        {
            get { return (bool)GetValue(IsThreeStateProperty); }
            set { SetValue(IsThreeStateProperty, value); }
        }

        /// <summary>
        /// Gets the checkBox Element 
        /// </summary>
        public CheckBox CheckBox
        {
            get { return checkBox; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public CheckedListBoxItem()
        {
            this.DefaultStyleKey = typeof(CheckedListBoxItem);
        }

        /// <summary>
        /// Gets or sets whether the item is checked
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return (bool?)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            CheckedListBox checkedListBox = this.checkedListBox;
            selectionChanged = false;
            // Sampled before the base call, because that call may move the selection.
            if (this.checkedListBox != null && selectedIndex != this.checkedListBox.SelectedIndex)
            {
                selectionChanged = true;
            }
            base.OnMouseLeftButtonDown(e);
            if(checkedListBox != null)
            {
                // Example: the cached index is 0 and the owner is at 2. Clicking item 5 sets
                // selectionChanged; if the base call selects it, 5 is cached and this click only
                // selects. A second click finds 5 equal to 5 and toggles.
                selectedIndex = this.checkedListBox.SelectedIndex;
                DoCheck(checkedListBox);
            }
        }

        /// <summary>
        /// Called when the item has been toggled.
        /// </summary>
        public virtual void OnToggle()
        {
            // In three-state mode false becomes true, true becomes null and null becomes false;
            // otherwise true becomes false, false becomes true and null becomes false.
            bool? isChecked = this.IsChecked;
            if (isChecked == true)
            {
                this.IsChecked = this.IsThreeState ? (bool?)null : false;
            }
            else
            {
                this.IsChecked = isChecked != null;
            }

        }

        protected virtual void DoCheck(CheckedListBox checkedListBox)
        {
            if (checkedListBox.CheckOnClick == true)
            {
                PerformCheck();
            }
            else
            {
                // With CheckOnClick off, a click that changed the selection only selects the item,
                // and the flag is then reset.
                if (!selectionChanged)
                {
                    if (this.IsSelected)
                    {
                        PerformCheck();
                    }
                }
                else
                {
                    selectionChanged = false;
                }
            }
        }

        private void PerformCheck()
        {
            if (this.IsThreeState)
            {
                OnToggle();                
            }
            else
            {
                // A null left over from three-state use is not changed on this path.
                if (this.IsChecked == false)
                {
                    this.IsChecked = true;
                }
                else if (this.IsChecked == true)
                {
                    this.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Called when the value of the IsChecked dependency property changes.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckedListBoxItem item = d as CheckedListBoxItem;
            if (item != null)
            {
                CheckedListBox checkedListBox = item.checkedListBox;
                if (checkedListBox != null)
                {
                    // Runs on every value change, including values set from code or bindings, not
                    // only on clicks.
                    checkedListBox.OnCheckedChanged(new CheckedChangedEventArgs(item));
                }
            }
        }

        protected override void DoTextPropertyChanged(ListBoxItem item)
        {
            base.DoTextPropertyChanged(item);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Optional template part; when it is absent, IsThreeState is not forwarded and
            // CheckBox returns null.
            this.checkBox = GetTemplateChild(CheckBoxName) as CheckBox;
            if (this.TextBlock != null && this.ContentPresenter != null)
            {
                SetContentVisibility();
            }
            SynchronizeForegrounds();

            if (this.checkBox != null)
            {
                // Makes bindings inside the check box resolve against this item.
                this.checkBox.DataContext = this;
                // Picks up an IsThreeState value set before the template existed, when the change
                // callback had no check box to update.
                this.checkBox.IsThreeState = IsThreeState;
            }
        }

        #endregion
    }
}
