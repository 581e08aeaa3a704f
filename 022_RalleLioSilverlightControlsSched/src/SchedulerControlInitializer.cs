/*
 * Sets defaults on a newly created scheduler in the designer: a 1-pixel light-gray border, a 200
 * by 200 size, and no local Margin.
 */
using Microsoft.Windows.Design.Model;

namespace RalleLio.Silverlight.Controls.Scheduler.Common.VisualStudio.Design
{
    class SchedulerControlInitializer : DefaultInitializer
    {
        public SchedulerControlInitializer()
            : base()
        {

        }

        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");
            // Width, Height and Margin are found by name rather than through property identifiers.
            item.Properties.Find("Width").SetValue(200.0);
            item.Properties.Find("Height").SetValue(200.0);
            item.Properties.Find("Margin").ClearValue();
        }
    }
}
