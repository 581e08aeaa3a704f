/*
 * Fills in a new split button with a border thickness of 1 and placeholder text in both its
 * primary part and its content.
 */
using System.Windows;
using Microsoft.Windows.Design.Model;
namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class SplitButtonInitializer : DefaultInitializer
    {
        public SplitButtonInitializer()
        {
        }

        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            item.Properties[BelveVik.Common.VisualStudio.Design.Infrastructure.MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            // PrimaryContent and Content are addressed by name strings, while BorderThickness
            // above uses the PropertyIdentifier shared through MyPlatformTypes.
            item.Properties["PrimaryContent"].SetValue("Split Button");
            item.Properties["Content"].SetValue("Content");
        }
    }
}
