using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A tab of a TabControl: its header sits in the tab strip, and its content is shown in the
    /// control's content area while the tab is selected.
    /// </summary>
    public class TabItem : TabItemBase
    {
        #region Dependency Properties

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(TabItem), new PropertyMetadata(false, OnIsSelectedChanged));

        #endregion

        #region Fields

        /// <summary>
        /// The border thickness that the template was applied with; the selected tab opens the side
        /// that faces the content.
        /// </summary>
        protected Thickness borderThickness;

        private bool borderThicknessTaken;

        #endregion

        #region Constructors

        public TabItem()
        {
            DefaultStyleKey = typeof(TabItem);
        }

        /// <summary>
        /// Creates a tab with the text in its header.
        /// </summary>
        public TabItem(string text)
            : this()
        {
            Text = text;
        }

        #endregion

        #region Properties

        [Category("Common Properties")]
        [Description("Gets or sets whether the tab is the selected one of its TabControl.")]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets the parent TabControl.
        /// </summary>
        [Browsable(false)]
        [Description("Gets the parent TabControl.")]
        public TabControl TabControl
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as TabControl; }
        }

        internal override bool ShowsPressed
        {
            get { return base.ShowsPressed || IsSelected; }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (!borderThicknessTaken)
            {
                borderThicknessTaken = true;
                borderThickness = BorderThickness;
            }
            UpdateBorder();
        }

        protected override void OnClick()
        {
            base.OnClick();
            TabControl tabControl = TabControl;
            if (tabControl != null)
            {
                tabControl.OnTabClicked(this);
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            TabControl tabControl = TabControl;
            if (IsSelected && tabControl != null)
            {
                tabControl.ShowSelectedContent();
            }
        }

        #endregion

        #region Methods

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabItem item = (TabItem)d;
            TabControl tabControl = item.TabControl;
            if ((bool)e.NewValue && tabControl != null)
            {
                tabControl.SelectContainer(item);
            }
            item.UpdateBorder();
            item.UpdateVisualState();
        }

        /// <summary>
        /// The selected tab opens its border towards the content; the others keep their own.
        /// </summary>
        internal void UpdateBorder()
        {
            if (!borderThicknessTaken)
            {
                return;
            }
            if (IsSelected)
            {
                ApplyTabAlignmentBorder();
            }
            else
            {
                BorderThickness = borderThickness;
            }
        }

        /// <summary>
        /// Sets the border to the template's thickness without the side that faces the content,
        /// which depends on where the TabControl places its tab strip.
        /// </summary>
        protected void ApplyTabAlignmentBorder()
        {
            TabControl tabControl = TabControl;
            Thickness border = borderThickness;
            switch (tabControl == null ? TabAlignment.Top : tabControl.TabAlignment)
            {
                case TabAlignment.Top:
                    border.Bottom = 0;
                    break;
                case TabAlignment.Bottom:
                    border.Top = 0;
                    break;
                case TabAlignment.Left:
                    border.Right = 0;
                    break;
                case TabAlignment.Right:
                    border.Left = 0;
                    break;
            }
            BorderThickness = border;
        }

        #endregion
    }
}
