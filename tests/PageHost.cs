using System;
using System.Diagnostics;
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
                if (root != null)
                {
                    // The old page leaves the tree, taking the focus and the mouse capture with it.
                    root.Children.Clear();
                }
                app = new Application();
                root = new Canvas();
                app.RootVisual = root;
            }
            root.Children.Clear();
            // Popups that an earlier page left open (tooltips, drop-downs) close with it.
            foreach (System.Windows.Controls.Primitives.Popup popup in System.Windows.Media.VisualTreeHelper.GetOpenPopups())
            {
                popup.IsOpen = false;
            }
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            root.Children.Add(element);
            Plugin.Pump();
            return element;
        }
    }

    /// <summary>Runs the launcher (copied beside the tests) on an application or a page, typing the commands.</summary>
    static class LauncherProcess
    {
        public static string Run(string arguments, out int exitCode, params string[] commands)
        {
            var start = new ProcessStartInfo("mono", "Launcher.exe " + arguments)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                foreach (string command in commands)
                {
                    process.StandardInput.WriteLine(command);
                }
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }
    }
}
