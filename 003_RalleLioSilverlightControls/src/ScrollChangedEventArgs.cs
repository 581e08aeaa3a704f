/*
 * Holds four freely settable doubles for scroll offsets and changes, without deriving from
 * EventArgs.
 */
namespace RalleLio.Silverlight.Controls
{
    public class ScrollChangedEventArgs
    {
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public double HorizontalChange { get; set; }
        public double VerticalChange { get; set; }
    }
}
