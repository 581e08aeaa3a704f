using System;
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the specific user actions for activating an editor
    /// </summary>
    [Flags]
    public enum EditorActivationFlags
    {
        /// <summary>
        /// Indicates that the editor should be activated on mouse move
        /// </summary>
        MOUSE_MOVE = 0x00000001,

        /// <summary>
        /// Indicates that the editor should be activated on mouse click
        /// </summary>
        MOUSE_CLICK = 0x00000002,

        /// <summary>
        /// Indicates that the editor should be activated on mouse double click
        /// </summary>
        MOUSE_DBLCLICK = 0x00000004,

        /// <summary>
        /// Indicates that the editor should be activated on key press
        /// </summary>
        KEY_PRESS = 0x00000008,

        /// <summary>
        /// Indicates that the editor should be activated on key press ENTER
        /// </summary>
        KEY_PRESS_ENTER = 0x00000010,

        /// <summary>
        /// Indicates that editor activation is programmatic
        /// </summary>
        PROGRAMMATIC = 0x00000020,

        /// <summary>
        /// Indicates that editor should be activated on mouse click, for already selected item's cell
        /// </summary>
        MOUSE_CLICK_SELECTED_CELL = 0x00000040
    }
}
