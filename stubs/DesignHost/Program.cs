// Stand-in for Visual Studio's designer: the host's part. It does what the designer does with a
// design assembly: reads its attribute table and runs the initializers of a newly dropped control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;

namespace DesignHost
{
    class Program
    {
        static void PrintUsage()
        {
            Console.WriteLine("Usage:\n\tmono DesignHost.exe <path to design assembly.dll>");
        }

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                PrintUsage();
                return 2;
            }

            Assembly assembly;
            try
            {
                // LoadFrom, so the design assembly's own references are found next to it.
                assembly = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot load {0}: {1}", args[0], DescribeError(ex));
                return 1;
            }

            Console.WriteLine("Design assembly: " + assembly.GetName().Name);
            List<Type> providers = FindProviders(assembly);
            if (providers.Count == 0)
            {
                Console.WriteLine("No class implements IProvideAttributeTable.");
                return 1;
            }

            foreach (Type provider in providers)
            {
                Console.WriteLine();
                Console.WriteLine("Provider: " + provider.FullName);

                AttributeTable table;
                try
                {
                    // The providers are usually internal and implement the property explicitly.
                    table = ((IProvideAttributeTable)Activator.CreateInstance(provider, true)).AttributeTable;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  error: " + DescribeError(ex));
                    continue;
                }

                List<Type> types = new List<Type>(table.AttributedTypes);
                types.Sort(delegate(Type a, Type b) { return string.CompareOrdinal(a.FullName, b.FullName); });

                Console.WriteLine();
                Console.WriteLine("Attributes:");
                foreach (Type type in types)
                {
                    PrintAttributes(table, type);
                }

                Console.WriteLine();
                Console.WriteLine("Initializers:");
                foreach (Type type in types)
                {
                    // Every type in the table gets its initializers run here in one pass, on a
                    // fresh instance for each initializer; Visual Studio runs a DefaultInitializer
                    // only when a control of that type is created, such as from the toolbox.
                    RunInitializers(table, type);
                }
            }
            return 0;
        }

        #region Attribute table

        static List<Type> FindProviders(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                foreach (Exception loaderException in ex.LoaderExceptions)
                {
                    Console.WriteLine("  type load error: " + DescribeError(loaderException));
                }
                types = ex.Types;
            }

            List<Type> providers = new List<Type>();
            foreach (Type type in types)
            {
                if (type != null && type.IsClass && !type.IsAbstract && typeof(IProvideAttributeTable).IsAssignableFrom(type))
                {
                    providers.Add(type);
                }
            }
            providers.Sort(delegate(Type a, Type b) { return string.CompareOrdinal(a.FullName, b.FullName); });
            return providers;
        }

        /// <summary>
        /// One line per type: its attributes, then one indented line per member with attributes.
        /// </summary>
        static void PrintAttributes(AttributeTable table, Type type)
        {
            try
            {
                Console.WriteLine("{0}: {1}", type.FullName, DescribeAttributes(table.GetCustomAttributes(type)));

                List<string> members = new List<string>(table.GetAttributedMembers(type));
                members.Sort(string.CompareOrdinal);
                foreach (string member in members)
                {
                    Console.WriteLine("  {0}: {1}", member, DescribeAttributes(table.GetCustomAttributes(type, member)));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: error: {1}", type.FullName, DescribeError(ex));
            }
        }

        static string DescribeAttributes(IEnumerable<Attribute> attributes)
        {
            List<string> descriptions = new List<string>();
            foreach (Attribute attribute in attributes)
            {
                descriptions.Add(DescribeAttribute(attribute));
            }
            return descriptions.Count == 0 ? "(none)" : string.Join(", ", descriptions.ToArray());
        }

        static string DescribeAttribute(Attribute attribute)
        {
            FeatureAttribute feature = attribute as FeatureAttribute;
            if (feature != null)
            {
                return "Feature: " + feature.FeatureProviderType.Name;
            }
            ToolboxBrowsableAttribute toolbox = attribute as ToolboxBrowsableAttribute;
            if (toolbox != null)
            {
                return "ToolboxBrowsable: " + toolbox.Browsable;
            }
            System.ComponentModel.EditorAttribute editor = attribute as System.ComponentModel.EditorAttribute;
            if (editor != null)
            {
                return "Editor: " + editor.EditorTypeName.Split(',')[0];
            }

            string name = attribute.GetType().Name;
            return name.EndsWith("Attribute", StringComparison.Ordinal) ? name.Substring(0, name.Length - "Attribute".Length) : name;
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Runs each DefaultInitializer attached to the type on a new instance, as the designer does
        /// when the control is dropped, then prints what it set, read back from the control.
        /// </summary>
        static void RunInitializers(AttributeTable table, Type type)
        {
            IEnumerable<Attribute> attributes;
            try
            {
                attributes = table.GetCustomAttributes(type);
            }
            catch (Exception)
            {
                return; // already printed with the attributes
            }

            foreach (Attribute attribute in attributes)
            {
                FeatureAttribute feature = attribute as FeatureAttribute;
                if (feature == null || !typeof(DefaultInitializer).IsAssignableFrom(feature.FeatureProviderType))
                {
                    continue;
                }

                Console.WriteLine("{0} <- {1}", type.FullName, feature.FeatureProviderType.Name);
                if (type.IsAbstract)
                {
                    Console.WriteLine("  error: the type is abstract, so no control can be made to initialize");
                    continue;
                }
                try
                {
                    DefaultInitializer initializer = (DefaultInitializer)Activator.CreateInstance(feature.FeatureProviderType, true);
                    ModelItem item = new ModelItem(Activator.CreateInstance(type));
                    try
                    {
                        initializer.InitializeDefaults(item);
                    }
                    finally
                    {
                        // What was set before a failure is still shown.
                        PrintProperties(item);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  error: " + DescribeError(ex));
                }
            }
        }

        static void PrintProperties(ModelItem item)
        {
            int count = 0;
            foreach (ModelProperty property in item.Properties)
            {
                string value;
                try
                {
                    value = DescribeValue(property.ComputedValue);
                }
                catch (Exception ex)
                {
                    value = "error: " + DescribeError(ex);
                }
                Console.WriteLine("  {0} = {1}{2}", property.Name, value, property.IsSet ? "" : " (cleared)");
                count++;
            }
            if (count == 0)
            {
                Console.WriteLine("  (nothing set)");
            }
        }

        #endregion

        #region Descriptions

        static string DescribeValue(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string)
            {
                return (string)value;
            }

            IEnumerable items = value as IEnumerable;
            if (items != null)
            {
                List<string> names = new List<string>();
                foreach (object element in items)
                {
                    names.Add(element == null ? "null" : element.GetType().Name);
                }
                return "[" + string.Join(", ", names.ToArray()) + "]";
            }

            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        static string DescribeError(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex.GetType().Name + ": " + ex.Message.Replace(Environment.NewLine, " ");
        }

        #endregion
    }
}
