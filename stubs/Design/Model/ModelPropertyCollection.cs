// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Model): only what the design folders call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Windows.Design.Metadata;

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// A model item's properties, found by name among the public instance properties of the real
    /// type. Enumerating gives the properties asked for so far, in the order they were first asked
    /// for: that is how the host sees what an initializer touched.
    /// </summary>
    public class ModelPropertyCollection : IEnumerable<ModelProperty>
    {
        #region Fields

        private readonly ModelItem _item;
        private readonly Dictionary<string, ModelProperty> _byName = new Dictionary<string, ModelProperty>(StringComparer.Ordinal);
        private readonly List<ModelProperty> _inOrder = new List<ModelProperty>();

        #endregion

        internal ModelPropertyCollection(ModelItem item)
        {
            _item = item;
        }

        #region Indexers

        public ModelProperty this[string propertyName]
        {
            get
            {
                ModelProperty property = Find(propertyName);
                if (property == null)
                {
                    throw new ArgumentException(string.Format("{0} has no property named {1}.", _item.ItemType.FullName, propertyName), "propertyName");
                }
                return property;
            }
        }

        public ModelProperty this[PropertyIdentifier value]
        {
            get
            {
                ModelProperty property = Find(value.Name);
                if (property == null)
                {
                    throw new ArgumentException(string.Format("{0} has no property {1}.{2}.", _item.ItemType.FullName, value.DeclaringTypeIdentifier.Name, value.Name), "value");
                }
                return property;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The named property, or null when the type has none.
        /// </summary>
        public ModelProperty Find(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            ModelProperty property;
            if (_byName.TryGetValue(name, out property))
            {
                return property;
            }

            // Walk from the most derived type down, so a property hidden with 'new' is found once.
            for (Type type = _item.ItemType; type != null; type = type.BaseType)
            {
                PropertyInfo info = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null && info.GetIndexParameters().Length == 0)
                {
                    property = new ModelProperty(_item, info);
                    _byName.Add(name, property);
                    _inOrder.Add(property);
                    return property;
                }
            }
            return null;
        }

        public IEnumerator<ModelProperty> GetEnumerator()
        {
            return _inOrder.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
