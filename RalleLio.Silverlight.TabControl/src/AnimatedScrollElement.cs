using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A scroll button of the AnimatedScrollViewer: a click moves the tab strip one view back or
    /// forward.
    /// </summary>
    public class AnimatedScrollElement : Button
    {
    }
}
