using System;

namespace RalleLio.Utilities
{
    /// <summary>
    /// Compares doubles with a tolerance for rounding errors.
    /// </summary>
    public static class DoubleUtil
    {
        private const double Epsilon = 2.2204460492503131e-016;

        /// <summary>
        /// True when the two values are equal or differ only by rounding.
        /// </summary>
        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            double delta = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double difference = value1 - value2;
            return -delta < difference && delta > difference;
        }
    }
}
