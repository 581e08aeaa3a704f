using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    // The designer's type resolver names these controls; nothing else in the suite uses them yet.

    public class LayoutTransformer : ContentControl
    {
    }

    public class PanelContentPresenter : ContentPresenter
    {
    }

    public class ScrollButton : Button
    {
    }

    public class ScrollElement : Control
    {
    }

    public class ScrollablePanel : Control
    {
    }

    public class WrapPanel : Panel
    {
    }
}
