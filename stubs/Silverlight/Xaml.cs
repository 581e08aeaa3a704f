// Stand-in for the Silverlight runtime: the XAML reader for the project's own .xaml (elements, attributes with
// type conversion, attached properties, property elements, content properties, names, keys, resources,
// markup extensions, styles, templates and event handlers).
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception inner) : base(message, inner) { }
    }

    public static class XamlReader
    {
        public static object Load(string xaml) { return XamlLoader.Load(xaml, null, null); }
    }

    /// <summary>Converts XAML attribute strings (and other values) to a property's type.</summary>
    public static class XamlValues
    {
        static readonly char[] separators = { ',', ' ' };

        static double[] Numbers(string s)
        {
            return s.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        }

        public static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) { return value; }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) { type = underlying; }
            var s = value as string;
            if (s == null)
            {
                if (value is Color && typeof(Brush).IsAssignableFrom(type)) { return new SolidColorBrush((Color)value); }
                if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal) || type == typeof(string))) { return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
                if (type.IsEnum) { return Enum.ToObject(type, value); }
                if (type == typeof(object) || type == typeof(string)) { return type == typeof(string) ? value.ToString() : value; }
                return value;
            }
            s = s.Trim();
            if (type == typeof(string) || type == typeof(object)) { return value; }
            if (type.IsEnum) { return Enum.Parse(type, s, true); }
            if (type == typeof(double))
            {
                if (s == "Auto" || s == "NaN") { return double.NaN; }
                if (s == "Infinity") { return double.PositiveInfinity; }
                return double.Parse(s, CultureInfo.InvariantCulture);
            }
            if (type.IsPrimitive || type == typeof(decimal)) { return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture); }
            if (type == typeof(Thickness))
            {
                double[] n = Numbers(s);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(CornerRadius))
            {
                double[] n = Numbers(s);
                return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (s == "Auto") { return GridLength.Auto; }
                if (s.EndsWith("*")) { return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star); }
                return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Point)) { double[] n = Numbers(s); return new Point(n[0], n[1]); }
            if (type == typeof(Size)) { double[] n = Numbers(s); return new Size(n[0], n[1]); }
            if (type == typeof(Rect)) { double[] n = Numbers(s); return new Rect(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Color)) { return ParseColor(s); }
            if (typeof(Brush).IsAssignableFrom(type)) { return new SolidColorBrush(ParseColor(s)); }
            if (type == typeof(TimeSpan)) { return TimeSpan.Parse(s, CultureInfo.InvariantCulture); }
            // Both "Automatic" and "Forever" become Duration.Automatic in this stub. Silverlight
            // turns "Forever" into Duration.Forever, so a timeline meant to run without end gets
            // an automatic duration here instead.
            if (type == typeof(Duration)) { return s == "Automatic" || s == "Forever" ? Duration.Automatic : new Duration(TimeSpan.Parse(s, CultureInfo.InvariantCulture)); }
            if (type == typeof(KeyTime)) { return KeyTime.FromTimeSpan(TimeSpan.Parse(s, CultureInfo.InvariantCulture)); }
            if (type == typeof(FontFamily)) { return new FontFamily(s); }
            if (type == typeof(FontWeight)) { return typeof(FontWeights).GetProperty(s).GetValue(null, null); }
            if (type == typeof(FontStyle)) { return typeof(FontStyles).GetProperty(s).GetValue(null, null); }
            if (type == typeof(Uri)) { return new Uri(s, UriKind.RelativeOrAbsolute); }
            if (type == typeof(Input.Cursor)) { return typeof(Input.Cursors).GetProperty(s).GetValue(null, null); }
            if (type == typeof(PropertyPath)) { return new PropertyPath(s); }
            if (typeof(ImageSource).IsAssignableFrom(type)) { return new System.Windows.Media.Imaging.BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute)); }
            if (typeof(Geometry).IsAssignableFrom(type)) { return new PathGeometry { Data = s }; }
            if (type == typeof(Type)) { return XamlLoader.FindType(null, s); }
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (!(converter is XamlTypeConverter) && converter.CanConvertFrom(typeof(string)))
            {
                return converter.ConvertFromInvariantString(s);
            }
            MethodInfo parse = type.GetMethod("Parse", new[] { typeof(string) });
            if (parse != null && parse.IsStatic) { return parse.Invoke(null, new object[] { s }); }
            throw new XamlParseException("Cannot convert '" + s + "' to " + type.Name);
        }

        static Color ParseColor(string s)
        {
            if (s.StartsWith("#"))
            {
                string hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4) { hex = string.Concat(hex.Select(c => new string(c, 2))); }
                if (hex.Length == 6) { hex = "FF" + hex; }
                uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            // The lookup goes through System.Drawing's known-colour table, which also holds system
            // colour names such as Control or Window. This stub accepts those names, whereas
            // Silverlight's named colours are only the web colour names.
            System.Drawing.Color known = System.Drawing.Color.FromName(s);
            if (!known.IsKnownColor) { throw new XamlParseException("Unknown colour " + s); }
            return Color.FromArgb(known.A, known.R, known.G, known.B);
        }
    }
}

