/*
 * Supplies the default content the designer gives a newly created RibbonBar: top alignment, a
 * title and an application button caption, a five-entry backstage menu, two tabs with a sample
 * group of buttons, and three Quick Access Toolbar buttons. Each property is looked up by name on
 * the model item and set through it.
 */
using Microsoft.Windows.Design.Model;
using System.Windows;
using RalleLio.Silverlight.Controls;
using System.Windows.Controls;
using Microsoft.Windows.Design.Metadata;
using Button = RalleLio.Silverlight.Controls.Button;

namespace RibbonBar.Common.VisualStudio.Design
{
    // Summary:
    //     Fills a newly created RibbonBar with default content.
    internal class RibbonBarInitializer : DefaultInitializer
    {
        // Summary:
        //     Initializes a new instance of the RibbonBarInitializer class.
        public RibbonBarInitializer()
        {
        }

        // Summary:
        //     Initializes the specified model item's defaults.
        //
        // Parameters:
        //   item:
        //     The item.
        public override void InitializeDefaults(ModelItem item)
        {

            // Base defaults are applied first, so the values set below override them.
            base.InitializeDefaults(item);
            item.Properties.Find("VerticalAlignment").SetValue(VerticalAlignment.Top);
            // Property names are matched as strings at run time, so a name RibbonBar does not
            // declare is not caught by the compiler.
            item.Properties.Find("Text").SetValue("RalleLio RibbonBar");
            item.Properties.Find("ApplicationButtonHeader").SetValue("File");
            // Clears the local Margin value so the bar falls back to its default margin.
            item.Properties.Find("Margin").ClearValue();
            BackstageApplicationMenu menu = new BackstageApplicationMenu();



            // Items 1 and 2 get a caption, a content area and an arrow; item 3 gets a caption and
            // an arrow only; items 4 and 5 get plain captions.
            BackstageApplicationMenuItem item1 = new BackstageApplicationMenuItem();
            BackstageApplicationMenuItem item2 = new BackstageApplicationMenuItem();
            BackstageApplicationMenuItem item3 = new BackstageApplicationMenuItem();
            BackstageApplicationMenuItem item4 = new BackstageApplicationMenuItem();
            BackstageApplicationMenuItem item5 = new BackstageApplicationMenuItem();

            item1.Text = "Item 1";
            item2.Text = "Item 2";

            item1.Content = "Content Area 1";
            item2.Content = "Content Area 2";

            item3.Text = "Item 3";
            item4.Text = "Item 4";
            item5.Text = "Item 5";

            item1.ShowArrow = true;
            item2.ShowArrow = true;

            item3.ShowArrow = true;


    
    

            

            // Thickness(5, 2, 5, 2) means left 5, top 2, right 5, bottom 2.
            item4.Margin = new Thickness(5, 2, 5, 2);
            item5.Margin = new Thickness(5, 2, 5, 2);
            // Insertion order sets the index order: item1 is at index 0 and item5 at index 4.
            menu.Items.Add(item1);
            menu.Items.Add(item2);
            menu.Items.Add(item3);
            menu.Items.Add(item4);
            menu.Items.Add(item5);

            item.Properties.Find("ApplicationButtonContent").SetValue(menu);

            RibbonTabItem tab1 = new RibbonTabItem("Tab 1");
            RibbonGroup group1 = new RibbonGroup();
            group1.Text = "Group 1";
            RibbonButtonGroup rbg1 = new RibbonButtonGroup();
            // Horizontal orientation lays the three buttons out side by side inside Group 1.
            rbg1.Orientation = System.Windows.Controls.Orientation.Horizontal;
            Button btn3 = new Button();
            btn3.Text = "Button 1";
            Button btn4 = new Button();
            btn4.Text = "Button 2";

            Button btn5 = new Button();
            btn5.Text = "Button 3";

            rbg1.Items.Add(btn3);
            rbg1.Items.Add(btn4);
            rbg1.Items.Add(btn5);
            group1.Content = rbg1;

            // Group 2 and Tab 2 receive no content.
            RibbonGroup group2 = new RibbonGroup();
            group2.Text = "Group 2";

            tab1.Items.Add(group1);
            tab1.Items.Add(group2);

            RibbonTabItem tab2 = new RibbonTabItem("Tab 2");

            Button qat1 = new Button();
            qat1.Text = "1";

            Button qat2 = new Button();
            qat2.Text = "2";
            Button qat3 = new Button();
            qat3.Text = "3";
            // Quick Access buttons 2 and 3 get a fully transparent background, while button 1
            // keeps its default opacity.
            qat3.BackgroundOpacity = 0;
            qat2.BackgroundOpacity = 0;
           
            qat3.BackgroundOpacity = 0;


            item.Properties.Find("QuickAccessItems").Collection.Add(qat1);
            item.Properties.Find("QuickAccessItems").Collection.Add(qat2);
            item.Properties.Find("QuickAccessItems").Collection.Add(qat3);
            item.Properties.Find("Items").Collection.Add(tab1);
            item.Properties.Find("Items").Collection.Add(tab2);
            // Set after the tabs are added, so index 0 exists and Tab 1 starts selected.
            item.Properties.Find("SelectedIndex").SetValue(0);



        }
    }
}
