namespace BelveVik.Common.VisualStudio.Design.Metadata
{
    /// <summary>
    /// The registration code imports this namespace; it holds no metadata helpers of its own.
    /// </summary>
    internal static class MetadataNamespace
    {
    }
}
