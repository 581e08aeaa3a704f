using System.Windows;
using System.Windows.Controls;
using Silverlight.Host;
using Xunit;

// The Silverlight stand-in is single-threaded, as the plug-in is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalleLio.Tests
{
    /// <summary>
    /// Plays the page that a test's controls sit on: an application whose root visual is a Canvas.
    /// </summary>
    static class PageHost
    {
        static Application app;
        static Canvas root;

        /// <summary>Puts the element on an empty page at (left, top) and lays the page out.</summary>
        public static T Show<T>(T element, double left = 0, double top = 0) where T : UIElement
        {
            if (app == null || Application.Current != app)
            {
                app = new Application();
                root = new Canvas();
                app.RootVisual = root;
            }
            root.Children.Clear();
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            root.Children.Add(element);
            Plugin.Pump();
            return element;
        }
    }
}
