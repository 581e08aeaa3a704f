/*
 * Wraps a key object as an identifier whose equality, hash code and text all come from that key.
 * The parameterless constructor and NewPartID create a fresh Guid key, so each such instance is
 * distinct.
 */
using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class PartID
    {
        object key;

        
        public PartID()
        {
            key = Guid.NewGuid();
        }

        public static PartID NewPartID()
        {
            return new PartID();
        }

        public PartID(object keyValue)
        {
            this.key = keyValue;
        }

        public object Key
        {
            get { return key; }
        }

        public override bool Equals(object obj)
        {
            PartID partID = obj as PartID;

            if (partID != null)
                return key.Equals(partID.key);

            // A PartID also equals its bare key, so new PartID(5).Equals(5) is true.
            return key.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (key != null)
                return key.GetHashCode();

            return base.GetHashCode();
        }

        public override string ToString()
        {
            if (key != null)
                return key.ToString();

            return base.ToString();
        }



    }
}
