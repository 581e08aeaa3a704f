namespace RalleLio.Silverlight.Extensions
{
    /// <summary>
    /// The assembly's own namespace, which the Scheduler imports; the controls live in RalleLio.Silverlight.Controls.
    /// </summary>
    internal static class ExtensionsNamespace
    {
    }
}
