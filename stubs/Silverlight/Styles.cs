// Stand-in for the Silverlight runtime: styles, templates, visual states and storyboards that end at once.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
    public abstract class SetterBase : DependencyObject { }

    public sealed class SetterBaseCollection : Collection<SetterBase> { }

    public sealed class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        /// <summary>
        /// Silverlight seals a style once it is in use and throws if it is changed afterwards; this
        /// stub never seals, so setters can still be added after the style is applied.
        /// </summary>
        public Style() { Setters = new SetterBaseCollection(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; private set; }

        /// <summary>Applies (or only marks) the setters of this style and the ones it is based on; nearer setters win.</summary>
        internal void CollectValues(FrameworkElement element, HashSet<DependencyProperty> done, bool apply)
        {
            for (Style style = this; style != null; style = style.BasedOn)
            {
                foreach (Setter setter in style.Setters.OfType<Setter>())
                {
                    if (setter.Property != null && done.Add(setter.Property) && apply)
                    {
                        element.SetStyleValue(setter.Property, setter.Value);
                    }
                }
            }
        }
    }

    /// <summary>A template keeps its XAML and builds a new tree each time it is applied.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement Content;
        internal XamlLoader.Scope Scope;

        internal DependencyObject Instantiate(FrameworkElement templatedParent)
        {
            if (Content == null)
            {
                return null;
            }
            return XamlLoader.LoadTemplate(this, templatedParent);
        }
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Instantiate(null); }
    }

    /// <summary>A data template for items with children: ItemsSource names them on the item, ItemTemplate shows them
    /// (this template again when it is not set). The items control that shows the item reads both.</summary>
    public sealed class HierarchicalDataTemplate : DataTemplate
    {
        public Data.Binding ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }
}

namespace System.Windows.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public sealed class ItemsPanelTemplate : FrameworkTemplate { }
}

