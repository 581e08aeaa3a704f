/*
 * Keeps a list of MappingProperty entries, each pairing a property name with the name of a data
 * property, and mirrors that list in a dictionary keyed by property name. The constructor
 * subscribes to the collection's change event before calling the virtual
 * InitializeDefaultMappings, so entries a subclass adds at that point are recorded in the
 * dictionary too. Adding an entry whose name is already mapped first drops the earlier entry with
 * that name. AppointmentMapping fills in fourteen defaults, each mapping a name to itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.Specialized;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    [System.Windows.Markup.ContentProperty("Mappings")]
    public class SchedulerMapping
    {
        private SchedulerCollection<MappingProperty> mappings;

        /// <summary>
        /// This dictionary maps PropertyName to BoundDataPropertyName and is kept in step with
        /// mappings by the change handler. It holds at most one entry per property name.
        /// </summary>
        private Dictionary<string, string> mappedProperties = new Dictionary<string, string>();

        public SchedulerMapping()
        {
            this.mappings = new SchedulerCollection<MappingProperty>();
            // The subscription must come before InitializeDefaultMappings; otherwise the default
            // entries would reach Mappings without ever entering mappedProperties.
            this.mappings.CollectionChanged +=
                new EventHandler<CollectionChangedEventArgs>(mappings_CollectionChanged);
            this.InitializeDefaultMappings();
        }

        /// <summary>
        /// This method is called from the base constructor before any derived constructor body
        /// runs, so an override cannot rely on anything a derived constructor sets.
        /// </summary>
        protected virtual void InitializeDefaultMappings()
        {

        }

        void mappings_CollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Length; i++)
                {
                    MappingProperty item = e.NewItems[i] as MappingProperty;
                    // For a repeated name, the old dictionary entry is dropped and the first entry
                    // in Mappings with that name is removed, so the Dictionary.Add below does not
                    // throw on the repeated key.
                    if (this.mappedProperties.ContainsKey(item.PropertyName))
                    {
                        this.mappedProperties.Remove(item.PropertyName);
                        MappingProperty foundItem = null;
                        foreach (MappingProperty tmp in this.Mappings)
                        {
                            if (tmp.PropertyName == item.PropertyName)
                            {
                                foundItem = tmp;
                                break;
                            }
                        }
                        if (foundItem != null)
                        {
                            this.Mappings.Remove(foundItem);
                        }
                    }
                    this.mappedProperties.Add(item.PropertyName, item.BoundDataPropertyName);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.NewItems.Length; i++)
                {
                    MappingProperty item = e.NewItems[i] as MappingProperty;
                    if (this.mappedProperties.ContainsKey(item.PropertyName))
                    {
                        this.mappedProperties.Remove(item.PropertyName);
                    }
                }
            }
        }

        void mappings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        public SchedulerCollection<MappingProperty> Mappings
        {
            get { return this.mappings; }
        }

    }

    [System.Windows.Markup.ContentProperty("Mappings")]
    public class AppointmentMapping : SchedulerMapping
    {

		/// <summary>
		/// Each default maps a name to the identically named data property, so data objects
		/// exposing these names bind with no configuration. Adding a MappingProperty with the same
		/// PropertyName later points that name elsewhere, through the duplicate handling in the
		/// change handler.
		/// </summary>
		protected override void InitializeDefaultMappings()
        {
            MappingProperty mapp1 = new MappingProperty("From", "From");
            MappingProperty mapp2 = new MappingProperty("To", "To");
            MappingProperty mapp3 = new MappingProperty("Description", "Description");
            MappingProperty mapp4 = new MappingProperty("Location", "Location");
            MappingProperty mapp5 = new MappingProperty("Subject", "Subject");
            MappingProperty mapp6 = new MappingProperty("ResourceId", "ResourceId");
            MappingProperty mapp7 = new MappingProperty("IsVisible", "IsVisible");
            MappingProperty mapp8 = new MappingProperty("ToolTip", "ToolTip");
            MappingProperty mapp9 = new MappingProperty("RecurrencePattern", "RecurrencePattern");
            MappingProperty mapp10 = new MappingProperty("Category", "Category");
            MappingProperty mapp11 = new MappingProperty("Status", "Status");
            MappingProperty mapp12 = new MappingProperty("IsEnabled", "IsEnabled");
            
            MappingProperty mapp13 = new MappingProperty("DataTemplate", "DataTemplate");
            MappingProperty mapp14 = new MappingProperty("DataContext", "DataContext");


            this.Mappings.Add(mapp1);
            this.Mappings.Add(mapp2);
            this.Mappings.Add(mapp3);
            this.Mappings.Add(mapp4);
            this.Mappings.Add(mapp5);
            this.Mappings.Add(mapp6);
            this.Mappings.Add(mapp7);
            this.Mappings.Add(mapp8);
            this.Mappings.Add(mapp9);
            this.Mappings.Add(mapp10);
            this.Mappings.Add(mapp11);
            this.Mappings.Add(mapp12);
            this.Mappings.Add(mapp13);
            this.Mappings.Add(mapp14);
        }

    }
}
