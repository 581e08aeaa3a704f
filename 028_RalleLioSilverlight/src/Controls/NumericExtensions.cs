namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Checks on double values.
    /// </summary>
    internal static class NumericExtensions
    {
        /// <summary>
        /// True when the value is not a number.
        /// </summary>
        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }
    }
}
