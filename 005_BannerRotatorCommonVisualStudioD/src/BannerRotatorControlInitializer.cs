/*
 * Sets up a banner rotator that was just created in the designer. It gets a light gray border one
 * unit thick, a size of 300 by 150, no set margin, and two placeholder banner items, so the new
 * control starts out with content.
 */
using Microsoft.Windows.Design.Model;
using RalleLio.Silverlight.Controls;

namespace BannerRotator.Common.VisualStudio.Design
{
    internal class BannerRotatorControlInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray"); 
            item.Properties.Find("Width").SetValue(300d);
            item.Properties.Find("Height").SetValue(150d);
            // Clearing the value drops any local margin, so the control's default margin applies.
            item.Properties.Find("Margin").ClearValue();
            BannerItem bannerItem1 = new BannerItem();
            bannerItem1.Content = "Banner Item 1";
            BannerItem bannerItem2 = new BannerItem();
            bannerItem2.Content = "Banner Item 2";
            item.Properties.Find("Items").Collection.Add(bannerItem1);
            item.Properties.Find("Items").Collection.Add(bannerItem2);
        }
    }
}
