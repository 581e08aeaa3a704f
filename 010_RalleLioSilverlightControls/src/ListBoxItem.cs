using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item of a ListBox. It shows its Text when that is set, and its Content
    /// otherwise.
    /// </summary>
    [TemplatePart(Name = ListBoxItem.TextBlockName, Type = typeof(TextBlock))]
    [TemplatePart(Name = ListBoxItem.ContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    public class ListBoxItem : System.Windows.Controls.ListBoxItem
    {
        #region Fields

        /// <summary>
        /// The name of the text block that shows Text.
        /// </summary>
        private const string TextBlockName = "TextBlock";

        /// <summary>
        /// The name of the presenter that shows Content.
        /// </summary>
        private const string ContentPresenterName = "ContentPresenter";

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ListBoxItem), new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// The list that made or holds this item.
        /// </summary>
        internal ItemsControl selector;

        /// <summary>
        /// Whether the mouse is over the item.
        /// </summary>
        private bool isMouseOver;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the ListBoxItem class.
        /// </summary>
        public ListBoxItem()
        {
            this.DefaultStyleKey = typeof(ListBoxItem);
        }

        /// <summary>
        /// Creates a new item that shows the given content.
        /// </summary>
        public ListBoxItem(object content)
            : this()
        {
            this.Content = content;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the item's text. When it is set, it is shown in place of Content.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets the text block of the template that shows Text.
        /// </summary>
        protected internal TextBlock TextBlock { get; private set; }

        /// <summary>
        /// Gets the presenter of the template that shows Content.
        /// </summary>
        protected internal ContentPresenter ContentPresenter { get; private set; }

        /// <summary>
        /// Gets or sets a key that the item's owner uses to know the item.
        /// </summary>
        public object Key { get; set; }

        /// <summary>
        /// Gets the list that holds the item.
        /// </summary>
        public ListBox ListBox
        {
            get { return this.selector as ListBox ?? this.Parent as ListBox; }
        }

        #endregion Properties

        #region Methods

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBoxItem item = d as ListBoxItem;
            if (item != null)
            {
                item.DoTextPropertyChanged(item);
            }
        }

        /// <summary>
        /// Shows the new text of the item.
        /// </summary>
        /// <param name="item">The item whose text changed.</param>
        protected virtual void DoTextPropertyChanged(ListBoxItem item)
        {
            if (item.TextBlock != null)
            {
                item.TextBlock.Text = item.Text ?? string.Empty;
            }
            if (item.TextBlock != null && item.ContentPresenter != null)
            {
                item.SetContentVisibility();
            }
        }

        /// <summary>
        /// Shows the text block when Text is set, and the content presenter otherwise.
        /// </summary>
        protected void SetContentVisibility()
        {
            bool hasText = !string.IsNullOrEmpty(this.Text);
            this.TextBlock.Visibility = hasText ? Visibility.Visible : Visibility.Collapsed;
            this.ContentPresenter.Visibility = hasText ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Brings the visual states in line with the item's selection and the mouse.
        /// </summary>
        protected void SynchronizeForegrounds()
        {
            VisualStateManager.GoToState(this, this.isMouseOver ? "MouseOver" : "Normal", false);
            VisualStateManager.GoToState(this, this.IsSelected ? "Selected" : "Unselected", false);
        }

        /// <summary>
        /// Brings the visual states in line with the item's selection and the mouse.
        /// </summary>
        public void UpdateVisualStates()
        {
            this.SynchronizeForegrounds();
        }

        /// <summary>
        /// Finds the template parts and shows Text or Content.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.TextBlock = GetTemplateChild(TextBlockName) as TextBlock;
            this.ContentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            this.DoTextPropertyChanged(this);
            this.SynchronizeForegrounds();
        }

        /// <summary>
        /// Selects the item and tells the list that the mouse went down on it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.SynchronizeForegrounds();
            ListBox listBox = this.selector as ListBox;
            if (listBox != null)
            {
                listBox.OnItemMouseDown(new ListBoxMouseEventArgs(this, e, MouseButton.Left));
            }
        }

        /// <summary>
        /// Tells the list that the mouse went up on the item.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ListBox listBox = this.selector as ListBox;
            if (listBox != null)
            {
                listBox.OnItemMouseUp(new ListBoxMouseEventArgs(this, e, MouseButton.Left));
            }
        }

        /// <summary>
        /// Tells the list that the right mouse button went down on the item.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            ListBox listBox = this.selector as ListBox;
            if (listBox != null)
            {
                listBox.OnItemMouseDown(new ListBoxMouseEventArgs(this, e, MouseButton.Right));
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.isMouseOver = true;
            this.SynchronizeForegrounds();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.isMouseOver = false;
            this.SynchronizeForegrounds();
        }

        #endregion Methods
    }
}
