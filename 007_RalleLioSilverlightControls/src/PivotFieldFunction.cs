using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a enumeration containing the different functions, which a PivotField can apply
    /// </summary>
    public enum PivotFieldFunction
    {
        /// <summary>
        /// Indicated that the field should perform a sum of its associated values
        /// </summary>
        Sum,

        /// <summary>
        /// Indicated that the field should perform a count of its associated values
        /// </summary>
        Count,

        /// <summary>
        /// Indicated that the field should perform the average of its associated values
        /// </summary>
        Average,

        /// <summary>
        /// Indicated that the field should perform the maximum value of its associated values
        /// </summary>
        Max,

        /// <summary>
        /// Indicated that the field should perform the minimum value of its associated values
        /// </summary>
        Min,

        /// <summary>
        /// Indicated that the field should perform multiplication of its associated values
        /// </summary>
        Product,

        /// <summary>
        /// Indicated that the field should perform calculation of the standard deviation of its associated values
        /// </summary>
        StDev,

        /// <summary>
        /// Indicated that the field should perform calculation of the standard deviation of its associated values (assumes that its associated values are not sampled)
        /// </summary>
        StDevP,

        /// <summary>
        /// Indicated that the field should perform calculation of the variance of its associated values
        /// </summary>
        Var,

        /// <summary>
        /// Indicated that the field should perform calculation of the variance of its associated values (assumes that its associated values are not sampled)
        /// </summary>
        VarP,

        /// <summary>
        /// Indicates that the field does not use any functions
        /// </summary>
        Custom
    }
}
