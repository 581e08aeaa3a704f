namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The mouse button that changed state.
    /// </summary>
    public enum MouseButton
    {
        Left,
        Right
    }
}
