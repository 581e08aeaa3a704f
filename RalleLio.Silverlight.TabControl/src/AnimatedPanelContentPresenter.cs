namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Shows the content of an AnimatedScrollViewer and scrolls it to the viewer's offsets.
    /// </summary>
    public class AnimatedPanelContentPresenter : vScrollViewerContentPresenter
    {
    }
}
