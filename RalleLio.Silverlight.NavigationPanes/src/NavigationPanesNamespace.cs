namespace RalleLio.Silverlight.NavigationPanes
{
    /// <summary>
    /// The assembly's own namespace, which pages import; the controls live in RalleLio.Silverlight.Controls.
    /// </summary>
    internal static class NavigationPanesNamespace
    {
    }
}
