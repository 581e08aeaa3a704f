using System.Windows;
using System.Windows.Controls;

using RalleLio.Silverlight.Examples.TreeView;
using RalleLio.Silverlight.Utilities;
using RalleLio.Silverlight.Controls;

namespace IntegratedDemo
{
    /// <summary>
    /// A Toshiba laptop.
    /// </summary>
    public sealed class Toshiba : Laptop
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Toshiba()
        {

        }
    }
}
