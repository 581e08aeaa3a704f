/*
 * Checks the design-time metadata assemblies of the control libraries. For each one, it loads the
 * assembly, finds its single IProvideAttributeTable implementation and reads the AttributeTable
 * that implementation exposes. xUnit makes a new test-class instance for each test, so every test
 * reloads its table through the field initializer. The tests assert which types carry a
 * FeatureAttribute naming an initializer and which carry a ToolboxBrowsableAttribute set to false.
 * DesignHost.Drop imitates dropping a control on a design surface: it creates the control,
 * instantiates the one DefaultInitializer its FeatureAttribute names and runs InitializeDefaults
 * on a ModelItem wrapping the control, so the tests can check the defaults that were set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Reflection;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using RalleLio.Silverlight.Controls;
using Xunit;

namespace RalleLio.Tests
{
    // inside the namespace: the design assembly's own namespace Menu stands at the top level
    using Menu = RalleLio.Silverlight.Controls.Menu;
    using MenuItem = RalleLio.Silverlight.Controls.MenuItem;
    using BannerRotator = RalleLio.Silverlight.Controls.BannerRotator;

    /// <summary>
    /// Reads a design assembly's metadata as the designer host does: through its IProvideAttributeTable.
    /// </summary>
    static class DesignHost
    {
        public static AttributeTable Table(string designAssembly)
        {
            // Single throws unless exactly one type in the assembly implements
            // IProvideAttributeTable. Passing true to CreateInstance allows that type's
            // parameterless constructor to be non-public.
            Type provider = System.Reflection.Assembly.Load(designAssembly).GetTypes().Single(t => typeof(IProvideAttributeTable).IsAssignableFrom(t));
            return ((IProvideAttributeTable)Activator.CreateInstance(provider, true)).AttributeTable;
        }

        /// <summary>Drops a new control: runs the initializer its FeatureAttribute names.</summary>
        public static T Drop<T>(AttributeTable table) where T : new()
        {
            // The new() constraint limits Drop to controls with a public parameterless
            // constructor.
            var control = new T();
            // Single requires exactly one FeatureAttribute for T. The CreateInstance call below
            // has no nonPublic flag, so the initializer it names needs a public constructor.
            var feature = table.GetCustomAttributes(typeof(T)).OfType<FeatureAttribute>().Single();
            ((DefaultInitializer)Activator.CreateInstance(feature.FeatureProviderType)).InitializeDefaults(new ModelItem(control));
            return control;
        }
    }

    public class UtilitiesDesignTests
    {
        const string Assembly = "RalleLio.Silverlight.Utilities.VisualStudio.Design";
        /// <summary>
        /// This reloads the assembly's table for every test, because each test runs on a fresh
        /// instance.
        /// </summary>
        readonly AttributeTable table = DesignHost.Table(Assembly);

        [Fact]
        public void TheTableGivesTheScrollablePanelItsInitializerAndHidesTheHelpers()
        {
            // The count pins exactly 12 attributed types, so adding or dropping a registration
            // fails here.
            Assert.Equal(12, table.AttributedTypes.Count());
            // The provider's type name is compared letter for letter as it is spelled.
            Assert.Equal("UtilitieslInitializer", table.GetCustomAttributes(typeof(ScrollablePanel)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            // Each of these helper types must be registered with Browsable set to false. Single
            // throws if one of them has no toolbox attribute.
            foreach (Type hidden in new[] { typeof(Window), typeof(WrapPanel), typeof(vScrollViewerContentPresenter), typeof(RalleLio.Silverlight.Utilities.HeaderedItemsControl) })
            {
                Assert.False(table.GetCustomAttributes(hidden).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            }
            // vScrollViewer has no table entry at all, unlike the hidden helpers, which are
            // registered as not browsable.
            Assert.DoesNotContain(typeof(vScrollViewer), table.AttributedTypes);
        }

        [Fact]
        public void TheInitializerGivesANewScrollablePanelALightGrayBorder()
        {
            var panel = DesignHost.Drop<ScrollablePanel>(table);
            Assert.Equal(new Thickness(1), panel.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)panel.BorderBrush).Color);
        }

        [Fact]
        public void AnUnknownTypeIdentifierThrows()
        {
            // With throwOnError set to true, GetType fails at once if the resolver type is absent.
            // The resolver is then created with nonPublic set to true.
            Type resolverType = Type.GetType("BelveVik.VisualStudio.Design.SilverlightTypeResolver, " + Assembly, true);
            object resolver = Activator.CreateInstance(resolverType, true);
            // Reflection wraps anything GetPlatformType throws in a TargetInvocationException,
            // which is why the test unwraps InnerException below.
            Func<string, object> resolve = name => resolverType.GetMethod("GetPlatformType").Invoke(resolver, new object[] { new TypeIdentifier(name) });
            Assert.Equal(typeof(vScrollViewer), resolve("RalleLio.Silverlight.Controls.vScrollViewer"));
            var error = Assert.Throws<TargetInvocationException>(() => resolve("RalleLio.Silverlight.Controls.Unknown"));
            // The inner exception must be an ArgumentOutOfRangeException that carries the unknown
            // name as its ActualValue.
            Assert.Equal("RalleLio.Silverlight.Controls.Unknown", Assert.IsType<ArgumentOutOfRangeException>(error.InnerException).ActualValue);
        }
    }

    public class EditorsDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.Editors.VisualStudio.Design");

        [Fact]
        public void TheTableGivesEachEditorControlItsInitializerOrToolboxState()
        {
            // Single also proves that InputBase is the only attributed type whose initializer is
            // EditorsInitializer.
            Assert.Equal("InputBase", table.AttributedTypes.Single(t => table.GetCustomAttributes(t).OfType<FeatureAttribute>().Any(f => f.FeatureProviderType.Name == "EditorsInitializer")).Name);
            Assert.Equal(new[] { "Button", "RepeatButton", "ToggleButton" }, table.AttributedTypes
                .Where(t => table.GetCustomAttributes(t).OfType<FeatureAttribute>().Any(f => f.FeatureProviderType.Name == "ButtonInitializer")).Select(t => t.Name).OrderBy(n => n));
            // NumberEditor stays in the toolbox while ChildWindow is hidden, each through its own
            // single ToolboxBrowsableAttribute.
            Assert.True(table.GetCustomAttributes(typeof(NumberEditor)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            Assert.False(table.GetCustomAttributes(typeof(ChildWindow)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
        }

        [Fact]
        public void EachInitializerSetsItsDefaultsOnANewControl()
        {
            // Each drop runs that control's own initializer. For Button, this centers the content
            // horizontally.
            var button = DesignHost.Drop<RalleLio.Silverlight.Controls.Button>(table);
            Assert.Equal(HorizontalAlignment.Center, button.HorizontalContentAlignment);
            var picker = DesignHost.Drop<ColorPicker>(table);
            Assert.Equal(40, picker.Width);
            Assert.Equal(24, picker.Height);
            var dropDown = DesignHost.Drop<DropDownButton>(table);
            Assert.Equal("DropDown Button", dropDown.ToggleButtonContent);
            var groupBox = DesignHost.Drop<GroupBox>(table);
            Assert.Equal("Primary Header", groupBox.PrimaryHeaderContent);
            Assert.Equal(200, groupBox.DefaultHeight);
            var split = DesignHost.Drop<SplitButton>(table);
            Assert.Equal("Split Button", split.PrimaryContent);
            var toolbar = DesignHost.Drop<Toolbar>(table);
            Assert.Equal(27, toolbar.Height);
            Assert.IsType<ToolbarItem>(Assert.Single(toolbar.Items));
            // This drop has no assertion: it passes if the Single lookup finds one
            // FeatureAttribute and the initializer runs without throwing.
            DesignHost.Drop<InputBase>(table);
        }
    }

    public class NavigationPanesDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.NavigationPanes.VisualStudio.Design");

        [Fact]
        public void TheTableGivesThePanesTheirInitializersAndHidesTheirParts()
        {
            Assert.Equal("OutlookPaneInitializer", table.GetCustomAttributes(typeof(OutlookPane)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            Assert.Equal("NavigationPaneInitializer", table.GetCustomAttributes(typeof(NavigationPane)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            // Exactly these six types, sorted by name, are hidden. Hiding another type or showing
            // one of these fails the check.
            Assert.Equal(new[] { "LayoutPanel", "NavigationPaneItem", "OutlookPaneHeaderItem", "OutlookPaneItem", "OutlookPaneStatus", "PaneIndicatorButton" },
                table.AttributedTypes.Where(t => table.GetCustomAttributes(t).OfType<ToolboxBrowsableAttribute>().Any(a => !a.Browsable)).Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public void TheInitializersGiveANewPaneItsBorderSizeAndSampleItems()
        {
            var navigationPane = DesignHost.Drop<NavigationPane>(table);
            Assert.Equal(new Thickness(1), navigationPane.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)navigationPane.BorderBrush).Color);
            Assert.Equal(250, navigationPane.Height);

            var pane = DesignHost.Drop<OutlookPane>(table);
            Assert.Equal(200, pane.Width);
            Assert.Equal(250, pane.Height);
            Assert.Equal(200, pane.DefaultWidth);
            Assert.Equal(25, pane.CollapseWidth);
            // The initializer adds two OutlookPaneItems, and the pane's selected item must carry
            // the first sample header.
            Assert.Equal(new object[] { "Content 1", "Content 2" }, pane.Items.Cast<OutlookPaneItem>().Select(i => i.Content));
            Assert.Equal("Header Item 1", pane.SelectedItem.DefaultHeader);
        }
    }

    public class MenuDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.Menu.VisualStudio.Design");

        [Fact]
        public void TheTableGivesMenuAndMenuItemTheirInitializersAndHidesMenuItem()
        {
            // Only Menu and MenuItem are attributed. Ordering by name puts "Menu" before
            // "MenuItem".
            Assert.Equal(new[] { typeof(Menu), typeof(MenuItem) }, table.AttributedTypes.OrderBy(t => t.Name));
            Assert.Equal("MenuControlInitializer", table.GetCustomAttributes(typeof(Menu)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            Assert.Equal("MenuItemInitializer", table.GetCustomAttributes(typeof(MenuItem)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            Assert.False(table.GetCustomAttributes(typeof(MenuItem)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
        }

        [Fact]
        public void TheInitializersGiveANewMenuItsItemsAndANewMenuItemItsBorder()
        {
            var menu = DesignHost.Drop<Menu>(table);
            Assert.Equal(new Thickness(2), menu.BorderThickness);
            Assert.Equal(200, menu.Width);
            Assert.Equal(VerticalAlignment.Top, menu.VerticalAlignment);
            Assert.Equal(new[] { "Item 1", "Item 2" }, menu.Items.Cast<MenuItem>().Select(i => i.Text));
            // Only the first top-level item's three sample sub items are checked.
            Assert.Equal(new[] { "Sub Item 1", "Sub Item 2", "Sub Item 3" }, ((MenuItem)menu.Items[0]).Items.Cast<MenuItem>().Select(i => i.Text));
            var item = DesignHost.Drop<MenuItem>(table);
            Assert.Equal(new Thickness(1), item.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)item.BorderBrush).Color);
        }
    }

    public class BannerRotatorDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.BannerRotator.VisualStudio.Design");

        [Fact]
        public void TheRotatorGetsItsInitializerAndTheItemStaysOffTheToolbox()
        {
            Assert.Equal("BannerRotatorControlInitializer", table.GetCustomAttributes(typeof(BannerRotator)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            Assert.False(table.GetCustomAttributes(typeof(BannerItem)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);

            var banner = DesignHost.Drop<BannerRotator>(table);
            // The dropped rotator gets the same one-pixel light gray border as the other controls,
            // a 300 by 150 size and two sample items.
            Assert.Equal(new Thickness(1), banner.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)banner.BorderBrush).Color);
            Assert.Equal(300, banner.Width);
            Assert.Equal(150, banner.Height);
            Assert.Equal(new[] { "Banner Item 1", "Banner Item 2" }, banner.Items.Cast<BannerItem>().Select(i => i.Content));
        }
    }

    public class TreeViewDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.TreeView.VisualStudio.Design");

        [Fact]
        public void ANewTreeGetsItsBorderSizeAndSampleItemsAndANewItemItsDefaultRotation()
        {
            Assert.False(table.GetCustomAttributes(typeof(IndicatorButton)).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            var tree = DesignHost.Drop<RalleLio.Silverlight.Controls.TreeView>(table);
            Assert.Equal(new Thickness(1), tree.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)tree.BorderBrush).Color);
            // Width and height are compared as a pair of doubles.
            Assert.Equal(new[] { 200.0, 250.0 }, new[] { tree.Width, tree.Height });
            // The cast assumes the initializer filled Items with TreeViewItem objects.
            var first = (TreeViewItem)tree.Items[0];
            Assert.Equal(new[] { "Tree Item 1", "Tree Item 2" }, tree.Items.Cast<TreeViewItem>().Select(i => i.Text));
            Assert.True(first.IsExpanded);
            Assert.Equal(new[] { "Tree Sub Item 1", "Tree Sub Item 2", "Tree Sub Item 3" }, first.Items.Cast<TreeViewItem>().Select(i => i.Text));

            // Rotation starts switched off, so the assertion below proves the initializer turns it
            // on rather than reading a default.
            var item = new TreeViewItem { AllowDefaultIndicatorsRotation = false };
            var feature = table.GetCustomAttributes(typeof(TreeViewItem)).OfType<FeatureAttribute>().Single();
            ((DefaultInitializer)Activator.CreateInstance(feature.FeatureProviderType, true)).InitializeDefaults(new ModelItem(item));
            Assert.True(item.AllowDefaultIndicatorsRotation);
        }
    }

    public class SchedulerDesignTests
    {
        readonly AttributeTable table = DesignHost.Table("RalleLio.Silverlight.Scheduler.VisualStudio.Design");

        [Fact]
        public void TheTableGivesTheSchedulerItsInitializerAndHidesItsPartsAndDialogs()
        {
            // The count pins exactly 20 attributed types in the scheduler's table.
            Assert.Equal(20, table.AttributedTypes.Count());
            Assert.Equal("SchedulerControlInitializer", table.GetCustomAttributes(typeof(RalleLio.Silverlight.Controls.Scheduler.Scheduler)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            // The dialog, day-pattern control and appointment item each need a single
            // ToolboxBrowsableAttribute set to false.
            foreach (Type hidden in new[] { typeof(RalleLio.Silverlight.Controls.Scheduler.AppointmentDialog), typeof(RalleLio.Silverlight.Controls.Scheduler.DayPatternControl), typeof(RalleLio.Silverlight.Controls.Scheduler.AppointmentItem) })
            {
                Assert.False(table.GetCustomAttributes(hidden).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            }
        }

        [Fact]
        public void TheInitializerGivesANewSchedulerItsSizeAndALightGrayBorder()
        {
            var scheduler = DesignHost.Drop<RalleLio.Silverlight.Controls.Scheduler.Scheduler>(table);
            Assert.Equal(new Thickness(1), scheduler.BorderThickness);
            Assert.Equal(Colors.LightGray, ((SolidColorBrush)scheduler.BorderBrush).Color);
            // A dropped scheduler is 200 by 200, in addition to the shared light gray border.
            Assert.Equal(200, scheduler.Width);
            Assert.Equal(200, scheduler.Height);
        }
    }
}
