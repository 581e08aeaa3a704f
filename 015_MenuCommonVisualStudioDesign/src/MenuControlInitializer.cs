/*
 * Sets the defaults a menu gets when placed in the designer: a two-pixel light gray border, a
 * fixed 200 by 24 size, top alignment and no margin, plus a sample of two entries, the first
 * holding three sub items.
 */
namespace Menu.Common.VisualStudio.Design
{
    using Microsoft.Windows.Design.Model;
    using RalleLio.Silverlight.Controls;
    using System.Windows;
    using RalleLio.Silverlight;
    internal class MenuControlInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("2");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");
            // Sizes are doubles, hence 200d and 24d.
            item.Properties.Find("Width").SetValue(200d);
            item.Properties.Find("Height").SetValue(24d);
            item.Properties.Find("VerticalAlignment").SetValue(VerticalAlignment.Top);
            // Clears any local Margin so the control falls back to its default.
            item.Properties.Find("Margin").ClearValue();

            // Sub items are attached to item1 before it joins the model's Items collection below.
            MenuItem item1 = new MenuItem("Item 1");
            MenuItem item2 = new MenuItem("Item 2");

            MenuItem item11 = new MenuItem("Sub Item 1");
            MenuItem item12 = new MenuItem("Sub Item 2");
            MenuItem item13 = new MenuItem("Sub Item 3");

            item1.Items.Add(item11);
            item1.Items.Add(item12);
            item1.Items.Add(item13);

            item.Properties.Find("Items").Collection.Add(item1);
            item.Properties.Find("Items").Collection.Add(item2);
        }
    }
}
