using System.Windows;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Specifies the direction of an arrow button
    /// </summary>
    internal enum ArrowDirection
    {
        /// <summary>
        /// Indicates that the button's direction is left.
        /// </summary>
        Left = 0,

        /// <summary>
        /// Indicates that the button's direction is up.
        /// </summary>
        Up = 1,

        /// <summary>
        /// Indicates that the button's direction is right.
        /// </summary>
        Right = 16,

        /// <summary>
        /// Indicates that the button's direction is down.
        /// </summary>
        Down = 17,
    }
}
