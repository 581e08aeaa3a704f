using System.ComponentModel;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the backstage menu that the RibbonBar's application button opens (its
    /// ApplicationButtonContent): a tab control of BackstageApplicationMenuItems, each showing its content
    /// when chosen. Close, or Escape, returns to the ribbon.
    /// </summary>
    public class BackstageApplicationMenu : TabControl
    {
        /// <summary>
        /// Initializes a new instance of the BackstageApplicationMenu class, its items on the left.
        /// </summary>
        public BackstageApplicationMenu()
        {
            TabAlignment = TabAlignment.Left;
        }

        /// <summary>
        /// Gets the ribbon whose application button opens the menu.
        /// </summary>
        [Browsable(false)]
        public RibbonBar RibbonBar { get; internal set; }

        /// <summary>
        /// Closes the menu and returns to the ribbon.
        /// </summary>
        public void Close()
        {
            if (RibbonBar != null)
            {
                RibbonBar.IsApplicationMenuOpen = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
        }
    }
}
