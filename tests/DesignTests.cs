using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BelveVik.Common.VisualStudio.Design.Registration;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using RalleLio.Silverlight.Controls;
using Xunit;

namespace RalleLio.Tests
{
    /// <summary>
    /// Reads a design assembly's metadata as the designer host does: through its IProvideAttributeTable.
    /// </summary>
    static class DesignHost
    {
        public static AttributeTable Table(string designAssembly)
        {
            Type provider = Type.GetType("BelveVik.VisualStudio.Design.RegisterMetadata, " + designAssembly, true);
            return ((IProvideAttributeTable)Activator.CreateInstance(provider, true)).AttributeTable;
        }

        /// <summary>Drops a new control: runs the initializer its FeatureAttribute names.</summary>
        public static T Drop<T>(AttributeTable table) where T : new()
        {
            var control = new T();
            var feature = table.GetCustomAttributes(typeof(T)).OfType<FeatureAttribute>().Single();
            ((DefaultInitializer)Activator.CreateInstance(feature.FeatureProviderType)).InitializeDefaults(new ModelItem(control));
            return control;
        }
    }

    public class UtilitiesDesignTests
    {
        const string Assembly = "RalleLio.Silverlight.Utilities.VisualStudio.Design";
        readonly AttributeTable table = DesignHost.Table(Assembly);

        [Fact]
        public void TheTableGivesTheScrollablePanelItsInitializerAndHidesTheHelpers()
        {
            Assert.Equal(12, table.AttributedTypes.Count());
            Assert.Equal("UtilitieslInitializer", table.GetCustomAttributes(typeof(ScrollablePanel)).OfType<FeatureAttribute>().Single().FeatureProviderType.Name);
            foreach (Type hidden in new[] { typeof(Window), typeof(WrapPanel), typeof(vScrollViewerContentPresenter), typeof(RalleLio.Silverlight.Utilities.HeaderedItemsControl) })
            {
                Assert.False(table.GetCustomAttributes(hidden).OfType<ToolboxBrowsableAttribute>().Single().Browsable);
            }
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
            Type resolverType = Type.GetType("BelveVik.VisualStudio.Design.SilverlightTypeResolver, " + Assembly, true);
            var resolver = (RegistrationTypeResolver)Activator.CreateInstance(resolverType, true);
            Assert.Equal(typeof(vScrollViewer), resolver.GetPlatformType(new TypeIdentifier("RalleLio.Silverlight.Controls.vScrollViewer")));
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => resolver.GetPlatformType(new TypeIdentifier("RalleLio.Silverlight.Controls.Unknown")));
            Assert.Equal("RalleLio.Silverlight.Controls.Unknown", error.ActualValue);
        }
    }
}
