/*
 * Runs the launcher as a separate process and checks what it prints and the exit code it returns.
 * LauncherProcess.Run starts mono Launcher.exe in the test output directory, writes each command
 * to its standard input, closes the input, and returns everything written to standard output. One
 * test drives the Utilities example with scripted commands and checks the scroll offsets reported
 * after each command. The other two pass files that must be refused and expect exit code 1 with a
 * one-line error. Temporary files these tests write are deleted in finally blocks, even when an
 * assertion fails.
 */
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
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Each command goes to standard input on its own line, in order. The substring
            // searches below assume the output marks each command with a "> " line ahead of the
            // state printed after it.
            string output = LauncherProcess.Run("examples/Utilities.xaml", out exitCode, "click Viewer", "key Down", "key PageDown");
            // The limit covers the whole run, including the process start, so a launcher that
            // hangs waiting for input fails here.
            Assert.True(watch.ElapsedMilliseconds < 10000);
            Assert.Equal(0, exitCode);
            Assert.StartsWith("UserControl", output);
            Assert.Contains("TextBlock \"Line 4\"", output);
            Assert.Contains("ScrollBar 'VerticalScrollBar'", output);
            // The slice keeps only the output printed after the Down command. Without the marker,
            // IndexOf returns -1 and Substring throws.
            string afterDown = output.Substring(output.IndexOf("> key Down", StringComparison.Ordinal));
            // The trailing space stops a longer number that begins with 16, such as 160, from
            // matching.
            Assert.Contains("vScrollViewer 'Viewer' VerticalOffset=16 ", afterDown);
            // This search starts at the PageDown marker, so the 116 must come from that command
            // and not from the state after Down.
            Assert.Contains("vScrollViewer 'Viewer' VerticalOffset=116 ", afterDown.Substring(afterDown.IndexOf("> key PageDown", StringComparison.Ordinal)));
        }

        [Fact]
        public void AFileThatIsNoPageOrNamesAnUnknownElementIsRefused()
        {
            string notXaml = Path.Combine(Path.GetTempPath(), "not-xaml.xaml");
            File.WriteAllText(notXaml, "no markup");
            string unknown = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", "unknown.xaml");
            // The copy keeps Utilities.xaml but replaces the exact StackPanel opening tag with one
            // that holds an unknown utilities:Nothing element. If that tag text changes in the
            // example, Replace changes nothing and the page loads.
            File.WriteAllText(unknown, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", "Utilities.xaml")).Replace("<StackPanel Width=\"400\">", "<StackPanel><utilities:Nothing />"));
            try
            {
                foreach (string page in new[] { notXaml, unknown })
                {
                    int exitCode;
                    string output = LauncherProcess.Run(page, out exitCode);
                    Assert.Equal(1, exitCode);
                    Assert.StartsWith("error: " + page + " is no page that can be loaded: ", output);
                    // Trimming and splitting on newlines must leave one line, so the error is
                    // printed without a trace or further lines.
                    Assert.Single(output.Trim().Split('\n'));
                    // Only the copied page has to name the missing type, and it names it in the
                    // RalleLio.Silverlight.Controls namespace. The plain-text file may fail for
                    // any reason.
                    Assert.True(page == notXaml || output.Contains("Unknown type RalleLio.Silverlight.Controls.Nothing"));
                }
            }
            finally
            {
                File.Delete(notXaml);
                File.Delete(unknown);
            }
        }

        [Fact]
        public void AFileThatIsNoApplicationIsRefused()
        {
            string notes = Path.Combine(Path.GetTempPath(), "notes.txt");
            File.WriteAllText(notes, "no assembly");
            try
            {
                // The second file is a real assembly from the build that the launcher must still
                // refuse, so the finally block deletes only the notes file.
                foreach (string file in new[] { notes, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalleLio.Silverlight.Utilities.dll") })
                {
                    int exitCode;
                    string output = LauncherProcess.Run(file, out exitCode);
                    Assert.Equal(1, exitCode);
                    Assert.StartsWith("error: " + file + " is no Silverlight application: ", output);
                    Assert.Single(output.Trim().Split('\n'));
                }
            }
            finally
            {
                File.Delete(notes);
            }
        }
    }
}
