using System.Windows;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines an AppointmentCategory. The control defines additional highlight state for the appointment.
    /// </summary>
    public class AppointmentCategory : SchedulerCategory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppointmentCategory"/> class.
        /// </summary>
        public AppointmentCategory()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppointmentCategory"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public AppointmentCategory(string name)
            : base(name)
        { }

        /// <summary>
        /// Null by default, meaning no highlight style.
        /// </summary>
        public static readonly DependencyProperty StyleHighlightProperty =
      DependencyProperty.Register("StyleHighlight", typeof(StylePart), typeof(AppointmentCategory), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the StyleHighlight
        /// </summary>
        public StylePart StyleHighlight
        {
            get
            {
                return (StylePart)GetValue(StyleHighlightProperty);
            }
            set
            {
                SetValue(StyleHighlightProperty, value);
            }
        }

        #region Internals
        /// <summary>
        /// Creates copy of the current SchedulerCategory
        /// </summary>
        public override SchedulerCategory CreateCopy()
        {
            // Every style property must be listed here; one left out is lost in copies.
            AppointmentCategory copy = new AppointmentCategory();
            copy.Name = this.Name;
            copy.StyleNormal = this.StyleNormal;
            copy.StyleResource = this.StyleResource;
            copy.StyleDisabled = this.StyleDisabled;
            copy.StyleSelected = this.StyleSelected;
            copy.StyleHighlight = this.StyleHighlight;

            return copy;
        }
        #endregion
    }
}
