/*
 * Defines an item that can be built from XAML and holds a named list of devices. A static lookup
 * returns every such item found in the application resource keyed HardwareCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.NavigationPanes;
using RalleLio.Silverlight.TreeView;
using RalleLio.Silverlight.Controls.Editors;
using System.Windows.Controls;
using RalleLio.Silverlight.Examples.Editors;


namespace IntegratedDemo
{
    /// <summary>
    /// ContentProperty lets child elements in XAML go straight into Devices without a property
    /// element.
    /// </summary>
    [ContentProperty("Devices")]
    public class Hardware
    {
        public string Name { get; set; }

        public Collection<Device> Devices
        {
            get;
            private set;
        }

        public Hardware()
        {
            // The list is created here and its setter is private, so Devices is never null and
            // callers only change its contents.
            this.Devices = new Collection<Device>();
        }

        public static IEnumerable<Hardware> AllHardware
        {
            get
            {
                var hardwareCollection = Application.Current.Resources["HardwareCollection"] as IEnumerable<Object>;

                if (hardwareCollection == null)
                {
                    // A missing resource, or one that is not an enumerable of objects, gives an
                    // empty sequence instead of null.
                    return Enumerable.Empty<Hardware>();
                }

                // OfType skips any entries in the resource that are not Hardware.
                return hardwareCollection.OfType<Hardware>();
            }
        }
    }
}
