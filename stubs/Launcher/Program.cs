// Stand-in for the Silverlight browser plug-in's part: loads a Silverlight application assembly,
// creates its App, runs Startup (or loads a loose .xaml page as the root visual), lays the root visual
// out at a window size, pumps the dispatcher and prints the visual tree. Typed commands stand in for
// mouse and keyboard:
//   click NAME (or the TEXT an element shows) | type NAME TEXT | select NAME ITEM | key KEY | tick MS | tree | quit
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Silverlight.Host;

namespace Launcher
{
    class Program
    {
        static readonly string[] stateProperties = { "IsChecked", "IsSelected", "IsExpanded", "IsOpen", "SelectedIndex", "Value", "VerticalOffset", "HorizontalOffset" };

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage:\n\tmono Launcher.exe <application assembly.dll | page.xaml> [WIDTHxHEIGHT]");
                return 2;
            }
            if (args.Length > 1)
            {
                string[] size = args[1].Split('x');
                Plugin.WindowSize = new Size(double.Parse(size[0]), double.Parse(size[1]));
            }
            Application app;
            if (args[0].EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
            {
                app = LoadPage(Path.GetFullPath(args[0]));
                if (app == null)
                {
                    return 1;
                }
            }
            else
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(args[0]));
                    // The plug-in takes the application class from the package manifest's
                    // EntryPointType, but here the assembly must hold exactly one Application
                    // subclass; with none or with several, Single throws and the launcher prints
                    // an error and returns 1.
                    Type appType = assembly.GetTypes().Single(t => typeof(Application).IsAssignableFrom(t));
                    app = (Application)Activator.CreateInstance(appType);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + Path.GetFullPath(args[0]) + " is no Silverlight application: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                    return 1;
                }
            }
            Plugin.Start(app);
            PrintTree();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                }
                PrintTree();
            }
            return 0;
        }

        /// <summary>
        /// Makes an application whose root visual is the loose .xaml page. The assemblies that its xmlns
        /// name are taken from the build output: NAME.dll in the bin/Debug/net48 folder beside the
        /// NAME.csproj of a folder above the page.
        /// </summary>
        static Application LoadPage(string path)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string name = new AssemblyName(e.Name).Name;
                for (DirectoryInfo folder = new FileInfo(path).Directory; folder != null; folder = folder.Parent)
                {
                    foreach (DirectoryInfo project in folder.GetDirectories())
                    {
                        string dll = Path.Combine(project.FullName, "bin", "Debug", "net48", name + ".dll");
                        if (File.Exists(Path.Combine(project.FullName, name + ".csproj")) && File.Exists(dll))
                        {
                            return Assembly.LoadFrom(dll);
                        }
                    }
                }
                return null;
            };
            var app = new Application();
            try
            {
                app.RootVisual = (UIElement)XamlReader.Load(File.ReadAllText(path));
                return app;
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + path + " is no page that can be loaded: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                return null;
            }
        }

        static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            string command = words[0];
            if (command == "tree")
            {
                return;
            }
            if (command == "tick")
            {
                Plugin.Advance(TimeSpan.FromMilliseconds(double.Parse(words[1])));
                return;
            }
            if (command == "key")
            {
                var key = (Key)Enum.Parse(typeof(Key), words[1], true);
                Plugin.KeyDown(key);
                Plugin.KeyUp(key);
                return;
            }
            FrameworkElement element = Find(words[1]);
            if (element == null && command == "click")
            {
                // an element without a name is clicked by the text it shows
                element = FindText(line.Substring(command.Length + 1));
            }
            if (element == null)
            {
                throw new ArgumentException("no element named " + words[1]);
            }
            switch (command)
            {
                case "click":
                    Plugin.Click(element);
                    break;
                case "type":
                    var control = element as Control;
                    if (control == null || !control.Focus())
                    {
                        throw new ArgumentException(words[1] + " takes no focus");
                    }
                    Plugin.TypeText(words.Length > 2 ? words[2] : "");
                    break;
                case "select":
                    Select(element as ItemsControl, words.Length > 2 ? words[2] : "");
                    break;
                default:
                    throw new ArgumentException("unknown command " + command);
            }
        }

        /// <summary>Clicks the shown text of the item whose text is the given one (the same text first, else one
        /// that holds it), among the list's items and, in a tree, their items.</summary>
        static void Select(ItemsControl list, string text)
        {
            if (list == null)
            {
                throw new ArgumentException("not a list");
            }
            TextBlock block = FindText(list, t => t == text) ?? FindText(list, t => t.Contains(text));
            if (block == null)
            {
                throw new ArgumentException("no item " + text);
            }
            Plugin.Click(block);
        }

        static TextBlock FindText(UIElement element, Func<string, bool> match)
        {
            var block = element as TextBlock;
            if (block != null && match(block.Text ?? ""))
            {
                return block;
            }
            foreach (UIElement child in Plugin.ChildrenOf(element))
            {
                TextBlock found = child.Visibility == Visibility.Visible ? FindText(child, match) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static FrameworkElement Find(string name)
        {
            foreach (UIElement root in Plugin.Roots)
            {
                FrameworkElement found = Find(root, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static FrameworkElement Find(UIElement element, string name)
        {
            var fe = element as FrameworkElement;
            if (fe != null && fe.Name == name && fe.Visibility == Visibility.Visible)
            {
                return fe;
            }
            foreach (UIElement child in Plugin.ChildrenOf(element))
            {
                FrameworkElement found = Find(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The shown text block with the given text, in the topmost root first.</summary>
        static FrameworkElement FindText(string text)
        {
            foreach (UIElement root in Plugin.Roots.Reverse())
            {
                FrameworkElement found = root.Visibility == Visibility.Visible ? FindText(root, t => t == text) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static void PrintTree()
        {
            foreach (UIElement root in Plugin.Roots)
            {
                Print(root, 0);
            }
        }

        static void Print(UIElement element, int depth)
        {
            var line = new StringBuilder(new string(' ', depth * 2));
            line.Append(element.GetType().Name);
            var fe = element as FrameworkElement;
            if (fe != null && !string.IsNullOrEmpty(fe.Name))
            {
                line.Append(" '").Append(fe.Name).Append("'");
            }
            PropertyInfo text = element.GetType().GetProperty("Text", BindingFlags.Public | BindingFlags.Instance);
            if (text != null && text.PropertyType == typeof(string))
            {
                line.Append(" \"").Append(text.GetValue(element, null)).Append("\"");
            }
            foreach (string name in stateProperties)
            {
                PropertyInfo property = element.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    line.Append(' ').Append(name).Append('=').Append(property.GetValue(element, null) ?? "null");
                }
            }
            var control = element as Control;
            if (control != null && !control.IsEnabled)
            {
                line.Append(" disabled");
            }
            if (element.Visibility != Visibility.Visible)
            {
                Console.WriteLine(line.Append(" collapsed"));
                return;
            }
            Console.WriteLine(line);
            foreach (UIElement child in Plugin.ChildrenOf(element))
            {
                Print(child, depth + 1);
            }
        }
    }
}
