/*
 * Gives a newly placed menu item a one-pixel light gray border after the base defaults, thinner
 * than the menu's two-pixel border.
 */
namespace Menu.Common.VisualStudio.Design
{
    using Microsoft.Windows.Design.Model;

    internal class MenuItemInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");
        }
    }
}
