// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Model): only what the design folders call.
using System;
using System.Collections;
using System.Reflection;

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// A collection property seen through the model: adding puts the object into the instance's
    /// own collection.
    /// </summary>
    public class ModelItemCollection
    {
        private readonly ModelProperty _property;

        internal ModelItemCollection(ModelProperty property)
        {
            _property = property;
        }

        public void Add(object value)
        {
            object collection = _property.ComputedValue;
            if (collection == null)
            {
                throw new InvalidOperationException(string.Format("{0} holds no collection.", _property.Name));
            }

            IList list = collection as IList;
            if (list != null)
            {
                list.Add(value);
            }
            else
            {
                MethodInfo add = collection.GetType().GetMethod("Add", BindingFlags.Public | BindingFlags.Instance, null, new Type[] { value == null ? typeof(object) : value.GetType() }, null);
                if (add == null)
                {
                    throw new InvalidOperationException(string.Format("{0} is not a collection that can be added to.", _property.Name));
                }
                add.Invoke(collection, new object[] { value });
            }
            _property.MarkSet();
        }
    }
}
