using System;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The base of the editors: a text box that can report the keys pressed in it.
    /// </summary>
    public class InputBase : System.Windows.Controls.TextBox, IEditorBase
    {
        /// <summary>
        /// Creates a new instance of the InputBase class.
        /// </summary>
        public InputBase()
        {
            this.DefaultStyleKey = typeof(InputBase);
        }

        /// <summary>
        /// Occurs when a key is pressed in the editor.
        /// </summary>
        public event EventHandler<KeyEventArgs> EditorKeyPressed;

        /// <summary>
        /// Raises the EditorKeyPressed event.
        /// </summary>
        /// <param name="args">The key event.</param>
        protected virtual void OnEditorKeyPressed(KeyEventArgs args)
        {
            if (this.EditorKeyPressed != null)
            {
                this.EditorKeyPressed(this, args);
            }
        }
    }
}
