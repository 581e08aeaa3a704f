using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace RalleLio.Silverlight.Examples.TreeView
{
    /// <summary>
    /// Gives the demo's images (its Images folder) as Image elements.
    /// </summary>
    public static class ResourcesManager
    {
        /// <summary>
        /// A new Image over the demo image of that file name.
        /// </summary>
        public static Image GetImage(string name)
        {
            return new Image
            {
                Source = new BitmapImage(new Uri("/IntegratedDemo;component/Images/" + name, UriKind.Relative))
            };
        }
    }
}
