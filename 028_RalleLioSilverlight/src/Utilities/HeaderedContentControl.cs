/*
 * Defines two header-carrying controls as plain dependency-property wrappers: one adds Header and
 * HeaderTemplate to a ContentControl, the other adds the same pair plus ItemContainerStyle to an
 * ItemsControl. Each constructor sets DefaultStyleKey to its own type so the theme style for that
 * type supplies the template. All properties register with null metadata, so they default to null
 * and nothing in these classes reacts when they change.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Utilities
{
    /// <summary>
    /// A content control with a header.
    /// </summary>
    public class HeaderedContentControl : ContentControl
    {
        /// <summary>
        /// Null metadata: the default is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(HeaderedContentControl), null);

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedContentControl), null);

        public HeaderedContentControl()
        {
            // Selects the default style keyed by this type rather than the one for ContentControl.
            this.DefaultStyleKey = typeof(HeaderedContentControl);
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            // The cast passes null through when no template is set.
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }
    }

    /// <summary>
    /// An items control with a header.
    /// </summary>
    public class HeaderedItemsControl : ItemsControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(HeaderedItemsControl), null);

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedItemsControl), null);

        /// <summary>
        /// Stored like the header properties, with a null default; these classes themselves never
        /// read it.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(HeaderedItemsControl), null);

        public HeaderedItemsControl()
        {
            // As with HeaderedContentControl, the default style is looked up under this type.
            this.DefaultStyleKey = typeof(HeaderedItemsControl);
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// The style of the item containers.
        /// </summary>
        public Style ItemContainerStyle
        {
            // Returns null until a style is set, since the registered default is null.
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }
    }

    /// <summary>
    /// A content control that the designer lists; only its type is named.
    /// </summary>
    public class ExpandableContentControl : ContentControl
    {
    }

    /// <summary>
    /// A content control that the designer lists; only its type is named.
    /// </summary>
    public class AnimatedContentControl : ContentControl
    {
    }
}
