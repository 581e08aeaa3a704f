/*
 * Sets up a newly created toolbar with a border thickness of 1, a 200 by 27 size, and one
 * ToolbarItem holding a single button labelled Button 1.
 */
using Microsoft.Windows.Design.Model;
using RalleLio.Silverlight.Controls;

namespace BelveVik.Common.VisualStudio.Design.Controls
{
    public class ToolbarInitializer : DefaultInitializer
    {
        public ToolbarInitializer()
        {
        }

        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);

            item.Properties[BelveVik.Common.VisualStudio.Design.Infrastructure.MyPlatformTypes.Control.BorderThicknessProperty].SetValue("1");
            item.Properties["Height"].SetValue("27.0");
            item.Properties["Width"].SetValue("200.0");


            ToolbarItem toolbar = new ToolbarItem();

            Button button1 = new Button();
            button1.Text = "Button 1";
            toolbar.Items.Add(button1);

            // The plain runtime ToolbarItem, with its button already inside, is handed to the
            // model's Items collection so that it becomes part of the edited toolbar's content.
            item.Properties.Find("Items").Collection.Add(toolbar);

        }
    }
}
