// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Metadata): only what the design folders call.
using System;
using System.Collections.Generic;

namespace Microsoft.Windows.Design.Metadata
{
    /// <summary>
    /// The metadata a design assembly gives the designer. A type's callbacks run the first time its
    /// attributes are asked for, in the order they were added.
    /// </summary>
    public sealed class AttributeTable
    {
        #region Fields

        private readonly List<Type> _types;
        private readonly Dictionary<Type, List<AttributeCallback>> _callbacks;
        private readonly Dictionary<Type, AttributeCallbackBuilder> _built = new Dictionary<Type, AttributeCallbackBuilder>();

        #endregion

        internal AttributeTable(List<Type> types, Dictionary<Type, List<AttributeCallback>> callbacks)
        {
            _types = types;
            _callbacks = callbacks;
        }

        #region Properties

        /// <summary>
        /// The types the table has attributes for, in the order they were first registered.
        /// </summary>
        public IEnumerable<Type> AttributedTypes
        {
            get { return _types.AsReadOnly(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The attributes added to the type itself (none for a type the table does not cover).
        /// </summary>
        public IEnumerable<Attribute> GetCustomAttributes(Type type)
        {
            AttributeCallbackBuilder builder = Build(type);
            return builder == null ? new Attribute[0] : builder.TypeAttributes.ToArray();
        }

        /// <summary>
        /// The attributes added to the named member of the type.
        /// </summary>
        public IEnumerable<Attribute> GetCustomAttributes(Type ownerType, string memberName)
        {
            if (memberName == null)
            {
                throw new ArgumentNullException("memberName");
            }

            AttributeCallbackBuilder builder = Build(ownerType);
            List<Attribute> list;
            if (builder == null || !builder.MemberAttributes.TryGetValue(memberName, out list))
            {
                return new Attribute[0];
            }
            return list.ToArray();
        }

        /// <summary>
        /// The names of the type's members that have attributes (the host lists them per type).
        /// </summary>
        public IEnumerable<string> GetAttributedMembers(Type ownerType)
        {
            AttributeCallbackBuilder builder = Build(ownerType);
            return builder == null ? new string[0] : new List<string>(builder.MemberAttributes.Keys).ToArray();
        }

        private AttributeCallbackBuilder Build(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            AttributeCallbackBuilder builder;
            if (_built.TryGetValue(type, out builder))
            {
                return builder;
            }

            List<AttributeCallback> callbacks;
            if (!_callbacks.TryGetValue(type, out callbacks))
            {
                return null;
            }

            builder = new AttributeCallbackBuilder();
            foreach (AttributeCallback callback in callbacks)
            {
                callback(builder);
            }
            _built.Add(type, builder);
            return builder;
        }

        #endregion
    }
}
