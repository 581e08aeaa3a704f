// Stand-in for Visual Studio's designer (Microsoft.Windows.Design.Model): only what the design folders call.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// One property of a model item, read and written on the real instance through reflection.
    /// </summary>
    public class ModelProperty
    {
        #region Fields

        private readonly ModelItem _parent;
        private readonly PropertyInfo _info;
        private bool _isSet;

        #endregion

        internal ModelProperty(ModelItem parent, PropertyInfo info)
        {
            _parent = parent;
            _info = info;
        }

        #region Properties

        public string Name
        {
            get { return _info.Name; }
        }

        /// <summary>
        /// True once a value has been set or an item added through the model, false again after
        /// ClearValue.
        /// </summary>
        public bool IsSet
        {
            get { return _isSet; }
        }

        /// <summary>
        /// The value as the instance itself reports it.
        /// </summary>
        public object ComputedValue
        {
            get { return _info.GetValue(_parent.GetCurrentValue(), null); }
        }

        public ModelItemCollection Collection
        {
            get { return new ModelItemCollection(this); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A string given for a property of another type goes through the type's converter, the way
        /// XAML would convert an attribute value ("1" for a Thickness, "LightGray" for a Brush).
        /// </summary>
        public void SetValue(object value)
        {
            string text = value as string;
            if (text != null && !_info.PropertyType.IsAssignableFrom(typeof(string)))
            {
                value = TypeDescriptor.GetConverter(_info.PropertyType).ConvertFromInvariantString(text);
            }
            _info.SetValue(_parent.GetCurrentValue(), value, null);
            _isSet = true;
        }

        /// <summary>
        /// Back to the default: a dependency property (a static NameProperty field) is cleared with
        /// the instance's own ClearValue; any other property gets its type's default value.
        /// </summary>
        public void ClearValue()
        {
            object instance = _parent.GetCurrentValue();
            object dependencyProperty = FindDependencyProperty();
            MethodInfo clearValue = dependencyProperty == null ? null
                : instance.GetType().GetMethod("ClearValue", BindingFlags.Public | BindingFlags.Instance, null, new Type[] { dependencyProperty.GetType() }, null);

            if (clearValue != null)
            {
                clearValue.Invoke(instance, new object[] { dependencyProperty });
            }
            else
            {
                _info.SetValue(instance, _info.PropertyType.IsValueType ? Activator.CreateInstance(_info.PropertyType) : null, null);
            }
            _isSet = false;
        }

        internal void MarkSet()
        {
            _isSet = true;
        }

        private object FindDependencyProperty()
        {
            for (Type type = _parent.ItemType; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(Name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field.GetValue(null);
                }
            }
            return null;
        }

        #endregion
    }
}
