// Stand-in for the Silverlight runtime: dependency properties and their value store.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; HasDefault = true; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue) { PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; set; }
        internal bool HasDefault;
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
    }

    public sealed class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        internal string Name;
        internal Type PropertyType;
        internal Type OwnerType;
        internal PropertyMetadata Metadata;
        internal bool IsAttached;
        internal bool Inherits;

        DependencyProperty() { }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Add(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Add(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal static DependencyProperty Add(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            var dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = metadata, IsAttached = attached };
            lock (registry)
            {
                Dictionary<string, DependencyProperty> byName;
                if (!registry.TryGetValue(ownerType, out byName))
                {
                    registry[ownerType] = byName = new Dictionary<string, DependencyProperty>();
                }
                byName[name] = dp;
            }
            return dp;
        }

        public PropertyMetadata GetMetadata(Type forType) { return Metadata; }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.HasDefault)
                {
                    return Metadata.DefaultValue;
                }
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        /// <summary>The property that type or one of its bases registers under this name.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                {
                    Dictionary<string, DependencyProperty> byName;
                    DependencyProperty dp;
                    if (registry.TryGetValue(t, out byName) && byName.TryGetValue(name, out dp))
                    {
                        return dp;
                    }
                }
                FieldInfo field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(DependencyProperty))
                {
                    return (DependencyProperty)field.GetValue(null);
                }
            }
            return null;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> localValues = new Dictionary<DependencyProperty, object>();
        readonly Dictionary<DependencyProperty, object> styleValues = new Dictionary<DependencyProperty, object>();
        internal Dictionary<DependencyProperty, BindingExpressionBase> bindings;

        /// <summary>Raised after any property's effective value changes (bindings and template bindings listen).</summary>
        internal event Action<DependencyObject, DependencyPropertyChangedEventArgs> EffectiveValueChanged;

        protected DependencyObject() { }

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        /// <summary>
        /// This stub always returns true. Silverlight returns false when this is called from a
        /// thread other than the UI thread.
        /// </summary>
        public bool CheckAccess() { return true; }

        /// <summary>The parent whose values inherited properties take.</summary>
        internal virtual DependencyObject InheritanceParent { get { return null; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (localValues.TryGetValue(dp, out value) || styleValues.TryGetValue(dp, out value))
            {
                return value;
            }
            if (dp.Inherits)
            {
                DependencyObject parent = InheritanceParent;
                if (parent != null)
                {
                    return parent.GetValue(dp);
                }
            }
            return GetDefaultValue(dp);
        }

        internal virtual object GetDefaultValue(DependencyProperty dp)
        {
            object value = dp.DefaultValue;
            if (value == null && !dp.PropertyType.IsValueType)
            {
                return null;
            }
            return value;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            // While a binding is set, this stub returns the last value that the binding pushed,
            // because the binding stores it as a local value. Silverlight's ReadLocalValue returns
            // the BindingExpression itself instead.
            return localValues.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var expression = value as BindingExpressionBase;
            if (expression != null)
            {
                SetBinding(dp, expression);
                return;
            }
            if (bindings != null)
            {
                BindingExpressionBase existing;
                if (bindings.TryGetValue(dp, out existing) && !existing.Updating)
                {
                    if (existing.IsTwoWay)
                    {
                        Store(dp, value, localValues);
                        existing.UpdateSource();
                        return;
                    }
                    existing.Detach();
                    bindings.Remove(dp);
                }
            }
            Store(dp, value, localValues);
        }

        internal void SetBinding(DependencyProperty dp, BindingExpressionBase expression)
        {
            if (bindings == null)
            {
                bindings = new Dictionary<DependencyProperty, BindingExpressionBase>();
            }
            BindingExpressionBase old;
            if (bindings.TryGetValue(dp, out old))
            {
                old.Detach();
            }
            bindings[dp] = expression;
            expression.Attach(this, dp);
        }

        internal void SetStyleValue(DependencyProperty dp, object value)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                object old = GetValue(dp);
                styleValues.Remove(dp);
                Changed(dp, old, GetValue(dp));
                return;
            }
            var expression = value as BindingExpressionBase;
            if (expression != null)
            {
                SetBinding(dp, expression);
                return;
            }
            Store(dp, value, styleValues);
        }

        void Store(DependencyProperty dp, object value, Dictionary<DependencyProperty, object> store)
        {
            value = Coerce(dp, value);
            object old = GetValue(dp);
            store[dp] = value;
            Changed(dp, old, GetValue(dp));
        }

        static object Coerce(DependencyProperty dp, object value)
        {
            if (value == null)
            {
                return dp.PropertyType.IsValueType && Nullable.GetUnderlyingType(dp.PropertyType) == null ? dp.DefaultValue : null;
            }
            if (dp.PropertyType.IsInstanceOfType(value) || value == DependencyProperty.UnsetValue)
            {
                return value;
            }
            // This stub converts a value of the wrong type, such as a string, through XamlValues.
            // Silverlight's SetValue throws an ArgumentException for such a value instead.
            return Markup.XamlValues.Convert(value, dp.PropertyType);
        }

        public void ClearValue(DependencyProperty dp)
        {
            if (bindings != null && bindings.ContainsKey(dp))
            {
                bindings[dp].Detach();
                bindings.Remove(dp);
            }
            if (!localValues.ContainsKey(dp))
            {
                return;
            }
            object old = GetValue(dp);
            localValues.Remove(dp);
            Changed(dp, old, GetValue(dp));
        }

        internal void Changed(DependencyProperty dp, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue))
            {
                return;
            }
            var args = new DependencyPropertyChangedEventArgs(dp, oldValue, newValue);
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
            {
                dp.Metadata.PropertyChangedCallback(this, args);
            }
            OnPropertyChangedInternal(args);
            if (EffectiveValueChanged != null)
            {
                EffectiveValueChanged(this, args);
            }
            if (dp.Inherits)
            {
                foreach (DependencyObject child in InheritanceChildren)
                {
                    if (child.localValues.ContainsKey(dp) || child.styleValues.ContainsKey(dp))
                    {
                        continue;
                    }
                    child.Changed(dp, oldValue, newValue);
                }
            }
        }

        internal virtual IEnumerable<DependencyObject> InheritanceChildren { get { yield break; } }

        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e) { }
    }
}
