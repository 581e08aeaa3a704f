using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalleLio.Silverlight.Utilities;
using System;
using System.Windows.Interop;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents drop down button control.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [TemplatePart(Name = LayoutName, Type = typeof(Grid))]
    [TemplatePart(Name = ContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = PopupBorderName, Type = typeof(Border))]
    [TemplatePart(Name = ContentPresenterBorderName, Type = typeof(Border))]
    [TemplatePart(Name = ButtonName, Type = typeof(ToggleButton))]
    [System.Windows.Markup.ContentProperty("Content")]
    public class DropDownButton : PopupBase
    {
        #region Fields

        private const string ButtonName = "Button";
        private const string ContentPresenterBorderName = "ContentPresenterBorder";
        private const string ContentPresenterName = "ContentPresenter";
        private const string LayoutName = "Layout";

        private FrameworkElement emptyContent;

        internal protected ContentPresenter contentPresenter;
        private FrameworkElement contentPresenterBorder;
        private ToggleButton toggleButton;        
        private bool isPressed;
        private bool isTogglePressed;
        private DateTime closedDateTime;
        private bool isMouseDown;
        private bool isMouseOver;
        private bool test;

        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
            typeof(DropDownButton), new PropertyMetadata(new CornerRadius(3), OnCornerRadiusPropertyChanged));

        /// <summary>
        /// Identifies the ArrowBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowBrushProperty = DependencyProperty.Register("ArrowBrush", typeof(Brush),
              typeof(DropDownButton), new PropertyMetadata(null, ArrowBrushPropertyChanged));

        /// <summary>
        /// Identifies the ArrowVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowVisibilityProperty = DependencyProperty.Register("ArrowVisibility", typeof(Visibility),
              typeof(DropDownButton), new PropertyMetadata(Visibility.Visible, ArrowVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the ButtonPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonPositionProperty = DependencyProperty.Register("ButtonPosition", typeof(Position),
              typeof(DropDownButton), new PropertyMetadata(Position.Right, OnButtonPositionPropertyChanged));

        /// <summary>
        /// Identifies the ToggleButtonContentTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonContentTemplateProperty = DependencyProperty.Register("ToggleButtonContentTemplate", typeof(DataTemplate),
               typeof(DropDownButton), new PropertyMetadata(null, OnToggleButtonContentTemplatePropertyChanged));

        /// <summary>
        /// Identifies the ToggleButtonContent dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonContentProperty = DependencyProperty.Register("ToggleButtonContent", typeof(object),
               typeof(DropDownButton), new PropertyMetadata(null, OnToggleButtonContentPropertyChanged));

        /// <summary>
        /// Identifies the ContentTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate),
               typeof(DropDownButton), new PropertyMetadata(null, OnContentTemplatePropertyChanged));

        /// <summary>
        /// Identifies the Content dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object),
               typeof(DropDownButton), new PropertyMetadata(null, OnContentPropertyChanged));

        /// <summary>
        /// Identifies the PopupWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty = DependencyProperty.Register("PopupWidth",typeof(double?),
               typeof(DropDownButton), new PropertyMetadata(null, OnPopupWidthPropertyChanged));
  
        /// <summary>
        /// Identifies the PopupHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupHeightProperty = DependencyProperty.Register("PopupHeight", typeof(double?),
               typeof(DropDownButton), new PropertyMetadata(null, OnPopupHeightPropertyChanged));

        private Grid layout;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the button is clicked.
        /// </summary>
        [Category("Action")]
        public event EventHandler ButtonClick;

        /// <summary>
        /// Raises the ButtonClick event.
        /// </summary>
        protected virtual void OnButtonClick()
        {
            if (ButtonClick != null)
                ButtonClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when ButtonPosition property changes.
        /// </summary>
        public event EventHandler ButtonPositionChanged;

        /// <summary>
        /// Raises the ButtonPositionChanged event.
        /// </summary>
        protected virtual void OnButtonPositionChanged()
        {
            if (ButtonPositionChanged != null)
                ButtonPositionChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        #region CornerRadius methods

        private static void OnCornerRadiusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the CornerRadius property. This dependency property indicates corner radius of button element.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        # endregion

        #region ArrowBrush methods

        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the ArrowBrush property. This dependency property indicates the brush of arrow element.
        /// </summary>
        public Brush ArrowBrush
        {
            get { return (Brush)GetValue(ArrowBrushProperty); }
            set { SetValue(ArrowBrushProperty, value); }
        }
        # endregion

        #region ArrowVisibility methods

        private static void ArrowVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
                if (c.layout != null)
                    c.layout.Visibility = c.ArrowVisibility;
            }
        }

        /// <summary>
        /// Gets or sets the ArrowVisibility property. This dependency property indicates the visibility of arrow element.
        /// </summary>
        public Visibility ArrowVisibility
        {
            get { return (Visibility)GetValue(ArrowVisibilityProperty); }
            set { SetValue(ArrowVisibilityProperty, value); }
        }
        # endregion

        #region ButtonPosition methods

        private static void OnButtonPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.ApplyButtonPosition();
                
            }
        }

        /// <summary>
        /// Gives the arrow grid a fixed 16-pixel thickness on the docked side and lets the other
        /// dimension stretch (NaN). ButtonPositionChanged is raised only once the template grid
        /// exists.
        /// </summary>
        protected virtual void ApplyButtonPosition()
        {
            if (layout != null)
            {
                switch (this.ButtonPosition)
                {
                    case Position.Top:
                        layout.Height = 16;
                        layout.Width = double.NaN ;
                        layout.SetValue(DockPanel.DockProperty, Dock.Top);
                        break;
                    case Position.Left:
                        layout.Width = 16;
                        layout.Height = double.NaN;
                        layout.SetValue(DockPanel.DockProperty, Dock.Left);
                        break;
                    case Position.Right:
                        layout.Width= 16;
                        layout.Height = double.NaN;
                        layout.SetValue(DockPanel.DockProperty, Dock.Right);
                        break;
                    case Position.Bottom:
                        layout.Height = 16;
                        layout.Width = double.NaN;
                        layout.SetValue(DockPanel.DockProperty, Dock.Bottom);
                        break;
                }

                OnButtonPositionChanged();
            }
          }

        /// <summary>
        /// Gets or sets the ButtonPosition property. This dependency property indicates the button position of button.
        /// </summary>
        public Position ButtonPosition
        {
            get { return (Position)GetValue(ButtonPositionProperty); }
            set { SetValue(ButtonPositionProperty, value); }
        }

        #endregion

        internal bool IsMouseOver
        {
            // Counts the pointer as over the control when either this control's flag or test is
            // set.
            get { return isMouseOver || test; }
           
        }
  
        #region ToggleButtonContentTemplate methods

        private static void OnToggleButtonContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the ToggleButtonContentTemplate property. This dependency property indicates the datatemplate of content for toggle button element.
        /// </summary>
        public virtual DataTemplate ToggleButtonContentTemplate
        {
            get { return (DataTemplate)GetValue(ToggleButtonContentTemplateProperty); }
            set { SetValue(ToggleButtonContentTemplateProperty, value); }
        }
        # endregion
        #region ToggleButtonContent methods

        private static void OnToggleButtonContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the ToggleButtonContent property. This dependency property indicates the content for toggle button element.
        /// </summary>
        public virtual object ToggleButtonContent
        {
            get { return GetValue(ToggleButtonContentProperty); }
            set { SetValue(ToggleButtonContentProperty, value); }
        }
        # endregion
        #region ContentTemplate methods

        private static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the ContentTemplate property. This dependency property indicates the datatemplate of content for button element.
        /// </summary>
        public virtual DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
        # endregion
        #region Content methods

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton c = d as DropDownButton;
            if (c != null)
            {
            }
        }

        /// <summary>
        /// Gets or sets the Content property. This dependency property indicates the content for button element.
        /// </summary>
        public virtual object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        # endregion
        #endregion

        public DropDownButton()
        {
            this.DefaultStyleKey = typeof(DropDownButton);         
            this.IsEnabledChanged += DropDownButton_IsEnabledChanged;
            this.Loaded += DropDownButton_Loaded;
        }

        private void DropDownButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Dispose detaches the handlers first, so none is attached twice.
            Dispose();
            if (toggleButton != null)
            {
                toggleButton.Click += ToggleButton_Click;
                toggleButton.Unchecked += toggleButton_Unchecked;
                toggleButton.Checked += toggleButton_Checked;
                toggleButton.ButtonStateChanged += toggleButton_ButtonStateChanged;
                toggleButton.MouseEnter += toggleButton_MouseEnter;
                toggleButton.MouseLeave += toggleButton_MouseLeave;
            }
            this.IsEnabledChanged += DropDownButton_IsEnabledChanged;
            Unloaded += DropDownButton_Unloaded;
        }

        private void DropDownButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualState(false);
        }

        /// <summary>
        /// Handles a mouse down outside the popup, using PopupOutsideMouseDownAction when it is set.
        /// </summary>
        /// <param name="e">A System.Windows.Input.MouseButtonEventArgs that contains the event data.</param>
        protected override void ClosePopupOnOusideMouseDown(MouseButtonEventArgs e)
        {
            if (popupOutsideMouseDownAction == null)
            {
                base.ClosePopupOnOusideMouseDown(e);
                return;
            }

            PopupOutsideMouseDownAction(e);
        }

        private Action<MouseButtonEventArgs> popupOutsideMouseDownAction;
        public Action<MouseButtonEventArgs> PopupOutsideMouseDownAction
        {
            get
            {
                return popupOutsideMouseDownAction;
            }
            set
            {
                popupOutsideMouseDownAction = value;
            }
        }   
      
        /// <summary>
        /// Places and sizes the drop-down panel in host-window coordinates so it stays inside the
        /// window. Positions are worked out in screen pixels, then divided by the stretch ratios to
        /// get back to the control's local units. It does nothing until the popup, its child, the
        /// content border and OutsidePopup all exist.
        /// </summary>
        protected override void CalculatePopupBounds()
        {
            if (popup != null && popupChild != null && this.contentPresenterBorder != null && this.OutsidePopup != null)
            {
                Content content = Application.Current.Host.Content;
                double width = content.ActualWidth;
                double height = content.ActualHeight;

                // The explicit sizes are reset to NaN (auto) first, so a PopupWidth or PopupHeight
                // that has been cleared stops applying. The ActualWidth and ActualHeight read next
                // come from the last layout pass, not from these new values.
                popupChild.Height = double.NaN;
                popupChild.Width = double.NaN;

                if (PopupHeight.HasValue)
                    popupChild.Height = PopupHeight.Value;

                if (PopupWidth.HasValue)
                    popupChild.Width = PopupWidth.Value;

                double popupActualWidth = popupChild.ActualWidth;
                double popupActualHeight = popupChild.ActualHeight;

                // A zero-sized host (for example before the plug-in has a size) gives nothing to
                // fit into. Returning here also keeps the divisions below from using zero sizes.
                if (height == 0 || width == 0)
                    return;

                GeneralTransform generalTransform = null;

                // TransformToVisual throws when the border is not in the live visual tree. In that
                // case the drop-down is closed, and the null transform makes the method return.
                try
                {
                    generalTransform = this.contentPresenterBorder.TransformToVisual(null);//transforms the ddb content presenter to root coordinates

                }
                catch
                {
                    this.IsDropDownOpen = false;
                }

                if (generalTransform == null)
                    return;

                // Three unit points are mapped so that both the offset and the scale of the button
                // in root coordinates can be read. For example, under a 2x ScaleTransform, (1,0)
                // maps 2 pixels right of (0,0), which gives widthStretchRatio = 2.
                Point p0 = new Point(0, 0);
                Point p1 = new Point(1, 0);
                Point p2 = new Point(0, 1);

                Point outP0 = generalTransform.Transform(p0);
                Point outP1 = generalTransform.Transform(p1);
                Point outP2 = generalTransform.Transform(p2);

                double ddbX = outP0.X;
                double ddbY = outP0.Y;

                // Math.Abs keeps the ratios positive under mirroring. Rotation is not covered:
                // these are only the x and y components of the mapped unit vectors.
                double widthStretchRatio = Math.Abs(outP1.X - outP0.X);
                double heightStretchRatio = Math.Abs(outP2.Y - outP0.Y);

                double ddbActualHeight = this.ActualHeight * heightStretchRatio;

                double ddbActualWidth = this.ActualWidth * widthStretchRatio;
                // A collapsed button, or a zero scale, gives a zero size. Returning here also
                // keeps the later divisions by the stretch ratios from dividing by zero.
                if (ddbActualHeight == 0 || ddbActualWidth == 0)
                    return;

                popupActualWidth = (popupActualWidth * widthStretchRatio);
                popupActualHeight= (popupActualHeight * heightStretchRatio);

                // With no usable MaxDropDownHeight, the panel may take three fifths of the space
                // not used by the button. Example: host 800 high, button 40 high: (800 - 40) * 3 /
                // 5 = 456.
                double maxHeigthDrop = MaxDropDownHeight;
                if (Double.IsInfinity(maxHeigthDrop) || Double.IsNaN(maxHeigthDrop))
                    maxHeigthDrop = (height - ddbActualHeight) * 3 / 5;

                // The clamps run in this order: no wider than the host, no taller than the height
                // limit, no narrower than the button itself, and finally never wider than
                // MaxDropDownWidth. The last clamp can undo the "no narrower than the button"
                // rule.
                popupActualWidth = Math.Min(popupActualWidth, width);
                popupActualHeight = Math.Min(popupActualHeight, maxHeigthDrop);
                popupActualWidth = Math.Max(ddbActualWidth, popupActualWidth);

                if (popupActualWidth >= MaxDropDownWidth)
                    popupActualWidth = MaxDropDownWidth;

               
                double popupX = 0d;

                #region evaluate x
                // popupX is an offset relative to the button, not an absolute position. Left to
                // right: host 1000 wide, button at x 900, panel 300 wide gives 1000 - (300 + 900)
                // = -200, so the panel moves 200 pixels left. Right to left: the panel extends
                // leftwards and is shifted only when it would cross x 0.
                if (FlowDirection == FlowDirection.LeftToRight)
                {
                    if (width < (ddbX + popupActualWidth))
                    {
                        popupX = width - (popupActualWidth + ddbX);
                    }
                }
                else
                {
                    if (0 > (ddbX - popupActualWidth))
                        popupX = (ddbX - popupActualWidth);
                }
                #endregion

                #region evaluate y
                // The panel opens below the button by default. Example: host 600 high, button at y
                // 500 and 30 high, panel 200 high: 530 + 200 > 600, so it flips above, to y 300.
                bool onTop = true;
                double popupY = ddbY + ddbActualHeight;

                if (height < (popupY + popupActualHeight))
                {
                    onTop = false;
                    popupY = ddbY - popupActualHeight;

                    // If the panel does not fit above either, it goes on whichever side has more
                    // room. That is below when the button sits in the upper half of the free
                    // height. On that side it may still overflow, which the height cap that
                    // follows limits.
                    if (popupY < 0)
                    {
                        if (ddbY < (height - ddbActualHeight) / 2)
                        {
                            onTop = true;
                            popupY = ddbY + ddbActualHeight;
                        }
                        else
                        {
                            onTop = false;
                            popupY = ddbY - popupActualHeight;
                        }
                    }
                } 

                // Tightens the height cap to the room actually left on the chosen side: from
                // popupY to the bottom of the host when below, or the button's y when above. A
                // panel with zero measured height leaves the cap unchanged.
                if (popupActualHeight != 0)
                    if (onTop)
                        maxHeigthDrop = Math.Min(height - popupY, maxHeigthDrop);
                    else
                        maxHeigthDrop = Math.Min(ddbY, maxHeigthDrop);

                #endregion

                #region Set Popup Properties

                // OutsidePopup is made to cover the whole host in local units and is then shifted
                // back by the button's root offset. Its origin is then the host's top-left corner,
                // even though the popup itself sits at the button.
                popup.HorizontalOffset = 0;
                popup.VerticalOffset = 0;
                this.OutsidePopup.Width = width / widthStretchRatio;
                this.OutsidePopup.Height = height / heightStretchRatio;

                Matrix trans = Matrix.Identity;
                trans.OffsetX -= outP0.X / widthStretchRatio;
                trans.OffsetY -= outP0.Y / heightStretchRatio;
                MatrixTransform translationTransform = new MatrixTransform();
                translationTransform.Matrix = trans;

                this.OutsidePopup.RenderTransform = translationTransform;
                // The panel is kept at least as wide and as tall as the button, in local units.
                // MaxWidth is the host width, never below the button width, and then capped by
                // MaxDropDownWidth.
                double w = ddbActualWidth / widthStretchRatio;
                popupChild.MinWidth =w ;
                popupChild.MaxWidth = Math.Max(w, width / widthStretchRatio);
                popupChild.MaxWidth = Math.Min(popupChild.MaxWidth, MaxDropDownWidth);
                popupChild.MinHeight = ddbActualHeight / heightStretchRatio; 
                // Math.Max keeps MaxHeight from going negative when the button sits below the
                // bottom edge of the host.
                popupChild.MaxHeight = Math.Max(0, maxHeigthDrop / heightStretchRatio);
                popupChild.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                popupChild.VerticalAlignment = VerticalAlignment.Top;

                // An explicit PopupPosition overrides the placement chosen above. Left and Right
                // align the panel's top with the button. Top puts the panel's bottom at the
                // button's top.
                switch (this.PopupPosition)
                {
                    case PopupPosition.Left:
                        popupX = - popupActualWidth ;
                        popupY = ddbY;
                        break;
                    case PopupPosition.Right:
                        popupX = ddbActualWidth;
                        popupY = ddbY;
                        break;
                    case PopupPosition.Top:
                        popupY = ddbY - popupActualHeight;
                        break;
                    case PopupPosition.Bottom:
                        popupY = ddbY + ddbActualHeight;
                        break;
                }

                // The offsets are converted back to local units. The top is taken relative to the
                // button's y, because the Canvas origin already follows the button.
                Canvas.SetLeft(popupChild, popupX / widthStretchRatio);
                Canvas.SetTop(popupChild, (popupY - ddbY) / heightStretchRatio);
                #endregion
            }
        }

        private static void OnPopupWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton comboBox = (DropDownButton)d;
           
        }

        /// <summary>
        /// Gets or sets the popup width. This is a dependency property.
        /// </summary>
        public double? PopupWidth
        {
            get { return (double?)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        private static void OnPopupHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton comboBox = (DropDownButton)d;

        }

        /// <summary>
        /// Gets or sets the popup height. This is a dependency property.
        /// </summary>
        public double? PopupHeight
        {
            get { return (double?)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }

        /// <summary>
        /// Walks up from the focused element through visual parents, then falls back to logical
        /// parents. This way focus inside a popup, which has no visual parent path to the control,
        /// still counts as being within it.
        /// </summary>
        internal bool HasFocus()
        {
            DependencyObject element = FocusManager.GetFocusedElement() as DependencyObject;
         
            while (element != null)
            {
                if (object.ReferenceEquals(element,this))
                    return true;

                DependencyObject tempElement = VisualTreeHelper.GetParent(element);
                if (tempElement == null)
                {
                    FrameworkElement fe = element as FrameworkElement;
                    if (fe != null)
                        tempElement = fe.Parent;
                }
                    
                element = tempElement;

            }
            return false;
        }  
       
        /// <summary>
        ///When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate().
        ///In simplest terms, this means the method is called just before a UI element displays in an application.
        ///For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            popupBorder = GetTemplateChild(PopupBorderName) as Border;
            var popupBorderChild = GetTemplateChild("PopupBorderChild");

            layout = GetTemplateChild(LayoutName) as Grid;
            // The template starts closed. Any state set before the template was applied is reset
            // here, and the toggle and popup are synced through OnIsDropDownOpenChanged.
            this.IsDropDownOpen = false;

            toggleButton = GetTemplateChild(ButtonName) as ToggleButton;
            this.contentPresenterBorder = GetTemplateChild(ContentPresenterBorderName) as FrameworkElement;
            this.contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            if (this.contentPresenter!= null)
            {
                // Keeps whatever content the template put in the presenter, so it can be told
                // apart from the user's Content.
                emptyContent = this.contentPresenter.Content as FrameworkElement;
            }

            if (toggleButton != null )
            {
                // The toggle's own backgrounds are made transparent, so only the control's visual
                // states show pressed and hover. It is also removed from the tab order, so the
                // control takes focus as a single unit.
                toggleButton.BackgroundPressed = new SolidColorBrush(Colors.Transparent);
                toggleButton.BackgroundHighlight = new SolidColorBrush(Colors.Transparent);
                toggleButton.Background = new SolidColorBrush(Colors.Transparent);
                toggleButton.IsTabStop = false;
                toggleButton.Click += ToggleButton_Click;
                toggleButton.Unchecked += toggleButton_Unchecked;
                toggleButton.Checked += toggleButton_Checked;
                toggleButton.ButtonStateChanged += toggleButton_ButtonStateChanged;
                toggleButton.MouseEnter += toggleButton_MouseEnter;
                toggleButton.MouseLeave += toggleButton_MouseLeave;
            }
           
            // Handlers are detached when the control is unloaded. If the same control is reloaded,
            // they are attached again when it is loaded.
            Unloaded += DropDownButton_Unloaded;
            ApplyButtonPosition();
        }
       
        private void DropDownButton_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            if (toggleButton != null)
            {
                toggleButton.Click -= ToggleButton_Click;
                toggleButton.Unchecked -= toggleButton_Unchecked;
                toggleButton.Checked -= toggleButton_Checked;
                toggleButton.ButtonStateChanged -= toggleButton_ButtonStateChanged;
                toggleButton.MouseEnter -= toggleButton_MouseEnter;
                toggleButton.MouseLeave -= toggleButton_MouseLeave;
            }
            this.IsEnabledChanged -= DropDownButton_IsEnabledChanged;
            Unloaded -= DropDownButton_Unloaded;
        }

        void toggleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            ChangeVisualState(true);
        }

        void toggleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            ChangeVisualState(true);
        }

        /// <summary>
        /// While the inner toggle button is held, it captures the mouse, so the press still ends
        /// with a release when the pointer is dragged off. isTogglePressed records that the press
        /// started on the toggle, so only that release clears isPressed.
        /// </summary>
        void toggleButton_ButtonStateChanged(object sender, EventArgs e)
        {
            if (toggleButton.IsPressed)
            {
                isTogglePressed = true;
                toggleButton.CaptureMouse();
                isMouseDown = true;
            }
            else
            {
                toggleButton.ReleaseMouseCapture();
                isMouseDown = false;
                if (isTogglePressed)
                {
                    this.isPressed = false;
                    this.isTogglePressed = false;
                }
            }

            ChangeVisualState(true);
        }

        void toggleButton_Checked(object sender, EventArgs e)
        {
            isPressed = true;
            ChangeVisualState(true);
        }

        void toggleButton_Unchecked(object sender, EventArgs e)
        {
            isPressed = false;
            ChangeVisualState(true);
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.KeyDown event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape closes the drop-down. The key is then still passed to the base class.
            if (e.Key == Key.Escape)
            {
                this.IsDropDownOpen = false;
            }
            base.OnKeyDown(e);
        }  

        /// <summary>
        /// Handles ToggleButton's Click event to open or close the popup and raise the ButtonClick event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args</param>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsEnabled)
            {
                // Only clicks raised by the template's toggle button, or raised on the control
                // itself, open the drop-down and raise ButtonClick. Clicks bubbling up from nested
                // content are ignored.
                if (e.OriginalSource == this || sender == this.toggleButton)
                {
                    ToggleOpenedState();
                    OnButtonClick();
                }
            }
        }
 
        /// <summary>
        /// Changes whether or not the Popup is open or closed.
        /// </summary>
        private void ToggleOpenedState()
        {
            Focus(); 
            // The drop-down follows the toggle's checked state, and an indeterminate (null) value
            // counts as closed. Focus is taken first, so an outside-click handler tied to focus
            // sees the control as focused.
            this.IsDropDownOpen = toggleButton.IsChecked.HasValue ? toggleButton.IsChecked.Value : false; 
        }

        /// <summary>
        /// Raises the <see cref="UIElement.GotFocus"/> event.
        /// </summary>
        /// <param name="e">A <see cref="RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            FocusChanged(HasFocus());
        }  


        /// <summary>
        /// Opens or closes the drop-down area when the IsDropDownOpen value changes.
        /// </summary>
        /// <param name="isDropDownOpen">The new value for IsDropDownOpen.</param>
        protected override void OnIsDropDownOpenChanged(bool isDropDownOpen)
        {
            // Bounds are computed before the Opening event, so handlers see the final size. A
            // cancelled open leaves the popup closed and the toggle unchecked. The visual state is
            // still refreshed afterwards.
            if (isDropDownOpen)
            {
                CalculatePopupBounds();
                CancelEventArgs cancelEventArgs = new CancelEventArgs();
                OnDropDownOpening(cancelEventArgs);
                if (!cancelEventArgs.Cancel)
                {
                    if (popup != null)
                        popup.IsOpen = true;
                    if (toggleButton != null)
                        toggleButton.IsChecked = true;
                    OnDropDownOpened(EventArgs.Empty);


                }
            }
            else
            {
                // The close time is recorded even when the close is cancelled. The 200 ms check in
                // OnMouseLeftButtonUp therefore also suppresses a click that follows a cancelled
                // close.
                closedDateTime = DateTime.Now;
                CancelEventArgs cancelEventArgs = new CancelEventArgs();
                OnDropDownClosing(cancelEventArgs);
                if (!cancelEventArgs.Cancel)
                {
                    // The toggle is unchecked before the popup closes, which mirrors the opening
                    // order.
                    if (toggleButton != null)
                        toggleButton.IsChecked = false;
                    if (popup != null)
                        popup.IsOpen = false;
                    OnDropDownClosed(EventArgs.Empty);

                }
            }
            ChangeVisualState(true);
        }  

        /// <summary>
        /// When overridden in a derived class, is invoked whenever an unhandled System.Windows.UIElement.MouseEnter attached event reaches an 
        /// element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The System.Windows.Input.MouseEventArgs that contains the event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // While the inner toggle is pressed, its own state handler drives the visual state, so
            // entering here changes nothing.
            if (toggleButton.IsPressed)
                return;
            isMouseOver = true;
            if (isMouseDown)
                isPressed = true;
            ChangeVisualState(true);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever an unhandled System.Windows.UIElement.MouseMove attached event reaches an 
        /// element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The System.Windows.Input.MouseEventArgs that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point mousePosition = e.GetPosition(this);
            isMouseOver = false;
            // With the mouse captured, moves keep arriving when the pointer is outside. Bounds are
            // checked here so the pressed look disappears outside the control and comes back on
            // re-entry while the button is still down.
            if (mousePosition.X < 0 || mousePosition.X > ActualWidth || mousePosition.Y < 0 || mousePosition.Y > ActualHeight)
                isPressed = false;
            if (mousePosition.X >= 0 && mousePosition.X <= ActualWidth && mousePosition.Y >= 0 && mousePosition.Y <= ActualHeight)
            {
                isMouseOver = true;
                if (isMouseDown)
                    isPressed = true;
            }
            ChangeVisualState(true);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever an unhandled System.Windows.UIElement.MouseLeave attached event reaches an 
        /// element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The System.Windows.Input.MouseEventArgs that contains the event data.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
            // Only a press in progress is cancelled on leave. A pressed state caused by an open
            // drop-down is kept, because ChangeVisualState also checks IsDropDownOpen.
            if (isMouseDown)
                this.isPressed = false;
            ChangeVisualState(true);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked when the MouseLeftButtonUp event is raised on this element.
        /// </summary>
        /// <param name="e">The System.Windows.Input.MouseButtonEventArgs that contains the event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.ReleaseMouseCapture();
            isMouseDown = false;
            if (!e.Handled)
            {
                // A mouse-up that comes within 200 ms of the drop-down closing is treated as the
                // same click that closed it. Without this check, that click would open the panel
                // again right away.
                var currentDifferenceInTimeSpan = DateTime.Now - closedDateTime;
                if (currentDifferenceInTimeSpan.TotalMilliseconds < 200)
                {
                    isPressed = false;
                    ChangeVisualState(true);
                    return;
                }

                Point mousePosition = e.GetPosition(this);
                // The event is marked handled before Focus(), so parent elements do not also act
                // on this release.
                e.Handled = true;
                Focus();
                bool change = false;
                // The arrow strip is a fixed 16 pixels, matching the size ApplyButtonPosition
                // gives the layout grid. Only a release inside that strip opens the drop-down; a
                // release on the content area just restores the visual state.
                switch (this.ButtonPosition)
                {
                    case Position.Right:
                        if (mousePosition.X >= this.ActualWidth - 16 && mousePosition.X <= this.ActualWidth && mousePosition.Y >= 0 && mousePosition.Y <= this.ActualHeight)
                        {
                           change = true;
                        }
                        break;
                    case Position.Left:
                        if ( mousePosition.X >= 0 && mousePosition.X <= 16 && mousePosition.Y >= 0 && mousePosition.Y <= this.ActualHeight)
                        {
                          change = true;
                        }
                        break;
                    case Position.Top:
                        if (mousePosition.X >= 0 && mousePosition.X <= this.ActualWidth && mousePosition.Y >= 0 && mousePosition.Y <= 16)
                        {
                           change = true;
                        }
                        break;
                    case Position.Bottom:
                        if (mousePosition.X >= 0 && mousePosition.X <= this.ActualWidth && mousePosition.Y >= this.ActualHeight - 16 && mousePosition.Y <= this.ActualHeight)
                        {
                          change = true;
                        }
                        break;
                }
               
                if (change)
                    this.IsDropDownOpen = true;
            }

            // The pressed look is cleared on every release, including one over the content area.
            this.isPressed = false;
            ChangeVisualState(true);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever an unhandled System.Windows.UIElement.MouseLeftButtonDown attached event reaches an 
        /// element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The System.Windows.Input.MouseButtonEventArgs that contains the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.isPressed = true;
            isMouseDown = true;
            // Capturing the mouse makes sure OnMouseLeftButtonUp runs even when the button is
            // released outside the control. This resets isMouseDown.
            this.CaptureMouse();
            ChangeVisualState(true);
        }      

        #region Visual state functionality
        /// <summary>
        /// Changes visual state of the button based on the current state.
        /// </summary>
        /// <param name="useTransitions">Specifies if state should go to new state via a transition.</param>
        /// <remarks>
        /// This method checks several properties (in sequences) to determine what state button should
        /// go to: Disabled - Pressed - MouseOver - Normal.
        /// </remarks>
       
        private void ChangeVisualState(bool useTransitions)
        {
            // Priority is Disabled, then Pressed (a held press or an open drop-down), then
            // MouseOver, then a checked toggle, then Normal. The control and its toggle button are
            // always moved to the same state.
            if (toggleButton == null)
                return;
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else
            {
                if (toggleButton.IsPressed || this.isPressed || this.IsDropDownOpen)
                {
                    VisualStateManager.GoToState(this, "Pressed", useTransitions);
                    VisualStateManager.GoToState(toggleButton, "Pressed", useTransitions);
                }
                else if (isMouseOver || toggleButton.IsMouseOver)
                {
                    VisualStateManager.GoToState(this, "MouseOver", useTransitions);
                    VisualStateManager.GoToState(toggleButton, "MouseOver", useTransitions);
                }

                else if (toggleButton.IsPressed ||  toggleButton.IsChecked.Value)
                {
                    VisualStateManager.GoToState(this, "Pressed", useTransitions);
                    VisualStateManager.GoToState(toggleButton, "Pressed", useTransitions);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Normal", useTransitions);
                    VisualStateManager.GoToState(toggleButton, "Normal", useTransitions);
                }
            }
        }
        #endregion
    }
}
