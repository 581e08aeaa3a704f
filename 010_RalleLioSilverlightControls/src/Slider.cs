using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using RalleLio.Silverlight.Utilities;
namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents a control that has a value within a specific range.
	/// </summary>
	[System.ComponentModel.Description("Represents a control that has a value within a specific range.")]
	public class Slider : RangeBase
	{

		#region Constants

		/// <summary>
		/// Defines name of "HorizontalLargeDecrease" part. This field is constant.
		/// </summary>
		private const string HorizontalLargeDecreaseName = "HorizontalLargeDecrease";

		/// <summary>
		/// Defines name of "HorizontalLargeIncrease" part. This field is constant.
		/// </summary>
		private const string HorizontalLargeIncreaseName = "HorizontalLargeIncrease";

		/// <summary>
		/// Defines name of "HorizontalSmallDecrease" part. This field is constant.
		/// </summary>
		private const string HorizontalSmallDecreaseName = "HorizontalSmallDecrease";

		/// <summary>
		/// Defines name of "HorizontalSmallIncrease" part. This field is constant.
		/// </summary>
		private const string HorizontalSmallIncreaseName = "HorizontalSmallIncrease";

		/// <summary>
		/// Defines name of "HorizontalRoot" part. This field is constant.
		/// </summary>
		private const string HorizontalTemplateName = "HorizontalRoot";

		/// <summary>
		/// Defines name of "HorizontalThumb" part. This field is constant.
		/// </summary>
		private const string HorizontalThumbName = "HorizontalThumb";

		/// <summary>
		/// Defines name of "VerticalLargeDecrease" part. This field is constant.
		/// </summary>
		private const string VerticalLargeDecreaseName = "VerticalLargeDecrease";

		/// <summary>
		/// Defines name of "VerticalLargeIncrease" part. This field is constant.
		/// </summary>
		private const string VerticalLargeIncreaseName = "VerticalLargeIncrease";

		/// <summary>
		/// Defines name of "VerticalSmallDecrease" part. This field is constant.
		/// </summary>
		private const string VerticalSmallDecreaseName = "VerticalSmallDecrease";

		/// <summary>
		/// Defines name of "VerticalSmallIncrease" part. This field is constant.
		/// </summary>
		private const string VerticalSmallIncreaseName = "VerticalSmallIncrease";

		/// <summary>
		/// Defines name of "VerticalRoot" part. This field is constant.
		/// </summary>
		private const string VerticalTemplateName = "VerticalRoot";

		/// <summary>
		/// Defines name of "VerticalThumb" part. This field is constant.
		/// </summary>
		private const string ThumbName = "VerticalThumb";

		/// <summary>
		/// Field containing the string literal "CommonStates". This field is constant.
		/// </summary>
		private const string GroupCommon = "CommonStates";

		/// <summary>
		/// Field containing the string literal "Disabled". This field is constant.
		/// </summary>
		private const string StateDisabled = "Disabled";

		/// <summary>
		/// Field containing the string literal "MouseOver". This field is constant.
		/// </summary>
		private const string StateMouseOver = "MouseOver";

		/// <summary>
		/// Field containing the string literal "Normal". This field is constant.
		/// </summary>
		private const string StateNormal = "Normal";

		#endregion Constants

		#region Fields

		/// <summary>
		/// Gets or sets the template part associated with the HorizontalLargeDecrement
		/// animation.
		/// </summary>
		private RepeatButton HorizontalLargeDecrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the HorizontalLargeIncrement
		/// animation.
		/// </summary>
		private RepeatButton HorizontalLargeIncrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the HorizontalSmallDecrement
		/// animation.
		/// </summary>
		private RepeatButton HorizontalSmallDecrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the HorizontalSmallIncrement
		/// animation.
		/// </summary>
		private RepeatButton HorizontalSmallIncrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the VerticalLargeDecrement
		/// animation.
		/// </summary>
		private RepeatButton VerticalLargeDecrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the VerticalLargeIncrement
		/// animation.
		/// </summary>
		private RepeatButton VerticalLargeIncrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the VerticalSmallDecrement
		/// animation.
		/// </summary>
		private RepeatButton VerticalSmallDecrease { get; set; }

		/// <summary>
		/// Gets or sets the template part associated with the VerticalSmallIncrement
		/// animation.
		/// </summary>
		private RepeatButton VerticalSmallIncrease { get; set; }

		/// <summary>
		/// Gets or sets the HorizontalTemplate, which contains the layout for
		/// the horizontal template.
		/// </summary>
		private FrameworkElement HorizontalTemplate { get; set; }

		/// <summary>
		/// Gets or sets the VerticalTemplate, which contains the layout for
		/// the vertical template.
		/// </summary>
		private FrameworkElement VerticalTemplate { get; set; }

		/// <summary>
		/// Gets or sets the HorizontalThumb, which is a template part.
		/// </summary>
		private Thumb HorizontalThumb { get; set; }

		/// <summary>
		/// Gets or sets the VerticalThumb, which is a template part.
		/// </summary>
		private Thumb VerticalThumb { get; set; }

		/// <summary>
		/// Unclamped value that the thumb would have if it followed the pointer exactly. It is
		/// seeded from Value when a drag starts and accumulates every drag delta.
		/// </summary>
		private double dragOffset;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether the slider buttons should be displayed.
		/// </summary>
		/// <value><c>true</c> if visibility is Visible; otherwise, <c>false</c>.</value>
		public Visibility SliderButtonsVisibility
		{
			get { return (Visibility)GetValue(SliderButtonsVisibilityProperty); }
			set { SetValue(SliderButtonsVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the SliderButtonsVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty SliderButtonsVisibilityProperty = DependencyProperty.Register(
			"SliderButtonsVisibility",
			typeof(Visibility),
			typeof(Slider),
			new PropertyMetadata(Visibility.Visible, OnSliderButtonsVisibilityPropertyChanged));

		/// <summary>
		/// SliderButtonsVisibility property changed handler.
		/// </summary>
		/// <param name="d">Slider that changed its SliderButtonsVisibility.</param>
		/// <param name="e">EventArgs.</param>
		private static void OnSliderButtonsVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Slider slider = d as Slider;
			if (slider != null)
			{
				UpdateLayout(slider);
				// The layout runs once now and once more after the dispatcher queue drains. The
				// second pass re-reads the button sizes, which may only be measured after the
				// visibility change has gone through layout.
				slider.Dispatcher.BeginInvoke(() => UpdateLayout(slider));
			}
		}

		/// <summary>
		/// Recomputes the thumb and track for the slider's current available size. Does nothing on
		/// null.
		/// </summary>
		private static void UpdateLayout(Slider slider)
		{
			if (slider != null)
			{
				double availableSize = slider.GetAvailableSize();
				slider.UpdateLayout(availableSize);
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Slider"/> class.
		/// </summary>
		public Slider()
		{
			DefaultStyleKey = typeof(Slider);
			// The track length depends on ActualWidth or ActualHeight, so every resize has to
			// recompute the thumb size and position.
			SizeChanged += (a, b) => this.UpdateLayout(GetAvailableSize());
		}

		#endregion Constructors

		/// <summary>
		/// Represents the method that will handle the event that is raised when
		/// the value of the Value property is changed either programmatically or
		/// through user interaction.
		/// </summary>
		public event ScrollEventHandler Scroll;

		#region Methods

		/// <summary>
		/// Returns the calculated size of the Thumb.
		/// </summary>
		/// <param name="trackLength">The length of the track.</param>
		/// <returns>The size of the Thumb.</returns>
		private double CalculateThumbLocation(double trackLength)
		{
			// Value range of the slider. It can be zero, and the callers check for that before
			// using the result.
			double range = this.Maximum - this.Minimum;
			// Gives the thumb length in proportion to the viewport's share of range plus viewport.
			// For example, track 200, ViewportSize 10 and range 90 give 200*10/100 = 20. With the
			// default ViewportSize of 0 the result is 0, so the thumb's MinWidth or MinHeight
			// decides its size.
			return ((trackLength * this.ViewportSize) / (this.ViewportSize + range));
		}

		internal double GetAvailableSize()
		{
			// Both branches overwrite this, so NaN is never returned.
			double ret = double.NaN;
			if (Orientation == Orientation.Horizontal)
			{
				ret = ActualWidth;
				// The small step buttons take space from the track only while they are shown. Each
				// button's width and horizontal margins are subtracted.
				if (SliderButtonsVisibility == Visibility.Visible)
				{
					if (HorizontalSmallDecrease != null)
					{
						ret = ret - HorizontalSmallDecrease.ActualWidth - HorizontalSmallDecrease.Margin.Left - HorizontalSmallDecrease.Margin.Right;
					}
					if (HorizontalSmallIncrease != null)
					{
						ret = ret - HorizontalSmallIncrease.ActualWidth - HorizontalSmallIncrease.Margin.Left - HorizontalSmallIncrease.Margin.Right;
					}
				}
			}
			else
			{
				ret = ActualHeight;
				// Vertical counterpart: each small button's height and top and bottom margins are
				// subtracted from ActualHeight.
				if (SliderButtonsVisibility == Visibility.Visible)
				{
					if (VerticalSmallDecrease != null)
					{
						ret = ret - VerticalSmallDecrease.ActualHeight - VerticalSmallDecrease.Margin.Top - VerticalSmallDecrease.Margin.Bottom;
					}
					if (VerticalSmallIncrease != null)
					{
						ret = ret - VerticalSmallIncrease.ActualHeight - VerticalSmallIncrease.Margin.Top - VerticalSmallIncrease.Margin.Bottom;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Decrements the value of a Slider by the amount in the LargeChange property. <see cref="RangeBase.LargeChange"/>
		/// </summary>
		private void LargeDecrement()
		{
			// Clamped at Minimum. The event is raised only when the value actually moved, so
			// clicks at the end of the range stay silent.
			double newValue = Math.Max(this.Value - this.LargeChange, this.Minimum);
			if (this.Value != newValue)
			{
				this.Value = newValue;
				this.RaiseScrollEvent(ScrollEventType.LargeDecrement);
			}
		}

		/// <summary>
		/// Increments the value of a Slider by the amount in the LargeChange property. <see cref="RangeBase.LargeChange"/>
		/// </summary>
		private void LargeIncrement()
		{
			// Clamped at Maximum. No event is raised if Value already equals the result.
			double newValue = Math.Min(this.Value + this.LargeChange, this.Maximum);
			if (this.Value != newValue)
			{
				this.Value = newValue;
				this.RaiseScrollEvent(ScrollEventType.LargeIncrement);
			}
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or
		/// internal processes (such as a rebuilding layout pass) call <see
		/// cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element
		/// displays in an application.
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			Licensing.LICheck(this);
			this.IsEnabledChanged += this.Slider_IsEnabledChanged;
			base.OnApplyTemplate();

			line1 = GetTemplateChild("Line1") as Line;
			line2 = GetTemplateChild("Line2") as Line;
			line3 = GetTemplateChild("Line3") as Line;
			line4 = GetTemplateChild("Line4") as Line;
			line5 = GetTemplateChild("Line5") as Line;

			// Get required template parts and attach to appropiate events.
			HorizontalTemplate = GetTemplateChild(HorizontalTemplateName) as FrameworkElement;
			HorizontalLargeIncrease = GetTemplateChild(HorizontalLargeIncreaseName) as RepeatButton;
			HorizontalLargeDecrease = GetTemplateChild(HorizontalLargeDecreaseName) as RepeatButton;
			HorizontalSmallIncrease = GetTemplateChild(HorizontalSmallIncreaseName) as RepeatButton;
			HorizontalSmallDecrease = GetTemplateChild(HorizontalSmallDecreaseName) as RepeatButton;
			HorizontalThumb = GetTemplateChild(HorizontalThumbName) as Thumb;

			VerticalTemplate = GetTemplateChild(VerticalTemplateName) as FrameworkElement;
			VerticalLargeIncrease = GetTemplateChild(VerticalLargeIncreaseName) as RepeatButton;
			VerticalLargeDecrease = GetTemplateChild(VerticalLargeDecreaseName) as RepeatButton;
			VerticalSmallIncrease = GetTemplateChild(VerticalSmallIncreaseName) as RepeatButton;
			VerticalSmallDecrease = GetTemplateChild(VerticalSmallDecreaseName) as RepeatButton;
			VerticalThumb = GetTemplateChild(ThumbName) as Thumb;

			// The delegates are stored in fields and created only on first use. Later template
			// applications reuse the same delegate instances.
			SetHorizontalHandlers(ref handler, ref horizontalThumbDragStartedHandler, ref horizontalThumbDragCompletedHandler, ref largeDecrementHandler, ref horizontalLargeIncreaseHandler, ref horizontalSmallDecreaseHandler, ref horizontalSmallIncreaseHandler);

			SetVerticalHandlers(ref verticalThumbDragStarted, ref verticalThumbDraggingHandler, ref verticalThumbDragCompletedHandler, ref verticalLargeDecreaseHandler, ref verticalLargeIncreaseHandler, ref verticalSmallDecreaseHandler, ref verticalSmallIncreaseHandler);
			
			// Update Visual Orientation
			this.OnOrientationChanged();

			// Set the current visual state.
			this.UpdateVisualState(false);
		}

		/// <summary>
		/// Attaches drag handlers to the vertical thumb and click handlers to the vertical buttons.
		/// Template parts that are missing are skipped.
		/// </summary>
		private void SetVerticalHandlers(ref DragStartedEventHandler verticalThumbDragStarted, ref DragDeltaEventHandler verticalThumbDraggingHandler, ref DragCompletedEventHandler verticalThumbDragCompletedHandler, ref RoutedEventHandler verticalLargeDecreaseHandler, ref RoutedEventHandler verticalLargeIncreaseHandler, ref RoutedEventHandler verticalSmallDecreaseHandler, ref RoutedEventHandler verticalSmallIncreaseHandler)
		{
			if (this.VerticalThumb != null)
			{
				if (verticalThumbDragStarted == null)
				{
					// Created only once, so the field keeps the same delegate across calls.
					verticalThumbDragStarted = new DragStartedEventHandler((sender, e) => { this.OnThumbDragStarted(); });
				}

				this.VerticalThumb.DragStarted += verticalThumbDragStarted;

				if (verticalThumbDraggingHandler == null)
				{
					verticalThumbDraggingHandler = new DragDeltaEventHandler((sender, e) => { this.OnThumbDragDelta(e); });
				}

				this.VerticalThumb.DragDelta += verticalThumbDraggingHandler;

				if (verticalThumbDragCompletedHandler == null)
				{
					verticalThumbDragCompletedHandler = new DragCompletedEventHandler((sender, e) => { this.OnThumbDragCompleted(); });
				}

				this.VerticalThumb.DragCompleted += verticalThumbDragCompletedHandler;
			}

			if (this.VerticalLargeDecrease != null)
			{
				if (verticalLargeDecreaseHandler == null)
				{
					verticalLargeDecreaseHandler = new RoutedEventHandler((sender, e) => { this.LargeDecrement(); });
				}

				this.VerticalLargeDecrease.Click += verticalLargeDecreaseHandler;
			}

			if (this.VerticalLargeIncrease != null)
			{
				if (verticalLargeIncreaseHandler == null)
				{
					verticalLargeIncreaseHandler = new RoutedEventHandler((sender, e) => { this.LargeIncrement(); });
				}

				this.VerticalLargeIncrease.Click += verticalLargeIncreaseHandler;
			}

			if (this.VerticalSmallDecrease != null)
			{
				if (verticalSmallDecreaseHandler == null)
				{
					verticalSmallDecreaseHandler = new RoutedEventHandler((sender, e) => { this.SmallDecrement(); });
				}

				this.VerticalSmallDecrease.Click += verticalSmallDecreaseHandler;
			}

			if (this.VerticalSmallIncrease != null)
			{
				if (verticalSmallIncreaseHandler == null)
				{
					verticalSmallIncreaseHandler = new RoutedEventHandler((sender, e) => { this.SmallIncrement(); });
				}

				this.VerticalSmallIncrease.Click += verticalSmallIncreaseHandler;
			}
		}

		/// <summary>
		/// Horizontal counterpart of SetVerticalHandlers. It wires the thumb drag events and the
		/// large and small button clicks when those parts exist.
		/// </summary>
		private void SetHorizontalHandlers(ref DragStartedEventHandler handler, ref DragDeltaEventHandler horizontalThumbDragStartedHandler, ref DragCompletedEventHandler horizontalThumbDragCompletedHandler, ref RoutedEventHandler largeDecrementHandler, ref RoutedEventHandler horizontalLargeIncreaseHandler, ref RoutedEventHandler horizontalSmallDecreaseHandler, ref RoutedEventHandler horizontalSmallIncreaseHandler)
		{
			if (this.HorizontalThumb != null)
			{
				if (handler == null)
				{
					// Created only once and kept through the ref field for later calls.
					handler = new DragStartedEventHandler((sender, e) => this.OnThumbDragStarted());
				}

				this.HorizontalThumb.DragStarted += handler;

				if (horizontalThumbDragStartedHandler == null)
				{
					horizontalThumbDragStartedHandler = new DragDeltaEventHandler((sender, e) => { this.OnThumbDragDelta(e); });
				}

				this.HorizontalThumb.DragDelta += horizontalThumbDragStartedHandler;

				if (horizontalThumbDragCompletedHandler == null)
				{
					horizontalThumbDragCompletedHandler = new DragCompletedEventHandler((sender, e) => { this.OnThumbDragCompleted(); });
				}

				this.HorizontalThumb.DragCompleted += horizontalThumbDragCompletedHandler;
			}

			if (this.HorizontalLargeDecrease != null)
			{
				if (largeDecrementHandler == null)
				{
					largeDecrementHandler = new RoutedEventHandler((sender, e) => { this.LargeDecrement(); });
				}

				this.HorizontalLargeDecrease.Click += largeDecrementHandler;
			}

			if (this.HorizontalLargeIncrease != null)
			{
				if (horizontalLargeIncreaseHandler == null)
				{
					horizontalLargeIncreaseHandler = new RoutedEventHandler((sender, e) => { this.LargeIncrement(); });
				}

				this.HorizontalLargeIncrease.Click += horizontalLargeIncreaseHandler;
			}

			if (this.HorizontalSmallDecrease != null)
			{
				if (horizontalSmallDecreaseHandler == null)
				{
					horizontalSmallDecreaseHandler = new RoutedEventHandler((sender, e) => { this.SmallDecrement(); });
				}

				this.HorizontalSmallDecrease.Click += horizontalSmallDecreaseHandler;
			}

			if (this.HorizontalSmallIncrease != null)
			{
				if (horizontalSmallIncreaseHandler == null)
				{
					horizontalSmallIncreaseHandler = new RoutedEventHandler((sender, e) => { this.SmallIncrement(); });
				}

				this.HorizontalSmallIncrease.Click += horizontalSmallIncreaseHandler;
			}
		}

		private void Slider_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!this.IsEnabled)
			{
				// Clears the hover flag so that a control re-enabled while the pointer is away
				// does not come back in the MouseOver state.
				this.IsMouseOver = false;
			}

			this.UpdateVisualState();
		}

		/// <summary>
		/// Called before the LostMouseCapture event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			// Capture taken in OnMouseLeftButtonDown ends here, so the visual state is refreshed
			// to match the current hover and enabled flags.
			this.UpdateVisualState();
		}

		/// <summary>
		/// Called by the Maximum property changed event. You can override this if needed.
		/// </summary>
		/// <param name="oldMaximum"></param>
		/// <param name="newMaximum"></param>
		protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
		{
			// The track size is read before the base call and then used to lay out the new range.
			double trackSize = this.GetAvailableSize();
			base.OnMaximumChanged(oldMaximum, newMaximum);
			this.UpdateLayout(trackSize);
		}

		/// <summary>
		/// Called by the Minimum value changed event. You can override this if needed.
		/// </summary>
		/// <param name="oldMinimum"></param>
		/// <param name="newMinimum"></param>
		protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
		{
			// Same order as OnMaximumChanged: measure first, let the base class apply the minimum,
			// then lay out.
			double trackSize = this.GetAvailableSize();
			base.OnMinimumChanged(oldMinimum, newMinimum);

			this.UpdateLayout(trackSize);
		}

		/// <summary>
		/// Called before the MouseEnter event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			this.IsMouseOver = true;

			// Update Visual State.
			if ((this.Orientation == Orientation.Horizontal && this.HorizontalThumb != null && !this.HorizontalThumb.IsDragging) ||
				(this.Orientation == Orientation.Vertical && this.VerticalThumb != null && !this.VerticalThumb.IsDragging))
			{
				this.UpdateVisualState();
			}
		}

		/// <summary>
		/// Called before the MouseLeave event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			this.IsMouseOver = false;

			// Update Visual State.
			if ((this.Orientation == Orientation.Horizontal && this.HorizontalThumb != null && !this.HorizontalThumb.IsDragging) || 
				(this.Orientation == Orientation.Vertical && this.VerticalThumb != null && !this.VerticalThumb.IsDragging))
			{
				this.UpdateVisualState();
			}
		}

		/// <summary>
		/// Called before the MouseLeftButtonDown event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			// Take ownership of the mouse
			if (!e.Handled)
			{
				e.Handled = true;
				this.CaptureMouse();
			}
		}

		/// <summary>
		/// Called before the MouseLeftButtonUp event occurs.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			// Marks the release as handled so that it does not bubble to parent elements.
			if (!e.Handled)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Called by the Orientation property changed event.
		/// </summary>
		private void OnOrientationChanged()
		{
			// Measured before the templates swap, then used to position the thumb for the new
			// orientation.
			double trackSize = this.GetAvailableSize();

			// Exactly one of the two layout roots is visible. Vertical is treated as anything
			// other than Horizontal.
			if (this.HorizontalTemplate != null)
			{
				this.HorizontalTemplate.Visibility = this.Orientation == Orientation.Horizontal ? Visibility.Visible : Visibility.Collapsed;
			}

			if (this.VerticalTemplate != null)
			{
				this.VerticalTemplate.Visibility = this.Orientation == Orientation.Horizontal ? Visibility.Collapsed : Visibility.Visible;
			}

			this.UpdateLayout(trackSize);
		}

		/// <summary>
		/// Orientation property changed handler.
		/// </summary>
		/// <param name="d">Slider that changed its Orientation.</param>
		/// <param name="e">EventArgs.</param>
		private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as Slider).OnOrientationChanged();
		}

		/// <summary>
		/// Called when the Thumb is released.
		/// </summary>
		private void OnThumbDragCompleted()
		{
			this.RaiseScrollEvent(ScrollEventType.EndScroll);
		}

		/// <summary>
		/// Called when the Thumb has thumbed (user moved the Thumb with the mouse).
		/// </summary>
		/// <param name="e"></param>
		private void OnThumbDragDelta(DragDeltaEventArgs e)
		{
			// Stays 0 when the thumb for the current orientation is missing, which leaves the
			// value unchanged.
			double d = 0.0;
			double zoomFactor = Application.Current.Host.Content.ZoomFactor;
			if (this.Orientation == Orientation.Horizontal && this.HorizontalThumb != null)
			{
				// Converts pointer pixels into value units over the distance the thumb can travel.
				// For example, track 220, thumb 20, range 100 and a 10 px move give 10/200*100 =
				// 5.
				d = (e.HorizontalChange / (this.GetAvailableSize() - this.HorizontalThumb.ActualWidth)) *
					(this.Maximum - this.Minimum);
			}
			else if (this.Orientation == Orientation.Vertical && this.VerticalThumb != null)
			{
				d = (e.VerticalChange / (this.GetAvailableSize() - this.VerticalThumb.ActualHeight)) *
					(this.Maximum - this.Minimum);
			}

			// When the track length equals the thumb length the division yields NaN or Infinity.
			// Such a delta is dropped instead of corrupting the offset.
			if (!double.IsNaN(d) && !double.IsInfinity(d))
			{
				// The offset keeps accumulating beyond the range. Dragging past an end and back
				// therefore returns the thumb only when the pointer does.
				this.dragOffset = this.dragOffset + d;
				// Only the clamped value is applied. ThumbTrack is raised only when the value
				// changes.
				double inside = Math.Min(this.Maximum, Math.Max(this.Minimum, this.dragOffset));
				if (inside != this.Value)
				{
					this.Value = inside;
					this.RaiseScrollEvent(ScrollEventType.ThumbTrack);
				}
			}
		}

		/// <summary>
		/// Called when the Thumb is pressed.
		/// </summary>
		private void OnThumbDragStarted()
		{
			// Starts the drag from the current value so that the first delta is relative to it.
			this.dragOffset = this.Value;
		}

		/// <summary>
		/// Called by the Value property changed event.
		/// </summary>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected override void OnValueChanged(double oldValue, double newValue)
		{
			Licensing.LICheck(this);
			// Measured before the base class raises ValueChanged, then used to reposition the
			// thumb.
			double availableSize = GetAvailableSize();
			base.OnValueChanged(oldValue, newValue);
			this.UpdateLayout(availableSize);
		}

		/// <summary>
		/// ViewportSize property changed handler.
		/// </summary>
		/// <param name="d">Slider that changed its ViewportSize.</param>
		/// <param name="e">EventArgs.</param>
		private static void OnViewportSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Slider slider = d as Slider;
			// A new viewport changes the thumb length, so the layout is redone.
			slider.UpdateLayout(slider.GetAvailableSize());
		}

		/// <summary>
		/// Raises a scroll event based on the specified type.
		/// </summary>
		/// <param name="scrollEventType">A ScrollEventType.</param>
		private void RaiseScrollEvent(ScrollEventType scrollEventType)
		{
			// The event carries Value after the change has been applied.
			ScrollEventArgs args = new ScrollEventArgs(scrollEventType, this.Value);
			if (Scroll != null)
			{
				Scroll(this, args);
			}
		}

		/// <summary>
		/// Decrements the value of a Slider by the amount in the SmallChange property. <see cref="RangeBase.SmallChange"/>
		/// </summary>
		private void SmallDecrement()
		{
			// Clamped at Minimum. Raises SmallDecrement only on a real change.
			double newValue = Math.Max(this.Value - this.SmallChange, this.Minimum);
			if (this.Value != newValue)
			{
				this.Value = newValue;
				this.RaiseScrollEvent(ScrollEventType.SmallDecrement);
			}
		}

		/// <summary>
		/// Increments the value of a Slider by the amount in the SmallChange property. <see cref="RangeBase.SmallChange"/>
		/// </summary>
		private void SmallIncrement()
		{
			// Clamped at Maximum. Raises SmallIncrement only on a real change.
			double newValue = Math.Min(this.Value + this.SmallChange, this.Maximum);
			if (this.Value != newValue)
			{
				this.Value = newValue;
				this.RaiseScrollEvent(ScrollEventType.SmallIncrement);
			}
		}

		/// <summary>
		/// Updates the size and location of the Thumb of a Slider.
		/// </summary>
		/// <param name="trackLength">The length of the track.</param>
		/// <returns>Returns the size of the thumb.</returns>
		internal double UpdateThumb(double trackLength)
		{
			// NaN is returned when the track has no length, the range is zero, or there is no
			// thumb for the current orientation.
			double thumbLength = double.NaN;
			// A track of zero or negative length always hides the thumbs.
			bool hideThumb = trackLength <= 0;
			if (trackLength > 0)
			{
				if (this.Orientation == Orientation.Horizontal && this.HorizontalThumb != null)
				{
					// The thumb is sized only for a non-zero range, because CalculateThumbLocation
					// divides by the range when ViewportSize is 0.
					if ((this.Maximum - this.Minimum) != 0.0)
					{
						thumbLength = Math.Max(this.HorizontalThumb.MinWidth, this.CalculateThumbLocation(trackLength));
					}

					// The thumb is hidden when the range is empty, when it would be wider than the
					// control, or when the track cannot exceed the thumb's minimum width.
					if ((this.Maximum - this.Minimum) == 0.0
						|| thumbLength > this.ActualWidth
						|| trackLength <= this.HorizontalThumb.MinWidth)
					{
						hideThumb = true;
					}
					else
					{
						this.HorizontalThumb.Visibility = Visibility.Visible;
						this.HorizontalThumb.Width = thumbLength;
					}
				}
				else if (this.Orientation == Orientation.Vertical && this.VerticalThumb != null)
				{
					// Vertical counterpart: the thumb is sized only for a non-zero range.
					if ((this.Maximum - this.Minimum) != 0.0)
					{
						thumbLength = Math.Max(this.VerticalThumb.MinHeight, this.CalculateThumbLocation(trackLength));
					}

					// Same hide rules as horizontal, using height and MinHeight.
					if ((this.Maximum - this.Minimum) == 0.0
						|| thumbLength > this.ActualHeight
						|| trackLength <= this.VerticalThumb.MinHeight)
					{
						hideThumb = true;
					}
					else
					{
						this.VerticalThumb.Visibility = Visibility.Visible;
						this.VerticalThumb.Height = thumbLength;
					}
				}
			}

			// Both thumbs are collapsed, not just the one for the current orientation.
			if (hideThumb)
			{
				if (this.HorizontalThumb != null)
				{
					this.HorizontalThumb.Visibility = Visibility.Collapsed;
				}

				if (this.VerticalThumb != null)
				{
					this.VerticalThumb.Visibility = Visibility.Collapsed;
				}
			}

			return thumbLength;
		}

		/// <summary>
		/// Updates the size and location of the Thumb of a Slider.
		/// </summary>
		/// <param name="trackSize">The new size.</param>
		private void UpdateLayout(double trackSize)
		{
			double maximum = this.Maximum;
			double minimum = this.Minimum;
			double value = this.Value;
			// Position of the value within the range, from 0 to 1. For example, value 25 with
			// range 0..100 gives 0.25.
			double percent = (value - minimum) / (maximum - minimum);
			// This also sets the thumb's size and visibility, so the size must be known before the
			// decrease area is sized.
			double thumbWidth = this.UpdateThumb(trackSize);

			if (Orientation == Orientation.Horizontal && this.HorizontalLargeDecrease != null && this.HorizontalThumb != null)
			{
				// The large decrease button fills the space before the thumb, which places the
				// thumb. For example, 0.25 * (220 - 20) = 50 px. Negative results are floored at
				// 0.
				this.HorizontalLargeDecrease.Width = Math.Max(0.0, (percent * (trackSize - thumbWidth)));
			}
			else if (this.Orientation == Orientation.Vertical && this.VerticalLargeDecrease != null && this.VerticalThumb != null)
			{
				// Vertical counterpart: the decrease button's height sets the thumb's offset along
				// the track.
				this.VerticalLargeDecrease.Height = Math.Max(0.0, (percent * (trackSize - thumbWidth)));
			}
		}

		/// <summary>
		/// Updates the current visual state using transitions.
		/// </summary>
		internal void UpdateVisualState()
		{
			// Transitions are on by default. OnApplyTemplate calls the overload with false so that
			// the first state snaps.
			this.UpdateVisualState(true);
		}

		/// <summary>
		/// Update the current visual state of the button.
		/// </summary>
		/// <param name="useTransitions">True to use transitions when updating the visual state, false to snap directly to the new visual state.</param>
		internal void UpdateVisualState(bool useTransitions)
		{
			// Handle the Disabled and Normal states
			if (this.IsEnabled)
			{
				// Disabled takes priority over hover. MouseOver applies only while enabled.
				if (this.IsMouseOver)
				{
					VisualStateManager.GoToState(this, StateMouseOver, useTransitions);
				}
				else
				{
					VisualStateManager.GoToState(this, StateNormal, useTransitions);
				}
			}
			else
			{
				VisualStateManager.GoToState(this, StateDisabled, useTransitions);
			}
		}


		#endregion Methods

		#region Properties

		/// <summary>
		/// Gets a value indicating whether the slider thumb is in drag state.
		/// </summary>
		internal bool IsDragging
		{
			get
			{
				// Only the thumb of the current orientation counts. The other template's thumb is
				// ignored.
				if (Orientation == Orientation.Horizontal && HorizontalThumb != null)
				{
					return HorizontalThumb.IsDragging;
				}

				return Orientation == Orientation.Vertical && VerticalThumb != null && VerticalThumb.IsDragging;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the mouse is over the slider.
		/// </summary>
		internal bool IsMouseOver { get; set; }

		/// <summary>
		/// Gets or sets the value of the orientation.
		/// </summary>
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		/// <summary>
		/// Gets or sets the range of values represented by the range itself.
		/// </summary>
		public double ViewportSize
		{
			get { return (double)GetValue(ViewportSizeProperty); }
			set { SetValue(ViewportSizeProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="ViewportSize" /> property.
		/// </summary>
		public static readonly DependencyProperty ViewportSizeProperty =
			DependencyProperty.Register("ViewportSize",
				typeof(double),
				typeof(Slider),
				new PropertyMetadata(0.0,OnViewportSizeChanged));

		/// <summary>
		/// Dependency property for <see cref="Orientation" /> property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation",
				typeof(Orientation),
				typeof(Slider),
				new PropertyMetadata(Orientation.Vertical,OnOrientationPropertyChanged));
		#endregion

		private Line line1;
		private Line line2;
		private Line line3;
		private Line line4;
		private Line line5;
		/// <summary>
		/// The delegates are kept in fields so the same instances are reused each time the handlers
		/// are attached.
		/// </summary>
		private DragStartedEventHandler handler;
		private DragDeltaEventHandler horizontalThumbDragStartedHandler;
		private DragCompletedEventHandler horizontalThumbDragCompletedHandler;
		private RoutedEventHandler largeDecrementHandler;
		private RoutedEventHandler horizontalLargeIncreaseHandler;
		private RoutedEventHandler horizontalSmallDecreaseHandler;
		private RoutedEventHandler horizontalSmallIncreaseHandler;
		private DragStartedEventHandler verticalThumbDragStarted;
		private DragDeltaEventHandler verticalThumbDraggingHandler;
		private DragCompletedEventHandler verticalThumbDragCompletedHandler;
		private RoutedEventHandler verticalLargeDecreaseHandler;
		private RoutedEventHandler verticalLargeIncreaseHandler;
		private RoutedEventHandler verticalSmallDecreaseHandler;
		private RoutedEventHandler verticalSmallIncreaseHandler;
	}
}
