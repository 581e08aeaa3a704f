/*
 * Makes a toggle button that serves as a gallery item, can be linked to its owning
 * RibbonGalleryGroup, and is set checked whenever it is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using RalleLio.Silverlight.Editors;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an item in the gallery
    /// </summary>
    public class RibbonGalleryItem : ToggleButton
    {
        /// <summary>
        /// Internal, so only code in this assembly links an item to its group.
        /// </summary>
        internal RibbonGalleryGroup RibbonGalleryGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of RibbonGalleryItem
        /// </summary>
        public RibbonGalleryItem()
        {
            this.DefaultStyleKey = typeof(RibbonGalleryItem);
        }

        protected override void OnClick()
        {
            if (!System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                // Runs only when the item is not being shown in a design tool.
                Licensing.LICheck(this);
            }
            // Marks the item checked on every click, before the base click handling runs.
            this.IsChecked = true;
            base.OnClick();
        }

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.CanExecuteOnToggle = false;
        }

        #endregion
    }
}
