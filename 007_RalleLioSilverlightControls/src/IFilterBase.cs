using System.Windows;
using RalleLio.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Defines a common interface containing the basic membres of IFilter without implementing
    /// <see cref="IFilter&lt;T&gt;"/>
    /// </summary>
    public interface IFilterBase
    {      
        /// <summary>
        /// Evaluates the supplied object against the filters value
        /// </summary>
        /// <param name="value">The object to evaluate</param>
        /// <returns>true if the object validates the filter, false otherwise</returns>
        bool Evaluate(object value);
    }
}
