/*
 * A templated control that draws a row group header with an expand toggle and a content area,
 * keeping its visual states in step with IsExpanded, IsHover, IsSelected and IsEnabled.
 * OnApplyTemplate fetches the template parts and runs UpdateStates, and most CLR property setters
 * call UpdateStates after writing their dependency property. Clicking the toggle never changes
 * IsExpanded itself: it raises Expanding or Collapsing and puts the toggle back to match
 * IsExpanded. The owner is expected to set IsExpanded, which then re-syncs the toggle and the
 * states.
 */
namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Represents a <see cref="RowGroupHeaderElement"/> element for grouping.
    /// </summary>
    [TemplatePart(Name = "Content", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "ExpandButton", Type = typeof(ToggleButton))]
    [TemplateVisualState(Name = "Selected", GroupName = "ViewStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "ViewStates")]
    [TemplateVisualState(Name = "SelectedHover", GroupName = "ViewStates")]
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpandStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "ViewStates")]
    [TemplateVisualState(Name = "Hover", GroupName = "ViewStates")]
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpandStates")]
    public class RowGroupHeaderElement : Control
    {
        // Methods
        public RowGroupHeaderElement()
        {
            // DefaultStyleKey makes the framework look up the default template by this type;
            // IsTabStop lets the header take keyboard focus.
            base.DefaultStyleKey = typeof(RowGroupHeaderElement);
            base.IsTabStop = true;
        }

        /// <summary>
        /// States are applied in a fixed order: ExpandStates first, then ViewStates, then Disabled
        /// last. Disabled belongs to the ViewStates group, so for a disabled control it replaces
        /// whichever of Normal, Hover, Selected or SelectedHover was just chosen.
        /// </summary>
        private void UpdateStates(bool useTransitions)
        {
            // The toggle is written only when its IsChecked differs from IsExpanded, so an equal
            // value is not reassigned. Before the template is applied the part is null and this
            // step is skipped.
            if (this.expandButtonElement != null &&
                this.expandButtonElement.IsChecked != this.IsExpanded)
            {
                this.expandButtonElement.IsChecked = this.IsExpanded;
            }

            if (this.IsExpanded)
            {
                VisualStateManager.GoToState(this, "Expanded", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Collapsed", useTransitions);
            }

            if (this.IsHover)
            {
                // Example: IsHover true and IsSelected true gives SelectedHover; IsHover false and
                // IsSelected false gives Normal.
                VisualStateManager.GoToState(this, this.IsSelected ? "SelectedHover" : "Hover", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, this.IsSelected ? "Selected" : "Normal", useTransitions);
            }

            if (!base.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
        }

        public override void OnApplyTemplate()
        {
            // Assigning through the property rather than the field runs its setter, which
            // subscribes the click handler. A missing or mistyped part yields null, and then no
            // handler is attached.
            this.ExpandButtonElement = base.GetTemplateChild("ExpandButton") as ToggleButton;
            this.contentElement = base.GetTemplateChild("Content") as FrameworkElement;

            this.UpdateStates(true);
        }

        // Properties
        private FrameworkElement ContentElement
        {
            get
            {
                return this.contentElement;
            }
            set
            {
                this.contentElement = value;
            }
        }

        private ToggleButton ExpandButtonElement
        {
            get
            {
                return this.expandButtonElement;
            }
            // The setter only adds a handler to the new toggle; it does not remove one from a
            // toggle assigned earlier.
            set
            {
                this.expandButtonElement = value;

                if (this.expandButtonElement != null)
                {
                    this.expandButtonElement.Click += new RoutedEventHandler(this.expandButtonElement_Click);
                }
            }
        }

        public HorizontalAlignment ExpandButtonHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)base.GetValue(ExpandButtonHorizontalAlignmentProperty);
            }
            // Only these CLR setters refresh the states. The properties are registered without
            // change callbacks, so values set through SetValue, bindings or styles do not run
            // UpdateStates.
            set
            {
                base.SetValue(ExpandButtonHorizontalAlignmentProperty, value);
                this.UpdateStates(true);
            }
        }

        public VerticalAlignment ExpandButtonVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)base.GetValue(ExpandButtonVerticalAlignmentProperty);
            }
            set
            {
                base.SetValue(ExpandButtonVerticalAlignmentProperty, value);
                this.UpdateStates(true);
            }
        }

        public Thickness ContentPadding
        {
            get
            {
                return (Thickness)base.GetValue(ContentPaddingProperty);
            }
            set
            {
                // ContentPadding is the one setter here that does not call UpdateStates.
                base.SetValue(ContentPaddingProperty, value);
            }
        }

        public bool IsHover
        {
            get
            {
                return (bool)base.GetValue(IsHoverProperty);
            }
            set
            {
                base.SetValue(IsHoverProperty, value);
                this.UpdateStates(true);
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)base.GetValue(IsSelectedProperty);
            }
            set
            {
                base.SetValue(IsSelectedProperty, value);
                this.UpdateStates(true);
            }
        }

        /// <summary>
        /// UpdateStates reads this value both for the Expanded or Collapsed state and to sync the
        /// toggle's IsChecked.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return (bool)base.GetValue(IsExpandedProperty);
            }
            set
            {
                base.SetValue(IsExpandedProperty, value);
                this.UpdateStates(true);
            }
        }

        // Events
        public event EventHandler Expanding;

        /// <summary>
        /// The args parameter is not passed on; subscribers always receive EventArgs.Empty, and
        /// Collapsing behaves the same way.
        /// </summary>
        protected virtual void OnExpanding(EventArgs args)
        {
            if (Expanding != null)
            {
                Expanding(this, EventArgs.Empty);
            }
        }
        public event EventHandler Collapsing;

        protected virtual void OnCollapsing(EventArgs args)
        {
            if (Collapsing != null)
            {
                Collapsing(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// UpdateStates does not read this value, so the call in the setter only re-applies the
        /// current states.
        /// </summary>
        public Visibility ToggleButtonVisibility
        {
            get
            {
                return (Visibility)base.GetValue(ToggleButtonVisibilityProperty);
            }
            set
            {
                base.SetValue(ToggleButtonVisibilityProperty, value);
                this.UpdateStates(true);
            }
        }

        public HierarchyItem OwnerRow
        {
            get
            {
                return this.ownerRow;
            }
            set
            {
                this.ownerRow = value;
            }
        }

        /// <summary>
        /// The ToggleButton has already flipped IsChecked when Click fires. This handler raises
        /// Collapsing if the header is expanded, or Expanding if not, then sets IsChecked back to
        /// IsExpanded. Example: IsExpanded is false and the user clicks, so the toggle becomes
        /// checked and Expanding fires; if no subscriber sets IsExpanded to true, the toggle
        /// returns to unchecked.
        /// </summary>
        private void expandButtonElement_Click(object sender, RoutedEventArgs e)
        {
            EventArgs args = new RoutedEventArgs();
            if (this.IsExpanded)
            {
                this.OnCollapsing(args);
            }
            else
            {
                this.OnExpanding(args);
            }

            this.expandButtonElement.IsChecked = this.IsExpanded;
        }

        // Fields
        private FrameworkElement contentElement;
        private ToggleButton expandButtonElement;

        // Dependency properties
        public static DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(RowGroupHeaderElement), null);
        /// <summary>
        /// Like IsExpandedProperty, these are registered with null metadata, so no callback runs on
        /// change and only the CLR setters above refresh the states.
        /// </summary>
        public static DependencyProperty IsHoverProperty = DependencyProperty.Register("IsHover", typeof(bool), typeof(RowGroupHeaderElement), null);
        public static DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(RowGroupHeaderElement), null);
        public static DependencyProperty ToggleButtonVisibilityProperty = DependencyProperty.Register("ToggleButtonVisibility", typeof(Visibility), typeof(RowGroupHeaderElement), null);
        public static DependencyProperty ExpandButtonHorizontalAlignmentProperty = DependencyProperty.Register("ExpandButtonHorizontalAlignment", typeof(HorizontalAlignment), typeof(RowGroupHeaderElement), null);
        public static DependencyProperty ExpandButtonVerticalAlignmentProperty = DependencyProperty.Register("ExpandButtonVerticalAlignment", typeof(VerticalAlignment), typeof(RowGroupHeaderElement), null);
        public static DependencyProperty ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(RowGroupHeaderElement), null);
        private HierarchyItem ownerRow;
    }
}
