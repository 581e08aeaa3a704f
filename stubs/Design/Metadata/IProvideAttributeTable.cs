// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Metadata): only what the design folders call.

namespace Microsoft.Windows.Design.Metadata
{
    /// <summary>
    /// Implemented by the one class in a design assembly that hands its metadata to the designer.
    /// </summary>
    public interface IProvideAttributeTable
    {
        AttributeTable AttributeTable { get; }
    }
}
