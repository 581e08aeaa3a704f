using System.Windows;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Defines a common interface containing the basic membres of every filter
    /// </summary>
    public interface IFilter<T>: IFilterBase
    {
        /// <summary>
        /// Gets or sets the filter value
        /// </summary>
        T Value { get; set; }
    }
}
