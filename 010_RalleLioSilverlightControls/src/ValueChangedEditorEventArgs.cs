namespace RalleLio.Silverlight.Controls
{
    using System;

    /// <summary>
    /// Provides data for the ValueChanged event.
    /// </summary>
    public class ValueChangedEditorEventArgs : EventArgs
    {
        /// <summary>
        /// The value.
        /// </summary>
        private decimal value;

        /// <summary>
        /// Creates a new instance of the ValueChangedEditorEventArgs class.
        /// </summary>
        /// <param name="value">
        /// The value
        /// </param>
        public ValueChangedEditorEventArgs(decimal value)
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
