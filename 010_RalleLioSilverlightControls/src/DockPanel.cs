using System;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Arranges its children against its edges, in order, each at the side its Dock says; the last
    /// child fills what is left.
    /// </summary>
    public class DockPanel : Panel
    {
        /// <summary>
        /// Identifies the Dock attached property.
        /// </summary>
        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(DockPanel), new PropertyMetadata(Dock.Left, OnDockPropertyChanged));

        /// <summary>
        /// Identifies the LastChildFill dependency property.
        /// </summary>
        public static readonly DependencyProperty LastChildFillProperty = DependencyProperty.Register("LastChildFill", typeof(bool), typeof(DockPanel), new PropertyMetadata(true, OnDockPropertyChanged));

        /// <summary>
        /// Gets the side an element is docked to.
        /// </summary>
        public static Dock GetDock(UIElement element)
        {
            return (Dock)element.GetValue(DockProperty);
        }

        /// <summary>
        /// Sets the side an element is docked to.
        /// </summary>
        public static void SetDock(UIElement element, Dock dock)
        {
            element.SetValue(DockProperty, dock);
        }

        /// <summary>
        /// Gets or sets whether the last child fills the space the others leave.
        /// </summary>
        public bool LastChildFill
        {
            get { return (bool)GetValue(LastChildFillProperty); }
            set { SetValue(LastChildFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether changes of the layout are animated. The panel moves its children at
        /// once.
        /// </summary>
        public bool EnableLayoutAnimations { get; set; }

        /// <summary>
        /// Forgets the sizes of the last layout, so that the next one measures anew.
        /// </summary>
        public void ClearCaches()
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Lays the children out again.
        /// </summary>
        public void ResetLayout()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
        }

        private static void OnDockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                element.InvalidateMeasure();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double usedWidth = 0, usedHeight = 0, width = 0, height = 0;
            foreach (UIElement child in this.Children)
            {
                child.Measure(new Size(Math.Max(0, availableSize.Width - usedWidth), Math.Max(0, availableSize.Height - usedHeight)));
                Size desired = child.DesiredSize;
                switch (GetDock(child))
                {
                    case Dock.Left:
                    case Dock.Right:
                        height = Math.Max(height, usedHeight + desired.Height);
                        usedWidth += desired.Width;
                        break;
                    default:
                        width = Math.Max(width, usedWidth + desired.Width);
                        usedHeight += desired.Height;
                        break;
                }
            }
            return new Size(Math.Max(width, usedWidth), Math.Max(height, usedHeight));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double left = 0, top = 0, right = 0, bottom = 0;
            int count = this.Children.Count;
            for (int i = 0; i < count; i++)
            {
                UIElement child = this.Children[i];
                Size desired = child.DesiredSize;
                double width = Math.Max(0, finalSize.Width - left - right);
                double height = Math.Max(0, finalSize.Height - top - bottom);
                Rect slot = new Rect(left, top, width, height);
                if (i < count - 1 || !this.LastChildFill)
                {
                    switch (GetDock(child))
                    {
                        case Dock.Left:
                            slot.Width = Math.Min(desired.Width, width);
                            left += slot.Width;
                            break;
                        case Dock.Right:
                            slot.Width = Math.Min(desired.Width, width);
                            slot.X = finalSize.Width - right - slot.Width;
                            right += slot.Width;
                            break;
                        case Dock.Top:
                            slot.Height = Math.Min(desired.Height, height);
                            top += slot.Height;
                            break;
                        default:
                            slot.Height = Math.Min(desired.Height, height);
                            slot.Y = finalSize.Height - bottom - slot.Height;
                            bottom += slot.Height;
                            break;
                    }
                }
                child.Arrange(slot);
            }
            return finalSize;
        }
    }
}
