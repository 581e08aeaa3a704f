using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Examples.TreeView;
using RalleLio.Silverlight.Utilities;

namespace IntegratedDemo
{
    /// <summary>
    /// Represents a camera device.
    /// </summary>
    [ContentProperty("SpecificDevices")]
    public class Camera : Device
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Camera()
        {
            
        }
       
        /// <summary>
        /// Gets the camera icon.
        /// </summary>
        public static Image Icon
        {
            // Each read asks ResourcesManager for Camera.png again; the result is not cached in
            // this class.
            get { return ResourcesManager.GetImage("Camera.png"); }
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get;
            set;
        }
    }
}
