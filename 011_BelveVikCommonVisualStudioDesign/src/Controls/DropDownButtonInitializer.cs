/*
 * Fills in a new drop-down button with a border thickness of 1 and placeholder text for both its
 * toggle part and its content.
 */
using System.Windows;
using Microsoft.Windows.Design.Model;
namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class DropDownButtonInitializer : DefaultInitializer
    {
        public DropDownButtonInitializer()
        {
        }

        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            item.Properties[BelveVik.Common.VisualStudio.Design.Infrastructure.MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            // ToggleButtonContent and Content are looked up by name string on the model item,
            // while BorderThickness above uses the PropertyIdentifier shared through
            // MyPlatformTypes.
            item.Properties["ToggleButtonContent"].SetValue("DropDown Button");
            item.Properties["Content"].SetValue("Content");
        }
    }
}
