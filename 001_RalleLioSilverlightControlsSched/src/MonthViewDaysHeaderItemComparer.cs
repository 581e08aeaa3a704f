using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides functionality for equallity comparers of MonthViewDaysHeaderParts.
    /// </summary>
    public class MonthViewDaysHeaderItemComparer : IEqualityComparer<MonthViewHeaderPart>
    {
        /// <summary>
        /// Determines whether the specified object instances are considered 
        /// equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        /// true if the objects are considered equal; otherwise, false.
        /// </returns>
        public bool Equals(MonthViewHeaderPart x, MonthViewHeaderPart y)
        {
            // Null is unequal to everything, including another null.
            if (x == null || y == null)
            {
                return false;
            }

            // Equality depends on Tag alone, so two instances for the same column index are equal.
            // x.Tag must be non-null.
            if (x.Tag.Equals(y.Tag))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The object for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(MonthViewHeaderPart obj)
        {
            // Tag does not enter the hash. Keys are told apart by Equals.
            if (obj == null)
            {
                return -1;
            }

            if (this.GetHashCode() == obj.GetHashCode())
            {
                return 0;
            }

            return -1;
        }
    }
}
