// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Metadata): only what the design folders call.
using System;

namespace Microsoft.Windows.Design.Metadata
{
    /// <summary>
    /// Names a type without referencing it: by full type name, or by XAML namespace and local name.
    /// The design folders' resolvers turn a Name into a Type; the XAML namespace is not needed for
    /// that, so it is not kept.
    /// </summary>
    public struct TypeIdentifier
    {
        private readonly string _name;

        public TypeIdentifier(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            _name = name;
        }

        public TypeIdentifier(string xmlNamespace, string name)
            : this(name)
        {
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
