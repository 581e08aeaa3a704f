/*
 * Supplies the designer's starting property values for a newly created navigation pane: after the
 * base defaults run, it sets a one-unit light gray border and a 200 by 250 size.
 */
using System.Windows;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using RalleLio.Silverlight.Controls;
using BelveVik.Common.VisualStudio.Design.Infrastructure;

namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class NavigationPaneInitializer : DefaultInitializer
    {
        public NavigationPaneInitializer() : base()
        {
        }

        /// <summary>
        /// Initializes the default ModelItem with a border and a default size
        /// </summary>
        /// <param name="item">ModelItem</param>
        public override void InitializeDefaults(ModelItem item)
        {
            // Base defaults run first, so the values set below replace any the base gives to the
            // same properties.
            base.InitializeDefaults(item);
            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");
            item.Properties.Find("Width").SetValue(200.0);
            item.Properties.Find("Height").SetValue(250.0);
        }
    }
}
