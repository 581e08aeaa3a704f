using System;
using System.IO;
using Xunit;

namespace RalleLio.Tests
{
    /// <summary>The loose .xaml examples under examples/, run through the launcher as the README says.</summary>
    public class ExamplesTests
    {
        [Fact]
        public void TheUtilitiesExampleScrollsItsViewerByKeys()
        {
            int exitCode;
            string output = LauncherProcess.Run("examples/Utilities.xaml", out exitCode, "click Viewer", "key Down", "key PageDown");
            Assert.Equal(0, exitCode);
            Assert.StartsWith("UserControl", output);
            Assert.Contains("TextBlock \"Line 4\"", output);
            Assert.Contains("ScrollBar 'VerticalScrollBar'", output);
            string afterDown = output.Substring(output.IndexOf("> key Down", StringComparison.Ordinal));
            Assert.Contains("vScrollViewer 'Viewer' VerticalOffset=16 ", afterDown);
            Assert.Contains("vScrollViewer 'Viewer' VerticalOffset=116 ", afterDown.Substring(afterDown.IndexOf("> key PageDown", StringComparison.Ordinal)));
        }

        [Fact]
        public void AFileThatIsNoPageOrNamesAnUnknownElementIsRefused()
        {
            string notXaml = Path.Combine(Path.GetTempPath(), "not-xaml.xaml");
            File.WriteAllText(notXaml, "no markup");
            string unknown = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", "unknown.xaml");
            File.WriteAllText(unknown, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", "Utilities.xaml")).Replace("<StackPanel Width=\"400\">", "<StackPanel><utilities:Nothing />"));
            try
            {
                foreach (string page in new[] { notXaml, unknown })
                {
                    int exitCode;
                    string output = LauncherProcess.Run(page, out exitCode);
                    Assert.Equal(1, exitCode);
                    Assert.StartsWith("error: " + page + " is no page that can be loaded: ", output);
                    Assert.Single(output.Trim().Split('\n'));
                    Assert.True(page == notXaml || output.Contains("Unknown type RalleLio.Silverlight.Controls.Nothing"));
                }
            }
            finally
            {
                File.Delete(notXaml);
                File.Delete(unknown);
            }
        }
    }
}
