// Stand-in for Visual Studio's designer (Microsoft.Windows.Design): namespaces that the design
// folders name in using directives but call nothing from. A namespace exists only through a type,
// so each holds one internal marker that no code uses.

namespace Microsoft.Windows.Design.Policy
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Windows.Design.Interaction
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Windows.Design.Services
{
    internal static class NamespaceMarker
    {
    }
}
