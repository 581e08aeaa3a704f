using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of a number with a fixed number of decimals and no group separators.
    /// </summary>
    [Description("Represents an editor of a number with a fixed number of decimals and no group separators.")]
    public class FixedPointEditor : NumberEditor
    {
        /// <summary>
        /// Creates a new instance of the FixedPointEditor class.
        /// </summary>
        public FixedPointEditor() : base(EditorType.FixedPoint)
        {
        }
    }
}
