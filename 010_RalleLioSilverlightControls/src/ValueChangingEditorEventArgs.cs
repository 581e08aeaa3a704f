namespace RalleLio.Silverlight.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// Provides data for the ValueChanging event.
    /// </summary>
    public class ValueChangingEditorEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The value.
        /// </summary>
        private decimal value;

        /// <summary>
        /// Creates a new instance of the ValueChangingEditorEventArgs class.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public ValueChangingEditorEventArgs(decimal value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public decimal Value
        {
            get { return this.value; }
        }
    }
}
