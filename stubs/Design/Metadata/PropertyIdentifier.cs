// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Metadata): only what the design folders call.
using System;

namespace Microsoft.Windows.Design.Metadata
{
    /// <summary>
    /// Names a property by its declaring type's identifier and its name. A ModelItem looks the
    /// property up by name on the control's real type, which derives from the declaring type.
    /// </summary>
    public struct PropertyIdentifier
    {
        private readonly TypeIdentifier _declaringTypeId;
        private readonly string _name;

        public PropertyIdentifier(TypeIdentifier declaringTypeId, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            _declaringTypeId = declaringTypeId;
            _name = name;
        }

        public TypeIdentifier DeclaringTypeIdentifier
        {
            get { return _declaringTypeId; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
