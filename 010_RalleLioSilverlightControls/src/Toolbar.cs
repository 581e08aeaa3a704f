using System.ComponentModel;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a toolbar: a row of ToolbarItem groups.
    /// </summary>
    [Description("Represents a toolbar.")]
    public class Toolbar : ItemsControl
    {
        /// <summary>
        /// Creates a new instance of the Toolbar class.
        /// </summary>
        public Toolbar()
        {
            this.DefaultStyleKey = typeof(Toolbar);
        }
    }
}
