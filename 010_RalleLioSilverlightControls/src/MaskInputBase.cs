using System.ComponentModel;
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The base of the masked editors: an editor with a value and property change notification.
    /// </summary>
    public class MaskInputBase : InputBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(MaskInputBase), null);

        /// <summary>
        /// Creates a new instance of the MaskInputBase class.
        /// </summary>
        public MaskInputBase()
        {
            this.DefaultStyleKey = typeof(MaskInputBase);
        }

        /// <summary>
        /// Occurs when a property of the editor changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the editor's value.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e">The name of the property that changed.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}
