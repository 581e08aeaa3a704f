// Stand-in for Visual Studio's designer (Microsoft.Windows.Design): only what the design folders call.
using System;

namespace Microsoft.Windows.Design
{
    /// <summary>
    /// Says whether a type is offered in the toolbox. The design folders hide their helper and
    /// item types with <see cref="No"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ToolboxBrowsableAttribute : Attribute
    {
        public static readonly ToolboxBrowsableAttribute Yes = new ToolboxBrowsableAttribute(true);
        public static readonly ToolboxBrowsableAttribute No = new ToolboxBrowsableAttribute(false);

        private readonly bool _browsable;

        public ToolboxBrowsableAttribute(bool browsable)
        {
            _browsable = browsable;
        }

        public bool Browsable
        {
            get { return _browsable; }
        }
    }
}
