namespace RalleLio.Silverlight.Menu
{
    /// <summary>
    /// The assembly's own namespace, which callers import; the controls live in RalleLio.Silverlight.Controls.
    /// </summary>
    internal static class MenuNamespace
    {
    }
}

namespace RalleLio.Silverlight.Menu.Primitives
{
    /// <summary>
    /// A namespace that callers import; no type of it is used.
    /// </summary>
    internal static class PrimitivesNamespace
    {
    }
}

namespace RalleLio.Silverlight.ContextMenu
{
    /// <summary>
    /// A namespace that callers import; no type of it is used.
    /// </summary>
    internal static class ContextMenuNamespace
    {
    }
}
