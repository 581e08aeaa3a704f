using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents the event arguments for DataGrid's boundfield.
    /// </summary>
    public class BoundFieldEventArgs : EventArgs
    {
        private BoundField boundField;
        private HierarchyItem hierarchyItem;
        /// <summary>
        /// Set only in the constructor, so these arguments cannot change after creation.
        /// </summary>
        private DataGrid gridControl;

        /// <summary>
        /// Creates new instance of the BoundFieldEventArgs class with the specified parameters.
        /// </summary>
        public BoundFieldEventArgs(HierarchyItem hierarchyItem, BoundField boundField, DataGrid gridControl)
        {
            this.hierarchyItem = hierarchyItem;
            this.boundField = boundField;
            this.gridControl = gridControl;
        }

        /// <summary>
        /// Gets a reference to the BoundField.
        /// </summary>
        public BoundField BoundField { get { return this.boundField; } }
        
        /// <summary>
        /// Gets the index of the bound field.
        /// </summary>
        public int BoundFieldIndex 
        {
            // Read from the item on every access rather than stored. It throws if the arguments
            // were built with a null item.
            get { return this.hierarchyItem.BoundFieldIndex; }
        }

        /// <summary>
        /// Gets an instance of the HierarchyItem object, containing the data for the bound field.
        /// </summary>
        public HierarchyItem HierarchyItem { get { return this.hierarchyItem; } }

        /// <summary>
        /// Gets a reference to the DataGrid control.
        /// </summary>
        public DataGrid GridControl { get { return this.gridControl; } }
    }

}
