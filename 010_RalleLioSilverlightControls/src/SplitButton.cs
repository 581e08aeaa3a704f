/*
 * SplitButton is a PopupBase control whose template holds two ToggleButtons: the primary one
 * raises PrimaryButtonClick, and the secondary one opens and closes the drop-down through
 * IsDropDownOpen. OnApplyTemplate looks up the named template parts, stores them in fields, wires
 * their handlers and then applies the divider border, the corner split and the docking of the
 * secondary strip. The property-changed callbacks re-run that same layout code later, and each one
 * quietly does nothing while the parts it needs are still null. Setting IsDropDownOpen leads to
 * OnIsDropDownOpenChanged, which sizes and places the popup with CalculatePopupBounds and then
 * raises cancellable opening and closing events. Mouse enter and leave and the secondary button's
 * check state drive the highlight through ChangeVisualState.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using RalleLio.Silverlight.Utilities;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
	/// <summary>
	/// Represents a control that has 2 buttons. The first button works as,
	/// a regular button control, as the second button opens a popup control, 
	/// when it is clicked.
	/// </summary>
	[ContentProperty("Content")]
	[System.ComponentModel.Description("Represents a control that has 2 buttons. The first button works as a regular button control, as the second button opens a popup control when it is clicked.")]
	public class SplitButton : PopupBase
	{
		#region Template part names

		/// <summary>
		/// OnApplyTemplate passes these names to GetTemplateChild. If a template renames a part and
		/// these constants are not changed to match, the matching field stays null and every
		/// feature that uses that field is skipped without an error.
		/// </summary>
		private const string PrimaryButtonName = "PrimaryButton";
		private const string SecondaryButtonName = "SecondaryButton";

		private const string PopupBorderName = "PopupBorder";

		private const string PopupName = "Popup";

		private const string ContentPresenterBorderName = "ContentPresenterBorder";
		private const string ContentPresenterName = "ContentPresenter";

		private const string LayoutName = "Layout";
		private const string HighlightBorderName = "HighlightBorderOnly";

		private const string ArrowPathName = "BtnArrow";

		private const string DockPanelName = "DockPanel";


		#endregion

		#region Events

		#region PrimaryButtonClick

		/// <summary>
		/// Occurs when Primary Button is clicked
		/// </summary>
		[Category("Action")]
		public event EventHandler PrimaryButtonClick;

		/// <summary>
		/// Raises the PrimaryButtonClick event
		/// </summary>
		protected virtual void OnPrimaryButtonClick()
		{
			// With no subscribers the event field is null, so the check keeps the raise from
			// throwing.
			if (PrimaryButtonClick != null)
			{
				PrimaryButtonClick(this, EventArgs.Empty);
			}
		}

		#endregion

		#region SecondaryButtonClick

		/// <summary>
		/// Occurs when Secondary Button is clicked
		/// </summary>
		[Category("Action")]
		public event EventHandler SecondaryButtonClick;

		/// <summary>
		/// Raises the SecondaryButtonClick event
		/// </summary>
		protected virtual void OnSecondaryButtonClick()
		{
			// Raised from ToggleButton_Click after the drop-down state has been toggled, and only
			// while the control is enabled.
			if (SecondaryButtonClick != null)
			{
				SecondaryButtonClick(this, EventArgs.Empty);
			}
		}

		#endregion

		#region SecondaryButtonPositionChanged

		/// <summary>
		/// Occurs when SecondaryButtonPosition is changed
		/// </summary>
		public event EventHandler SecondaryButtonPositionChanged;

		/// <summary>
		/// Raises the SecondaryButtonPositionChanged event
		/// </summary>
		protected virtual void OnSecondaryButtonPositionChanged()
		{
			// Raised only from ApplySecondaryButtonPosition, and only once the layout part exists.
			if (SecondaryButtonPositionChanged != null)
				SecondaryButtonPositionChanged(this, EventArgs.Empty);
		}

		#endregion

		#endregion

		#region Dependency Properties

		#region CornerRadius

		/// <summary>
		/// The CornerRadius DependencyProperty allows the consumer to set the round corner
		/// radius on the control 
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(SplitButton),
			new PropertyMetadata(new CornerRadius(3), OnCornerRadiusPropertyChanged));

		/// <summary>
		/// The radius is not applied through the template. Instead ApplyBorderThickness splits it
		/// between the two inner buttons, so each change has to re-run that split.
		/// </summary>
		private static void OnCornerRadiusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
			if (cB != null)
			{
				cB.ApplyBorderThickness();
			}
		}

		/// <summary>
		/// Gets or sets the round corner
		/// radius on the control.
		/// </summary>
		public CornerRadius CornerRadius
		{
			get
			{
				return (CornerRadius)GetValue(CornerRadiusProperty);
			}
			set
			{
				SetValue(CornerRadiusProperty, value);
			}
		}

		#endregion

		#region ArrowBrush

		/// <summary>
		/// The ArrowBrush DependencyProperty allows the consumer to set the brush
		/// of the button's arrow 
		/// </summary>
		public static readonly DependencyProperty ArrowBrushProperty =
			DependencyProperty.Register("ArrowBrush", typeof(Brush), typeof(SplitButton),
			new PropertyMetadata(null, ArrowBrushPropertyChanged));

		private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		#endregion

		#region SecondaryButtonPosition

		/// <summary>
		/// The SecondaryButtonPosition DependencyProperty allows the consumer to set 
		/// the secondary button position (for example Bottom or Right)
		/// </summary>
		public static readonly DependencyProperty SecondaryButtonPositionProperty =
			DependencyProperty.Register("SecondaryButtonPosition", typeof(Position), typeof(SplitButton),
			new PropertyMetadata(Position.Right, OnSecondaryButtonPositionPropertyChanged));

		/// <summary>
		/// Passes the result of the cast on without checking it, because
		/// ApplySecondaryButtonPosition does its own null check.
		/// </summary>
		private static void OnSecondaryButtonPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
			ApplySecondaryButtonPosition(cB);
		}

		/// <summary>
		/// Docks the layout grid on the chosen side. It sets the strip's thin dimension to
		/// SecondaryButtonWidth and sets the other to NaN (Auto) so the strip stretches along that
		/// edge. Example: Right with the default width of 16 gives Width 16, Height NaN and
		/// Dock.Right, which is a 16-unit column along the full height. It is called from
		/// OnApplyTemplate and from the position and width callbacks.
		/// </summary>
		private static void ApplySecondaryButtonPosition(SplitButton button)
		{
			if (button != null)
			{
				// Before the template is applied the layout is null. In that case only the border
				// step below runs, and it returns early without the buttons, and no
				// position-changed event is raised.
				if (button.layout != null)
				{
					switch (button.SecondaryButtonPosition)
					{
						// Top and Bottom make a horizontal strip, so the width value becomes its
						// Height. Left and Right set Width instead.
						case Position.Top:
							button.layout.Height = button.SecondaryButtonWidth;
							button.layout.Width = double.NaN;
							button.layout.SetValue(DockPanel.DockProperty, Dock.Top);
							break;
						case Position.Left:
							button.layout.Width = button.SecondaryButtonWidth;
							button.layout.Height = double.NaN;
							button.layout.SetValue(DockPanel.DockProperty, Dock.Left);
							break;
						case Position.Right:
							button.layout.Width = button.SecondaryButtonWidth;
							button.layout.Height = double.NaN;
							button.layout.SetValue(DockPanel.DockProperty, Dock.Right);
							break;
						case Position.Bottom:
							button.layout.Height = button.SecondaryButtonWidth;
							button.layout.Width = double.NaN;
							button.layout.SetValue(DockPanel.DockProperty, Dock.Bottom);
							break;
					}
					// The dock panel's ClearCaches and ResetLayout are called before the control's
					// measure is invalidated and layout is run at once, so the new Dock value and
					// size take effect within this call.
					if (button.dockPanel != null)
					{
						button.dockPanel.ClearCaches();
						button.dockPanel.ResetLayout();
						button.InvalidateMeasure();
						button.UpdateLayout();
					}
					button.OnSecondaryButtonPositionChanged();
				}
				// The divider side and the corner split depend on the position, so they are
				// re-applied even when the layout part is missing.
				button.ApplyBorderThickness();
			}
		}


		/// <summary>
		/// Gets or sets the secondary button position.
		/// </summary>
		[Description("Gets or sets the secondary button position.")]
		[Category("Layout")]
		public Position SecondaryButtonPosition
		{
			get
			{
				return (Position)GetValue(SecondaryButtonPositionProperty);
			}
			set
			{
				SetValue(SecondaryButtonPositionProperty, value);
			}
		}

		#endregion

		#region ArrowBrush

		/// <summary>
		/// Gets or sets the button's arrow brush.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets the button's arrow brush.")]
		public Brush ArrowBrush
		{
			get
			{
				return (Brush)GetValue(ArrowBrushProperty);
			}
			set
			{
				SetValue(ArrowBrushProperty, value);
			}
		}

		#endregion

		#region IsMouseOver

		/// <summary>
		/// Indicates whether the cursor is over the SplitButton.
		/// </summary>
		internal bool IsMouseOver
		{
			get
			{
				// True when either flag is set. isMouseOverMain is kept up to date by OnMouseEnter
				// and OnMouseLeave.
				return isMouseOverMain || isMouseOverPopup;
			}

		}

		#endregion

		#region SecondaryContentTemplate

		/// <summary>
		/// The SecondaryContentTemplate DependencyProperty allows the consumer to set 
		/// the secondary content's template.
		/// </summary>
		public static readonly DependencyProperty SecondaryContentTemplateProperty =
			DependencyProperty.Register("SecondaryContentTemplate", typeof(DataTemplate), typeof(SplitButton),
			new PropertyMetadata(null, OnSecondaryContentTemplatePropertyChanged));

		private static void OnSecondaryContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
		}

		/// <summary>
		/// Gets or sets the secondary content template.
		/// Use this property to specify the template of the Secondary content of the SplitButton.
		/// </summary>
		public DataTemplate SecondaryContentTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SecondaryContentTemplateProperty);
			}
			set
			{
				SetValue(SecondaryContentTemplateProperty, value);
			}
		}

		#endregion

		#region BackgroundOpacity

		/// <summary>
		/// The BackgroundOpacity DependencyProperty allows the consumer to set the SplitButton
		/// background's opacity
		/// </summary>
		public static readonly DependencyProperty BackgroundOpacityProperty =
			DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(SplitButton),
			new PropertyMetadata(1d, new PropertyChangedCallback(OnBackgroundOpacityPropertyChanged)));

		/// <summary>
		/// Copies the opacity to both inner buttons, then adjusts the border alpha. A value of
		/// exactly 0 makes the border fully transparent, and any positive value makes it fully
		/// opaque, with the RGB kept in both cases. Example: a solid #FF808080 border at opacity 0
		/// becomes #00808080, and setting 0.5 afterwards restores #FF808080. Negative values change
		/// nothing. Before the template is applied the buttons are null and nothing happens, which
		/// is why OnApplyTemplate repeats the zero case.
		/// </summary>
		private static void OnBackgroundOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
			if (cB != null)
			{
				if (cB.primaryButton != null && cB.secondaryButton != null)
				{
					cB.primaryButton.BackgroundOpacity = cB.BackgroundOpacity;
					cB.secondaryButton.BackgroundOpacity = cB.BackgroundOpacity;
					if (cB.BackgroundOpacity == 0d)
					{
						SolidColorBrush borderBrush = cB.BorderBrush as SolidColorBrush;
						if (borderBrush != null)
							cB.BorderBrush = new SolidColorBrush(Color.FromArgb(0, borderBrush.Color.R, borderBrush.Color.G, borderBrush.Color.B));
						else if (cB.BorderBrush is LinearGradientBrush)
						{
							LinearGradientBrush linearGradientBrush = cB.BorderBrush as LinearGradientBrush;
							// A gradient border is replaced by a solid brush that takes only the
							// first stop's color. The gradient is not brought back when the
							// opacity later turns positive, because by then the brush is solid.
							cB.BorderBrush = new SolidColorBrush(Color.FromArgb(0, linearGradientBrush.GradientStops[0].Color.R,
								   linearGradientBrush.GradientStops[0].Color.G, linearGradientBrush.GradientStops[0].Color.B));
						}
					}
					else if (cB.BackgroundOpacity > 0)
					{
						SolidColorBrush borderBrush = cB.BorderBrush as SolidColorBrush;
						if (borderBrush != null)
							cB.BorderBrush = new SolidColorBrush(Color.FromArgb(255, borderBrush.Color.R, borderBrush.Color.G, borderBrush.Color.B));
						else if (cB.BorderBrush is LinearGradientBrush)
						{
							LinearGradientBrush linearGradientBrush = cB.BorderBrush as LinearGradientBrush;
							cB.BorderBrush = new SolidColorBrush(Color.FromArgb(255, linearGradientBrush.GradientStops[0].Color.R,
								   linearGradientBrush.GradientStops[0].Color.G, linearGradientBrush.GradientStops[0].Color.B));
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the BackgroundOpacity.
		/// Use this property to specify the opacity of the splitbutton's main background
		/// </summary>
		[Category("Appearance")]
		public double BackgroundOpacity
		{
			get
			{
				return (double)GetValue(BackgroundOpacityProperty);
			}
			set
			{
				SetValue(BackgroundOpacityProperty, value);
			}
		}

		#endregion

		#region SecondaryContent

		/// <summary>
		/// The SecondaryContent DependencyProperty allows the consumer to set 
		/// the secondary content.
		/// </summary>
		public static readonly DependencyProperty SecondaryContentProperty =
			DependencyProperty.Register("SecondaryContent", typeof(object), typeof(SplitButton),
			new PropertyMetadata(null, OnSecondaryContentPropertyChanged));

		private static void OnSecondaryContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
		}

		/// <summary>
		/// Gets or sets the secondary content of the SplitButton.
		/// </summary>
		public object SecondaryContent
		{
			get
			{
				return (object)GetValue(SecondaryContentProperty);
			}
			set
			{
				SetValue(SecondaryContentProperty, value);
			}
		}

		#endregion

		#region ArrowMargin

		/// <summary>
		/// The ArrowMargin DependencyProperty allows the consumer to set 
		/// the arrow margin.
		/// </summary>
		public static readonly DependencyProperty ArrowMarginProperty =
			DependencyProperty.Register("ArrowMargin", typeof(Thickness), typeof(SplitButton),
			new PropertyMetadata(new Thickness(), OnArrowMarginPropertyChanged));

		/// <summary>
		/// The margin is copied only when the arrow part exists. OnApplyTemplate copies the current
		/// value when the template arrives.
		/// </summary>
		private static void OnArrowMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
			if (cB != null)
			{
				if (cB.arrowPath != null)
					cB.arrowPath.Margin = cB.ArrowMargin;
			}
		}

		/// <summary>
		/// Gets or sets the arrow margin.
		/// </summary>
		[Description("Gets or sets the arrow margin.")]
		[Category("Layout")]
		public Thickness ArrowMargin
		{
			get
			{
				return (Thickness)GetValue(ArrowMarginProperty);
			}
			set
			{
				SetValue(ArrowMarginProperty, value);
			}
		}

		#endregion

		#region PrimaryContentTemplate

		/// <summary>
		/// The PrimaryContentTemplate DependencyProperty allows the consumer to set 
		/// the Primary content's template.
		/// </summary>
		public static readonly DependencyProperty PrimaryContentTemplateProperty =
			DependencyProperty.Register("PrimaryContentTemplate", typeof(DataTemplate), typeof(SplitButton),
			new PropertyMetadata(null, OnPrimaryContentTemplatePropertyChanged));

		private static void OnPrimaryContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
		}

		/// <summary>
		/// Gets or sets the Primary content template.
		/// Use this property to specify the template of the Primary content of the SplitButton.
		/// </summary>
		public DataTemplate PrimaryContentTemplate
		{
			get
			{
				return (DataTemplate)GetValue(PrimaryContentTemplateProperty);
			}
			set
			{
				SetValue(PrimaryContentTemplateProperty, value);
			}
		}

		#endregion

		#region PrimaryButtonBorderBrush

		/// <summary>
		/// The PrimaryButtonBorderBrush DependencyProperty allows the consumer to set the Primary 
		/// button border brush
		/// </summary>
		public static readonly DependencyProperty PrimaryButtonBorderBrushProperty =
			DependencyProperty.Register("PrimaryButtonBorderBrush", typeof(Brush), typeof(SplitButton),
			new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets the Primary button' border brush.
		/// Use this property to specify the border brush of the Primary button.
		/// </summary>
		public Brush PrimaryButtonBorderBrush
		{
			get
			{
				return (Brush)GetValue(PrimaryButtonBorderBrushProperty);
			}
			set
			{
				SetValue(PrimaryButtonBorderBrushProperty, value);
			}
		}

		#endregion

		#region SecondaryButtonWidth

		/// <summary>
		/// The SecondaryButtonWidth DependencyProperty allows the consumer to set 
		/// the secondary button's width.
		/// </summary>
		public static readonly DependencyProperty SecondaryButtonWidthProperty =
			DependencyProperty.Register("SecondaryButtonWidth", typeof(double), typeof(SplitButton),
			new PropertyMetadata(16d, new PropertyChangedCallback(OnSecondaryButtonWidthPropertyChanged)));

		/// <summary>
		/// The width is the strip's thickness in either orientation, so the whole docking step is
		/// re-run rather than a single dimension being set.
		/// </summary>
		private static void OnSecondaryButtonWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton button = d as SplitButton;
			if (button != null)
			{
				ApplySecondaryButtonPosition(button);
			}
		}

		/// <summary>
		/// Gets or sets the width of the secondary button.
		/// </summary>
		[Description("Gets or sets the width of the secondary button.")]
		[Category("Layout")]
		public double SecondaryButtonWidth
		{
			get
			{
				return (double)GetValue(SecondaryButtonWidthProperty);
			}
			set
			{
				SetValue(SecondaryButtonWidthProperty, value);
			}
		}

		#endregion

		#region SecondaryButtonBorderBrush

		/// <summary>
		/// The SecondaryButtonBorderBrush DependencyProperty allows the consumer to set the Secondary 
		/// button border brush
		/// </summary>
		public static readonly DependencyProperty SecondaryButtonBorderBrushProperty =
			DependencyProperty.Register("SecondaryButtonBorderBrush", typeof(Brush), typeof(SplitButton),
			new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets the Secondary button' border brush.
		/// Use this property to specify the border brush of the Secondary button.
		/// </summary>
		public Brush SecondaryButtonBorderBrush
		{
			get
			{
				return (Brush)GetValue(SecondaryButtonBorderBrushProperty);
			}
			set
			{
				SetValue(SecondaryButtonBorderBrushProperty, value);
			}
		}

		#endregion

		#region PrimaryContent

		/// <summary>
		/// The PrimaryContent DependencyProperty allows the consumer to set the 
		/// Primary content.
		/// </summary>
		public static readonly DependencyProperty PrimaryContentProperty =
			DependencyProperty.Register("PrimaryContent", typeof(object), typeof(SplitButton),
			new PropertyMetadata(null, OnPrimaryContentPropertyChanged));

		private static void OnPrimaryContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
		}

		/// <summary>
		/// Gets or sets the Primary content of the SplitButton.
		/// </summary>
		public object PrimaryContent
		{
			get
			{
				return (object)GetValue(PrimaryContentProperty);
			}
			set
			{
				SetValue(PrimaryContentProperty, value);
			}
		}

		#endregion

		#region ContentTemplate

		/// <summary>
		/// The ContentTemplate DependencyProperty allows the consumer to set 
		/// the SplitButton's content's template.
		/// </summary>
		public static readonly DependencyProperty ContentTemplateProperty =
			DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(SplitButton),
			new PropertyMetadata(null, OnContentTemplatePropertyChanged));

		private static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
		}

		/// <summary>
		/// Gets or sets the content template.
		/// Use this property to specify the content template of the SplitButton.
		/// </summary>
		public DataTemplate ContentTemplate
		{
			get
			{
				return (DataTemplate)GetValue(ContentTemplateProperty);
			}
			set
			{
				SetValue(ContentTemplateProperty, value);
			}
		}

		#endregion

		#region Content

		/// <summary>
		/// The Content DependencyProperty allows the consumer to set the 
		/// content.
		/// </summary>
		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register("Content", typeof(object), typeof(SplitButton),
			new PropertyMetadata(null, OnContentPropertyChanged));

		private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton cB = d as SplitButton;
		}

		/// <summary>
		/// Gets or sets the content of the SplitButton.
		/// </summary>
		public object Content
		{
			get
			{
				return (object)GetValue(ContentProperty);
			}
			set
			{
				SetValue(ContentProperty, value);
			}
		}

		#endregion

		#endregion

		#region Class variables

		/// <summary>
		/// Template parts are filled in by OnApplyTemplate. They are null before then, or when the
		/// template lacks the part, and each use checks for null first.
		/// </summary>
		private Border popupBorder;

		/// <summary>
		/// Holds whatever the content presenter contained when the template was applied.
		/// </summary>
		FrameworkElement emptyContent;
		ContentPresenter contentPresenter;
		FrameworkElement contentPresenterBorder;

		ToggleButton primaryButton;
		ToggleButton secondaryButton;
		/// <summary>
		/// Read together through IsMouseOver.
		/// </summary>
		bool isMouseOverMain;
		bool isMouseOverPopup;
		Grid layout;
		Border highlightBorder;
		Path arrowPath;
		DockPanel dockPanel;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates new instance of the SplitButton class.
		/// </summary>
		public SplitButton()
		{
			// Makes the control pick up the default style and template keyed to this type.
			this.DefaultStyleKey = typeof(SplitButton);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Walks up from the focused element until it reaches this control (true) or runs out of
		/// parents (false), which also covers the case where nothing is focused. When the visual
		/// parent is null it falls back to the logical Parent, so elements that are not visually
		/// connected to the control, such as content hosted in a Popup, can still reach it.
		/// </summary>
		internal bool HasFocus()
		{
			var focusedElement = FocusManager.GetFocusedElement() as DependencyObject;
			while (focusedElement != null)
			{
				if (object.ReferenceEquals(focusedElement, this)) { return true; }
				DependencyObject _parentTree = VisualTreeHelper.GetParent(focusedElement);
				if (_parentTree == null)
				{
					FrameworkElement feFocusedElement = focusedElement as FrameworkElement;
					if (feFocusedElement != null)
					{
						_parentTree = feFocusedElement.Parent;
					}
				}
				focusedElement = _parentTree;
			}
			return false;
		}

		#region Overrides

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application 
		/// code or internal processes (such as a rebuilding layout pass) call 
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the 
		/// method is called just before a UI element displays in an application. 
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// run license check logic
			Licensing.LICheck(this);
			// apply the base template
			base.OnApplyTemplate();
			// Every part is looked up again on each template application, so fields from an
			// earlier template are overwritten, and the drop-down is forced closed at this point.
			popupBorder = GetTemplateChild(PopupBorderName) as Border;
			Border popupBorderChild = GetTemplateChild("PopupBorderChild") as Border;
			layout = GetTemplateChild(LayoutName) as Grid;
			IsDropDownOpen = false;
			secondaryButton = GetTemplateChild(SecondaryButtonName) as ToggleButton;
			primaryButton = GetTemplateChild(PrimaryButtonName) as ToggleButton;
			contentPresenterBorder = GetTemplateChild(ContentPresenterBorderName) as FrameworkElement;
			contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
			highlightBorder = GetTemplateChild(HighlightBorderName) as Border;
			arrowPath = GetTemplateChild(ArrowPathName) as Path;
			dockPanel = GetTemplateChild(DockPanelName) as DockPanel;
			// Recorded only when the presenter part exists.
			if (contentPresenter != null)
				emptyContent = contentPresenter.Content as FrameworkElement;
			if (primaryButton != null)
			{
				// Both inner buttons are taken out of the tab order, so the split button acts as a
				// single tab stop and gets the keyboard focus and Escape key itself.
				primaryButton.IsEnabledCheckedVisualState = false;
				primaryButton.IsTabStop = false;
				primaryButton.Click += new RoutedEventHandler(primaryButton_Click);
				primaryButton.MouseEnter += new MouseEventHandler(primaryButton_MouseEnter);
				primaryButton.MouseLeave += new MouseEventHandler(primaryButton_MouseLeave);
				// The inner buttons' shadow parts can only be hidden once each button has loaded.
				// HideShadows needs both buttons present and skips any part it cannot find, so it
				// is safe to run from either Loaded event.
				primaryButton.Loaded += new RoutedEventHandler(primaryButton_Loaded);
				primaryButton.BackgroundOpacity = BackgroundOpacity;
			}
			if (secondaryButton != null)
			{
				secondaryButton.IsTabStop = false;
				// Checked and Unchecked mirror the state onto the primary button and refresh the
				// visuals, while Click toggles the drop-down.
				secondaryButton.Checked += new EventHandler(secondaryButton_Checked);
				secondaryButton.Unchecked += new EventHandler(secondaryButton_Unchecked);
				secondaryButton.Click += ToggleButton_Click;

				secondaryButton.MouseEnter += new MouseEventHandler(secondaryButton_MouseEnter);
				secondaryButton.MouseLeave += new MouseEventHandler(secondaryButton_MouseLeave);
				secondaryButton.Loaded += new RoutedEventHandler(secondaryButton_Loaded);

				secondaryButton.BackgroundOpacity = BackgroundOpacity;

			}

			if (arrowPath != null)
				arrowPath.Margin = ArrowMargin;

			// Repeats the zero-opacity border adjustment from the opacity callback, because that
			// callback does nothing until the buttons exist. Only the transparent case is handled
			// here.
			if (BackgroundOpacity == 0d)
			{
				SolidColorBrush borderBrush = this.BorderBrush as SolidColorBrush;
				if (borderBrush != null)
					this.BorderBrush = new SolidColorBrush(Color.FromArgb(0, borderBrush.Color.R, borderBrush.Color.G, borderBrush.Color.B));
				else if (this.BorderBrush is LinearGradientBrush)
				{
					LinearGradientBrush linearGradientBrush = this.BorderBrush as LinearGradientBrush;
					this.BorderBrush = new SolidColorBrush(Color.FromArgb(0, linearGradientBrush.GradientStops[0].Color.R,
						   linearGradientBrush.GradientStops[0].Color.G, linearGradientBrush.GradientStops[0].Color.B));
				}
			}
			// Border and corners are applied first. ApplySecondaryButtonPosition then docks the
			// strip and applies them again for the current position.
			ApplyBorderThickness();
			ApplySecondaryButtonPosition(this);
		}

		void primaryButton_Loaded(object sender, RoutedEventArgs e)
		{
			HideShadows();
		}

		void secondaryButton_Loaded(object sender, RoutedEventArgs e)
		{
			HideShadows();
		}

		/// <summary>
		/// Collapses every shadow, highlight and pressed or checked overlay that each inner button
		/// exposes, so the two halves look flat inside the shared border. It does nothing unless
		/// both buttons exist. ApplyBorderThickness also calls it.
		/// </summary>
		void HideShadows()
		{
			if (primaryButton == null)
				return;
			if (secondaryButton == null)
				return;
			if (primaryButton.shadowBorder != null)
				primaryButton.shadowBorder.Visibility = Visibility.Collapsed;
			if (secondaryButton.shadowBorder != null)
				secondaryButton.shadowBorder.Visibility = Visibility.Collapsed;
			if (primaryButton.shadowHighlightBorder != null)
				primaryButton.shadowHighlightBorder.Visibility = Visibility.Collapsed;
			if (secondaryButton.shadowHighlightBorder != null)
				secondaryButton.shadowHighlightBorder.Visibility = Visibility.Collapsed;
			if (primaryButton.shadowHighlightBorder != null)
				primaryButton.shadowHighlightBorder.Visibility = Visibility.Collapsed;
			if (secondaryButton.checkedHighlight != null)
				secondaryButton.checkedHighlight.Visibility = Visibility.Collapsed;

			if (primaryButton.checkedHighlight != null)
				primaryButton.checkedHighlight.Visibility = Visibility.Collapsed;

			if (secondaryButton.shadowHighlightBorder != null)
				secondaryButton.shadowHighlightBorder.Visibility = Visibility.Collapsed;
			if (primaryButton.shadowHighlightBorder2 != null)
				primaryButton.shadowHighlightBorder2.Visibility = Visibility.Collapsed;
			if (secondaryButton.shadowHighlightBorder2 != null)
				secondaryButton.shadowHighlightBorder2.Visibility = Visibility.Collapsed;
			if (primaryButton.shadowHighlightBorder3 != null)
				primaryButton.shadowHighlightBorder3.Visibility = Visibility.Collapsed;
			if (secondaryButton.shadowHighlightBorder3 != null)
				secondaryButton.shadowHighlightBorder3.Visibility = Visibility.Collapsed;
			if (primaryButton.shadowHighlightBorder4 != null)
				primaryButton.shadowHighlightBorder4.Visibility = Visibility.Collapsed;
			if (secondaryButton.shadowHighlightBorder4 != null)
				secondaryButton.shadowHighlightBorder4.Visibility = Visibility.Collapsed;
			if (primaryButton.pressedShadow1 != null)
				primaryButton.pressedShadow1.Visibility = Visibility.Collapsed;
			if (secondaryButton.pressedShadow1 != null)
				secondaryButton.pressedShadow1.Visibility = Visibility.Collapsed;
			if (primaryButton.pressedShadow2 != null)
				primaryButton.pressedShadow2.Visibility = Visibility.Collapsed;
			if (secondaryButton.pressedShadow2 != null)
				secondaryButton.pressedShadow2.Visibility = Visibility.Collapsed;
			if (primaryButton.checkedShadow1 != null)
				primaryButton.checkedShadow1.Visibility = Visibility.Collapsed;
			if (secondaryButton.checkedShadow1 != null)
				secondaryButton.checkedShadow1.Visibility = Visibility.Collapsed;
			if (primaryButton.checkedShadow2 != null)
				primaryButton.checkedShadow2.Visibility = Visibility.Collapsed;
			if (secondaryButton.checkedShadow2 != null)
				secondaryButton.checkedShadow2.Visibility = Visibility.Collapsed;

		}

		/// <summary>
		/// The primary button copies the secondary button's check state, so both halves show the
		/// checked look while the drop-down is open.
		/// </summary>
		void secondaryButton_Checked(object sender, EventArgs e)
		{
			if (primaryButton != null)
				primaryButton.IsChecked = secondaryButton.IsChecked;
			ChangeVisualState(true);
		}

		void secondaryButton_MouseLeave(object sender, MouseEventArgs e)
		{
			ChangeVisualState(true);
		}

		void secondaryButton_MouseEnter(object sender, MouseEventArgs e)
		{
			ChangeVisualState(true);
		}

		void primaryButton_MouseLeave(object sender, MouseEventArgs e)
		{
			ChangeVisualState(true);
		}

		void primaryButton_MouseEnter(object sender, MouseEventArgs e)
		{
			ChangeVisualState(true);
		}

		/// <summary>
		/// Chooses a look in priority order. When the secondary button is checked, the primary
		/// button goes to Indeterminate and the highlight shows. When the mouse is over either
		/// button, both go to Indeterminate with the highlight. Otherwise outsidePosition is tested
		/// against the secondary strip. Example: with ActualWidth 100 and width 16 on the Right, a
		/// hit needs X in [84,100] and Y in [0,ActualHeight). Top and Bottom positions skip the hit
		/// test and fall through to Normal and Unchecked.
		/// </summary>
		private void ChangeVisualState(bool useTransitions)
		{
			if (secondaryButton == null)
				return;
			if (primaryButton == null)
				return;
			// The highlight is cleared first, so any branch that does not turn it back on leaves
			// it hidden.
			if (highlightBorder != null)
				highlightBorder.Opacity = 0;
			if (secondaryButton.IsChecked.Value)
			{
				VisualStateManager.GoToState(primaryButton, "Indeterminate", useTransitions);
				if (highlightBorder != null)
					highlightBorder.Opacity = 1d;
			}
			else if (primaryButton.IsMouseOver || secondaryButton.IsMouseOver)
			{
				VisualStateManager.GoToState(primaryButton, "Indeterminate", useTransitions);
				VisualStateManager.GoToState(secondaryButton, "Indeterminate", useTransitions);
				if (highlightBorder != null)
					highlightBorder.Opacity = 1d;
			}
			else
			{
				if (this.SecondaryButtonPosition == Position.Right)
				{
					if (outsidePosition.X >= this.ActualWidth - this.SecondaryButtonWidth && outsidePosition.X <= this.ActualWidth && outsidePosition.Y >= 0 && outsidePosition.Y < this.ActualHeight)
					{
						VisualStateManager.GoToState(primaryButton, "Indeterminate", useTransitions);
						VisualStateManager.GoToState(secondaryButton, "Indeterminate", useTransitions);
						// Resetting the point to (-1,-1) places it outside every strip rectangle,
						// so a stored position triggers the highlight only once.
						outsidePosition = new Point(-1, -1);
						if (highlightBorder != null)
							highlightBorder.Opacity = 1d;
						return;
					}
				}
				else if (SecondaryButtonPosition == Position.Left)
				{
					if (outsidePosition.X >= 0 && outsidePosition.X <= SecondaryButtonWidth && outsidePosition.Y >= 0 && outsidePosition.Y < this.ActualHeight)
					{
						VisualStateManager.GoToState(primaryButton, "Indeterminate", useTransitions);
						VisualStateManager.GoToState(secondaryButton, "Indeterminate", useTransitions);
						if (highlightBorder != null)
							highlightBorder.Opacity = 1d;
						outsidePosition = new Point(-1, -1);
						return;
					}
				}
				VisualStateManager.GoToState(this, "Normal", useTransitions);
				VisualStateManager.GoToState(primaryButton, "Unchecked", useTransitions);
				if (!secondaryButton.IsChecked.Value)
					VisualStateManager.GoToState(secondaryButton, "Unchecked", useTransitions);

			}
		}

		/// <summary>
		/// Escape closes the drop-down before the base class handles the key.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				IsDropDownOpen = false;
			}
			base.OnKeyDown(e);
		}

		void secondaryButton_Unchecked(object sender, EventArgs e)
		{
			if (primaryButton != null)
				primaryButton.IsChecked = secondaryButton.IsChecked;
			ChangeVisualState(true);
		}

		/// <summary>
		/// A disabled control does not raise PrimaryButtonClick even if the inner button fires
		/// Click.
		/// </summary>
		void primaryButton_Click(object sender, RoutedEventArgs e)
		{

			if (this.IsEnabled)
			{
				OnPrimaryButtonClick();
			}
		}

		#region Appearance Variables
		
		/// <summary>
		/// Gives the primary button a 1-unit border on the side facing the secondary strip, which
		/// acts as the divider. It also splits CornerRadius so the outer corners stay rounded and
		/// the inner corners are square. Example: Right with radius 3 gives primary (3,0,0,3) with
		/// a right border of 1, and secondary (0,3,3,0). Shadows are hidden first, even when the
		/// buttons are missing.
		/// </summary>
		protected virtual void ApplyBorderThickness()
		{
			HideShadows();
			if (primaryButton == null || secondaryButton == null)
				return;
			switch (this.SecondaryButtonPosition)
			{
				case Position.Right:
					this.primaryButton.BorderThickness = new Thickness(0, 0, 1, 0);
					this.primaryButton.CornerRadius = new CornerRadius(CornerRadius.TopLeft, 0, 0, CornerRadius.BottomLeft);
					this.secondaryButton.CornerRadius = new CornerRadius(0, CornerRadius.TopRight, CornerRadius.BottomRight, 0);
					break;
				case Position.Left:
					this.primaryButton.BorderThickness = new Thickness(1, 0, 0, 0);
					this.secondaryButton.CornerRadius = new CornerRadius(CornerRadius.TopLeft, 0, 0, CornerRadius.BottomLeft);
					this.primaryButton.CornerRadius = new CornerRadius(0, CornerRadius.TopRight, CornerRadius.BottomRight, 0);
					break;
				case Position.Top:
					this.primaryButton.BorderThickness = new Thickness(0, 1, 0, 0);
					this.secondaryButton.CornerRadius = new CornerRadius(CornerRadius.TopLeft, CornerRadius.TopRight, 0, 0);
					this.primaryButton.CornerRadius = new CornerRadius(0, 0, CornerRadius.BottomRight, CornerRadius.BottomLeft);
					break;
				case Position.Bottom:
					this.primaryButton.BorderThickness = new Thickness(0, 0, 0, 1);
					this.primaryButton.CornerRadius = new CornerRadius(CornerRadius.TopLeft, CornerRadius.TopRight, 0, 0);
					this.secondaryButton.CornerRadius = new CornerRadius(0, 0, CornerRadius.BottomRight, CornerRadius.BottomLeft);
					break;
			}
		}
		#endregion
		/// <summary>
		/// Runs for the secondary button's Click. ToggleOpenedState reads IsChecked as it stands
		/// when Click is raised, so the drop-down follows the toggle's state. Nothing happens while
		/// the control is disabled.
		/// </summary>
		void ToggleButton_Click(object sender, RoutedEventArgs e)
		{
			Licensing.LICheck(this);
			if (this.IsEnabled)
			{
				ToggleOpenedState();
				OnSecondaryButtonClick();
			}

		}

		/// <summary>
		/// Toggles the dialog open or closed
		/// </summary>
		private void ToggleOpenedState()
		{

			// A null IsChecked counts as false and closes the drop-down. The secondary button then
			// captures the mouse and takes the focus.
			IsDropDownOpen = secondaryButton.IsChecked == true ? true : false;
			secondaryButton.CaptureMouse();
			secondaryButton.Focus();
		}

		/// <summary>
		/// Calculates bounds of the DropDown according to the available space 
		/// and MaxDropDown_.
		/// </summary>

		protected override void CalculatePopupBounds()
		{
			// Runs only when the popup, its child, the content presenter border and OutsidePopup
			// all exist. The plugin's content area serves as the window that the popup has to fit
			// inside.
			if (popup != null && popupChild != null && contentPresenterBorder != null && OutsidePopup != null)
			{
				System.Windows.Interop.Content content = System.Windows.Application.Current.Host.Content;
				double _windowWidth = content.ActualWidth;
				double _windowHeight = content.ActualHeight;
				popupChild.Height = double.NaN;
				popupChild.Width = double.NaN;

				double _popupOriginalWidth = popupChild.ActualWidth;
				double _popupOriginalHeight = popupChild.ActualHeight;

				// A zero-sized plugin area means layout has not happened yet, and nothing is
				// positioned.
				if (_windowHeight != 0 && _windowWidth != 0)
				{
					GeneralTransform gt = null;

					// TransformToVisual throws when the element is not in the visual tree. In that
					// case the drop-down is closed and no bounds are set.
					try
					{
						gt = contentPresenterBorder.TransformToVisual(null);
					}
					catch
					{
						this.IsDropDownOpen = false;
					}
					if (gt != null)
					{
						// Transforming the unit points (0,0), (1,0) and (0,1) gives the control's
						// origin in root coordinates and its scale on each axis. Example: a 2x
						// scale at (50,40) gives P1=(50,40) and P2=(52,40), so scaleX is 2.
						Point pointTopLeft = new Point(0, 0);
						Point pointTopRight = new Point(1, 0);
						Point pointBottomLeft = new Point(0, 1);
						Point P1 = gt.Transform(pointTopLeft);
						Point P2 = gt.Transform(pointTopRight);
						Point P3 = gt.Transform(pointBottomLeft);
						double mainLeft = P1.X;
						double mainTop = P1.Y;
						double scaleX = Math.Abs((P2.X - P1.X));
						double scaleY = Math.Abs((P3.Y - P1.Y));

						double _mainHeight = this.ActualHeight * scaleY;
						double _mainWidth = this.ActualWidth * scaleX;

						if (_mainHeight != 0 && _mainWidth != 0)
						{
							_popupOriginalWidth = _popupOriginalWidth * scaleX;
							_popupOriginalHeight = _popupOriginalHeight * scaleY;
							double _maxDropDownHeight = MaxDropDownHeight;
							// With no usable MaxDropDownHeight, the cap becomes three fifths of
							// the height the control does not use. Example: a window of 600 and a
							// control of 40 give (600-40)*3/5 = 336.
							if (double.IsInfinity(_maxDropDownHeight) || double.IsNaN(_maxDropDownHeight))
								_maxDropDownHeight = (_windowHeight - _mainHeight) * 3 / 5d;
							// The width is clamped to the window and then raised to at least the
							// control's width. MaxDropDownWidth is applied last, so it wins over
							// the control-width minimum.
							_popupOriginalWidth = Math.Min(_popupOriginalWidth, _windowWidth);
							_popupOriginalHeight = Math.Min(_popupOriginalHeight, _maxDropDownHeight);
							_popupOriginalWidth = Math.Max(_mainWidth, _popupOriginalWidth);
							if (_popupOriginalWidth >= MaxDropDownWidth)
								_popupOriginalWidth = MaxDropDownWidth;

							double _calcPopupHorizontalOffset = 0;

							// Left to right: if the popup would run past the right edge, it is
							// shifted left by the overflow. Example: a window of 800, mainLeft 700
							// and width 200 give an offset of -100. Right to left applies the
							// matching test against the left edge.
							if (this.FlowDirection == System.Windows.FlowDirection.LeftToRight)
							{
								if (_windowWidth < mainLeft + _popupOriginalWidth)
									_calcPopupHorizontalOffset = _windowWidth - (_popupOriginalWidth + mainLeft);
							}
							else
							{
								if (0 > mainLeft - _popupOriginalWidth)
									_calcPopupHorizontalOffset = mainLeft - _popupOriginalWidth;
							}

							// The popup opens below by default. If that overflows, it moves above,
							// and if above starts at a negative position, the side is chosen by
							// comparing mainTop with the midpoint of the free height. Example:
							// window 600, control 40, popup 400, mainTop 300. Below ends at 740,
							// above starts at -100, and 300 is not less than 280, so the popup
							// stays above.
							bool _popUpOpenedAtBottom = true;
							double _calcPopupVerticalOffset = mainTop + _mainHeight;
							if (_windowHeight < _calcPopupVerticalOffset + _popupOriginalHeight)
							{
								_popUpOpenedAtBottom = false;
								_calcPopupVerticalOffset = mainTop - _popupOriginalHeight;
								if (_calcPopupVerticalOffset < 0)
								{
									if (mainTop < (_windowHeight - _mainHeight) / 2d)
									{
										_popUpOpenedAtBottom = true;
										_calcPopupVerticalOffset = mainTop + _mainHeight;
									}
									else
									{
										_popUpOpenedAtBottom = false;
										_calcPopupVerticalOffset = mainTop - _popupOriginalHeight;
									}

								}
							}

							// The height cap is tightened to the room actually available on the
							// chosen side.
							if (_popupOriginalHeight != 0)
							{
								if (_popUpOpenedAtBottom)
									_maxDropDownHeight = Math.Min(_windowHeight - _calcPopupVerticalOffset, _maxDropDownHeight);
								else
									_maxDropDownHeight = Math.Min(mainTop, _maxDropDownHeight);
							}

							// The popup's own offsets are zeroed. Placement happens through
							// OutsidePopup, which is sized to the plugin area in local units and
							// shifted back by the control's origin divided by the scale.
							popup.HorizontalOffset = 0;
							popup.VerticalOffset = 0;

							OutsidePopup.Width = _windowWidth / scaleX;
							OutsidePopup.Height = _windowHeight / scaleY;

							Matrix m = Matrix.Identity;
							m.OffsetX -= P1.X / scaleX;
							m.OffsetY -= P1.Y / scaleY;
							MatrixTransform mt = new MatrixTransform()
							{
								Matrix = m
							};
							OutsidePopup.RenderTransform = mt;

							// The minimum size equals the control's size, so the drop-down is
							// never smaller than the button. All limits are divided by the scale
							// to turn root units into local units.
							double _popupMinDropDownWidth = _mainWidth;
							popupChild.MinWidth = _popupMinDropDownWidth / scaleX;
							popupChild.MaxWidth = Math.Max(_popupMinDropDownWidth / scaleX, _windowWidth / scaleX);
							popupChild.MaxWidth = Math.Min(popupChild.MaxWidth, MaxDropDownWidth);
							popupChild.MinHeight = _mainHeight / scaleY;
							popupChild.MaxHeight = Math.Max(0, _maxDropDownHeight / scaleY);

							popupChild.HorizontalAlignment = HorizontalAlignment.Left;
							popupChild.VerticalAlignment = VerticalAlignment.Top;
							// An explicit PopupPosition overrides the placement above. Left and
							// Right replace both offsets, and Top and Bottom the vertical one,
							// dropping the overflow adjustments.
							switch (this.PopupPosition)
							{
								case PopupPosition.Left:


									_calcPopupHorizontalOffset = -_popupOriginalWidth;
									_calcPopupVerticalOffset = mainTop;
									break;
								case PopupPosition.Right:
									_calcPopupHorizontalOffset = _mainWidth;

									_calcPopupVerticalOffset = mainTop;
									break;
								case PopupPosition.Top:
									_calcPopupVerticalOffset = mainTop - _popupOriginalHeight;
									break;
								case PopupPosition.Bottom:
									_calcPopupVerticalOffset = mainTop + _mainHeight;
									break;
							}
							// The left offset is divided by the horizontal scale. The top offset
							// is measured from the control's top and divided by the vertical
							// scale.
							Canvas.SetLeft(popupChild, _calcPopupHorizontalOffset / scaleX);
							Canvas.SetTop(popupChild, (_calcPopupVerticalOffset - mainTop) / scaleY);
						}
					}
				}
			}
		}

		/// <summary>
		/// Focus can move between inner elements, so the control's overall focus is recomputed
		/// through HasFocus rather than assumed from the event.
		/// </summary>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			FocusChanged(HasFocus());
		}

		/// <summary>
		/// Casts the sender and forwards the new value to the instance override.
		/// </summary>
		private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton sender = (SplitButton)d;
			sender.OnIsDropDownOpenChanged((bool)e.NewValue);
		}


		/// <summary>
		/// When opening, the bounds are computed before DropDownOpening, so handlers see the popup
		/// already sized. If the opening is cancelled, the popup stays closed. When closing, the
		/// secondary button is unchecked before the popup closes, and its Unchecked handler mirrors
		/// the state and refreshes the visuals. If the closing is cancelled, the popup stays open.
		/// </summary>
		protected override void OnIsDropDownOpenChanged(bool isDropDownOpen)
		{

			if (isDropDownOpen)
			{
				// Recalculating the popup's size and position
				CalculatePopupBounds();
				// Creates new instance of the CancelEventArgs class
				CancelEventArgs args = new CancelEventArgs();
				// Firing the DropDownOpening event and checking whether
				// or not the developer cancel the opening of the DropDown
				OnDropDownOpening(args);
				if (!args.Cancel)
				{
					if (popup != null)
					{
						popup.IsOpen = true;
					}
					if (secondaryButton != null)
					{
						// Keeps the toggle checked when the drop-down is opened through the
						// property or by a mouse press, and not only by clicking the secondary
						// button.
						secondaryButton.IsChecked = true;
					}
					OnDropDownOpened(EventArgs.Empty);

				}
			}
			else
			{
				CancelEventArgs args = new CancelEventArgs();
				OnDropDownClosing(args);
				if (!args.Cancel)
				{
					if (secondaryButton != null)
						secondaryButton.IsChecked = false;
					if (popup != null)
						popup.IsOpen = false;
					OnDropDownClosed(EventArgs.Empty);
				}
			}
		}
		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			FocusChanged(HasFocus());
		}

		/// <summary>
		/// The main-area flag for IsMouseOver is set here and cleared in OnMouseLeave.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			isMouseOverMain = true;
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			isMouseOverMain = false;
		}
		/// <summary>
		/// A left press that no child has already handled focuses the control and opens the
		/// drop-down. The press is then marked handled so it does not bubble further.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (!e.Handled)
			{
				e.Handled = true;
				this.Focus();
				this.IsDropDownOpen = true;
			}
		}
		#endregion

		#endregion
	}
}
