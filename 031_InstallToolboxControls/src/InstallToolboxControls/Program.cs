/*
 * Registers or unregisters a set of controls with the IDE's extension manager and with the .NET
 * and Silverlight assembly folder lists by writing registry entries. Main checks the arguments,
 * works out the executable's folder with a trailing backslash, and turns the first argument into
 * an install or uninstall flag. It then calls the two registry updaters in order. Each updater
 * prints any exception and returns false, but Main ignores the results and prints "Complete!"
 * anyway. GacUpdate adds or removes a fixed list of assemblies in the global assembly cache.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.EnterpriseServices.Internal;


namespace InstallToolboxControls
{
    class Program
    {
        static void PrintUsage()
        {
            Console.WriteLine("Usage:\n\tVSIntegrate [-install / -uninstall] [version GUID]");
        }

        /*
         * 1. Installs/ Uninstalls dll registration into GAC(for binding redirect redirects to work) 
         */
        static void GacUpdate(string path, bool isInstall)
        {
            string[] files = new string[] {
                "RalleLio.Silverlight.DataGrid.dll",
                "RalleLio.Silverlight.Editors.dll",
                "RalleLio.Silverlight.Extensions.dll",
                "RalleLio.Silverlight.Menu.dll",
                "RalleLio.Silverlight.NavigationPanes.dll",
                "RalleLio.Silverlight.TreeView.dll",
                "RalleLio.Silverlight.Utilities.dll"
            };
            // One try covers the whole loop, so the first failing file ends the loop and the files
            // after it are left unchanged.
            try
            {
                Publish p = new Publish();
                foreach (string file in files)
                {
                    string fullFile = path + "\\" + file;
                    if (isInstall)
                    {
                        p.GacInstall(fullFile);
                    }
                    else
                    {
                        p.GacRemove(fullFile);
                    }


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return;
            }

        }


        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                PrintUsage();
                return;
            }
            // Gives the full executable path, for example C:\Tools\VSIntegrate.exe, which becomes
            // C:\Tools and then C:\Tools\ after the trailing-backslash check. Replace is
            // case-sensitive and removes every occurrence of the text.
            string folderName = Process.GetCurrentProcess().MainModule.FileName;
            folderName = folderName.Replace(@"\VSIntegrate.exe", "");


            if (folderName.Length > 0 && !folderName.EndsWith(@"\"))
            {
                folderName += @"\";
            }
            Console.WriteLine("VSIntegrate Folder is: " + folderName);
            // Lower-casing means "-INSTALL" or "-Uninstall" are accepted too.
            string arg = args[0].ToLower();
            bool isInstall = true;
            if (arg == "-install")
            {
                isInstall = true;
            }
            else
            {
                if (arg == "-uninstall")
                {
                    isInstall = false;
                }
                else
                {
                    PrintUsage();
                    return;
                }
            }
            // Used unchanged as the extension value name and as part of the assembly-folder subkey
            // names, so install and uninstall must get the same text.
            string versionGUID = args[1];
            UpdateVSExtensionRegKeys(versionGUID, folderName, isInstall);
            UpdateNetFrameworkAssemblyFoldersRegKeys(versionGUID, folderName, isInstall);
            Console.WriteLine("Complete!");
        }

        /*
         * Integrates the widgets with Visual Studio by porperly configuring the Visual Studio Integration
         * registry keys.
         */
        private static bool UpdateVSExtensionRegKeys(string versionGUID, string folderName, bool isInstall)
        {

            // Covers both the normal and the experimental instance hives under the current user.
            string[] registryPrePaths = new string[] {
                @"Software\Microsoft\VisualStudio\10.0\ExtensionManager\",
                @"Software\Microsoft\VisualStudio\10.0Exp\ExtensionManager\"
			};

            foreach (string registryPrePath in registryPrePaths)
            {
                try
                {


                    string registryPath = @"EnabledExtensions";

                    RegistryKey rk = Registry.CurrentUser.OpenSubKey(registryPrePath + registryPath, true);
                    // If EnabledExtensions is missing, it is created through its parent key. If
                    // the parent is missing too, OpenSubKey returns null and the call on it
                    // throws, which the catch turns into false.
                    if (rk == null)
                    {
                        rk = Registry.CurrentUser.OpenSubKey(registryPrePath, true);
                        rk.CreateSubKey(registryPath);
                        rk.Close();


                        rk = Registry.CurrentUser.OpenSubKey(registryPrePath + registryPath, true);
                    }

                    if (isInstall)
                    {
                        // The value data points one level above the executable folder, for example
                        // C:\Tools\..\.
                        rk.SetValue(versionGUID, folderName + @"..\");
                    }
                    else
                    {
                        // DeleteValue throws if the value is absent, so uninstalling twice reports
                        // false.
                        rk.DeleteValue(versionGUID);
                    }

                    rk.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    // Returning here skips the remaining prefixes.
                    return false;
                }
            }

            return true;
        }

        /*
        * Tell .NET framework where to look for our assemblies.
        */
        private static bool UpdateNetFrameworkAssemblyFoldersRegKeys(string versionGUID, string folderName, bool isInstall)
        {

            string[] registryPrePaths = new string[] {
				@"Software\Microsoft\.NETFramework\AssemblyFolders",
			};

            // Removes every case-sensitive occurrence of the text from the path. For example,
            // C:\Apps\VSIntegrate\ becomes C:\Apps\\.
            folderName = folderName.Replace("VSIntegrate", "");
            foreach (string registryPrePath in registryPrePaths)
            {
                try
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(registryPrePath, true);

                    // Putting the version identifier in the subkey name lets several versions be
                    // registered side by side.
                    string silverlightKeyName = "RalleLio Silverlight Controls " + versionGUID;

                    if (isInstall)
                    {
                        rk = rk.CreateSubKey(silverlightKeyName);
                        // An empty name sets the subkey's default value, which holds the folder to
                        // search.
                        rk.SetValue("", folderName);
                    }
                    else
                    {
                        // DeleteSubKey throws if the subkey is absent. The catch then returns
                        // false before the Silverlight key is handled.
                        rk.DeleteSubKey(silverlightKeyName);
                    }
                    rk.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    return false;
                }
            }


            //Silverlight 4
            string path = @"Software\Microsoft\Microsoft SDKs\Silverlight\v4.0\AssemblyFoldersEx";

            // Same steps as above for the Silverlight 4 folder list. A missing key leaves rk null,
            // and the resulting exception is ignored.
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path, true);

                string silverlightKeyName = "RalleLio Silverlight Controls " + versionGUID;

                if (isInstall)
                {
                    rk = rk.CreateSubKey(silverlightKeyName);
                    rk.SetValue("", folderName);
                }
                else
                {
                    rk.DeleteSubKey(silverlightKeyName);
                }
                rk.Close();
            }
            catch (Exception)
            {
                //Silverlight 4 is not installed, do nothing.
            }

            // Reached even when the Silverlight step failed, so true only says the .NET framework
            // key succeeded.
            return true;
        }
    }



}
