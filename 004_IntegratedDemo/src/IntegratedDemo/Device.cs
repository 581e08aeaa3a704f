/*
 * Abstract base for devices that holds a name, an icon and a SpecificDevice list, created empty in
 * the constructor and filled by XAML child elements.
 */
namespace IntegratedDemo
{
    using System.Windows.Controls;
    using System.Collections.ObjectModel;
    using System.Windows.Markup;

    [ContentProperty("SpecificDevices")]
    public abstract class Device
    {
        public string Name { get; set; }
        public virtual Collection<SpecificDevice> SpecificDevices { get; private set; }

        public Device()
        {
            this.SpecificDevices = new Collection<SpecificDevice>();
        }

        public Image Icon { get; set; }
    }
}
