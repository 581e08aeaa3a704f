namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Implements ComboBoxItem.
    /// </summary>
    public class ComboBoxItem : ListBoxItem
    {
        /// <summary>
        /// Creates a new instance of ComboBoxItem.
        /// </summary>
        public ComboBoxItem()
        {
            this.DefaultStyleKey = typeof(ComboBoxItem);
        }

        /// <summary>
        /// Creates a new instance of ComboBoxItem.
        /// </summary>
        /// <param name="text">The item text.</param>
        public ComboBoxItem(string text) : this()
        {
            this.Text = text;
        }

        /// <summary>
        /// Raises the MouseLeftButtonUp routed event.
        /// </summary>
        /// <param name="e">
        /// Event data for the event.
        /// </param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The event is marked handled after base processing so that outer handlers do not
            // reprocess the click.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (!e.Handled)
            {
                base.OnMouseLeftButtonUp(e);
                e.Handled = true;

                // The owning list is found through selector first and then through Parent. The
                // drop-down is closed only when the list is tied to a combo box.
                RalleLio.Silverlight.Controls.ListBox listBox = this.selector as RalleLio.Silverlight.Controls.ListBox;
                if (listBox == null)
                {
                    listBox = this.Parent as RalleLio.Silverlight.Controls.ListBox;
                }

                if (listBox != null)
                {
                    if (listBox.associatedComboBox != null)
                    {
                        listBox.associatedComboBox.IsDropDownOpen = false;
                    }
                }
            }
        }
    }
}
