using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// An orientable size structure
    /// </summary>
    internal struct OrientedSize
    {
        /// <summary>
        /// Stores a size along the orientation's axis (Direct) and across it (Indirect). Width and
        /// Height map onto these fields according to the orientation.
        /// </summary>
        private Orientation _orientation;
        private double _direct;
        private double _indirect;

        /// <summary>
        /// Gets the orientation
        /// </summary>
        public Orientation Orientation { get { return _orientation; } }

        /// <summary>
        /// Gets or sets the size
        /// in the direction specified by the orientation
        /// </summary>
        public double Direct { get { return _direct; } set { _direct = value; } }

        /// <summary>
        /// Gets or sets the size
        /// in the direction perpendicular to the one 
        /// specified by the orientation
        /// </summary>
        public double Indirect { get { return _indirect; } set { _indirect = value; } }

        /// <summary>
        /// Gets or sets the width
        /// regardless of the orientation
        /// </summary>
        public double Width
        {
            get
            {
                // Only Vertical swaps the axes; any other orientation treats Direct as the width.
                if (Orientation == Orientation.Vertical)
                {
                    return Indirect;
                }
                else
                {
                    return Direct;
                }
            }

            set
            {
                if (Orientation == Orientation.Vertical)
                {
                    Indirect = value;
                }
                else
                {
                    Direct = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the height
        /// regardless of the orientation
        /// </summary>
        public double Height
        {
            get
            {
                // Mirror of Width: for Vertical, Height is the Direct field.
                if (Orientation == Orientation.Vertical)
                {
                    return Direct;
                }
                else
                {
                    return Indirect;
                }
            }

            set
            {
                if (Orientation == Orientation.Vertical)
                {
                    Direct = value;
                }
                else
                {
                    Indirect = value;
                }
            }
        }

        /// <summary>
        /// Instantiates a new instance of the sturct
        /// </summary>
        /// <param name="orientation">The size's orientation</param>
        public OrientedSize(Orientation orientation)
            : this(orientation, 0d, 0d)
        {
        }

        /// <summary>
        /// Instantiates a new instance of the struct
        /// </summary>
        /// <param name="orientation">The orientation</param>
        /// <param name="width">The width(mapped to direct or indirect depending on the orientation)</param>
        /// <param name="height">The height(mapped to direct or indirect depending on the orientation)</param>
        public OrientedSize(Orientation orientation, double width, double height)
        {
            this._orientation = orientation;
            // Both fields must be assigned before the Width and Height setters run, because a
            // struct constructor cannot use its own members until every field is set.
            this._direct = 0d;
            this._indirect = 0d;
            // For example, Vertical with width 10 and height 20 stores Direct = 20 and Indirect =
            // 10.
            this.Width = width;
            this.Height = height;
        }
    }
}
