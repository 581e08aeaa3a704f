/*
 * Runs VSIntegrate.exe under mono and checks its registry writes by reading the files of mono's
 * file-based registry. HOME and MONO_REGISTRY_PATH point the user and machine hives into a unique
 * temporary folder. The constructor creates the keys that install expects, and Dispose deletes the
 * folder. Each test calls Run with arguments, then reads values.xml files to see which entries
 * exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RalleLio.Tests
{
    /// <summary>
    /// Runs VSIntegrate.exe with mono as a user does, over a registry kept in a temporary folder
    /// that holds the keys a Visual Studio 2010 installation makes.
    /// </summary>
    public class VSIntegrateTests : IDisposable
    {
        /// <summary>
        /// A fixed extension identifier is passed to the tool and searched for in its output files.
        /// It is distinct from the random name of the temporary folder.
        /// </summary>
        const string Guid = "{6F0C2E8A-1B7D-4C1E-9A35-2D4B7E8F9A10}";
        /// <summary>
        /// The folder name is unique for each test instance, so tests never share registry state.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "vsintegrate-" + System.Guid.NewGuid().ToString("N"));

        // Mono's registry keeps each key as a folder with lower-case names.
        string UserKey(string hive) { return Path.Combine(home, ".mono/registry/CurrentUser/software/microsoft/visualstudio", hive, "extensionmanager"); }
        /// <summary>
        /// Lies under "machine" because that folder is given to the tool as MONO_REGISTRY_PATH.
        /// </summary>
        string MachineKey { get { return Path.Combine(home, "machine/LocalMachine/software/microsoft/.netframework/assemblyfolders"); } }

        public VSIntegrateTests()
        {
            Directory.CreateDirectory(UserKey("10.0"));
            Directory.CreateDirectory(UserKey("10.0exp"));
            Directory.CreateDirectory(MachineKey);
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }

        string Run(params string[] args)
        {
            // Arguments are joined with spaces, so each one must be free of spaces.
            var start = new ProcessStartInfo("mono", "VSIntegrate.exe " + string.Join(" ", args))
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "machine");
            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so the child process cannot block
                // on a full output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        string EnabledExtensions(string hive)
        {
            string file = Path.Combine(UserKey(hive), "enabledextensions", "values.xml");
            // A missing file reads as empty, so the negative checks hold when a key was never
            // written.
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        /// <summary>
        /// Built from the product name and Guid, then lower-cased to match the registry's folder
        /// names.
        /// </summary>
        string ProductKey { get { return Path.Combine(MachineKey, ("RalleLio Silverlight Controls " + Guid).ToLower()); } }

        [Fact]
        public void InstallRegistersTheFolderInBothHivesAndAssemblyFolders()
        {
            string output = Run("-install", Guid);

            Assert.Contains("VSIntegrate Folder is: ", output);
            Assert.EndsWith("Complete!", output.Trim());
            Assert.Contains("name=\"" + Guid + "\"", EnabledExtensions("10.0"));
            // The registered folder value ends in "..\" and the product key gets a default value
            // with an empty name.
            Assert.Contains("..\\</value>", EnabledExtensions("10.0"));
            Assert.Contains("name=\"" + Guid + "\"", EnabledExtensions("10.0exp"));
            Assert.Contains("<value name=\"\"", File.ReadAllText(Path.Combine(ProductKey, "values.xml")));
        }

        [Fact]
        public void UninstallRemovesWhatInstallWrote()
        {
            Run("-install", Guid);
            // The switch is matched without regard to case.
            string output = Run("-UNINSTALL", Guid);

            Assert.EndsWith("Complete!", output.Trim());
            Assert.DoesNotContain(Guid, EnabledExtensions("10.0"));
            Assert.DoesNotContain(Guid, EnabledExtensions("10.0exp"));
            Assert.False(Directory.Exists(ProductKey));
        }

        [Fact]
        public void WrongArgumentsPrintTheUsageAndWriteNothing()
        {
            // A missing identifier or an unknown switch prints the usage and creates no
            // enabledextensions key.
            Assert.StartsWith("Usage:", Run("-install"));
            Assert.Contains("Usage:", Run("-remove", Guid));
            Assert.False(Directory.Exists(Path.Combine(UserKey("10.0"), "enabledextensions")));
        }
    }
}
