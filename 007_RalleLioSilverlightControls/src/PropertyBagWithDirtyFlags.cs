using System.Collections.Generic;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Property bag with dirty flags
    /// </summary>   
    internal class PropertyBagWithDirtyFlags<T> : PropertyBag<T>
    {
        //property table name where the dirty flags are stored
        private const string propertyTableNameDirtyFlags = "DirtyFlags";
        //initializes the dirty flags proeprty table
        public PropertyBagWithDirtyFlags()
        {
            this.GetPropertyTable(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags);
        }
        //sets a certain property value
        public override void SetPropertyValue(string name, T key, object value)
        {
            base.SetPropertyValue(name, key, value);
            // Calls base rather than this class's override, which would call itself again without
            // end. The flag is written after the value.
            base.SetPropertyValue(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags, key, true);
        }
        //removes a certain property value
        public override void RemovePropertyValue(string name, T key)
        {
            // The flag is set before the removal, so removing from the dirty flags table itself
            // ends with that row's flag gone.
            base.SetPropertyValue(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags, key, true);
            base.RemovePropertyValue(name, key);
        }
        /// <summary>
        /// Clears the dirty property for a certain table row
        /// </summary>
        public void ClearDirty(T key)
        {
            base.RemovePropertyValue(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags, key);
        }
        /// <summary>
        /// Clears the dirty property for all rows
        /// </summary>
        public void ClearDirty()
        {
            Dictionary<T, object> table = this.GetPropertyTable(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags);
            table.Clear();
        }
        /// <summary>
        /// Checks if property value for certain key is dirty
        /// </summary>
        public bool IsDirty(T key)
        {
            // A missing entry means the row is clean.
            object val = this.GetPropertyValue(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags, key);
            if (val == null)
            {
                return false;
            }
            return (bool)val;
        }
        /// <summary>
        /// Sets property dirty
        /// </summary>
        public void SetDirty(T key)
        {
            SetPropertyValue(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags, key, true);
        }
        /// <summary>
        /// Checks if there are any rows marked as dirty
        /// </summary>
        public bool IsDirty()
        {
            Dictionary<T, object> table = this.GetPropertyTable(PropertyBagWithDirtyFlags<T>.propertyTableNameDirtyFlags);
            // Every write to this table ends with the value true, so any entry means some row is
            // dirty.
            return table.Count > 0;
        }
    }
}
