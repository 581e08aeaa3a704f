using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the directions, in which the grid lines can be rendered
    /// </summary>
    public enum GridLinesDisplayMode
    {
        /// <summary>
        /// Indicates that the both horizontal and vertical lines will be displayed
        /// </summary>
        DISPLAY_ALL = 0x0,
        
        /// <summary>
        /// Indicates that the only horizontal lines will be displayed
        /// </summary>
        DISPLAY_ROW_LINES = 0x1,
        
        /// <summary>
        /// Indicates that the only vertical lines will be displayed
        /// </summary>
        DISPLAY_COLUMN_LINES = 0x2,
        
        /// <summary>
        /// Indicates that no lines will be displayed
        /// </summary>
        DISPLAY_NONE = 0x3
    }
}
