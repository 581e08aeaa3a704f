using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides functionality for a Resource in the Scheduler control.
    /// </summary>
    public interface IResource : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the data template for the IResource object
        /// </summary>
        DataTemplate DataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the object containing info for the IResource if
        /// the scheduler is Bining mode.
        /// </summary>
        object BoundField
        {
            // BoundField is not among the ResourceMapping defaults, which cover Id, Style,
            // IsVisible, Name and HeaderTemplate.
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the object containing info for the IResource if
        /// the scheduler is DataProvider mode.
        /// </summary>
        object DataContext
        {
            // SchedulerResourcesCollection reports any PropertyChanged from a resource as a
            // Replace change, so notified changes reach the collection's listeners.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the resource name.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the resource ID.
        /// </summary>
        PartID Id { get; set; }
        /// <summary>
        /// Gets or sets if this resource is visible to the end-user.
        /// </summary>
        bool IsVisible { get; set; }
        /// <summary>
        /// Gets or sets the resource style in UI.
        /// </summary>
        StylePart Style { get; set; }

        /// <summary>
        /// Gets all child resources.
        /// </summary>
        IList<IResource> Resources { get; }
    }
}
