namespace RalleLio.Silverlight.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// Provides data for the ValueChanging event.
    /// </summary>
    public class SpinEditorValueChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The value.
        /// </summary>
        private double value;

        /// <summary>
        /// Creates a new instance of the SpinEditorValueChangingEventArgs class.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public SpinEditorValueChangingEventArgs(double value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public double Value
        {
            get { return this.value; }
        }
    }
}
