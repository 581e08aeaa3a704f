using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Examples.TreeView;
using RalleLio.Silverlight.Utilities;

namespace IntegratedDemo
{
    /// <summary>
    /// XAML content nested in a Phone element is assigned to SpecificDevices.
    /// </summary>
    [ContentProperty("SpecificDevices")]
    public class Phone : Device
    {
        public Phone()
        {
            
        }
        /// <summary>
        /// Gets the cellphone device icon.
        /// </summary>
        public static Image Icon
        {
            // The icon is static, so every phone shows the same image.
            get { return ResourcesManager.GetImage("cellphone.png");}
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
