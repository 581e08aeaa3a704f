using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a row (or column) of buttons inside a RibbonGroup. While its group is in the Medium
    /// RibbonGroupMode the buttons are stacked vertically, so the group takes less width.
    /// </summary>
    public class RibbonButtonGroup : ItemsControl
    {
        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RibbonButtonGroup), new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        private RibbonGroup ribbonGroup;

        /// <summary>
        /// Initializes a new instance of the RibbonButtonGroup class.
        /// </summary>
        public RibbonButtonGroup()
        {
            DefaultStyleKey = typeof(RibbonButtonGroup);
            Loaded += (sender, e) => AttachToGroup();
        }

        /// <summary>
        /// Gets or sets how the buttons are laid out.
        /// </summary>
        [Category("Layout")]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets the orientation the buttons have now: vertical while the group is in the Medium mode.
        /// </summary>
        public Orientation CurrentOrientation
        {
            get
            {
                return ribbonGroup != null && ribbonGroup.RibbonGroupMode == RibbonGroupMode.Medium ? Orientation.Vertical : Orientation;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdatePanel();
        }

        private void AttachToGroup()
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is RibbonGroup))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (ribbonGroup != null)
            {
                ribbonGroup.RibbonGroupModeChanged -= ribbonGroup_RibbonGroupModeChanged;
            }
            ribbonGroup = parent as RibbonGroup;
            if (ribbonGroup != null)
            {
                ribbonGroup.RibbonGroupModeChanged += ribbonGroup_RibbonGroupModeChanged;
            }
            UpdatePanel();
        }

        private void ribbonGroup_RibbonGroupModeChanged(object sender, RibbonGroupEventArgs e)
        {
            UpdatePanel();
        }

        private void UpdatePanel()
        {
            UIElement first = Items.Count > 0 ? ItemContainerGenerator.ContainerFromIndex(0) as UIElement : null;
            StackPanel panel = first == null ? null : VisualTreeHelper.GetParent(first) as StackPanel;
            if (panel != null)
            {
                panel.Orientation = CurrentOrientation;
            }
        }

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RibbonButtonGroup)d).UpdatePanel();
        }
    }
}
