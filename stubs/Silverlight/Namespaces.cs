// Stand-in for the Silverlight runtime: namespaces that the project imports with `using` but takes nothing from.

namespace System.Windows.Automation.Peers
{
    /// <summary>The base of the accessibility peers (none are made here).</summary>
    public abstract class AutomationPeer : DependencyObject { }
}

namespace System.Windows.Automation
{
    /// <summary>The accessibility properties (none are read here).</summary>
    public static class AutomationProperties { }
}

namespace System.Windows.Automation.Provider
{
    /// <summary>The base of the accessibility providers (none are made here).</summary>
    public interface IRawElementProviderSimple { }
}

namespace System.Windows.Printing
{
    /// <summary>A document to print (nothing is printed here).</summary>
    public class PrintDocument : DependencyObject { }
}

namespace System.Windows.Ink
{
    /// <summary>An ink stroke (no ink is drawn here).</summary>
    public sealed class Stroke : DependencyObject { }
}

namespace System.Windows.Documents
{
    /// <summary>An inline text element (no rich text is laid out here).</summary>
    public abstract class Inline : DependencyObject { }
}

namespace System.Windows.Media.Effects
{
    /// <summary>A pixel effect (nothing is drawn here).</summary>
    public abstract class Effect : DependencyObject { }
}
