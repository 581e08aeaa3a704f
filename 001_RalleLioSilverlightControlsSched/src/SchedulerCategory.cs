using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines the category of the scheduler item.
    /// </summary>

    public class SchedulerCategory : StyleBlock
    {
        /// <summary>
        /// Defines the Id dependency property
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register("Id", typeof(PartID), typeof(SchedulerCategory), new PropertyMetadata(null));

        /// <summary>
        /// Defines the Name dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(SchedulerCategory), new PropertyMetadata(""));

    

        #region Constructor
        /// <summary>
        /// Every category gets its own new PartID, because the registered default for Id is null.
        /// The base constructor has already assigned the default style parts.
        /// </summary>
        public SchedulerCategory()
        {
            this.Id = new PartID();
          
        }

        /// <summary>
        /// The base constructor runs first, so the default style parts are in place before Name is
        /// set.
        /// </summary>
        public SchedulerCategory(string name)
        {
           Name = name;
           this.Id = new PartID();
        }

        /// <summary>
        /// Gets or sets the Id of the SchedulerCategory. This property is intended for Appointment matching.
        /// </summary>
        public PartID Id
        {
            get { return (PartID)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
        #endregion

        /// <summary>
        /// Gets or sets the name of the category.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        

        /// <summary>
        /// Creates a copy of the SchedulerCategory.
        /// </summary>
        /// <returns>Returns a copy of the SchedulerCategory.</returns>
        public virtual SchedulerCategory CreateCopy()
        {
            // Id is not copied: the copy keeps the new PartID from its constructor. The style
            // parts are shared by reference, so changing a brush on one category's part also
            // changes the other's.
            SchedulerCategory copy = new SchedulerCategory();
            copy.Name = this.Name;
            copy.StyleNormal = this.StyleNormal;
            copy.StyleResource = this.StyleResource;
            copy.StyleDisabled = this.StyleDisabled;
            copy.StyleSelected = this.StyleSelected;
            return copy;
        }
    }
}
