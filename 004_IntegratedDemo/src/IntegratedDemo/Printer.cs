using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Examples.TreeView;
using RalleLio.Silverlight.Utilities;

namespace IntegratedDemo
{
    /// <summary>
    /// Child devices written inside a Printer element in XAML go to SpecificDevices.
    /// </summary>
    [ContentProperty("SpecificDevices")]
    public class Printer : Device
    {
        public Printer()
        {
            
        }
        /// <summary>
        /// Gets the printer icon.
        /// </summary>
        public static Image Icon
        {
            // A new Image is fetched on every get, so each caller gets its own element.
            get { return ResourcesManager.GetImage("File_Printer.png");}
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get;
            set;
        }
    }

}
