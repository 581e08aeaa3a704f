using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an editor of a percentage: a value of 0.5 shows as 50 %.
    /// </summary>
    [Description("Represents an editor of a percentage: a value of 0.5 shows as 50 %.")]
    public class PercentageEditor : NumberEditor
    {
        /// <summary>
        /// Creates a new instance of the PercentageEditor class.
        /// </summary>
        public PercentageEditor() : base(EditorType.Percentage)
        {
        }
    }
}
