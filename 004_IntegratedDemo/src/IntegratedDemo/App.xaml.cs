using System.Windows;

namespace IntegratedDemo
{
    /// <summary>
    /// The demo application: its resources hold the sample data, and it starts on the MainPage.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage();
        }
    }
}
