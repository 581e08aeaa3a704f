/*
 * Records one cell of a scheduler view: its date and duration, its grid row and column, its
 * rectangle, and whether it is selected. Layout code sets Bounds, Row, Column, Date and Duration
 * through internal setters, and X, Y, Width, Height, Location and Size are all read back from
 * Bounds. Only View, Bounds and IsSelected raise PropertyChanged, and only when the new value
 * differs from the stored one. The HitTest methods let pointer handling ask whether a point falls
 * in the cell or in a 3-unit strip along one of its edges.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class SchedulerCell : ISchedulerElement, INotifyPropertyChanged
    {

        private Scheduler scheduler;
        private View view;
        private DateTime date;

        private bool isToday;
        private bool isSelected;

        private Rect bounds;
        private int row;
        private int column;
        private TimeSpan duration;

        public SchedulerCell(Scheduler scheduler, View view)
        {
            this.scheduler = scheduler;
            this.view = view;
        }

        /// <summary>
        /// Duration, Row and Column are left at zero, and Bounds is left as a zero-sized rectangle
        /// at the origin, until layout code assigns them.
        /// </summary>
        public SchedulerCell(Scheduler scheduler, View view, DateTime date)
            : this(scheduler, view)
        {
            this.date = date;
        }


        /// <summary>
        /// Date, Duration, Row and Column change silently, because their setters raise no
        /// PropertyChanged.
        /// </summary>
        public DateTime Date
        {
            get { return this.date; }
            internal set { this.date = value; }
        }

        public TimeSpan Duration
        {
            get { return this.duration; }
            internal set { this.duration = value; }
        }


        /// <summary>
        /// This value is recomputed from the local clock on each read. A cell for today's date
        /// therefore stops reporting true after midnight, and no notification is raised when that
        /// happens.
        /// </summary>
        public bool IsToday
        {
            get
            {
                bool isDateToday = Date.Date.Equals(DateTime.Now.Date);

                return isDateToday;
            }
        }

        public Scheduler Scheduler
        {
            get { return this.scheduler; }
        }

        public View View
        {
            get { return this.view; }
            set
            {
                if (value != this.view)
                {
                    this.view = value;
                    OnPropertyChanged("View");
                }
            }
        }

        public double X
        {
            get
            {
                return this.Bounds.X;
            }
        }

        public double Y
        {
            get
            {
                return this.Bounds.Y;
            }
        }

        public double Width
        {
            get
            {
                return this.Bounds.Width;
            }
        }

        public double Height
        {
            get
            {
                return this.Bounds.Height;
            }
        }

        public Point Location
        {
            get
            {
                return new Point(Bounds.Left, Bounds.Top);
            }
        }

        public Size Size
        {
            get
            {
                return new Size(Bounds.Width, Bounds.Height);
            }
        }

        /// <summary>
        /// Changing Bounds raises a single notification named Bounds. X, Y, Width, Height, Location
        /// and Size derive from it but raise none of their own, so bindings to them are not
        /// refreshed.
        /// </summary>
        public Rect Bounds
        {
            get { return this.bounds; }
            internal set
            {
                if (value != this.bounds)
                {
                    this.bounds = value;
                    OnPropertyChanged("Bounds");
                }
            }
        }

        public int Row
        {
            get { return this.row; }
            internal set { this.row = value; }
        }

        public int Column
        {
            get { return this.column; }
            internal set { this.column = value; }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool HitTest(Point point)
        {
            if (bounds.Contains(point))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The strip is the top 3 units of the cell and lies inside its bounds. For bounds (10, 20,
        /// 100, 50) it covers x 10 to 110 and y 20 to 23.
        /// </summary>
        public bool HitTestTopBorder(Point point)
        {
            Rect hitArea = new Rect(bounds.X, bounds.Y, bounds.Width, 3);
            if (hitArea.Contains(point))
            {
                return true;
            }
            return false;
        }

        public bool HitTestBottomBorder(Point point)
        {
            // The strip starts 3 units above the bottom edge so it stays inside the cell. With
            // bounds (10, 20, 100, 50) it spans y 67 to 70.
            Rect hitArea = new Rect(bounds.X, bounds.Bottom - 3, bounds.Width, 3);
            if (hitArea.Contains(point))
            {
                return true;
            }
            return false;
        }

        public bool HitTestLeftBorder(Point point)
        {
            Rect hitArea = new Rect(bounds.X, bounds.Top, 3, bounds.Height);
            if (hitArea.Contains(point))
            {
                return true;
            }
            return false;

        }

        public bool HitTestRightBorder(Point point)
        {
            // The right-edge strip works the same way. With bounds (10, 20, 100, 50) it spans x
            // 107 to 110.
            Rect hitArea = new Rect(bounds.Right - 3, bounds.Top, 3, bounds.Height);
            if (hitArea.Contains(point))
            {
                return true;
            }
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When there are no subscribers, nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
