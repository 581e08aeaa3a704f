namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Maps the progress of an animation to the share of the way that is covered.
    /// </summary>
    public abstract class Interpolation
    {
        /// <summary>
        /// Returns the share of the way covered at the progress.
        /// </summary>
        /// <param name="progress">The progress, from 0 to 1.</param>
        /// <returns>The share, from 0 at the start to 1 at the end.</returns>
        public abstract double GetAlpha(double progress);
    }
}
