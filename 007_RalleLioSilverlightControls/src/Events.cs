using System.Windows;
using System.Windows.Input;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Provides data for cancelable cell events.
    /// </summary>
    public class CellCancelEventArgs : CellEventArgs {

        /// <summary>
        /// Starts false; a handler sets it to ask for cancellation.
        /// </summary>
        private bool cancel;

        public bool Cancel {
            get { return cancel; }
            set { cancel = value; }
        }
         /// <summary>
         /// Creates new instance of the CellCancelEventArgs class.
         /// </summary>
         /// <param name="cell">The cell for which the event is fired.</param>
        public CellCancelEventArgs(GridCell cell)
            : base(cell) {
        }
    }

    /// <summary>
    /// Provides data for the EditorActivation event
    /// </summary>
    public class EditorActivationCancelEventArgs : CellCancelEventArgs {

        /// <summary>
        /// The constructor always replaces this default.
        /// </summary>
        private EditorActivationFlags activationFlags = EditorActivationFlags.MOUSE_DBLCLICK;
        private KeyEventArgs keyArgs;

        public EditorActivationFlags ActivationFlags {
            get {
                return this.activationFlags;
            }
        }

        /// <summary>
        /// Holds the keyArgs given to the constructor unchanged. It is not checked for null.
        /// </summary>
        public KeyEventArgs KeyEventArgs {
            get {
                return this.keyArgs;
            }
        }

        /// <summary>
        /// Creates new instance of the EditorActivationCancelEventArgs class.
        /// </summary>
        /// <param name="cell">The cell in which the activation happens.</param>
        /// <param name="editorActivationFlag">The activation flag.</param>
        public EditorActivationCancelEventArgs(GridCell cell, EditorActivationFlags editorActivationFlag, KeyEventArgs keyArgs)
            : base(cell) 
        {
            this.activationFlags = editorActivationFlag;
            this.keyArgs = keyArgs;
        }

    }
}
