/*
 * Gives a newly created color picker a border thickness of 1 and a fixed 40 by 24 size, after the
 * base defaults are applied.
 */
using Microsoft.Windows.Design.Model;

namespace BelveVik.Common.VisualStudio.Design.Controls
{
	public class ColorPickerInitializer : DefaultInitializer
	{
		public ColorPickerInitializer()
		{
		}

		public override void InitializeDefaults(ModelItem item)
		{
			base.InitializeDefaults(item);


			item.Properties[BelveVik.Common.VisualStudio.Design.Infrastructure.MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");

			item.Properties["Width"].SetValue("40.0");
			item.Properties["Height"].SetValue("24.0");
		}
	}
}
