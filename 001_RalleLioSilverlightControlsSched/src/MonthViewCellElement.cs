using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents month cell over which the text that displays the day and the
    /// appointment collection are drawn.
    /// </summary>
    public class MonthViewCellElement : Control, ISchedulerElement, INotifyPropertyChanged
    {
        internal MonthViewHeaderPart HeaderPart;
        private Scheduler scheduler;
        private View view;
        private Grid layoutRoot;
        public static readonly DependencyProperty MonthViewCellElementArrowVisibilityProperty =
            DependencyProperty.Register("MonthViewCellElementArrowVisibility", typeof(Visibility), typeof(MonthViewCellElement),
            new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Gets or sets a value that indicates the visibility of the month view cell element arrow button
        /// </summary>
        public Visibility MonthViewCellElementArrowVisibility
        {
            get { return (Visibility)GetValue(MonthViewCellElementArrowVisibilityProperty); }
            set { SetValue(MonthViewCellElementArrowVisibilityProperty, value); }
        }
        /// <summary>
        /// Creates a new instance of MonthViewCellElement
        /// </summary>
        public MonthViewCellElement()
        {
        }
        /// <summary>
        /// Creates a new instance of MonthViewCellElement
        /// </summary>
        /// <param name="scheduler">Scheduler instance</param>
        /// <param name="view">View instance</param>
        public MonthViewCellElement(Scheduler scheduler, View view)
        {
            // Only this constructor sets the style key and builds HeaderPart; the parameterless
            // one leaves both at their defaults.
            DefaultStyleKey = typeof(MonthViewCellElement);
            this.scheduler = scheduler;
            this.view = view;
            // Built after the fields are assigned, so the Scheduler and View getters pass on the
            // constructor arguments.
            HeaderPart = new MonthViewHeaderPart(Scheduler, View);
        }
        /// <summary>
        /// Gets the Scheduler instance associated with the MonthViewCellElement
        /// </summary>
        public Scheduler Scheduler
        {
            get { return scheduler; }
            internal set { scheduler = value; }
        }
        /// <summary>
        /// Gets or sets a View instance associated with the month view cell element
        /// </summary>
        public View View
        {
            get { return view; }
            set
            {
                // Assigning the instance already held changes nothing and raises no
                // PropertyChanged.
                if (value != View)
                {
                    view = value;
                    OnPropertyChanged("View");
                }
            }
        }
        /// <summary>
        /// Raised when the Template property is applied to the element
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            layoutRoot = GetTemplateChild("LayoutRoot") as Grid;
            if (layoutRoot != null && HeaderPart != null)
            {
                // Index 0 puts the header part first among the root's children, so children
                // declared in the template draw over it where they overlap.
                layoutRoot.Children.Insert(0, HeaderPart);
            }
        }
        /// <summary>
        /// Raised when a property is changed within the instance
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A virtual function that fires the PropertyChanged event
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
