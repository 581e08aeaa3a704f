namespace RalleLio.Silverlight.TreeView
{
    /// <summary>
    /// The assembly's own namespace, which pages import; the controls live in RalleLio.Silverlight.Controls.
    /// </summary>
    internal static class TreeViewNamespace
    {
    }
}
