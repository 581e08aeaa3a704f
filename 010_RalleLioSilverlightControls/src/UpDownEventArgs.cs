/*
 * Routed event data carrying the direction of an up or down step, fixed when the object is
 * constructed.
 */
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using RalleLio.Silverlight.Utilities;
namespace RalleLio.Silverlight.Controls
{
    public class UpDownEventArgs : RoutedEventArgs
    {
        public UpDownDirection Direction { get; private set; }

        public UpDownEventArgs(UpDownDirection direction)
        {
            Direction = direction;
        }
    }
}
