/*
 * Device classes holding a vendor and model, with a fax subtype that supplies a shared icon.
 */
using System.Windows.Controls;

namespace IntegratedDemo
{
	public class SpecificDevice
	{
		public SpecificDevice()
        {
		}

		public virtual string Vendor
		{
			get;
			set;
		}

		public virtual string Model
		{
			get;
			set;
		}
	}

	public class FaxDevice : SpecificDevice
	{
		public FaxDevice()
        {
		}

		public static Image Icon
		{
			get
			{
				// Looks the image up by file name on each read of the property.
				return RalleLio.Silverlight.Examples.TreeView.ResourcesManager.GetImage("faxdevice.png");
			}
		}
	}
}
