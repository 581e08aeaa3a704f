namespace RalleLio.Silverlight.Controls
{
    using System;

    /// <summary>
    /// Provides data for the ValueChanged event.
    /// </summary>
    public class SpinEditorValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The value.
        /// </summary>
        private decimal value;

        /// <summary>
        /// Creates a new instance of the SpinEditorValueChangedEventArgs class.
        /// </summary>
        /// <param name="value">
        /// The value
        /// </param>
        public SpinEditorValueChangedEventArgs(decimal value)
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
