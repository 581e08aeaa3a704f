/*
 * Supplies the default resource mappings: Id, Style, IsVisible, Name and HeaderTemplate, each
 * given the same name for both arguments. They are added to the inherited Mappings collection in
 * that order, and XAML content is placed into Mappings.
 */
using System.Windows.Markup;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides functionality for default mappings for the resource.
    /// </summary>
    [ContentProperty("Mappings")]
    public class ResourceMapping : SchedulerMapping
    {
        /// <summary>
        /// Appends five entries each time it runs, without checking what Mappings already holds.
        /// </summary>
        protected override void InitializeDefaultMappings()
        {
            MappingProperty idMapping = new MappingProperty("Id", "Id");
            MappingProperty styleMapping = new MappingProperty("Style", "Style");
            MappingProperty visibility = new MappingProperty("IsVisible", "IsVisible");
            MappingProperty nameMapping = new MappingProperty("Name", "Name");
            MappingProperty headerTemplateMapping = new MappingProperty("HeaderTemplate", "HeaderTemplate");

            Mappings.Add(idMapping);
            Mappings.Add(styleMapping);
            Mappings.Add(visibility);
            Mappings.Add(nameMapping);
            Mappings.Add(headerTemplateMapping);
        }
    }
}
