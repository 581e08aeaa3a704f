using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a password box of the editors.
    /// </summary>
    public class PasswordBox : Control
    {
    }
}
