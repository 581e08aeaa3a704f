// Stand-in for the Silverlight runtime: Control, its templates and the content and items controls.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }
    public enum ClickMode { Release, Press, Hover }
    public enum SelectionMode { Single, Multiple, Extended }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class StyleTypedPropertyAttribute : Attribute
    {
        public string Property { get; set; }
        public Type StyleTargetType { get; set; }
    }

    public abstract class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(OnTemplateChanged));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), new PropertyMetadata(new FontFamily("Portable User Interface")));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(11.0));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Control), new PropertyMetadata(FontWeights.Normal));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(Control), null);
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Center));
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Center));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));
        public static readonly DependencyProperty IsTabStopProperty = DependencyProperty.Register("IsTabStop", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register("TabIndex", typeof(int), typeof(Control), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty TabNavigationProperty = DependencyProperty.Register("TabNavigation", typeof(KeyboardNavigationMode), typeof(Control), null);

        FrameworkElement templateRoot;
        object defaultStyleKey;

        protected Control() { }

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }
        /// <summary>As in Silverlight, a control is disabled while an ancestor control is.</summary>
        public bool IsEnabled
        {
            get
            {
                for (UIElement e = this; e != null; e = e.VisualParent)
                {
                    if (e is Control && !(bool)e.GetValue(IsEnabledProperty)) { return false; }
                }
                return true;
            }
            set { SetValue(IsEnabledProperty, value); }
        }
        public bool IsTabStop { get { return (bool)GetValue(IsTabStopProperty); } set { SetValue(IsTabStopProperty, value); } }
        public int TabIndex { get { return (int)GetValue(TabIndexProperty); } set { SetValue(TabIndexProperty, value); } }
        public KeyboardNavigationMode TabNavigation { get { return (KeyboardNavigationMode)GetValue(TabNavigationProperty); } set { SetValue(TabNavigationProperty, value); } }

        protected object DefaultStyleKey
        {
            get { return defaultStyleKey; }
            set { defaultStyleKey = value; }
        }

        internal override Type DefaultStyleKeyType { get { return defaultStyleKey as Type; } }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        /// <summary>
        /// This callback runs only when this control's own IsEnabled value changes. A control that
        /// becomes disabled because an ancestor was disabled gets no IsEnabledChanged here,
        /// although Silverlight raises the event for that inherited change too.
        /// </summary>
        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (Control)d;
            if (control.IsEnabledChanged != null)
            {
                control.IsEnabledChanged(control, e);
            }
        }

        static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (Control)d;
            control.templateRoot = null;
            while (control.VisualChildren.Count > 0)
            {
                control.RemoveVisualChild(control.VisualChildren[0]);
            }
            if (control.IsLive)
            {
                LayoutManager.Invalidate();
            }
        }

        public bool ApplyTemplate()
        {
            EnsureThemeStyle();
            return ApplyTemplateCore();
        }

        internal override bool ApplyTemplateCore()
        {
            if (templateRoot != null || Template == null)
            {
                return false;
            }
            templateRoot = Template.Instantiate(this) as FrameworkElement;
            if (templateRoot == null)
            {
                return false;
            }
            AddVisualChild(templateRoot);
            OnApplyTemplate();
            return true;
        }

        internal FrameworkElement TemplateRoot { get { return templateRoot; } }

        protected DependencyObject GetTemplateChild(string childName)
        {
            object found = null;
            if (templateRoot != null && templateRoot.nameScope != null)
            {
                templateRoot.nameScope.TryGetValue(childName, out found);
            }
            return found as DependencyObject;
        }

        public bool Focus()
        {
            // Only the control's own IsEnabled and Visibility are checked. IsTabStop is ignored,
            // as are the visibility of ancestors and whether the control is in the tree, so a
            // control with IsTabStop false still takes focus here. Silverlight's Focus returns
            // false in those cases.
            if (!IsEnabled || Visibility != Visibility.Visible)
            {
                return false;
            }
            FocusManager.SetFocus(this);
            return true;
        }

        internal override void OnRoutedEvent(RoutedEvent routedEvent, RoutedEventArgs e)
        {
            if (routedEvent == MouseLeftButtonDownEvent) { OnMouseLeftButtonDown((MouseButtonEventArgs)e); }
            else if (routedEvent == MouseLeftButtonUpEvent) { OnMouseLeftButtonUp((MouseButtonEventArgs)e); }
            else if (routedEvent == MouseRightButtonDownEvent) { OnMouseRightButtonDown((MouseButtonEventArgs)e); }
            else if (routedEvent == MouseRightButtonUpEvent) { OnMouseRightButtonUp((MouseButtonEventArgs)e); }
            else if (routedEvent == MouseMoveEvent) { OnMouseMove((MouseEventArgs)e); }
            else if (routedEvent == MouseEnterEvent) { OnMouseEnter((MouseEventArgs)e); }
            else if (routedEvent == MouseLeaveEvent) { OnMouseLeave((MouseEventArgs)e); }
            else if (routedEvent == MouseWheelEvent) { OnMouseWheel((MouseWheelEventArgs)e); }
            else if (routedEvent == LostMouseCaptureEvent) { OnLostMouseCapture((MouseEventArgs)e); }
            else if (routedEvent == KeyDownEvent) { OnKeyDown((KeyEventArgs)e); }
            else if (routedEvent == KeyUpEvent) { OnKeyUp((KeyEventArgs)e); }
            else if (routedEvent == GotFocusEvent) { OnGotFocus(e); }
            else if (routedEvent == LostFocusEvent) { OnLostFocus(e); }
            else if (routedEvent == TextInputEvent) { OnTextInput((TextCompositionEventArgs)e); }
        }

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnMouseRightButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseRightButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnMouseMove(MouseEventArgs e) { }
        protected virtual void OnMouseEnter(MouseEventArgs e) { }
        protected virtual void OnMouseLeave(MouseEventArgs e) { }
        protected virtual void OnMouseWheel(MouseWheelEventArgs e) { }
        protected virtual void OnLostMouseCapture(MouseEventArgs e) { }
        protected virtual void OnKeyDown(KeyEventArgs e) { }
        protected virtual void OnKeyUp(KeyEventArgs e) { }
        protected virtual void OnGotFocus(RoutedEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }
        protected virtual void OnTextInput(TextCompositionEventArgs e) { }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);

        public ContentControl() { }

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ContentControl)d;
            control.RemoveLogicalChild(e.OldValue);
            control.AddLogicalChild(e.NewValue);
            control.OnContentChanged(e.OldValue, e.NewValue);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        /// <summary>Without a template the content is shown by a plain content presenter.</summary>
        internal override bool ApplyTemplateCore()
        {
            if (Template == null && VisualChildren.Count == 0)
            {
                AddVisualChild(new ContentPresenter { TemplatedParent = this });
            }
            return base.ApplyTemplateCore();
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(OnContentChanged));

        public UserControl() { }

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (UserControl)d;
            control.RemoveLogicalChild(e.OldValue);
            control.RemoveVisualChild(e.OldValue as UIElement);
            control.AddLogicalChild(e.NewValue);
            control.AddVisualChild(e.NewValue as UIElement);
        }
    }

    /// <summary>Shows its content: an element as it is, other values as text or through the content template.</summary>
    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(OnContentChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata(OnContentChanged));

        bool contentBound;
        UIElement shown;

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContentPresenter)d).ShowContent();
        }

        /// <summary>In a template, Content and ContentTemplate follow the templated content control unless set.</summary>
        internal override bool ApplyTemplateCore()
        {
            var owner = TemplatedParent as ContentControl;
            if (!contentBound && owner != null)
            {
                contentBound = true;
                if (ReadLocalValue(ContentProperty) == DependencyProperty.UnsetValue && (bindings == null || !bindings.ContainsKey(ContentProperty)))
                {
                    SetBinding(ContentProperty, new Data.TemplateBindingExpression(ContentControl.ContentProperty));
                }
                if (ReadLocalValue(ContentTemplateProperty) == DependencyProperty.UnsetValue && (bindings == null || !bindings.ContainsKey(ContentTemplateProperty)))
                {
                    SetBinding(ContentTemplateProperty, new Data.TemplateBindingExpression(ContentControl.ContentTemplateProperty));
                }
            }
            if (shown == null)
            {
                ShowContent();
            }
            return false;
        }

        void ShowContent()
        {
            if (shown != null)
            {
                RemoveVisualChild(shown);
                shown = null;
            }
            object content = Content;
            if (content == null)
            {
                return;
            }
            var element = content as UIElement;
            if (element == null && ContentTemplate != null)
            {
                element = ContentTemplate.LoadContent() as UIElement;
                var fe = element as FrameworkElement;
                if (fe != null)
                {
                    fe.DataContext = content;
                }
            }
            if (element == null)
            {
                element = new TextBlock { Text = content.ToString() };
            }
            shown = element;
            AddVisualChild(element);
        }
    }
}