namespace System.Windows
{
    using System.Windows.Markup;

    /// <summary>Builds objects from XAML.</summary>
    internal sealed class XamlLoader
    {
        internal const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace X = XNs;
        static readonly string[] presentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Documents",
            "System.Windows.Input", "System.Windows.Data"
        };
        static readonly HashSet<string> ignoredNamespaces = new HashSet<string>
        {
            "http://schemas.microsoft.com/expression/blend/2008", "http://schemas.openxmlformats.org/markup-compatibility/2006"
        };

        /// <summary>What a template needs of the XAML it came from to build its content later.</summary>
        internal sealed class Scope
        {
            public object Root;
            public Assembly Assembly;
            public List<ResourceDictionary> Resources;
        }

        object root;
        Assembly assembly;
        FrameworkElement templatedParent;
        FrameworkElement nameScopeOwner;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly List<ResourceDictionary> resources = new List<ResourceDictionary>();
        readonly List<Storyboard> storyboards = new List<Storyboard>();

        internal static object Load(string xaml, object component, Assembly assembly)
        {
            XElement element = XDocument.Parse(xaml).Root;
            var loader = new XamlLoader { root = component, assembly = assembly ?? (component == null ? null : component.GetType().Assembly) };
            object result = loader.Create(element, component);
            loader.root = loader.root ?? result;
            loader.Finish(result as FrameworkElement ?? component as FrameworkElement);
            return result;
        }

        internal static DependencyObject LoadTemplate(FrameworkTemplate template, FrameworkElement templatedParent)
        {
            var loader = new XamlLoader
            {
                root = template.Scope.Root,
                assembly = template.Scope.Assembly,
                templatedParent = templatedParent
            };
            loader.resources.AddRange(template.Scope.Resources);
            object result = loader.Create(template.Content, null);
            loader.Finish(result as FrameworkElement);
            return result as DependencyObject;
        }

        /// <summary>Registers the names in the new tree's name scope and gives its storyboards that scope.</summary>
        void Finish(FrameworkElement scopeOwner)
        {
            if (scopeOwner == null) { return; }
            foreach (var entry in names) { scopeOwner.RegisterName(entry.Key, entry.Value); }
            if (scopeOwner.nameScope == null) { scopeOwner.nameScope = new Dictionary<string, object>(); }
            foreach (Storyboard storyboard in storyboards) { storyboard.Scope = scopeOwner; }
        }

        #region Types

