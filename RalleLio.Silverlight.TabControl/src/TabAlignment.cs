namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The side of a TabControl that its tab strip is placed on.
    /// </summary>
    public enum TabAlignment
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
