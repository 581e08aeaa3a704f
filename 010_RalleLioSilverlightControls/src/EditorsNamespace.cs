namespace RalleLio.Silverlight.Controls.Editors
{
    /// <summary>
    /// The editors' namespace, which pages import; the editors themselves live in RalleLio.Silverlight.Controls.
    /// </summary>
    internal static class EditorsNamespace
    {
    }
}

namespace RalleLio.Silverlight.Editors
{
    /// <summary>
    /// The editors' namespace that code files import.
    /// </summary>
    internal static class EditorsCodeNamespace
    {
    }
}
