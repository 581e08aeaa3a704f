using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of a whole number that the Up and Down keys and buttons step by one.
    /// </summary>
    [Description("Represents an editor of a whole number that spins up and down.")]
    public class SpinEditor : DecimalEditor
    {
        /// <summary>
        /// Creates a new instance of the SpinEditor class.
        /// </summary>
        public SpinEditor()
        {
            this.DecimalPlaces = 0;
        }

        /// <summary>
        /// Adds one to the value, or takes one from it.
        /// </summary>
        protected override void OnSpin(UpDownEventArgs e)
        {
            this.CommitText();
            this.Value += e.Direction == UpDownDirection.Increase ? 1 : -1;
        }
    }
}
