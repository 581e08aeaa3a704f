using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a enumeration of the possible comparison operators for a NumericFilter
    /// </summary>
    public enum NumericComparisonOperator
    {
        /// <summary>
        /// Indicates that the value should be equal
        /// </summary>
        EQUAL = 0,

        /// <summary>
        /// Indicates that the value should not be equal
        /// </summary>
        NOT_EQUAL = 1,

        /// <summary>
        /// Indicates that the value should be less than
        /// </summary>
        LESS_THAN = 2,

        /// <summary>
        /// Indicates that the value should be less than or equal
        /// </summary>
        LESS_THAN_OR_EQUAL = 3,

        /// <summary>
        /// Indicates that the value should be greather than
        /// </summary>
        GREATER_THAN = 4,

        /// <summary>
        /// Indicates that the value should be greather than, or equal
        /// </summary>
        GREATER_THAN_OR_EQUAL = 5,

        /// <summary>
        /// Indicates that the value should be null
        /// </summary>
        NULL = 6,

        /// <summary>
        /// Indicates that the value should not be null
        /// </summary>
        NOT_NULL = 7

    }
}
