using System.ComponentModel;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a group of a toolbar: a row of buttons and other tools.
    /// </summary>
    [Description("Represents a group of tools in a toolbar.")]
    public class ToolbarItem : ItemsControl
    {
        /// <summary>
        /// Creates a new instance of the ToolbarItem class.
        /// </summary>
        public ToolbarItem()
        {
            this.DefaultStyleKey = typeof(ToolbarItem);
        }
    }
}
