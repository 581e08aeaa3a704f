namespace RalleLio.Silverlight.TreeView
{
    /// <summary>
    /// The assembly's own namespace, which pages import; the controls live in RalleLio.Silverlight.Controls.
    /// </summary>
    internal static class TreeViewNamespace
    {
    }
}

namespace RalleLio.Silverlight.Controls.Extended
{
    /// <summary>
    /// A namespace that the demo's CheckBoxes page imports and calls nothing from.
    /// </summary>
    internal static class ExtendedNamespace
    {
    }
}
