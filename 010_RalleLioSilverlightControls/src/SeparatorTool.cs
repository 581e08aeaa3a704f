using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
     /// <summary>
    /// Represents a separator control used to separate groups in RibbonBar.
    /// </summary>
    public class SeparatorTool : Control
    {
        #region Dependency Properties (1) 

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SeparatorTool),
                new PropertyMetadata(Orientation.Vertical, OnOrientationPropertyChanged));
        #endregion Dependency Properties 

         #region Fields (3) 

        private Border border1;
        private Border border2;
        private Border border3;
        #endregion Fields 

         #region Constructors (1) 

        /// <summary>
        /// Creates a new instance of the SeparatorTool class.
        /// </summary>
        public SeparatorTool()

        {
            DefaultStyleKey = typeof(SeparatorTool);
        }
        #endregion Constructors 

         #region Properties (1) 

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
         [Category("Appearance")]
        [Description("Gets or sets the orientation.")]
        public virtual Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion Properties 

         #region Methods (3) 

        // Private Methods (2) 
        /// <summary>
        /// Executes code whenever the value of the Orientation dependency property changes.
        /// </summary>
        /// <param name="d">The Separator instance.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnOrientationPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The direct cast cannot fail here, because this handler is only registered for a
            // property owned by SeparatorTool.
            SeparatorTool sender = (SeparatorTool)d;
            Orientation orientation = (Orientation)e.NewValue;
            // This overwrites any HorizontalAlignment or VerticalAlignment set earlier on the
            // separator.
            ApplyOrientation(sender, orientation);
        }

        /// <summary>
        /// Applies specified orientation for a separator.
        /// </summary>
        /// <param name="separator">The separator.</param>
        /// <param name="orientation">The orientation.</param>
        private static void ApplyOrientation(SeparatorTool separator, Orientation orientation)
        {
           // Any value other than Vertical or Horizontal leaves both the alignment and the borders
           // unchanged.
           if (orientation == Orientation.Vertical)
            {
                 //  changing the Horizontal/Vertical Align sets the starting width/height of the separator
                separator.HorizontalAlignment = HorizontalAlignment.Left;
                separator.VerticalAlignment = VerticalAlignment.Stretch;

                //  setting the BorderThickness of the single Border element it has no effect
                //  we need to change the BorderThickness of each of the piece (so they look like 1 border line vertically)
                if (separator.border1 != null && separator.border2 != null
                    && separator.border3 != null)
                {
                    // A thickness of (1, 0, 0, 0) draws only the left edge, giving a line one
                    // pixel wide; the null check skips this step when no template has been applied
                    // yet.
                    separator.border1.BorderThickness = new Thickness(1, 0, 0, 0);
                    separator.border2.BorderThickness = new Thickness(1, 0, 0, 0);
                    separator.border3.BorderThickness = new Thickness(1, 0, 0, 0);
                }
            }
            else if (orientation == Orientation.Horizontal)
            {
                //  changing the Horizontal/Vertical Align sets the starting width/height of the separator
                separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                separator.VerticalAlignment = VerticalAlignment.Top;

                //  setting the BorderThickness of the single Border element it has no effect
                //  we need to change the BorderThickness of each of the piece (so they look like 1 border line horizontally)
                if (separator.border1 != null && separator.border2 != null
                    && separator.border3 != null)
                {
                    // A thickness of (0, 1, 0, 0) draws only the top edge, giving a line one pixel
                    // high.
                    separator.border1.BorderThickness = new Thickness(0, 1, 0, 0);
                    separator.border2.BorderThickness = new Thickness(0, 1, 0, 0);
                    separator.border3.BorderThickness = new Thickness(0, 1, 0, 0);
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) 
        /// call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If a template part is missing, the "as" cast yields null, and ApplyOrientation then
            // only sets the alignment.
            this.border1 = this.GetTemplateChild("RibbonGroupSeparatorBorder1") as Border;
            this.border2 = this.GetTemplateChild("RibbonGroupSeparatorBorder1") as Border;
            this.border3 = this.GetTemplateChild("RibbonGroupSeparatorBorder1") as Border;

            // This must run after the borders are looked up. An orientation set before the
            // template existed only changed the alignment, and the property-changed handler never
            // fires for the default Vertical value.
            ApplyOrientation(this, this.Orientation);
        }
        #endregion Methods 
    }
}
