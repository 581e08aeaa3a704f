using System.Collections.ObjectModel;
using System.Windows;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a container for appointment categories and statuses.
    /// </summary>
    /// <remarks>
    /// Used by the AppointmentCategoriesCollection and the AppointmentStatusesCollection
    /// </remarks>
    [System.Windows.Markup.ContentProperty("Categories")]
    public class SchedulerCategoriesContainer : DependencyObject
    {
        /// <summary>
        /// Created once and exposed read-only. XAML content is added to it through the
        /// ContentProperty attribute.
        /// </summary>
        private ObservableCollection<SchedulerCategory> categories = new ObservableCollection<SchedulerCategory>();
        /// <summary>
        /// Initializes a new instance of the SchedulerCategoriesContainer class
        /// </summary>
        public SchedulerCategoriesContainer()
        {
        }

        /// <summary>
        /// Get copy of the SchedulerCategoriesContainer
        /// </summary>
        /// <returns>Copy of the SchedulerCategoriesContainer</returns>
        public virtual SchedulerCategoriesContainer CreateCopy()
        {
            // Every category is copied through its own CreateCopy, and order is kept.
            SchedulerCategoriesContainer container = new SchedulerCategoriesContainer();
            SchedulerCategory c;
            foreach (SchedulerCategory category in this.Categories)
            {
                c = category.CreateCopy();
                container.Categories.Add(c);
            }

            return container;
        }


        /// <summary>
        /// Gets AppointmentCategory from its Name
        /// </summary>
        /// <param name="categoryName">Category's Name</param>
        /// <returns>The SchedulerCategory, if not found - null</returns>
        public SchedulerCategory GetCategory(string categoryName)
        {
            foreach (SchedulerCategory category in this.Categories)
            {
                // The match is ordinal and case-sensitive, and the first match wins. Categories
                // without a name are skipped, so a null or empty name finds nothing.
                if (!string.IsNullOrEmpty(category.Name) && category.Name.Equals(categoryName))
                {
                    return category;
                }
            }

            return null;
        }

        public ObservableCollection<SchedulerCategory> Categories
        {
            get
            {
                return this.categories;
            }
        }

    }
}
