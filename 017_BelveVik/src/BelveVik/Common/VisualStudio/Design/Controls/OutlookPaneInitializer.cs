/*
 * Supplies starting values for a newly created Outlook-style pane in the designer. It sets the
 * same border and 200 by 250 size as the navigation pane, a default width and a collapse width,
 * and adds two sample items with the first one selected. The items are built as control objects
 * and appended to the model item's Items collection.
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
    public class OutlookPaneInitializer : DefaultInitializer
    {
        public OutlookPaneInitializer() : base()
        {
        }

        /// <summary>
        /// Initializes the default ModelItem with two sample items, the first one selected
        /// </summary>
        /// <param name="item">ModelItem</param>
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
            item.Properties[MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties[MyPlatformTypes.Control.BorderBrushProperty].SetValue("LightGray");
            item.Properties.Find("Width").SetValue(200.0);
            item.Properties.Find("Height").SetValue(250.0);
            item.Properties.Find("DefaultWidth").SetValue(200.0);
            item.Properties.Find("CollapseWidth").SetValue(25.0);
            // Index 0 refers to the first sample item added below, so the selection is set before
            // either item is in the collection.
            item.Properties.Find("SelectedIndex").SetValue(0);

            OutlookPaneItem newItem = new OutlookPaneItem();
            newItem.CollapsedDefaultHeader = "I1";
            newItem.CollapsedStatusContent = "Status Item 1";
            newItem.DefaultHeader = "Header Item 1";
            newItem.MenuItemHeader = "Menu Item 1";
            newItem.DisplayHeader = "Item 1";
            newItem.Content = "Content 1";

            item.Properties.Find("Items").Collection.Add(newItem);

            OutlookPaneItem newItem2 = new OutlookPaneItem();
            newItem2.CollapsedDefaultHeader = "I2";
            newItem2.CollapsedStatusContent = "Status Item 2";
            newItem2.DefaultHeader = "Header Item 2";
            newItem2.MenuItemHeader = "Menu Item 2";
            newItem2.DisplayHeader = "Item 2";
            newItem2.Content = "Content 2";

            // It is appended after the first item, so it sits at index 1 and stays unselected
            // while SelectedIndex is 0.
            item.Properties.Find("Items").Collection.Add(newItem2);



        }
    }
}
