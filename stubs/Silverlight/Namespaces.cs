// Stand-in for the Silverlight runtime: namespaces that the project imports with `using` but takes nothing from.

namespace System.Windows.Automation.Peers
{
    /// <summary>The base of the accessibility peers (none are made here).</summary>
    public abstract class AutomationPeer : DependencyObject { }
}

namespace System.Windows.Ink
{
    /// <summary>An ink stroke (no ink is drawn here).</summary>
    public sealed class Stroke : DependencyObject { }
}
