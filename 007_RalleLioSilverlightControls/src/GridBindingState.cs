using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the possible binding states for Grid
    /// </summary>
    public enum GridBindingState
    {
        /// <summary>
        /// Indicates that the grid is not bound and its cells data source is the GridItemCollection
        /// </summary>
        Unbound,

        /// <summary>
        /// Indicates that the grid is normal bound and its cells data source is the DataSource
        /// </summary>
        Bound,

        /// <summary>
        /// Indicates that the grid is pivot bound and its cells data source is the DataSource
        /// </summary>
        BoundPivot,
    }
}
