using System.Windows;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines a two-way mapping between a property of Appointment class and a property of the DataItem.
    /// </summary>
    public class MappingProperty : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The change callbacks raise PropertyChanged, so both dependency-property bindings and
        /// INotifyPropertyChanged listeners see updates.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(MappingProperty),
            new PropertyMetadata(OnPropertyNameChanged));

        public static readonly DependencyProperty BoundDataPropertyNameProperty =
            DependencyProperty.Register("BoundDataPropertyName", typeof(string), typeof(MappingProperty),
            new PropertyMetadata(OnBoundDataPropertyNameChanged));

        /// <summary>
        /// Constructs instance of the class
        /// </summary>
        public MappingProperty()
            : base()
        { }

        /// <summary>
        /// Constructs instance of the class
        /// </summary>
        /// <param name="PropertyName">An Appointment property name</param>
        /// <param name="BoundDataPropertyName">A bound DataItem property name</param>
        public MappingProperty(string PropertyName, string BoundDataPropertyName)
        {
            // Both go through the dependency properties, so the change callbacks run here too; no
            // handler can be attached yet.
            this.PropertyName = PropertyName;
            this.BoundDataPropertyName = BoundDataPropertyName;
        }

        /// <summary>
        /// Gets or sets the Appointment property name. For example: AppointmentStart.
        /// </summary>
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// The dependency property system calls this only when the value actually changes, so
        /// setting the same name raises no event.
        /// </summary>
        private static void OnPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MappingProperty property = d as MappingProperty;
            if (property != null)
                property.OnPropertyChanged("PropertyName");
        }

        /// <summary>
        /// Gets or sets the Bound DataItem Property.
        /// </summary>
        public string BoundDataPropertyName
        {
            get { return (string)GetValue(BoundDataPropertyNameProperty); }
            set { SetValue(BoundDataPropertyNameProperty, value); }
        }

        private static void OnBoundDataPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MappingProperty property = d as MappingProperty;
            if (property != null)
                property.OnPropertyChanged("BoundDataPropertyName");
        }

        /// <summary>
        /// Occurs when value is changed
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // No handlers attached means nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        ///  Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
