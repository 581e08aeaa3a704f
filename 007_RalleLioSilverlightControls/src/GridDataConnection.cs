using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The grid's view of its data source: the records of ItemsSource, read into a list when the
    /// grid binds, and the public properties of their type.
    /// </summary>
    internal class GridDataConnection
    {
        private List<object> records = new List<object>();

        public GridDataConnection(DataGrid grid)
        {
        }

        /// <summary>
        /// The data source the records were read from.
        /// </summary>
        public IEnumerable DataSource { get; private set; }

        /// <summary>
        /// The type of the records (of the first one when the source is not typed).
        /// </summary>
        public Type DataType { get; private set; }

        /// <summary>
        /// The readable public properties of DataType.
        /// </summary>
        public PropertyInfo[] DataProperties { get; private set; }

        /// <summary>
        /// True when the records are plain values (numbers, strings, dates) rather than objects.
        /// </summary>
        public bool DataIsPrimitive
        {
            get
            {
                return DataType != null && (DataType.IsPrimitive || DataType == typeof(string)
                    || DataType == typeof(decimal) || DataType == typeof(DateTime));
            }
        }

        public int Count
        {
            get { return records.Count; }
        }

        public object GetDataItem(int index)
        {
            return records[index];
        }

        /// <summary>
        /// Reads the records of the source (null clears them).
        /// </summary>
        public void Load(IEnumerable source)
        {
            DataSource = source;
            records.Clear();
            DataType = null;
            DataProperties = new PropertyInfo[0];
            if (source == null)
                return;
            foreach (object record in source)
                records.Add(record);
            Type itemType = null;
            foreach (Type iface in source.GetType().GetInterfaces())
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    itemType = iface.GetGenericArguments()[0];
            if ((itemType == null || itemType == typeof(object)) && records.Count > 0 && records[0] != null)
                itemType = records[0].GetType();
            DataType = itemType;
            if (itemType != null && !DataIsPrimitive)
            {
                List<PropertyInfo> properties = new List<PropertyInfo>();
                foreach (PropertyInfo property in itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                        properties.Add(property);
                DataProperties = properties.ToArray();
            }
        }
    }
}
