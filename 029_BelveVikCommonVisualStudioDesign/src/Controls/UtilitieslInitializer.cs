/*
 * Runs the base initializer first, then sets the new item's border thickness to 1 and its border
 * brush to LightGray, overriding any base values for those two properties.
 */
using Microsoft.Windows.Design.Model;
using BelveVik.Common.VisualStudio.Design.Infrastructure;

namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class UtilitieslInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");
        }
    }
}
