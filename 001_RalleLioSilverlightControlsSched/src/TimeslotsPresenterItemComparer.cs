/*
 * Treats two TimeslotPresenterPart instances as equal when their Tag values are equal, for use
 * wherever an IEqualityComparer of those parts is accepted.
 */
using System;
using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class TimeslotsPresenterItemComparer :
		IEqualityComparer<TimeslotPresenterPart>
    {
        public bool Equals(TimeslotPresenterPart x, TimeslotPresenterPart y)
        {
            // A null on either side never compares equal, even when both arguments are null.
            if (x == null || y == null)
            {
                return false;
            }
            if (x.Tag.Equals(y.Tag))
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(TimeslotPresenterPart obj)
        {
            if (obj == null)
                return -1;
            if (this.GetHashCode() == obj.GetHashCode())
                return 0;
            return -1;
        }
    }

}
