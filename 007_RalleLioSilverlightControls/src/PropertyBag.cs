using System.Collections.Generic;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Sparse property storage: one table per property name, each mapping a key (a cell hash or an
    /// item) to its value. A missing entry reads as null.
    /// </summary>
    internal class PropertyBag<T>
    {
        private Dictionary<string, Dictionary<T, object>> tables = new Dictionary<string, Dictionary<T, object>>();

        //gets (and creates when missing) the table of a property
        protected Dictionary<T, object> GetPropertyTable(string name)
        {
            Dictionary<T, object> table;
            if (!tables.TryGetValue(name, out table))
            {
                table = new Dictionary<T, object>();
                tables[name] = table;
            }
            return table;
        }
        //sets a certain property value
        public virtual void SetPropertyValue(string name, T key, object value)
        {
            GetPropertyTable(name)[key] = value;
        }
        //removes a certain property value
        public virtual void RemovePropertyValue(string name, T key)
        {
            GetPropertyTable(name).Remove(key);
        }
        //gets a certain property value, null when it was never set
        public object GetPropertyValue(string name, T key)
        {
            object value;
            return GetPropertyTable(name).TryGetValue(key, out value) ? value : null;
        }
        public bool ContainsPropertyValue(string name, T key)
        {
            return GetPropertyTable(name).ContainsKey(key);
        }
        public int GetPropertyCount(string name)
        {
            return GetPropertyTable(name).Count;
        }
        //clears the values of one property
        public void Clear(string name)
        {
            GetPropertyTable(name).Clear();
        }
        //clears every property's values
        public void Clear()
        {
            foreach (Dictionary<T, object> table in tables.Values)
                table.Clear();
        }
    }
}
