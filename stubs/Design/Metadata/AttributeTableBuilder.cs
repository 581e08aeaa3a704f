// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Metadata): only what the design folders call.
using System;
using System.Collections.Generic;

namespace Microsoft.Windows.Design.Metadata
{
    /// <summary>
    /// Adds attributes to the type the callback was registered for.
    /// </summary>
    public delegate void AttributeCallback(AttributeCallbackBuilder builder);

    /// <summary>
    /// Collects the callbacks per type; the table they make runs them when a type's attributes are
    /// first asked for.
    /// </summary>
    public class AttributeTableBuilder
    {
        #region Fields

        private readonly List<Type> _types = new List<Type>();
        private readonly Dictionary<Type, List<AttributeCallback>> _callbacks = new Dictionary<Type, List<AttributeCallback>>();

        #endregion

        #region Methods

        public void AddCallback(Type type, AttributeCallback callback)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            List<AttributeCallback> callbacks;
            if (!_callbacks.TryGetValue(type, out callbacks))
            {
                callbacks = new List<AttributeCallback>();
                _callbacks.Add(type, callbacks);
                _types.Add(type);
            }
            callbacks.Add(callback);
        }

        public AttributeTable CreateTable()
        {
            Dictionary<Type, List<AttributeCallback>> callbacks = new Dictionary<Type, List<AttributeCallback>>();
            foreach (KeyValuePair<Type, List<AttributeCallback>> pair in _callbacks)
            {
                callbacks.Add(pair.Key, new List<AttributeCallback>(pair.Value));
            }
            return new AttributeTable(new List<Type>(_types), callbacks);
        }

        #endregion
    }

    /// <summary>
    /// Handed to a callback: records the attributes it adds to the type and to its members.
    /// </summary>
    public sealed class AttributeCallbackBuilder
    {
        #region Fields

        private readonly List<Attribute> _typeAttributes = new List<Attribute>();
        private readonly Dictionary<string, List<Attribute>> _memberAttributes = new Dictionary<string, List<Attribute>>(StringComparer.Ordinal);

        #endregion

        internal AttributeCallbackBuilder()
        {
        }

        #region Properties

        internal List<Attribute> TypeAttributes
        {
            get { return _typeAttributes; }
        }

        internal Dictionary<string, List<Attribute>> MemberAttributes
        {
            get { return _memberAttributes; }
        }

        #endregion

        #region Methods

        public void AddCustomAttributes(params Attribute[] attributes)
        {
            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }
            _typeAttributes.AddRange(attributes);
        }

        public void AddCustomAttributes(string memberName, params Attribute[] attributes)
        {
            if (memberName == null)
            {
                throw new ArgumentNullException("memberName");
            }
            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }

            List<Attribute> list;
            if (!_memberAttributes.TryGetValue(memberName, out list))
            {
                list = new List<Attribute>();
                _memberAttributes.Add(memberName, list);
            }
            list.AddRange(attributes);
        }

        #endregion
    }
}
