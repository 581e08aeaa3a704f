using System.Windows;
using System.Windows.Controls;

using RalleLio.Silverlight.Examples.TreeView;
using RalleLio.Silverlight.Utilities;
using RalleLio.Silverlight.Controls;

namespace IntegratedDemo
{
    /// <summary>
    /// Represents the Dell laptop device.
    /// </summary>
    public sealed class Dell : Laptop
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Dell()
        {

        }
    }
}
