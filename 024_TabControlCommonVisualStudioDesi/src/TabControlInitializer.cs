/*
 * Supplies the starting values for a tab control newly created in the designer, attached through
 * the FeatureAttribute in the attribute table builder. It sets border, size and margin, adds two
 * sample tabs and selects the first one.
 */
using Microsoft.Windows.Design.Model;
using RalleLio.Silverlight.Controls;

namespace TabControl.Common.VisualStudio.Design
{
    internal class TabControlInitializer : DefaultInitializer
    {
        public TabControlInitializer()
            : base()
        { }

        public override void InitializeDefaults(ModelItem item)
        {
            // The base defaults run first so that the values set below override them.
            base.InitializeDefaults(item);

            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");

            item.Properties.Find("Width").SetValue(200d);
            item.Properties.Find("Height").SetValue(150d);
            // Clearing the margin removes any value set on it, so the control falls back to its
            // default margin.
            item.Properties.Find("Margin").ClearValue();

            // Two sample tabs give the new control visible content right away.
            TabItem ti0 = new TabItem("Tab 1");
            ti0.Content = "Content 1";

            TabItem ti1 = new TabItem("Tab 2");
            ti1.Content = "Content 2";

            item.Properties.Find("Items").Collection.Add(ti0);
            item.Properties.Find("Items").Collection.Add(ti1);

            // Index 0 selects the first sample tab; it is valid because two items were just added.
            item.Properties.Find("SelectedIndex").SetValue(0);
        }
    }
}
