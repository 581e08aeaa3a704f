#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

#endregion

//VersionNo: 5.0.0.0

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Specifies the banner animation type.
    /// </summary>
    public enum BannerAnimationType
    {
        /// <summary>
        /// Specifies fade animation.
        /// </summary>
        Fade,
        /// <summary>
        /// Specifies slide animation.
        /// </summary>
        Slide,
        /// <summary>
        /// Specifies slide to left animation.
        /// </summary>
        SlideLeft,
        /// <summary>
        /// Specifies slide to right animation.
        /// </summary>
        SlideRight,
        /// <summary>
        /// Specifies slide to top animation
        /// </summary>
        SlideTop,
        /// <summary>
        /// Specifies slide to bottom animation.
        /// </summary>
        SlideBottom
    }
}
