using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a gallery of the RibbonBar: RibbonGalleryGroups of RibbonGalleryItems, of which one is
    /// selected at a time.
    /// </summary>
    public class RibbonGallery : ItemsControl
    {
        /// <summary>
        /// Identifies the RibbonGroupPopupWidth dependency property: the largest width of the drop-down of a
        /// collapsed RibbonGroup that holds the gallery (NaN: 200).
        /// </summary>
        public static readonly DependencyProperty RibbonGroupPopupWidthProperty =
            DependencyProperty.Register("RibbonGroupPopupWidth", typeof(double), typeof(RibbonGallery), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Initializes a new instance of the RibbonGallery class.
        /// </summary>
        public RibbonGallery()
        {
            DefaultStyleKey = typeof(RibbonGallery);
        }

        /// <summary>
        /// Gets or sets the largest width of the drop-down of a collapsed RibbonGroup holding the gallery.
        /// </summary>
        [Category("Layout")]
        public double RibbonGroupPopupWidth
        {
            get { return (double)GetValue(RibbonGroupPopupWidthProperty); }
            set { SetValue(RibbonGroupPopupWidthProperty, value); }
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        public RibbonGalleryItem SelectedItem { get; private set; }

        /// <summary>
        /// Makes the item the selected one: every other item of the gallery's groups is unchecked.
        /// </summary>
        internal void UpdateGalleryItemStates(RibbonGalleryItem item)
        {
            foreach (RibbonGalleryGroup group in Items.Select(i => ItemContainerGenerator.ContainerFromItem(i)).OfType<RibbonGalleryGroup>())
            {
                foreach (RibbonGalleryItem other in group.GetRibbonGalleryItems())
                {
                    if (other != item)
                    {
                        other.IsChecked = false;
                    }
                }
            }
            SelectedItem = item;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RibbonGalleryGroup;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RibbonGalleryGroup();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            RibbonGalleryGroup group = element as RibbonGalleryGroup;
            if (group != null)
            {
                group.ParentItemsControl = this;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            RibbonGalleryGroup group = element as RibbonGalleryGroup;
            if (group != null)
            {
                group.ParentItemsControl = null;
            }
        }
    }
}
