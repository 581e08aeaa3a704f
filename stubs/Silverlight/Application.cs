// Stand-in for the Silverlight runtime: Application, resources, the component loader and the browser's page.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Resources;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    /// <summary>
    /// Silverlight's StartupEventArgs carries InitParams from the hosting page, while the one in
    /// this stub has no members, so a Startup handler cannot read any parameters.
    /// </summary>
    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs() { }
    }

    public class Application
    {
        UIElement rootVisual;

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        /// <summary>The plug-in that hosts the application.</summary>
        public Interop.SilverlightHost Host { get { return host; } }
        readonly Interop.SilverlightHost host = new Interop.SilverlightHost();

        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                if (rootVisual != null)
                {
                    throw new InvalidOperationException("The root visual can only be set once.");
                }
                rootVisual = value;
                rootVisual.SetLive(true);
            }
        }

        public event StartupEventHandler Startup;

        internal void RaiseStartup()
        {
            if (Startup != null)
            {
                Startup(this, new StartupEventArgs());
            }
        }

        /// <summary>Loads the .xaml that a component URI names (/Assembly;component/path) into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Assembly assembly;
            string xaml = ReadText(resourceLocator, out assembly);
            if (xaml == null)
            {
                throw new XamlParseException("No resource " + resourceLocator.OriginalString);
            }
            XamlLoader.Load(xaml, component, assembly);
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Assembly assembly;
            Stream stream = Open(uriResource, out assembly);
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }

        internal static string ReadText(Uri uri, out Assembly assembly)
        {
            Stream stream = Open(uri, out assembly);
            if (stream == null)
            {
                return null;
            }
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Opens the embedded resource that a /Assembly;component/path URI names.</summary>
        internal static Stream Open(Uri uri, out Assembly assembly)
        {
            assembly = null;
            string text = uri.OriginalString.TrimStart('/');
            int split = text.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            string path = text;
            // Only this branch names an assembly. A URI without ";component/" is looked up among
            // the resources of the application's own assembly, whereas Silverlight reads such a
            // relative URI from the application package. The path is lowercased before the lookup
            // in both cases.
            if (split >= 0)
            {
                string name = text.Substring(0, split);
                path = text.Substring(split + ";component/".Length);
                assembly = FindAssembly(name);
            }
            else if (Current != null)
            {
                assembly = Current.GetType().Assembly;
            }
            return assembly == null ? null : assembly.GetManifestResourceStream(path.ToLowerInvariant());
        }

        internal static Assembly FindAssembly(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return a;
                }
            }
            try
            {
                return Assembly.Load(name);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }

    /// <summary>Keyed resources, with merged dictionaries and a Source that loads a .xaml dictionary.</summary>
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>, IDictionary
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        readonly Collection<ResourceDictionary> merged = new Collection<ResourceDictionary>();
        Uri source;

        public Collection<ResourceDictionary> MergedDictionaries { get { return merged; } }

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                Assembly assembly;
                string xaml = Application.ReadText(value, out assembly);
                if (xaml == null)
                {
                    throw new XamlParseException("No resource " + value.OriginalString);
                }
                XamlLoader.Load(xaml, this, assembly);
            }
        }

        public bool Contains(object key)
        {
            return items.ContainsKey(key) || merged.Any(m => m.Contains(key));
        }

        public object this[object key]
        {
            get
            {
                object value;
                if (items.TryGetValue(key, out value))
                {
                    return value;
                }
                for (int i = merged.Count - 1; i >= 0; i--)
                {
                    if (merged[i].Contains(key))
                    {
                        return merged[i][key];
                    }
                }
                return null;
            }
            set { items[key] = value; }
        }

        public void Add(object key, object value) { items.Add(key, value); }
        public bool Remove(object key) { return items.Remove(key); }
        public int Count { get { return items.Count; } }
        public void Clear() { items.Clear(); }
        public ICollection<object> Keys { get { return items.Keys; } }
        public ICollection<object> Values { get { return items.Values; } }

        bool IDictionary<object, object>.ContainsKey(object key) { return Contains(key); }
        bool IDictionary<object, object>.TryGetValue(object key, out object value) { value = this[key]; return Contains(key); }
        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) { return items.ContainsKey(item.Key); }
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int index) { ((ICollection<KeyValuePair<object, object>>)items).CopyTo(array, index); }
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) { return items.Remove(item.Key); }
        bool ICollection<KeyValuePair<object, object>>.IsReadOnly { get { return false; } }
        IEnumerator<KeyValuePair<object, object>> IEnumerable<KeyValuePair<object, object>>.GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return items.GetEnumerator(); }
        void IDictionary.Remove(object key) { items.Remove(key); }
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        ICollection IDictionary.Keys { get { return items.Keys; } }
        ICollection IDictionary.Values { get { return items.Values; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return items; } }
    }

    /// <summary>The default styles: each control assembly's Themes/generic.xaml, keyed by target type.</summary>
    internal static class ThemeStyles
    {
        static readonly Dictionary<Assembly, ResourceDictionary> themes = new Dictionary<Assembly, ResourceDictionary>();

        internal static Style Find(Type key)
        {
            ResourceDictionary theme;
            if (!themes.TryGetValue(key.Assembly, out theme))
            {
                themes[key.Assembly] = theme = new ResourceDictionary();
                Stream stream = key.Assembly.GetManifestResourceStream("themes/generic.xaml");
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        XamlLoader.Load(reader.ReadToEnd(), theme, key.Assembly);
                    }
                }
            }
            return theme[key] as Style;
        }
    }

    public static class MessageBox
    {
        /// <summary>No window can be shown: the text is written to the console and OK is the answer.</summary>
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, "", MessageBoxButton.OK); }

        /// <summary>
        /// No dialog is shown and the button argument is ignored, so the answer is OK even for
        /// OKCancel. Silverlight's dialog returns Cancel when the user cancels.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("MessageBox: " + caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        readonly Content content = new Content();
        public Content Content { get { return content; } }
    }

    /// <summary>The plug-in's content area, as large as the host's window.</summary>
    public sealed class Content
    {
        public double ActualWidth { get { return Silverlight.Host.Plugin.WindowSize.Width; } }
        public double ActualHeight { get { return Silverlight.Host.Plugin.WindowSize.Height; } }
        /// <summary>The browser's zoom: none.</summary>
        public double ZoomFactor { get { return 1; } }
        /// <summary>
        /// Nothing in this class raises Resized, so handlers never run, even though Silverlight
        /// raises the event when the plug-in's size changes.
        /// </summary>
        public event EventHandler Resized;
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>Always false: no design tool hosts the controls here.</summary>
        public static bool IsInDesignTool { get { return false; } }

        public static bool GetIsInDesignMode(System.Windows.DependencyObject element) { return false; }
    }
}

namespace System.Windows.Browser
{
    /// <summary>The hosting page: a page on this machine.</summary>
    public static class HtmlPage
    {
        static readonly HtmlDocument document = new HtmlDocument();
        public static HtmlDocument Document { get { return document; } }
    }

    public sealed class HtmlDocument
    {
        /// <summary>The page's address setting.</summary>
        internal const string PageAddress = "http://localhost/default.html";

        /// <summary>
        /// A fixed address is returned on each call, unlike Silverlight, which gives the address of
        /// the page that actually hosts the plug-in.
        /// </summary>
        public Uri DocumentUri
        {
            get { return new Uri(PageAddress); }
        }
    }

    /// <summary>The data of a page event; the page has no default action to stop here.</summary>
    public class HtmlEventArgs : EventArgs
    {
        public void PreventDefault() { }
    }
}
