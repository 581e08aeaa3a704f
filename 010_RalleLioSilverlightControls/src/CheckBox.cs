using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a control that a user can select (check) or clear (uncheck).
    /// </summary>
    [Description("Represents a control that a user can select (check) or clear (uncheck).")]
    public class CheckBox : System.Windows.Controls.CheckBox, IEditorBase
    {
        /// <summary>
        /// Gets the grid that represent the layout
        /// of the checkbox.
        /// </summary>
        public const string GridName = "Layout";

        /// <summary>
        /// Gets the grid that represents the check box
        /// in the visual tree.
        /// </summary>
        public const string CheckName = "Check";

        /// <summary>
        /// Represents the checkbox content.
        /// </summary>
        public const string ContentName = "Content";

        #region Properties

        #region CheckMarkBrushDisabled
        /// <summary>
        /// Identifies the CheckMarkBrushDisabled dependency property
        /// </summary>
        public static readonly DependencyProperty CheckMarkBrushDisabledProperty = DependencyProperty.Register("CheckMarkBrushDisabled", typeof(Brush), typeof(CheckBox), new PropertyMetadata(null, CheckMarkBrushDisabledPropertyChanged));

        /// <summary>
        /// CheckMarkBrushDisabledProperty property changed handler.
        /// </summary>
        /// <param name="d">CheckBox that changed its CheckMarkBrushDisabled.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void CheckMarkBrushDisabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Changing the disabled brush does not resynchronize CheckMarkBrush. The new value
            // takes effect only on the next mouse, check or enabled-state change.
            CheckBox source = d as CheckBox;
        }

        /// <summary>
        /// Gets or sets the CheckMarkBrushDisabled.
        /// </summary>
        public Brush CheckMarkBrushDisabled
        {
            get { return (Brush)base.GetValue(CheckMarkBrushDisabledProperty); }
            set { base.SetValue(CheckMarkBrushDisabledProperty, value); }
        }
        #endregion

        #region CheckMarkBrush
        /// <summary>
        /// Identifies the CheckMarkBrush dependency property
        /// </summary>
        public static readonly DependencyProperty CheckMarkBrushProperty = DependencyProperty.Register("CheckMarkBrush", typeof(Brush), typeof(CheckBox), new PropertyMetadata(null, CheckMarkBrushPropertyChanged));

        /// <summary>
        /// CheckMarkBrushProperty property changed handler.
        /// </summary>
        /// <param name="d">CheckBox that changed its CheckMarkBrush.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void CheckMarkBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // CheckMarkBrush is the output of SynchronizeCheckMarkBrushs. Calling that method from
            // here would assign the property again from within its own change handler.
            CheckBox source = d as CheckBox;
        }

        /// <summary>
        /// Gets or sets the brush, that will be used when the 
        /// CheckBox is checked.
        /// </summary>
        public Brush CheckMarkBrush
        {
            get { return (Brush)base.GetValue(CheckMarkBrushProperty); }
            set { base.SetValue(CheckMarkBrushProperty, value); }
        }
        #endregion

        #region CheckMarkBrushPressed
        /// <summary>
        /// Identifies the CheckMarkBrushPressed dependency property
        /// </summary>
        public static readonly DependencyProperty CheckMarkBrushPressedProperty = DependencyProperty.Register("CheckMarkBrushPressed", typeof(Brush), typeof(CheckBox), new PropertyMetadata(null, CheckMarkBrushPressedPropertyChanged));

        /// <summary>
        /// CheckMarkBrushPressedProperty property changed handler.
        /// </summary>
        /// <param name="d">CheckBox that changed its CheckMarkBrushPressed.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void CheckMarkBrushPressedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Changing the pressed or highlight brush resynchronizes right away, so a box that is
            // already checked or hovered picks up the new brush.
            CheckBox source = d as CheckBox;
            if (source != null)
            {
                source.SynchronizeCheckMarkBrushs();
            }
        }

        /// <summary>
        /// Gets or sets the CheckMarkBrushPressed.
        /// </summary>
        public Brush CheckMarkBrushPressed
        {
            get { return (Brush)base.GetValue(CheckMarkBrushPressedProperty); }
            set { base.SetValue(CheckMarkBrushPressedProperty, value); }
        }
        #endregion

        #region CheckMarkBrushHighlight
        /// <summary>
        /// Identifies the CheckMarkBrushHighlight dependency property
        /// </summary>
        public static readonly DependencyProperty CheckMarkBrushHighlightProperty = DependencyProperty.Register("CheckMarkBrushHighlight", typeof(Brush), typeof(CheckBox), new PropertyMetadata(null, CheckMarkBrushHighlightPropertyChanged));

        /// <summary>
        /// CheckMarkBrushHighlightProperty property changed handler.
        /// </summary>
        /// <param name="d">CheckBox that changed its CheckMarkBrushHighlight.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void CheckMarkBrushHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckBox source = d as CheckBox;
            if (source != null)
            {
                source.SynchronizeCheckMarkBrushs();
            }
        }

        /// <summary>
        /// Gets or sets the CheckMarkBrushHighlight.
        /// </summary>
        public Brush CheckMarkBrushHighlight
        {
            get { return (Brush)base.GetValue(CheckMarkBrushHighlightProperty); }
            set { base.SetValue(CheckMarkBrushHighlightProperty, value); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Creates an instance of the CheckBox class.
        /// </summary>
        public CheckBox()
        {
            // The default style is looked up by this derived type, so the theme must provide a
            // template keyed to it with the named parts.
            DefaultStyleKey = typeof(CheckBox);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.IsInDesignTool)
            {
                // The check is skipped in the designer so the control can be checked at design
                // time. OnToggle calls it unconditionally.
                Licensing.LICheck(this);
            }
            // Checking this box first clears its grouped siblings and then refreshes its own
            // check-mark brush.
            UpdateCheckStates();
            SynchronizeCheckMarkBrushs();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application 
        /// code or internal processes (such as a rebuilding layout pass) call
        /// System.Windows.Controls.Control.ApplyTemplate(). In simplest terms, this
        /// means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Layout = base.GetTemplateChild(GridName) as Grid;
            Check = base.GetTemplateChild(CheckName) as Grid;
            ContentPresenter = base.GetTemplateChild(ContentName) as ContentPresenter;
            // The handlers are attached on every template application. If the template is applied
            // more than once, Checked and IsEnabledChanged will fire their handlers once per
            // application.
            base.Checked += new RoutedEventHandler(CheckBox_Checked);
            base.Unchecked += new RoutedEventHandler(CheckBox_Unchecked);
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(CheckBox_IsEnabledChanged);

            // This applies the alignment that may have been set before the template parts were
            // available.
            ApplyCheckAlignment(this);
        }

        private void CheckBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SynchronizeCheckMarkBrushs();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SynchronizeCheckMarkBrushs();
        }

        #region Properties
        /// <summary>
        /// Gets the grid element that represents the inner check frame in the visual tree if any.
        /// </summary>
        public Grid Check { get; internal set; }

        /// <summary>
        /// Inner ContentPresenter element.
        /// </summary>
        public ContentPresenter ContentPresenter { get; internal set; }

        /// <summary>
        /// Gets the outer grid.
        /// </summary>
        public Grid Layout { get; internal set; }

        #region CheckAlignment
        /// <summary>
        /// Identifies the CheckAlignment dependency property
        /// </summary>
        public static readonly DependencyProperty CheckAlignmentProperty = DependencyProperty.Register("CheckAlignment", typeof(AnchorStyles), typeof(CheckBox), new PropertyMetadata(AnchorStyles.Left, OnCheckAlignmentPropertyChanged));

        /// <summary>
        /// Gets or sets the position of the check mark relative to the content.
        /// </summary>
        public AnchorStyles CheckAlignment
        {
            get { return (AnchorStyles)base.GetValue(CheckAlignmentProperty); }
            set { base.SetValue(CheckAlignmentProperty, value); }
        }

        /// <summary>
        /// CheckAlignmentProperty property changed handler.
        /// </summary>
        /// <param name="d">CheckBox that changed its CheckAlignment.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnCheckAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckBox source = d as CheckBox;
            ApplyCheckAlignment(source);
        }

        private static void ApplyCheckAlignment(CheckBox checkbox)
        {
            if (checkbox != null)
            {
                // The parts exist only after OnApplyTemplate. A CheckAlignment change made before
                // then, or with a template that lacks "Layout", "Check" or "Content", is skipped
                // here. OnApplyTemplate calls this method again to apply the stored value.
                if (checkbox.Layout == null)
                {
                    return;
                }
                if (checkbox.ContentPresenter == null || checkbox.Check == null)
                {
                    return;
                }
                // Each case rewrites every row, column and span it depends on, so switching
                // alignment at run time does not inherit the previous case's geometry. Values
                // outside the four sides and None match no case and leave the layout unchanged.
                switch (checkbox.CheckAlignment)
                {
                    case AnchorStyles.Left:
                    case AnchorStyles.None:
                        // Left and None place the check in a 16-pixel first column spanning both
                        // rows, while the content fills the star-sized second column. The
                        // template's "Layout" grid must therefore define at least two columns and
                        // two rows, or these indexers throw.
                        checkbox.Layout.ColumnDefinitions[0].Width = new GridLength(16, GridUnitType.Pixel);
                        checkbox.Layout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                        checkbox.Layout.RowDefinitions[0].Height = new GridLength();
                        checkbox.Layout.RowDefinitions[1].Height = new GridLength();
                        checkbox.Check.SetValue(Grid.ColumnProperty, 0);
                        checkbox.Check.SetValue(Grid.RowSpanProperty, 2);
                        checkbox.Check.SetValue(Grid.RowProperty, 0);
                        checkbox.ContentPresenter.SetValue(Grid.ColumnProperty, 1);
                        checkbox.ContentPresenter.SetValue(Grid.RowSpanProperty, 2);
                        checkbox.ContentPresenter.SetValue(Grid.RowProperty, 0);
                        break;
                    // Right mirrors Left: column 1 becomes the fixed 16-pixel check column and
                    // column 0 takes the remaining width for the content.
                    case AnchorStyles.Right:
                        checkbox.Layout.ColumnDefinitions[1].Width = new GridLength(16, GridUnitType.Pixel);
                        checkbox.Layout.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                        checkbox.Layout.RowDefinitions[0].Height = new GridLength();
                        checkbox.Layout.RowDefinitions[1].Height = new GridLength();
                        checkbox.Check.SetValue(Grid.ColumnProperty, 1);
                        checkbox.Check.SetValue(Grid.RowProperty, 0);
                        checkbox.Check.SetValue(Grid.RowSpanProperty, 2);
                        checkbox.ContentPresenter.SetValue(Grid.RowProperty, 0);
                        checkbox.ContentPresenter.SetValue(Grid.ColumnProperty, 0);
                        checkbox.ContentPresenter.SetValue(Grid.RowSpanProperty, 2);
                        break;
                    // Top stacks the check in a 16-unit first row across both columns and puts the
                    // content below it in the star-sized second row. Both column widths return to
                    // the GridLength default.
                    case AnchorStyles.Top:
                        checkbox.Layout.ColumnDefinitions[1].Width = new GridLength();
                        checkbox.Layout.ColumnDefinitions[0].Width = new GridLength();
                        checkbox.Layout.RowDefinitions[0].Height = new GridLength(16);
                        checkbox.Layout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                        checkbox.Check.SetValue(Grid.ColumnProperty, 0);
                        checkbox.Check.SetValue(Grid.RowSpanProperty, 1);
                        checkbox.Check.SetValue(Grid.RowProperty, 0);
                        checkbox.Check.SetValue(Grid.ColumnSpanProperty, 2);
                        checkbox.ContentPresenter.SetValue(Grid.RowProperty, 1);
                        checkbox.ContentPresenter.SetValue(Grid.ColumnProperty, 0);
                        checkbox.ContentPresenter.SetValue(Grid.RowSpanProperty, 1);
                        checkbox.ContentPresenter.SetValue(Grid.ColumnSpanProperty, 2);
                        break;
                    // Bottom gives row 1 the 16-unit height and row 0 the star height, so the
                    // check sits below the content. Values set here stay on the elements until
                    // another alignment sets them again.
                    case AnchorStyles.Bottom:
                        checkbox.Layout.ColumnDefinitions[1].Width = new GridLength();
                        checkbox.Layout.ColumnDefinitions[0].Width = new GridLength();
                        checkbox.Layout.RowDefinitions[1].Height = new GridLength(16);
                        checkbox.Layout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                        checkbox.Check.SetValue(Grid.ColumnProperty, 0);
                        checkbox.Check.SetValue(Grid.RowSpanProperty, 1);
                        checkbox.Check.SetValue(Grid.RowProperty, 1);
                        checkbox.Check.SetValue(Grid.ColumnSpanProperty, 2);
                        checkbox.ContentPresenter.SetValue(Grid.RowProperty, 0);
                        checkbox.ContentPresenter.SetValue(Grid.ColumnProperty, 0);
                        checkbox.ContentPresenter.SetValue(Grid.RowSpanProperty, 1);
                        checkbox.ContentPresenter.SetValue(Grid.ColumnSpanProperty, 2);
                        break;
                }
            }
        }
        #endregion

        #region IsRadioGroupEnabled
        /// <summary>
        /// Identifies the IsRadioGroupEnabled dependency property
        /// </summary>
        public static readonly DependencyProperty IsRadioGroupEnabledProperty = DependencyProperty.Register("IsRadioGroupEnabled", typeof(bool), typeof(CheckBox), new PropertyMetadata(false, OnIsRadioGroupEnabledPropertyChanged));

        /// <summary>
        /// IsRadioGroupEnabledProperty property changed handler.
        /// </summary>
        /// <param name="d">CheckBox that changed its IsRadioGroupEnabled.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnIsRadioGroupEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckBox source = d as CheckBox;
            if (source != null)
            {
                bool value = (bool)e.NewValue;
                // Turning grouping on while this box is already checked clears the other grouped
                // siblings at once. Turning it off does nothing to them.
                if (value && source.IsChecked == true)
                {
                    source.UpdateCheckStates();
                }
            }
        }

        /// <summary>
        /// Updates the check boxes belonging to the parent panel.
        /// </summary>
        public virtual void UpdateCheckStates()
        {
            // With radio grouping off, checking this box leaves its siblings untouched.
            if (!this.IsRadioGroupEnabled)
            {
                return;
            }
            // Only direct children of the immediate parent Panel form the group. A box hosted in a
            // non-Panel parent, or nested deeper, never clears or is cleared by others.
            Panel panel = Parent as Panel;
            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    CheckBox checkbox = child as CheckBox;
                    if (checkbox != null && checkbox != this)
                    {
                        var isChecked = checkbox.IsChecked;
                        // A sibling is cleared only when it is definitely checked and has grouping
                        // enabled itself, so ordinary check boxes in the same panel keep their
                        // state. A null (indeterminate) state is left as it is.
                        if (isChecked.GetValueOrDefault() && isChecked.HasValue && checkbox.IsRadioGroupEnabled)
                        {
                            // Setting IsChecked to false raises Unchecked, not Checked, so
                            // clearing a sibling does not re-enter this method through
                            // CheckBox_Checked.
                            checkbox.IsChecked = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets whether if the radio group logic should be applied.
        /// </summary>
        public bool IsRadioGroupEnabled
        {
            get { return (bool)GetValue(IsRadioGroupEnabledProperty); }
            set { SetValue(IsRadioGroupEnabledProperty, value); }
        }
        #endregion
        #endregion

        /// <summary>
        /// This method will toggle the state of the checkbox.
        /// </summary>
        public void Toggle()
        {
            this.OnToggle();
        }

        /// <summary>
        /// When overridden in a derived class, called when a System.Windows.Controls.Primitives.ToggleButton
        /// is clicked.
        /// </summary>
        protected override void OnToggle()
        {
            Licensing.LICheck(this);
            // In radio mode a click can only check the box, never clear or cycle it. A grouped box
            // is cleared only when a sibling is checked.
            if (this.IsRadioGroupEnabled)
            {
                IsChecked = true;
            }
            else
            {
                base.OnToggle();
            }
        }

        #region SynchronizeCheckMarkBrushes

        /// <summary>
        /// This method will alter the CheckMarkBrushes
        /// to match the current mouse states.
        /// </summary>
        protected virtual void SynchronizeCheckMarkBrushs()
        {
            // Later assignments override earlier ones, giving the precedence disabled, then hover,
            // then pressed or checked. When none of the conditions holds, the local brush is
            // cleared, so the styled or default brush shows again. Because CheckMarkBrush is itself
            // overwritten here, a value set directly on it is replaced on the next state change.
            if (this.IsPressed || (this.IsChecked.HasValue && this.IsChecked.Value))
            {
                CheckMarkBrush = CheckMarkBrushPressed;
            }
            if (this.IsMouseOver)
            {
                CheckMarkBrush = CheckMarkBrushHighlight;
            }
            if(!this.IsEnabled)
            {
                // This assignment runs last so that a disabled box shows the disabled brush even
                // while the mouse is over it.
                this.CheckMarkBrush = this.CheckMarkBrushDisabled;
            }
            if (this.IsEnabled && !this.IsMouseOver && !this.IsPressed && !(this.IsChecked.HasValue && this.IsChecked.Value))
            {
                this.ClearValue(CheckMarkBrushProperty);
            }
        }

        #endregion

        #region MouseMethods

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseEnter 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseEnter event.</param>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            // The base handler runs first so that IsMouseOver and IsPressed already reflect this
            // event when the brush is chosen.
            base.OnMouseEnter(e);
            this.SynchronizeCheckMarkBrushs();
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseLeave 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseLeave event.</param>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.SynchronizeCheckMarkBrushs();
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseLeftButtonDown 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseLeftButtonDown event.</param>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.SynchronizeCheckMarkBrushs();

        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseMove 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseMove event.</param>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Syncing on every move keeps the brush correct after IsPressed changes while the
            // pointer stays over the control.
            this.SynchronizeCheckMarkBrushs();
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseRightButtonDown 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseRightButtonDown event.</param>
        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            this.SynchronizeCheckMarkBrushs();
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseLeftButtonUp 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseLeftButtonUp event.</param>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.SynchronizeCheckMarkBrushs();
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ToggleButton.MouseRightButtonUp 
        /// event occurs.
        /// </summary>
        /// <param name="e">Parameters associated with the System.Windows.UIElement.MouseRightButtonUp event.</param>
        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            this.SynchronizeCheckMarkBrushs();
        }
        #endregion

        /// <summary>
        /// This event occurs when key is pressed.
        /// </summary>
        public event EventHandler<KeyEventArgs> EditorKeyPressed;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Host listeners see the key before the base ToggleButton handles it, for example
            // before Space toggles the box, and receive the same args instance.
            OnEditorKeyPressed(e);
            base.OnKeyDown(e);
        }

        /// <summary>
        /// This method will raise the EditorKeyPressed event passing
        /// the key event args.
        /// </summary>	
        /// <param name="args">Arguments that will be passed within the event object</param>
        protected virtual void OnEditorKeyPressed(KeyEventArgs args)
        {
            if (EditorKeyPressed != null)
            {
                EditorKeyPressed(this, args);
            }
        }
    }
}
