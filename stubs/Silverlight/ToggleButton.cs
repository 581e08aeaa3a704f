// Stand-in for the Silverlight runtime: ToggleButton, CheckBox, RadioButton (one checked per group), Thumb and
// the nullable-bool converter.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

namespace System.Windows
{
    /// <summary>Converts "True", "False" and "" (or "null") to bool?.</summary>
    public class NullableBoolConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string) || sourceType == typeof(bool); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null) { return value is bool ? (bool?)(bool)value : null; }
            return s.Length == 0 || string.Equals(s, "null", StringComparison.OrdinalIgnoreCase) ? null : (bool?)bool.Parse(s);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>A button that is checked, unchecked or (with IsThreeState) indeterminate; a click toggles it.</summary>
    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), null);

        [TypeConverter(typeof(NullableBoolConverter))]
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get { return (bool)GetValue(IsThreeStateProperty); } set { SetValue(IsThreeStateProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ToggleButton)d;
            var args = new RoutedEventArgs { OriginalSource = button };
            bool? value = (bool?)e.NewValue;
            if (value == true) { button.OnChecked(args); }
            else if (value == false) { button.OnUnchecked(args); }
            else { button.OnIndeterminate(args); }
        }

        protected virtual void OnChecked(RoutedEventArgs e) { if (Checked != null) { Checked(this, e); } }
        protected virtual void OnUnchecked(RoutedEventArgs e) { if (Unchecked != null) { Unchecked(this, e); } }
        protected virtual void OnIndeterminate(RoutedEventArgs e) { if (Indeterminate != null) { Indeterminate(this, e); } }

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        /// <summary>Unchecked goes to checked; checked goes to indeterminate when three-state, else to unchecked.</summary>
        protected virtual void OnToggle()
        {
            bool? value = IsChecked;
            IsChecked = value == true ? (IsThreeState ? (bool?)null : false) : value.HasValue;
        }
    }

    public delegate void DragStartedEventHandler(object sender, DragStartedEventArgs e);
    public delegate void DragDeltaEventHandler(object sender, DragDeltaEventArgs e);
    public delegate void DragCompletedEventHandler(object sender, DragCompletedEventArgs e);

    public sealed class DragStartedEventArgs : RoutedEventArgs
    {
        public DragStartedEventArgs(double horizontalOffset, double verticalOffset) { HorizontalOffset = horizontalOffset; VerticalOffset = verticalOffset; }
        public double HorizontalOffset { get; private set; }
        public double VerticalOffset { get; private set; }
    }

    public sealed class DragDeltaEventArgs : RoutedEventArgs
    {
        public DragDeltaEventArgs(double horizontalChange, double verticalChange) { HorizontalChange = horizontalChange; VerticalChange = verticalChange; }
        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
    }

    public sealed class DragCompletedEventArgs : RoutedEventArgs
    {
        public DragCompletedEventArgs(double horizontalChange, double verticalChange, bool canceled) { HorizontalChange = horizontalChange; VerticalChange = verticalChange; Canceled = canceled; }
        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
        public bool Canceled { get; private set; }
    }

    /// <summary>Dragged with the left button: DragStarted, a DragDelta per move (change since the last one), DragCompleted.</summary>
    public class Thumb : Control
    {
        Point origin, last;

        public bool IsDragging { get; private set; }

        public event DragStartedEventHandler DragStarted;
        public event DragDeltaEventHandler DragDelta;
        public event DragCompletedEventHandler DragCompleted;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (IsDragging || !IsEnabled) { return; }
            e.Handled = true;
            CaptureMouse();
            IsDragging = true;
            origin = last = e.GetPosition(null);
            Point local = e.GetPosition(this);
            if (DragStarted != null) { DragStarted(this, new DragStartedEventArgs(local.X, local.Y) { OriginalSource = this }); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsDragging) { return; }
            Point now = e.GetPosition(null);
            if (now.X == last.X && now.Y == last.Y) { return; }
            var args = new DragDeltaEventArgs(now.X - last.X, now.Y - last.Y) { OriginalSource = this };
            last = now;
            if (DragDelta != null) { DragDelta(this, args); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsDragging) { return; }
            e.Handled = true;
            IsDragging = false;
            ReleaseMouseCapture();
            Point now = e.GetPosition(null);
            if (DragCompleted != null) { DragCompleted(this, new DragCompletedEventArgs(now.X - origin.X, now.Y - origin.Y, false) { OriginalSource = this }); }
        }

        /// <summary>Ends a drag at once, reporting it as canceled.</summary>
        public void CancelDrag()
        {
            if (!IsDragging) { return; }
            IsDragging = false;
            ReleaseMouseCapture();
            if (DragCompleted != null) { DragCompleted(this, new DragCompletedEventArgs(last.X - origin.X, last.Y - origin.Y, true) { OriginalSource = this }); }
        }
    }
}

namespace System.Windows.Controls
{
    public class CheckBox : Primitives.ToggleButton { }

    /// <summary>Checking a radio button unchecks the others of its group: the same GroupName under the same root,
    /// or, without a GroupName, the ungrouped ones with the same parent.</summary>
    public class RadioButton : Primitives.ToggleButton
    {
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), null);

        public string GroupName { get { return (string)GetValue(GroupNameProperty); } set { SetValue(GroupNameProperty, value); } }

        /// <summary>A click only checks: a checked radio button stays checked.</summary>
        protected override void OnToggle()
        {
            IsChecked = true;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            foreach (RadioButton other in new List<RadioButton>(Group()))
            {
                if (other != this && other.IsChecked == true) { other.IsChecked = false; }
            }
            base.OnChecked(e);
        }

        IEnumerable<RadioButton> Group()
        {
            string group = GroupName;
            if (string.IsNullOrEmpty(group))
            {
                var parent = Parent as Panel;
                if (parent == null) { yield break; }
                foreach (UIElement child in parent.Children)
                {
                    var radio = child as RadioButton;
                    if (radio != null && string.IsNullOrEmpty(radio.GroupName)) { yield return radio; }
                }
                yield break;
            }
            UIElement root = this;
            while (root.VisualParent != null) { root = root.VisualParent; }
            var pending = new Stack<UIElement>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                UIElement element = pending.Pop();
                var radio = element as RadioButton;
                if (radio != null && radio.GroupName == group) { yield return radio; }
                foreach (UIElement child in element.VisualChildren) { pending.Push(child); }
            }
        }
    }
}
