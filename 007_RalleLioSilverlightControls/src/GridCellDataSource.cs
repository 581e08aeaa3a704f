using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the source for filling cells in the DataGrid
    /// </summary>
    public enum GridCellDataSource
    {
        /// <summary>
        /// The source is not set
        /// </summary>
        NotSet,
        
        /// <summary>
        /// The source is the DataGrid's static row and columns
        /// </summary>
        Static,
        
        /// <summary>
        /// The source is a virtual collection
        /// </summary>
        Virtual,
        
        /// <summary>
        /// The source is the DataGrid's DataSource, if not pivot
        /// </summary>
        DataBound,
        
        /// <summary>
        /// The source is the DataGrid's DataSource, if pivot
        /// </summary>
        DataBoundPivot
    }
}
