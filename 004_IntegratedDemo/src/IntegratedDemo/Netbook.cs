/*
 * A SpecificDevice for netbooks whose static Icon asks the resources manager for Laptop.png each
 * time it is read.
 */
namespace IntegratedDemo
{
    using System.Windows.Controls;
    using System.Windows.Markup;
    using RalleLio.Silverlight.Examples.TreeView;

    public class Netbook : SpecificDevice
    {
        public static Image Icon
        {
            get
            {
                return ResourcesManager.GetImage("Laptop.png");
            }
        }

        public Netbook()
            : base()
        {
        }
    }
}