        internal static Type FindType(XElement context, string qualifiedName)
        {
            string prefix = "", name = qualifiedName;
            int colon = qualifiedName.IndexOf(':');
            if (colon >= 0) { prefix = qualifiedName.Substring(0, colon); name = qualifiedName.Substring(colon + 1); }
            XNamespace ns = context == null ? (XNamespace)PresentationNs : (prefix.Length == 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefix));
            return ResolveType(ns == null ? PresentationNs : ns.NamespaceName, name, null);
        }

        internal static Type ResolveType(string xmlNamespace, string name, Assembly local)
        {
            if (xmlNamespace.StartsWith("clr-namespace:"))
            {
                string spec = xmlNamespace.Substring("clr-namespace:".Length);
                string clrNamespace = spec, assemblyName = null;
                int semi = spec.IndexOf(';');
                if (semi >= 0)
                {
                    clrNamespace = spec.Substring(0, semi);
                    assemblyName = spec.Substring(semi + 1).Replace("assembly=", "").Trim();
                }
                Assembly asm = assemblyName == null ? local : Application.FindAssembly(assemblyName);
                if (assemblyName == "mscorlib") { asm = typeof(object).Assembly; }
                Type found = asm == null ? null : asm.GetType(clrNamespace + "." + name);
                if (found == null && asm == null)
                {
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        found = a.GetType(clrNamespace + "." + name);
                        if (found != null) { break; }
                    }
                }
                if (found == null) { throw new XamlParseException("Unknown type " + clrNamespace + "." + name); }
                return found;
            }
            if (xmlNamespace == PresentationNs || xmlNamespace.Length == 0)
            {
                foreach (string clrNamespace in presentationNamespaces)
                {
                    Type found = typeof(XamlLoader).Assembly.GetType(clrNamespace + "." + name);
                    if (found != null && found.IsPublic) { return found; }
                }
            }
            throw new XamlParseException("Unknown type " + name + " in " + xmlNamespace);
        }

        Type ElementType(XName name)
        {
            return ResolveType(name.NamespaceName, name.LocalName, assembly);
        }

        #endregion

        #region Elements

        /// <summary>Builds the object an element describes (or fills the given instance, for the root).</summary>
        object Create(XElement element, object instance)
        {
            Type type = instance != null ? instance.GetType() : ElementType(element.Name);
            if (typeof(FrameworkTemplate).IsAssignableFrom(type))
            {
                object template = CreateTemplate(element, type);
                XAttribute templateName = element.Attribute(X + "Name");
                if (templateName != null) { names[templateName.Value] = template; }
                return template;
            }
            if (type == typeof(Style)) { return CreateStyle(element); }
            if (instance == null)
            {
                if (element.Name.NamespaceName.StartsWith("clr-namespace:") && (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)))
                {
                    return XamlValues.Convert(element.Value, type);
                }
                instance = Activator.CreateInstance(type);
            }
            var fe = instance as FrameworkElement;
            if (fe != null && templatedParent != null) { fe.TemplatedParent = templatedParent; }
            var dictionary = instance as ResourceDictionary;
            if (dictionary != null) { resources.Add(dictionary); }
            var storyboard = instance as Storyboard;
            if (storyboard != null) { storyboards.Add(storyboard); }
            bool pushedResources = false;
            try
            {
                XAttribute name = element.Attribute(X + "Name") ?? (fe != null ? element.Attribute("Name") : null);
                if (name != null)
                {
                    names[name.Value] = instance;
                    PropertyInfo nameProperty = FindClrProperty(type, "Name");
                    if (name.Name.Namespace == XNs && nameProperty != null && nameProperty.CanWrite && nameProperty.PropertyType == typeof(string))
                    {
                        nameProperty.SetValue(instance, name.Value, null);
                    }
                }
                foreach (XAttribute attribute in element.Attributes())
                {
                    if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == XNs || ignoredNamespaces.Contains(attribute.Name.NamespaceName)) { continue; }
                    SetAttribute(instance, element, attribute);
                }
                foreach (XElement child in element.Elements())
                {
                    if (ignoredNamespaces.Contains(child.Name.NamespaceName)) { continue; }
                    if (child.Name.LocalName.Contains("."))
                    {
                        if (child.Name.LocalName.EndsWith(".Resources") && fe != null)
                        {
                            resources.Add(fe.Resources);
                            pushedResources = true;
                        }
                        SetPropertyElement(instance, element, child);
                    }
                    else
                    {
                        AddContent(instance, child, Create(child, null));
                    }
                }
                // All text nodes are joined and added after every child element has been added.
                // Mixed content such as "<TextBlock>Hi <Run/> there</TextBlock>" therefore loses
                // its order in this stub, unlike Silverlight, which keeps text and inline elements
                // in document order.
                string text = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text.Length > 0) { AddContent(instance, element, text); }
            }
            finally
            {
                if (dictionary != null) { resources.Remove(dictionary); }
                if (pushedResources) { resources.Remove(fe.Resources); }
            }
            return instance;
        }

        object CreateTemplate(XElement element, Type type)
        {
            var template = (FrameworkTemplate)Activator.CreateInstance(type);
            template.Content = element.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
            template.Scope = new Scope { Root = root, Assembly = assembly, Resources = new List<ResourceDictionary>(resources) };
            XAttribute targetType = element.Attribute("TargetType");
            if (targetType != null && template is ControlTemplate) { ((ControlTemplate)template).TargetType = FindType(element, targetType.Value); }
            var hierarchical = template as HierarchicalDataTemplate;
            foreach (XAttribute attribute in element.Attributes().Where(a => hierarchical != null && !a.IsNamespaceDeclaration && a.Name.Namespace != XNs))
            {
                object value = Value(attribute.Value, element, template, typeof(object), null);
                var binding = value as BindingExpression;
                FindClrProperty(type, attribute.Name.LocalName).SetValue(template, binding != null ? binding.ParentBinding : value, null);
            }
            return template;
        }

        Style CreateStyle(XElement element)
        {
            var style = new Style();
            XAttribute targetType = element.Attribute("TargetType");
            if (targetType != null) { style.TargetType = FindType(element, targetType.Value); }
            XAttribute basedOn = element.Attribute("BasedOn");
            if (basedOn != null) { style.BasedOn = (Style)Extension(basedOn.Value, element, null, null); }
            foreach (XElement setterElement in element.Descendants().Where(e => e.Name.LocalName == "Setter"))
            {
                string propertyName = setterElement.Attribute("Property").Value;
                DependencyProperty dp = FindProperty(setterElement, style.TargetType, propertyName);
                if (dp == null) { throw new XamlParseException("Unknown property " + propertyName + " in a style for " + style.TargetType); }
                object value;
                XAttribute valueAttribute = setterElement.Attribute("Value");
                if (valueAttribute != null)
                {
                    value = Value(valueAttribute.Value, setterElement, null, dp.PropertyType, dp);
                }
                else
                {
                    XElement valueElement = setterElement.Elements().First().Elements().First();
                    value = Create(valueElement, null);
                }
                style.Setters.Add(new Setter(dp, value));
            }
            return style;
        }

        /// <summary>Finds "Name" on the type or "Owner.Name" as an attached property.</summary>
        static DependencyProperty FindProperty(XElement context, Type type, string name)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                return DependencyProperty.Find(FindType(context, name.Substring(0, dot)), name.Substring(dot + 1));
            }
            return type == null ? null : DependencyProperty.Find(type, name);
        }

        void SetAttribute(object instance, XElement element, XAttribute attribute)
        {
            string name = attribute.Name.LocalName;
            Type type = instance.GetType();
            if (name.Contains("."))
            {
                string prefix = attribute.Name.Namespace == XNamespace.None ? "" : element.GetPrefixOfNamespace(attribute.Name.Namespace) + ":";
                string ownerName = prefix + name.Substring(0, name.IndexOf('.'));
                Type owner = FindType(element, ownerName);
                string member = name.Substring(name.IndexOf('.') + 1);
                DependencyProperty attached = DependencyProperty.Find(owner, member);
                if (attached != null && instance is DependencyObject)
                {
                    ((DependencyObject)instance).SetValue(attached, Value(attribute.Value, element, instance, attached.PropertyType, attached));
                    return;
                }
                MethodInfo setter = owner.GetMethod("Set" + member, BindingFlags.Public | BindingFlags.Static);
                if (setter == null) { throw new XamlParseException("Unknown attached property " + name); }
                Type valueType = setter.GetParameters()[1].ParameterType;
                setter.Invoke(null, new[] { instance, Value(attribute.Value, element, instance, valueType, null) });
                return;
            }
            EventInfo evt = type.GetEvent(name);
            if (evt != null)
            {
                MethodInfo method = root == null ? null : root.GetType().GetMethod(attribute.Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null) { throw new XamlParseException("No handler " + attribute.Value + " for " + name); }
                evt.AddEventHandler(instance, Delegate.CreateDelegate(evt.EventHandlerType, root, method));
                return;
            }
            DependencyProperty dp = instance is DependencyObject ? DependencyProperty.Find(type, name) : null;
            PropertyInfo property = FindClrProperty(type, name);
            Type propertyType = property != null ? property.PropertyType : dp != null ? dp.PropertyType : null;
            if (propertyType == null) { throw new XamlParseException("Unknown property " + name + " on " + type.Name); }
            object value = Value(attribute.Value, element, instance, propertyType, dp);
            Assign(instance, property, dp, value);
        }

        static PropertyInfo FindClrProperty(Type type, string name)
        {
            try
            {
                return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            }
            catch (AmbiguousMatchException)
            {
                // A property hidden with `new` in a derived class: the most derived one is meant.
                return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name == name)
                    .OrderBy(p => Depth(p.DeclaringType)).Last();
            }
        }

        static int Depth(Type type)
        {
            int depth = 0;
            for (Type t = type; t != null; t = t.BaseType) { depth++; }
            return depth;
        }

        static void Assign(object instance, PropertyInfo property, DependencyProperty dp, object value)
        {
            if (dp != null && (value is BindingExpressionBase || property == null || !property.CanWrite))
            {
                ((DependencyObject)instance).SetValue(dp, value);
                return;
            }
            if (value is BindingExpressionBase) { throw new XamlParseException("A binding needs a dependency property: " + property.Name); }
            property.SetValue(instance, value, null);
        }

        void SetPropertyElement(object instance, XElement element, XElement propertyElement)
        {
            string local = propertyElement.Name.LocalName;
            string member = local.Substring(local.IndexOf('.') + 1);
            Type owner = ResolveType(propertyElement.Name.NamespaceName, local.Substring(0, local.IndexOf('.')), assembly);
            List<XElement> valueElements = propertyElement.Elements().ToList();
            PropertyInfo property = owner.IsAssignableFrom(instance.GetType()) ? FindClrProperty(instance.GetType(), member) : null;
            var resourcesHere = property == null ? null : property.GetValue(instance, null) as IDictionary;
            if (resourcesHere != null && !valueElements.Any(e => e.Name.LocalName == "ResourceDictionary"))
            {
                // Each resource is added as it is made, so the later ones can refer to it.
                foreach (XElement valueElement in valueElements) { AddToCollection(resourcesHere, Create(valueElement, null), valueElement); }
                return;
            }
            List<object> values = valueElements.Select(e => Create(e, null)).ToList();
            DependencyProperty dp = DependencyProperty.Find(owner, member);
            if (property == null && dp != null && dp.IsAttached)
            {
                if (typeof(IList).IsAssignableFrom(dp.PropertyType) && !(values.Count == 1 && dp.PropertyType.IsInstanceOfType(values[0])))
                {
                    MethodInfo getter = owner.GetMethod("Get" + member, BindingFlags.Public | BindingFlags.Static);
                    var list = (IList)(getter != null ? getter.Invoke(null, new[] { instance }) : ((DependencyObject)instance).GetValue(dp));
                    foreach (object v in values) { list.Add(v); }
                    return;
                }
                ((DependencyObject)instance).SetValue(dp, values.Single());
                return;
            }
            if (property == null) { throw new XamlParseException("Unknown property element " + local); }
            object current = property.GetValue(instance, null);
            if (current is ResourceDictionary && values.Count == 1 && values[0] is ResourceDictionary)
            {
                var source = (ResourceDictionary)values[0];
                var target = (ResourceDictionary)current;
                foreach (ResourceDictionary merged in source.MergedDictionaries) { target.MergedDictionaries.Add(merged); }
                foreach (object key in source.Keys.ToList()) { target[key] = source[key]; }
                return;
            }
            if (current != null && (current is IList || current is IDictionary) && !(values.Count == 1 && property.PropertyType.IsInstanceOfType(values[0]) && property.CanWrite && !(current is ResourceDictionary)))
            {
                for (int i = 0; i < values.Count; i++) { AddToCollection(current, values[i], valueElements[i]); }
                return;
            }
            object value = values.Count == 1 ? values[0] : string.Concat(propertyElement.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (value is string && property.PropertyType != typeof(string) && property.PropertyType != typeof(object)) { value = XamlValues.Convert(value, property.PropertyType); }
            Assign(instance, property, dp, value);
        }

        /// <summary>Puts a child element into its parent's content property (or into the parent itself when it is a collection).</summary>
        void AddContent(object instance, XElement childElement, object child)
        {
            if (instance is IDictionary || instance is IList)
            {
                AddToCollection(instance, child, childElement);
                return;
            }
            string contentName = ContentPropertyName(instance.GetType());
            if (contentName == null) { throw new XamlParseException(instance.GetType().Name + " takes no content"); }
            PropertyInfo property = FindClrProperty(instance.GetType(), contentName);
            object current = property.GetValue(instance, null);
            if (current is IList && !property.PropertyType.IsInstanceOfType(child))
            {
                AddToCollection(current, child, childElement);
                return;
            }
            if (child is string && property.PropertyType != typeof(string) && property.PropertyType != typeof(object)) { child = XamlValues.Convert(child, property.PropertyType); }
            DependencyProperty dp = instance is DependencyObject ? DependencyProperty.Find(instance.GetType(), contentName) : null;
            Assign(instance, property, dp, child);
        }

        static string ContentPropertyName(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                var attribute = (ContentPropertyAttribute)Attribute.GetCustomAttribute(t, typeof(ContentPropertyAttribute), false);
                if (attribute != null) { return attribute.Name; }
            }
            return null;
        }

        void AddToCollection(object collection, object item, XElement itemElement)
        {
            var dictionary = collection as IDictionary;
            if (dictionary != null)
            {
                XAttribute key = itemElement.Attribute(X + "Key") ?? itemElement.Attribute(X + "Name");
                object k = key != null ? (object)key.Value : item is Style ? ((Style)item).TargetType : null;
                if (k == null && item is ResourceDictionary && collection is ResourceDictionary)
                {
                    ((ResourceDictionary)collection).MergedDictionaries.Add((ResourceDictionary)item);
                    return;
                }
                if (k == null) { throw new XamlParseException("A resource needs an x:Key: " + itemElement.Name.LocalName); }
                dictionary[k] = item;
                return;
            }
            ((IList)collection).Add(item);
        }

        #endregion

        #region Values and markup extensions

        object Value(string text, XElement element, object instance, Type type, DependencyProperty dp)
        {
            if (text.StartsWith("{}")) { return XamlValues.Convert(text.Substring(2), type); }
            if (text.StartsWith("{")) { return Extension(text, element, instance, dp); }
            return XamlValues.Convert(text, type);
        }

        object Extension(string text, XElement element, object instance, DependencyProperty dp)
        {
            string body = text.Trim().TrimStart('{');
            body = body.Substring(0, body.Length - 1).Trim();
            int space = body.IndexOfAny(new[] { ' ', ',' });
            string name = space < 0 ? body : body.Substring(0, space);
            string args = space < 0 ? "" : body.Substring(space + 1).Trim();
            switch (name)
            {
                case "x:Null":
                    return null;
                case "StaticResource":
                    return StaticResource(args);
                case "TemplateBinding":
                    DependencyProperty source = templatedParent == null ? null : DependencyProperty.Find(templatedParent.GetType(), args);
                    if (source == null) { return null; }
                    return new TemplateBindingExpression(source);
                case "Binding":
                    return new BindingExpression(ParseBinding(args, element));
                case "RelativeSource":
                    return new RelativeSource((RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), args));
                case "x:Type":
                    return FindType(element, args);
                default:
                    throw new XamlParseException("Unknown markup extension " + name);
            }
        }

        object StaticResource(string key)
        {
            for (int i = resources.Count - 1; i >= 0; i--)
            {
                if (resources[i].Contains(key)) { return resources[i][key]; }
            }
            if (templatedParent != null)
            {
                object found = templatedParent.FindResource(key);
                if (found != null) { return found; }
            }
            if (Application.Current != null && Application.Current.Resources.Contains(key)) { return Application.Current.Resources[key]; }
            throw new XamlParseException("No resource " + key);
        }

        Binding ParseBinding(string args, XElement element)
        {
            var binding = new Binding();
            foreach (string part in SplitArguments(args))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    binding.Path = new PropertyPath(part);
                    continue;
                }
                string key = part.Substring(0, eq).Trim(), value = part.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "Path": binding.Path = new PropertyPath(value); break;
                    case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value); break;
                    case "ElementName": binding.ElementName = value; break;
                    case "Converter": binding.Converter = (IValueConverter)Extension(value, element, null, null); break;
                    case "ConverterParameter": binding.ConverterParameter = value.StartsWith("{") ? Extension(value, element, null, null) : value.Trim('\''); break;
                    case "RelativeSource": binding.RelativeSource = (RelativeSource)Extension(value, element, null, null); break;
                    case "Source": binding.Source = Extension(value, element, null, null); break;
                    case "StringFormat": binding.StringFormat = value.Trim('\''); break;
                    case "FallbackValue": binding.FallbackValue = value; break;
                    case "TargetNullValue": binding.TargetNullValue = value; break;
                    // Binding settings not handled above, such as UpdateSourceTrigger,
                    // ValidatesOnExceptions or NotifyOnValidationError, are silently dropped in
                    // this stub. Silverlight sets them on the Binding.
                    default: break;
                }
            }
            return binding;
        }

        /// <summary>Splits "a, b={c, d}" at the commas outside braces.</summary>
        static IEnumerable<string> SplitArguments(string args)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= args.Length; i++)
            {
                if (i == args.Length || (args[i] == ',' && depth == 0))
                {
                    string part = args.Substring(start, i - start).Trim();
                    if (part.Length > 0) { yield return part; }
                    start = i + 1;
                }
                else if (args[i] == '{') { depth++; }
                else if (args[i] == '}') { depth--; }
            }
        }

        #endregion
    }
}