namespace System.Windows
{
    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        public VisualStateGroup() { States = new Collection<VisualState>(); }
        public string Name { get; set; }
        public Collection<VisualState> States { get; private set; }
        public VisualState CurrentState { get; internal set; }
    }

    /// <summary>Goes to a state of the template root's groups at once, without transitions.</summary>
    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(Collection<VisualStateGroup>), typeof(VisualStateManager), null);

        public static Collection<VisualStateGroup> GetVisualStateGroups(FrameworkElement obj)
        {
            var groups = (Collection<VisualStateGroup>)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null)
            {
                groups = new Collection<VisualStateGroup>();
                obj.SetValue(VisualStateGroupsProperty, groups);
            }
            return groups;
        }

        /// <summary>
        /// useTransitions is never read, and a group raises no CurrentStateChanging or
        /// CurrentStateChanged events, unlike Silverlight, which raises both when the state
        /// changes.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            FrameworkElement root = control.TemplateRoot;
            if (root == null)
            {
                return false;
            }
            foreach (VisualStateGroup group in GetVisualStateGroups(root))
            {
                VisualState state = group.States.FirstOrDefault(s => s.Name == stateName);
                if (state == null)
                {
                    continue;
                }
                if (group.CurrentState != null && group.CurrentState.Storyboard != null && group.CurrentState != state)
                {
                    group.CurrentState.Storyboard.Stop();
                }
                group.CurrentState = state;
                if (state.Storyboard != null)
                {
                    state.Storyboard.Begin(root);
                }
                return true;
            }
            return false;
        }

        /// <summary>The names of the current states of an element's template, for the host to show.</summary>
        internal static IEnumerable<string> CurrentStates(Control control)
        {
            FrameworkElement root = control.TemplateRoot;
            if (root == null || root.ReadLocalValue(VisualStateGroupsProperty) == DependencyProperty.UnsetValue)
            {
                return new string[0];
            }
            return GetVisualStateGroups(root).Where(g => g.CurrentState != null).Select(g => g.CurrentState.Name);
        }
    }

    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
            Parameters = pathParameters;
        }

        public PropertyPath(object parameter) : this("(0)", parameter) { }

        public string Path { get; private set; }
        internal object[] Parameters;
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), null);
        public Duration Duration { get { return (Duration)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        /// <summary>The value the animation ends at, or UnsetValue when it has none.</summary>
        internal virtual object EndValue(object current) { return DependencyProperty.UnsetValue; }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);
        static readonly Dictionary<Timeline, DependencyObject> targets = new Dictionary<Timeline, DependencyObject>();

        readonly List<KeyValuePair<Timeline, KeyValuePair<DependencyObject, DependencyProperty>>> applied = new List<KeyValuePair<Timeline, KeyValuePair<DependencyObject, DependencyProperty>>>();

        public Storyboard() { Children = new TimelineCollection(); }

        public TimelineCollection Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { targets[timeline] = target; }
        public static void SetTargetName(Timeline element, string name) { element.SetValue(TargetNameProperty, name); }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        public void Begin() { Begin(null); }

        /// <summary>Sets each animated property to its end value and raises Completed on the dispatcher.</summary>
        internal void Begin(FrameworkElement nameScope)
        {
            foreach (Timeline child in Children)
            {
                DependencyObject target = Target(child, nameScope);
                PropertyPath path = GetTargetProperty(child) ?? GetTargetProperty(this);
                // When a TargetName cannot be resolved, Silverlight's Begin throws an
                // InvalidOperationException; this stub skips that child without a message.
                if (target == null || path == null)
                {
                    continue;
                }
                DependencyProperty dp;
                target = Resolve(target, path, out dp);
                if (target == null || dp == null)
                {
                    continue;
                }
                object end = child.EndValue(target.GetValue(dp));
                if (end != DependencyProperty.UnsetValue)
                {
                    // Silverlight holds animated values in a layer above the local value and
                    // brings the local value back on Stop. This stub writes the end value as the
                    // local value, and Stop clears it, so a local value set before Begin is lost:
                    // for example, Opacity 0.5 animated to 1 and then stopped reads as the
                    // default, not 0.5.
                    target.SetValue(dp, end);
                    applied.Add(new KeyValuePair<Timeline, KeyValuePair<DependencyObject, DependencyProperty>>(child, new KeyValuePair<DependencyObject, DependencyProperty>(target, dp)));
                }
            }
            // Completed is raised on the next pump, whatever the Duration, while in Silverlight it
            // is raised only once the timeline's duration has passed.
            Dispatcher.BeginInvoke(() =>
            {
                foreach (Timeline child in Children) { child.RaiseCompleted(); }
                RaiseCompleted();
            });
        }

        DependencyObject Target(Timeline child, FrameworkElement nameScope)
        {
            DependencyObject target;
            if (targets.TryGetValue(child, out target) || targets.TryGetValue(this, out target))
            {
                return target;
            }
            string name = GetTargetName(child) ?? GetTargetName(this);
            if (name == null)
            {
                return null;
            }
            var scope = nameScope ?? Scope;
            return scope == null ? null : scope.FindName(name) as DependencyObject;
        }

        /// <summary>The element whose names the storyboard's TargetName refers to (set by the XAML loader).</summary>
        internal FrameworkElement Scope;

        /// <summary>Follows a path such as "(UIElement.Opacity)" or "(UIElement.RenderTransform).(TranslateTransform.X)".</summary>
        static DependencyObject Resolve(DependencyObject target, PropertyPath path, out DependencyProperty dp)
        {
            dp = null;
            string[] parts = path.Path.Split(new[] { ")." }, StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim('(', ')');
                if (part == "0" && path.Parameters != null && path.Parameters.Length > 0)
                {
                    dp = path.Parameters[0] as DependencyProperty;
                }
                else
                {
                    string name = part.Contains(".") ? part.Substring(part.LastIndexOf('.') + 1) : part;
                    dp = DependencyProperty.Find(target.GetType(), name);
                }
                if (dp == null)
                {
                    return null;
                }
                if (i < parts.Length - 1)
                {
                    target = target.GetValue(dp) as DependencyObject;
                    if (target == null)
                    {
                        return null;
                    }
                }
            }
            return target;
        }

        public void Stop()
        {
            foreach (var entry in applied)
            {
                entry.Value.Key.ClearValue(entry.Value.Value);
            }
            applied.Clear();
        }
    }

    public sealed class TimelineCollection : Collection<Timeline> { }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }

        internal override object EndValue(object current)
        {
            if (To.HasValue) { return To.Value; }
            if (By.HasValue) { return (From ?? (double)current) + By.Value; }
            return DependencyProperty.UnsetValue;
        }
    }

    [System.ComponentModel.TypeConverter(typeof(XamlTypeConverter))]
    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }
        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime { TimeSpan = timeSpan }; }
        public static implicit operator KeyTime(TimeSpan timeSpan) { return FromTimeSpan(timeSpan); }
    }

    public sealed class KeySpline : DependencyObject
    {
        public Point ControlPoint1 { get; set; }
        public Point ControlPoint2 { get; set; }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public double Value { get; set; }
        public KeyTime KeyTime { get; set; }
    }

    public sealed class SplineDoubleKeyFrame : DoubleKeyFrame { public KeySpline KeySpline { get; set; } }
    public sealed class DoubleKeyFrameCollection : Collection<DoubleKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleAnimationUsingKeyFrames() { KeyFrames = new DoubleKeyFrameCollection(); }
        public DoubleKeyFrameCollection KeyFrames { get; private set; }

        internal override object EndValue(object current)
        {
            return KeyFrames.Count == 0 ? DependencyProperty.UnsetValue : (object)KeyFrames.OrderBy(k => k.KeyTime.TimeSpan).Last().Value;
        }
    }
}
