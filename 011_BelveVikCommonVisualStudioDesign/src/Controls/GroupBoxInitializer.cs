/*
 * Gives a newly created group box model item its design-time starting values: a border thickness
 * of 1, a 200 by 200 size with matching default sizes, and placeholder header and content text.
 */
using System.Windows;
using Microsoft.Windows.Design.Model;
using BelveVik.Common.VisualStudio.Design.Infrastructure;

namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class GroupBoxInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            // The base defaults are applied first, so the values written below replace any it sets
            // for the same properties.
            base.InitializeDefaults(item);

            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");


            item.Properties["Width"].SetValue("200.0");
            item.Properties["DefaultWidth"].SetValue("200.0");

            item.Properties["Height"].SetValue("200.0");
            item.Properties["DefaultHeight"].SetValue("200.0");

            item.Properties["PrimaryHeaderContent"].SetValue("Primary Header");
            item.Properties["SecondaryHeaderContent"].SetValue("Secondary Header");
            item.Properties["Content"].SetValue("Content");
        }
    }
}
