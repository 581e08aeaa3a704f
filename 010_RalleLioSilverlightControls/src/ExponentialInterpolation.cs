using System;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// An interpolation that moves fast at the start and slows down exponentially towards the end.
    /// </summary>
    public class ExponentialInterpolation : Interpolation
    {
        /// <summary>
        /// The steepness of the curve.
        /// </summary>
        private const double Power = 6;

        /// <summary>
        /// Returns 1 - 2^(-Power * progress), scaled so that progress 1 gives exactly 1.
        /// </summary>
        /// <param name="progress">The progress, from 0 to 1.</param>
        public override double GetAlpha(double progress)
        {
            return (1 - Math.Pow(2, -Power * progress)) / (1 - Math.Pow(2, -Power));
        }
    }
}
