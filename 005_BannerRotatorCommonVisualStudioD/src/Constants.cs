/*
 * Full type names of the banner rotator and banner item controls, used to build designer type
 * identifiers.
 */
namespace BannerRotator.Common.VisualStudio.Design
{
    public static class Constants
    {
        public const string STR_BELVEVIKBANNER = "RalleLio.Silverlight.Controls.BannerRotator";
        public const string STR_BELVEVIKBANNERITEM = "RalleLio.Silverlight.Controls.BannerItem";
    }
}
