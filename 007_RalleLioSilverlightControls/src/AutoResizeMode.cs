using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the growth behaviour of auto resized rows and columns
    /// </summary>
    public enum AutoResizeMode
    {
        /// <summary>
        /// Indicates that the auto resized row and columns should grow only if the items content size is bigger, than the available space
        /// </summary>
        FIT_ITEM_CONTENT = 0x1,

        /// <summary>
        /// Indicates that the auto resized row and columns should grow only if the cell content is bigger, than the available space
        /// </summary>
        FIT_CELL_CONTENT = 0x2,

        /// <summary>
        /// Indicates that the auto resized row and columns should grow to fit the whole content
        /// </summary>
        FIT_ALL = 0x0

    }
}
