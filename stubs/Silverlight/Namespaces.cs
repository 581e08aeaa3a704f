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
