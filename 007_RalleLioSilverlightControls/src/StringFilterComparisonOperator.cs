using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a enumeration of the possible comparison operators for a StringFilter
    /// </summary>
    public enum StringFilterComparisonOperator
    {
        /// <summary>
        /// Indicates that the value should be empty
        /// </summary>
        EMPTY = 0,

        /// <summary>
        /// Indicates that the value should not be empty
        /// </summary>
        NOT_EMPTY = 1,

        /// <summary>
        /// Indicates that the value should be null
        /// </summary>
        NULL = 2,

        /// <summary>
        /// Indicates that the value should not be null
        /// </summary>
        NOT_NULL = 3,

        /// <summary>
        /// Indicates that the value should contain
        /// </summary>
        CONTAINS = 4,

        /// <summary>
        /// Indicates that the value should not contain
        /// </summary>
        DOES_NOT_CONTAIN = 5,

        /// <summary>
        /// Indicates that the value should start with
        /// </summary>
        STARTS_WITH = 6,

        /// <summary>
        /// Indicates that the value should end with
        /// </summary>
        ENDS_WITH = 7,

        /// <summary>
        /// Indicates that the value should match a regular expression
        /// </summary>
        REGEX = 8

    }
}
