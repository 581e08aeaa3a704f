using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a selection box whose items open in a drop-down list. The edit field shows the
    /// selected item, or the prompt text when nothing is selected.
    /// </summary>
    [TemplatePart(Name = ComboBox.PopupName, Type = typeof(Popup))]
    [TemplatePart(Name = ComboBox.PopupBorderChildName, Type = typeof(Grid))]
    [TemplatePart(Name = ComboBox.ContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = ComboBox.DropDownToggleName, Type = typeof(ComboBoxToggleButton))]
    [Description("Represents a selection control with a drop-down list.")]
    public class ComboBox : Control
    {
        #region Fields

        private const string PopupName = "Popup";
        private const string PopupBorderChildName = "PopupBorderChild";
        private const string ContentPresenterName = "ContentPresenter";
        private const string DropDownToggleName = "DropDownToggle";

        /// <summary>
        /// Identifies the IsDropDownOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ComboBox), new PropertyMetadata(false, OnIsDropDownOpenPropertyChanged));

        /// <summary>
        /// Identifies the PromptText dependency property.
        /// </summary>
        public static readonly DependencyProperty PromptTextProperty = DependencyProperty.Register("PromptText", typeof(string), typeof(ComboBox), new PropertyMetadata(string.Empty, OnPromptTextPropertyChanged));

        private readonly ListBox listBox = new ListBox();
        private Popup popup;
        private ContentPresenter contentPresenter;
        private ComboBoxToggleButton toggleButton;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the ComboBox class.
        /// </summary>
        public ComboBox()
        {
            this.DefaultStyleKey = typeof(ComboBox);
            this.listBox.associatedComboBox = this;
            this.listBox.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
        }

        /// <summary>
        /// Occurs when the selected item changes.
        /// </summary>
        [Category("Action")]
        public event SelectionChangedEventHandler SelectionChanged;

        #region Properties

        /// <summary>
        /// Gets the items of the combo box.
        /// </summary>
        public ItemCollection Items
        {
            get { return this.listBox.Items; }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return this.listBox.SelectedItem; }
            set { this.listBox.SelectedItem = value; }
        }

        /// <summary>
        /// Gets or sets the index of the selected item, or -1.
        /// </summary>
        public int SelectedIndex
        {
            get { return this.listBox.SelectedIndex; }
            set { this.listBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Gets or sets whether the drop-down list is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text the edit field shows while nothing is selected.
        /// </summary>
        public string PromptText
        {
            get { return (string)GetValue(PromptTextProperty); }
            set { SetValue(PromptTextProperty, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Shows the content in the edit field in place of the selected item.
        /// </summary>
        /// <param name="content">The content to show.</param>
        public void SetEditFieldContent(object content)
        {
            if (this.contentPresenter != null)
            {
                this.contentPresenter.Content = content;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.toggleButton != null)
            {
                this.toggleButton.Click -= new RoutedEventHandler(toggleButton_Click);
            }
            Panel listHost = this.listBox.Parent as Panel;
            if (listHost != null)
            {
                listHost.Children.Remove(this.listBox);
            }
            this.popup = GetTemplateChild(PopupName) as Popup;
            this.contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            this.toggleButton = GetTemplateChild(DropDownToggleName) as ComboBoxToggleButton;
            Grid popupBorderChild = GetTemplateChild(PopupBorderChildName) as Grid;
            if (popupBorderChild != null)
            {
                popupBorderChild.Children.Add(this.listBox);
            }
            if (this.toggleButton != null)
            {
                this.toggleButton.IsTabStop = false;
                this.toggleButton.Click += new RoutedEventHandler(toggleButton_Click);
            }
            this.ShowSelection();
            this.ApplyIsDropDownOpen();
        }

        private void toggleButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsDropDownOpen = this.toggleButton.IsChecked == true;
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ShowSelection();
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }

        private static void OnPromptTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBox)d).ShowSelection();
        }

        private static void OnIsDropDownOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBox)d).ApplyIsDropDownOpen();
        }

        /// <summary>
        /// Opens or closes the popup below the edit field.
        /// </summary>
        private void ApplyIsDropDownOpen()
        {
            if (this.popup != null)
            {
                this.popup.VerticalOffset = this.ActualHeight;
                this.popup.IsOpen = this.IsDropDownOpen;
            }
            if (this.toggleButton != null)
            {
                this.toggleButton.IsChecked = this.IsDropDownOpen;
            }
        }

        /// <summary>
        /// Shows the selected item in the edit field: an item's Text, a content that is no element,
        /// or the prompt text when nothing is selected.
        /// </summary>
        private void ShowSelection()
        {
            if (this.contentPresenter == null)
            {
                return;
            }
            object selected = this.SelectedItem;
            ListBoxItem item = selected as ListBoxItem;
            if (selected == null)
            {
                this.contentPresenter.Content = this.PromptText;
            }
            else if (item == null)
            {
                this.contentPresenter.Content = selected;
            }
            else if (!string.IsNullOrEmpty(item.Text))
            {
                this.contentPresenter.Content = item.Text;
            }
            else if (!(item.Content is UIElement))
            {
                this.contentPresenter.Content = item.Content;
            }
        }

        #endregion Methods
    }
}
