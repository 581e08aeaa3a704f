/*
 * Sets starting values for a newly created button; the table builder attaches it to Button,
 * ToggleButton and RepeatButton, so all three start with centered content.
 */
using System.Windows;
using Microsoft.Windows.Design.Model;
namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class ButtonInitializer : DefaultInitializer
    {
        public ButtonInitializer()
        {
        }

        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            item.Properties["HorizontalContentAlignment"].SetValue(HorizontalAlignment.Center);
            item.Properties["VerticalContentAlignment"].SetValue(VerticalAlignment.Center);
        }
    }
}
