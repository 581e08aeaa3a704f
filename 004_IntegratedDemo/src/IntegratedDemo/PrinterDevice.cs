/*
 * A SpecificDevice for printers whose static Icon fetches printerImage.png from the resources
 * manager each time it is read.
 */
namespace IntegratedDemo
{
    using System.Windows.Controls;
    using System.Windows.Markup;
    using RalleLio.Silverlight.Examples.TreeView;

    public class PrinterDevice : SpecificDevice
    {
        public static Image Icon
        {
            get
            {
                return ResourcesManager.GetImage("printerImage.png");
            }
        }

        public PrinterDevice()
            : base()
        {
        }
    }
}
