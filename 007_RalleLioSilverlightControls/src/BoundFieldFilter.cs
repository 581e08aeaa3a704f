using System.Windows;
using System.Collections.ObjectModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents an object that can be used for statical filtering of DataGrid's columns.
    /// </summary>
    public class BoundFieldFilter
    {
        /// <summary>
        /// Creates new instance of the BoundFieldFilter object.
        /// </summary>
        public BoundFieldFilter() 
        {
            // Created once, and the setter is private, so the instance is never replaced. Callers
            // change its contents only.
            this.Filters = new ObservableCollection<IFilterBase>();
        }

        /// <summary>
        /// The name that is associated with the DataGrid's column data.
        /// </summary>
        public string DataField
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the filters that are used for filtering of the data.
        /// </summary>
        public ObservableCollection<IFilterBase> Filters 
        {
            get;
            private set;
        }

        /// <summary>
        /// An object that can be set for custom purpose of the BoundFieldFilter object.
        /// </summary>
        public object Tag 
        {
            get;
            set;
        }
    }
}
