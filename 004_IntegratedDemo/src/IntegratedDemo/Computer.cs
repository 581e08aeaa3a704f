/*
 * A Device for computers whose XAML child elements fill the inherited SpecificDevices list; a
 * static Icon supplies the Computer.png image.
 */
namespace IntegratedDemo
{
    using System.Windows.Controls;
    using System.Windows.Markup;
    using RalleLio.Silverlight.Examples.TreeView;

    [ContentProperty("SpecificDevices")]
    public class Computer : Device
    {
        /// <summary>
        /// Hides Device.Name, so code reading Name through a Device reference sees a separate
        /// value.
        /// </summary>
        public new string Name { get; set; }

        public static Image Icon
        {
            get
            {
                return ResourcesManager.GetImage("Computer.png");
            }
        }

        public Computer()
            : base()
        {
        }
    }
}
