namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// How the vScrollViewer moves to a new offset.
    /// </summary>
    public enum ScrollViewerAnimationMode
    {
        /// <summary>
        /// The offset jumps to the target.
        /// </summary>
        DEFAULT,

        /// <summary>
        /// The offset is animated to the target over ScrollAnimationTime.
        /// </summary>
        SMOOTH_SCROLL
    }
}
