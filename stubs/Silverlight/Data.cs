// Stand-in for the Silverlight runtime: bindings (source, ElementName, RelativeSource, DataContext) and template bindings.
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }
    public enum RelativeSourceMode { TemplatedParent = 1, Self = 2 }
    public enum UpdateSourceTrigger { Default, Explicit, PropertyChanged }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class RelativeSource
    {
        public RelativeSource() { }
        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }
        public RelativeSourceMode Mode { get; set; }
    }

    public class Binding
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        /// <summary>
        /// UpdateSourceTrigger is never read in this stub, so a two-way binding writes back on
        /// every change of the target. In Silverlight, a TextBox.Text binding left at Default waits
        /// until the box loses focus, and Explicit writes back only when UpdateSource is called.
        /// </summary>
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        /// <summary>
        /// ValidatesOnExceptions and NotifyOnValidationError are never read in this stub. An
        /// exception thrown by a converter or setter while writing back reaches the caller of
        /// SetValue. In Silverlight, with ValidatesOnExceptions set, such an exception is turned
        /// into a validation error instead.
        /// </summary>
        public bool ValidatesOnExceptions { get; set; }
        public bool NotifyOnValidationError { get; set; }
    }

    public abstract class BindingExpressionBase
    {
        internal DependencyObject Target;
        internal DependencyProperty TargetProperty;
        internal bool Updating;
        internal virtual bool IsTwoWay { get { return false; } }
        internal abstract void Attach(DependencyObject target, DependencyProperty dp);
        internal abstract void Detach();
        public virtual void UpdateSource() { }

        internal void Push(object value)
        {
            Updating = true;
            try { Target.SetValue(TargetProperty, value); }
            finally { Updating = false; }
        }
    }

    /// <summary>Follows the binding's path from its source, and pushes each new value to the target.</summary>
    public sealed class BindingExpression : BindingExpressionBase
    {
        readonly List<Action> unsubscribe = new List<Action>();
        object leaf;
        string leafName;

        internal BindingExpression(Binding binding) { ParentBinding = binding; }

        public Binding ParentBinding { get; private set; }
        public object DataItem { get; private set; }

        internal override bool IsTwoWay { get { return ParentBinding.Mode == BindingMode.TwoWay; } }

        internal override void Attach(DependencyObject target, DependencyProperty dp)
        {
            Target = target;
            TargetProperty = dp;
            var element = target as FrameworkElement;
            if (element != null)
            {
                element.EffectiveValueChanged += OnTargetChanged;
                if (ParentBinding.ElementName != null)
                {
                    element.Loaded += delegate { Refresh(); };
                }
            }
            Refresh();
        }

        void OnTargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == FrameworkElement.DataContextProperty && ParentBinding.Source == null && ParentBinding.ElementName == null && ParentBinding.RelativeSource == null && TargetProperty != FrameworkElement.DataContextProperty)
            {
                Refresh();
            }
        }

        internal override void Detach()
        {
            var element = Target as FrameworkElement;
            if (element != null)
            {
                element.EffectiveValueChanged -= OnTargetChanged;
            }
            Unsubscribe();
        }

        void Unsubscribe()
        {
            foreach (Action a in unsubscribe) { a(); }
            unsubscribe.Clear();
        }

        object Source()
        {
            Binding b = ParentBinding;
            if (b.Source != null) { return b.Source; }
            var element = Target as FrameworkElement;
            if (b.ElementName != null) { return element == null ? null : element.FindName(b.ElementName); }
            if (b.RelativeSource != null)
            {
                return b.RelativeSource.Mode == RelativeSourceMode.Self ? (object)Target : element == null ? null : element.TemplatedParent;
            }
            if (element == null) { return null; }
            if (TargetProperty == FrameworkElement.DataContextProperty)
            {
                DependencyObject parent = element.InheritanceParent;
                return parent == null ? null : parent.GetValue(FrameworkElement.DataContextProperty);
            }
            return element.DataContext;
        }

        void Refresh()
        {
            Unsubscribe();
            object value = Source();
            DataItem = value;
            leaf = null;
            leafName = null;
            string path = ParentBinding.Path == null ? "" : ParentBinding.Path.Path;
            string[] parts = path.Length == 0 || path == "." ? new string[0] : path.Split('.');
            bool resolved = value != null || parts.Length == 0;
            for (int i = 0; i < parts.Length && value != null; i++)
            {
                Subscribe(value, parts[i]);
                if (i == parts.Length - 1)
                {
                    leaf = value;
                    leafName = parts[i];
                }
                bool found;
                value = ReadMember(value, parts[i], out found);
                resolved = found;
            }
            if (!resolved || (value == null && parts.Length > 0 && leaf == null))
            {
                Push(ParentBinding.FallbackValue);
                return;
            }
            if (value == null && ParentBinding.TargetNullValue != null) { value = ParentBinding.TargetNullValue; }
            if (ParentBinding.Converter != null)
            {
                value = ParentBinding.Converter.Convert(value, TargetProperty.PropertyType, ParentBinding.ConverterParameter, ParentBinding.ConverterCulture ?? CultureInfo.CurrentCulture);
            }
            if (ParentBinding.StringFormat != null && value != null)
            {
                value = string.Format(CultureInfo.CurrentCulture, ParentBinding.StringFormat.Contains("{") ? ParentBinding.StringFormat : "{0:" + ParentBinding.StringFormat + "}", value);
            }
            Push(value);
        }

        void Subscribe(object source, string member)
        {
            var notify = source as INotifyPropertyChanged;
            if (notify != null)
            {
                PropertyChangedEventHandler handler = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member) { Refresh(); } };
                notify.PropertyChanged += handler;
                unsubscribe.Add(() => notify.PropertyChanged -= handler);
            }
            var d = source as DependencyObject;
            if (d != null && d != Target)
            {
                DependencyProperty dp = DependencyProperty.Find(d.GetType(), member);
                if (dp != null)
                {
                    Action<DependencyObject, DependencyPropertyChangedEventArgs> handler = (s, e) => { if (e.Property == dp) { Refresh(); } };
                    d.EffectiveValueChanged += handler;
                    unsubscribe.Add(() => d.EffectiveValueChanged -= handler);
                }
            }
        }

        static object ReadMember(object source, string member, out bool found)
        {
            found = true;
            PropertyInfo property = source.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            if (property != null) { return property.GetValue(source, null); }
            var d = source as DependencyObject;
            DependencyProperty dp = d == null ? null : DependencyProperty.Find(d.GetType(), member);
            if (dp != null) { return d.GetValue(dp); }
            found = false;
            return null;
        }

        public override void UpdateSource()
        {
            if (leaf == null) { return; }
            object value = Target.GetValue(TargetProperty);
            PropertyInfo property = leaf.GetType().GetProperty(leafName, BindingFlags.Public | BindingFlags.Instance);
            Type type = property != null ? property.PropertyType : typeof(object);
            if (ParentBinding.Converter != null)
            {
                value = ParentBinding.Converter.ConvertBack(value, type, ParentBinding.ConverterParameter, ParentBinding.ConverterCulture ?? CultureInfo.CurrentCulture);
            }
            else if (value != null && !type.IsInstanceOfType(value))
            {
                value = Markup.XamlValues.Convert(value, type);
            }
            if (property != null && property.CanWrite)
            {
                property.SetValue(leaf, value, null);
                return;
            }
            var d = leaf as DependencyObject;
            DependencyProperty dp = d == null ? null : DependencyProperty.Find(d.GetType(), leafName);
            if (dp != null) { d.SetValue(dp, value); }
        }
    }

    /// <summary>Keeps a template element's property equal to the templated parent's property.</summary>
    public sealed class TemplateBindingExpression : BindingExpressionBase
    {
        readonly DependencyProperty sourceProperty;
        DependencyObject source;

        internal TemplateBindingExpression(DependencyProperty sourceProperty) { this.sourceProperty = sourceProperty; }

        internal override void Attach(DependencyObject target, DependencyProperty dp)
        {
            Target = target;
            TargetProperty = dp;
            var element = target as FrameworkElement;
            source = element == null ? null : element.TemplatedParent;
            if (source == null) { return; }
            source.EffectiveValueChanged += OnSourceChanged;
            Push(source.GetValue(sourceProperty));
        }

        void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == sourceProperty) { Push(e.NewValue); }
        }

        internal override void Detach()
        {
            if (source != null) { source.EffectiveValueChanged -= OnSourceChanged; }
        }
    }
}
