using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IntegratedDemo
{
    /// <summary>
    /// Lists the example pages, shows the chosen one and the source files of its SourceViewer.
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// The category that marks a UserControl of this assembly as an example page.
        /// </summary>
        public const string ExamplesCategory = "RalleLio.Silverlight.Examples";

        private static MainPage current;

        public MainPage()
        {
            InitializeComponent();
            current = this;
            ExampleList.ItemsSource = typeof(MainPage).Assembly.GetTypes()
                .Where(t => typeof(UserControl).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(CategoryAttribute), false)
                    .Cast<CategoryAttribute>().Any(c => c.Category == ExamplesCategory))
                .OrderBy(t => t.FullName)
                .ToList();
        }

        /// <summary>
        /// Shows the source files of the example's SourceViewer, which registers itself when it is loaded.
        /// </summary>
        public static void SetSourceViewer(SourceViewer viewer)
        {
            if (current != null)
            {
                current.SourceFileList.ItemsSource = viewer.Files;
            }
        }

        private void ExampleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Type example = ExampleList.SelectedItem as Type;
            SourceFileList.ItemsSource = null;
            ExampleHost.Content = example == null ? null : Activator.CreateInstance(example);
        }
    }
}
