/*
 * Turns a templated Silverlight control into a drop-down host whose content lives in the template
 * part named by PopupName, with IsDropDownOpen as the single switch. OnApplyTemplate builds the
 * open and close commands and moves the Popup's child into a new canvas, behind which it places a
 * transparent canvas that covers the window and closes the drop-down when clicked. It also hooks
 * key, focus, mouse and size events. Every change of IsDropDownOpen goes to
 * OnIsDropDownOpenChanged, which sizes and places the content with CalculatePopupBounds when
 * opening, raises the cancelable opening or closing event, toggles Popup.IsOpen and then raises
 * the opened or closed event. OnApplyTemplate must run before the commands exist or any bounds can
 * be computed.
 */
namespace RalleLio.Silverlight.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;

    /// <summary>
    /// Defines a control which can provide popup functionality
    /// </summary>
    public class PopupBase : Control, IEditorBase
    {
        /// <summary>
        /// Defines a custom command that is used to invoke an action
        /// </summary>
        private class PopupCommand : ICommand
        {
            /// <summary>
            /// Evaluated anew on every CanExecute call; the result is compared against
            /// canExecuteCache to detect changes.
            /// </summary>
            private Func<object, bool> canExecute;
            private Action<object> executeAction;
            /// <summary>
            /// Starts false, so the first CanExecute that returns true raises CanExecuteChanged
            /// once.
            /// </summary>
            private bool canExecuteCache = false;

            /// <summary>
            /// Occurs when changes occur that affect whether or 
            /// not the command should execute.
            /// </summary>
            public event System.EventHandler CanExecuteChanged = delegate { };

            /// <summary>
            /// Creates a new instance of the <see cref="PopupCommand"/> class.
            /// </summary>
            /// <param name="executeAction">the method that is assigned to be invoked on executing the commmand</param>
            /// <param name="canExecute">the method that is assigned to be invoked on command execution to check whether the command can execute</param>
            public PopupCommand(Action<object> executeAction, Func<object, bool> canExecute)
            {
                this.executeAction = executeAction;
                this.canExecute = canExecute;
            }

            /// <summary>
            /// Checks whether the command can execute and triggers 
            /// <see cref="CanExecuteChanged"/> if needed
            /// </summary>
            /// <param name="parameter">the parameter defined in the binding</param>
            /// <returns>true if the command can execute, false otherwise</returns>
            public bool CanExecute(object parameter)
            {
                // There is no separate invalidation path, so a change in the delegate's answer is
                // only noticed when something calls CanExecute.
                bool tempCanExecute = canExecute(parameter);
                if (canExecuteCache != tempCanExecute)
                {
                    canExecuteCache = tempCanExecute;
                    // The cache is updated before the event is raised, so a listener that calls
                    // CanExecute again from its handler sees an unchanged value and does not raise
                    // the event a second time.
                    CanExecuteChanged(this, new EventArgs());
                }
                return canExecuteCache;
            }

            /// <summary>
            /// Executes the command
            /// </summary>
            /// <param name="parameter">the parameter defined in the binding</param>
            public void Execute(object parameter)
            {
                // The delegate is called directly, with no CanExecute check first.
                executeAction(parameter);
            }
        }

        /// <summary>
        /// The name of the Popup part 
        /// </summary>
        protected const string PopupName = "Popup";

        /// <summary>
        /// The name of the PopupBorder part
        /// </summary>
        protected const string PopupBorderName = "PopupBorder";

        /// <summary>
        /// Identifies the <see cref="PopupBase.OpenPopupCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenPopupCommandProperty =
                DependencyProperty.Register(
                        "OpenPopupCommand",
                        typeof(ICommand),
                        typeof(PopupBase),
                        null);

        /// <summary>
        /// Identifies the <see cref="PopupBase.ClosePopupCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClosePopupCommandProperty =
                DependencyProperty.Register(
                        "ClosePopupCommand",
                        typeof(ICommand),
                        typeof(PopupBase),
                        null);

        /// <summary>
        /// Identifies the <see cref="PopupBase.PopupPosition"/> dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty PopupPositionProperty =
                DependencyProperty.Register(
                        "PopupPosition",
                        typeof(PopupPosition),
                        typeof(PopupBase),
                        new PropertyMetadata(PopupPosition.Auto));

        /// <summary>
        /// Identifies the <see cref="PopupBase.IsDropDownOpen"/> dependency
        /// property
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
                DependencyProperty.Register(
                        "IsDropDownOpen",
                        typeof(bool),
                        typeof(PopupBase),
                        new PropertyMetadata(new PropertyChangedCallback(OnIsDropDownOpenChanged)));

        /// <summary>
        /// Identifies the <see cref="PopupBase.MaxDropDownHeight"/> dependency
        /// property
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty =
                DependencyProperty.Register(
                        "MaxDropDownHeight",
                        typeof(double),
                        typeof(PopupBase),
                            new PropertyMetadata(double.PositiveInfinity, new PropertyChangedCallback(OnMaxDropDownHeightChanged)));

        /// <summary>
        /// Identifies the <see cref="PopupBase.MaxDropDownWidth"/> dependency
        /// property
        /// </summary>
        public static readonly DependencyProperty MaxDropDownWidthProperty =
                DependencyProperty.Register(
                        "MaxDropDownWidth",
                        typeof(double),
                        typeof(PopupBase),
                            new PropertyMetadata(double.PositiveInfinity, new PropertyChangedCallback(OnMaxDropDownWidthChanged)));

        /// <summary>
        /// Gets or sets the OpenPopupCommand.
        /// </summary>
        [DescriptionAttribute("Gets or sets the OpenPopupCommand.")]
        [CategoryAttribute("Behavior")]
        public ICommand OpenPopupCommand
        {
            get { return (ICommand)GetValue(OpenPopupCommandProperty); }
            // The setter is internal, so outside the assembly the command can only be read or
            // bound to. OnApplyTemplate assigns it, so it is null until a template is applied, and
            // it stays null inside a design tool.
            internal set { SetValue(OpenPopupCommandProperty, value); }
        }

        /// <summary>
        /// Method that is invoked when the OpenPopupCommand.Execute is raised.
        /// </summary>
        /// <param name="parameter">command parameter</param>
        private void ExecuteOpenPopupCommand(object parameter)
        {
            if (this != null)
            {
                // Dependency property callbacks fire only when the value actually changes, so
                // executing this while the drop-down is already open does nothing.
                this.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Method that is invoked when the OpenPopupCommand.CanExecute is raised
        /// </summary>
        /// <param name="parameter">command parameter</param>
        /// <returns>true if execute is possible</returns>
        protected virtual bool CanExecuteCommand(object parameter)
        {
            // Both commands share this check, so unless a subclass overrides it, neither command
            // is ever reported as disabled.
            return true;
        }

        /// <summary>
        /// Gets or sets the ClosePopupCommand.
        /// </summary>
        [DescriptionAttribute("Gets or sets the ClosePopupCommand.")]
        [CategoryAttribute("Behavior")]
        public ICommand ClosePopupCommand
        {
            get { return (ICommand)GetValue(ClosePopupCommandProperty); }
            // Like OpenPopupCommand, this is assigned only in OnApplyTemplate.
            internal set { SetValue(ClosePopupCommandProperty, value); }
        }

        /// <summary>
        /// Method that is invoked when the ClosePopupCommand.Execute is raised
        /// </summary>
        /// <param name="parameter">command parameter</param>
        private void ExecuteClosePopupCommand(object parameter)
        {
            if (this != null)
            {
                // Goes through the property, so DropDownClosing can still cancel the close.
                this.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Describes the position of the popup in the composer panel
        /// </summary>
        [CategoryAttribute("Behavior")]
        public PopupPosition PopupPosition
        {
            get { return (PopupPosition)GetValue(PopupPositionProperty); }
            set { SetValue(PopupPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop down is open or its not.
        /// </summary>
        [CategoryAttribute("Behavior")]
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            // Each real change runs OnIsDropDownOpenChanged through the registered callback.
            // Setting the value it already has does not.
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Notifies a control that one of its child controls received the
        /// keyboard.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // EditorKeyPressed subscribers see the key before the base Control handling runs. This
            // is also the path that key presses forwarded from the popup content take.
            this.OnEditorKeyPressed(e);
            base.OnKeyDown(e);
        }

        #region IEditorBase Members

        /// <summary>
        /// Occurs when a key which is part of the editor definition is pressed
        /// </summary>
        public event EventHandler<KeyEventArgs> EditorKeyPressed;

        /// <summary>
        /// Fires the <see cref="PopupBase.EditorKeyPressed"/> event
        /// </summary>
        /// <param name="args">the event args that are passed to the <see cref="PopupBase.EditorKeyPressed"/> event</param>
        protected virtual void OnEditorKeyPressed(KeyEventArgs args)
        {
            // Without subscribers the event field is null, so the check avoids a
            // NullReferenceException.
            if (EditorKeyPressed != null)
            {
                EditorKeyPressed(this, args);
            }
        }

        #endregion IEditorBase Members

        /// <summary>
        /// Occurs when the DropDown is being opened.
        /// </summary>
        public event EventHandler<CancelEventArgs> DropDownOpening;

        /// <summary>
        /// Occurs when the DropDown is being closed
        /// </summary>
        public event EventHandler<CancelEventArgs> DropDownClosing;

        /// <summary>
        /// Fires the <see cref="PopupBase.DropDownOpening"/> event
        /// </summary>
        /// <param name="args">the event data arguments</param>
        protected virtual void OnDropDownOpening(CancelEventArgs args)
        {
            // Listeners may set Cancel on args; OnIsDropDownOpenChanged reads it afterwards to
            // decide whether to open the popup.
            if (DropDownOpening != null)
            {
                DropDownOpening(this, args);
            }
        }

        /// <summary>
        /// Represents method that is invoked when a control implements HasFocus
        /// so the Popup fires the right event.
        /// </summary>
        /// <returns>true if the popup content is focused, false otherwise</returns>
        internal bool HasFocus()
        {
            // If nothing has focus, or the focused object is not a DependencyObject, o is null and
            // the method returns false right away.
            DependencyObject o = FocusManager.GetFocusedElement() as DependencyObject;
            while (o != null)
            {
                if (object.ReferenceEquals(o, this))
                {
                    return true;
                }

                // Visual parents are tried first. Content shown in a Popup has its own visual tree
                // with no visual parent at its root, so the logical Parent fallback is what lets
                // the walk climb from the popup content back up to this control.
                DependencyObject parent = VisualTreeHelper.GetParent(o);
                if (parent == null)
                {
                    FrameworkElement element = o as FrameworkElement;
                    if (element != null)
                    {
                        parent = element.Parent;
                    }
                }
                // When neither a visual nor a logical parent exists, o becomes null and the loop
                // ends with false.
                o = parent;
            }
            return false;
        }

        /// <summary>
        /// Fires the <see cref="PopupBase.DropDownClosing"/> event
        /// </summary>
        /// <param name="args">the event data arguments</param>
        protected virtual void OnDropDownClosing(CancelEventArgs args)
        {
            // Same contract as OnDropDownOpening: a Cancel set here keeps Popup.IsOpen unchanged.
            if (DropDownClosing != null)
            {
                DropDownClosing(this, args);
            }
        }

        /// <summary>
        /// Occurs when the DropDown is closed
        /// </summary>
        public event EventHandler DropDownClosed;

        /// <summary>
        /// Occurs when the DropDown has been opened
        /// </summary>
        public event EventHandler DropDownOpened;


        /// <summary>
        /// Gets or sets the maximum height of the popup content
        /// </summary>
        public double MaxDropDownHeight
        {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            // A change runs CalculatePopupBounds. The default of PositiveInfinity (or NaN) makes
            // CalculatePopupBounds derive a limit from the window height instead.
            set { SetValue(MaxDropDownHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width of the popup content
        /// </summary>
        public double MaxDropDownWidth
        {
            get { return (double)GetValue(MaxDropDownWidthProperty); }
            // Compared against the width in root coordinates and also used as a cap on
            // popupChild.MaxWidth; a change recomputes the bounds.
            set { SetValue(MaxDropDownWidthProperty, value); }
        }

        /// <summary>
        /// A transparent canvas sized to the whole plugin content, placed behind popupChild inside
        /// the popup, so a click anywhere outside the drop-down content lands on it.
        /// </summary>
        protected Canvas OutsidePopup;
        /// <summary>
        /// The "Popup" template part, or null when the template has no such part or it is not a
        /// Popup. Every method that uses it checks for null.
        /// </summary>
        protected Popup popup;
        /// <summary>
        /// The Popup's original child. It is re-parented into PopupChildCanvas and is the element
        /// that CalculatePopupBounds sizes and positions.
        /// </summary>
        protected FrameworkElement popupChild;
        /// <summary>
        /// Becomes the new Popup.Child and holds OutsidePopup and popupChild, so both can be
        /// positioned with Canvas coordinates.
        /// </summary>
        protected Canvas PopupChildCanvas;
        protected bool popupFlag;
        /// <summary>
        /// Tracks the mouse entering and leaving popupChild through the MouseEnter and MouseLeave
        /// handlers.
        /// </summary>
        protected bool isMouseOverPopup;
        protected Border popupBorder;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Inside a design tool the commands stay null and no popup wiring is done, so the
            // template renders as plain layout.
            if (DesignerProperties.IsInDesignTool)
            {
                return;
            }
            // New command instances are created each time a template is applied, and both delegate
            // their enablement to CanExecuteCommand.
            this.ClosePopupCommand = new PopupCommand(new Action<object>(this.ExecuteClosePopupCommand), new Func<object, bool>(this.CanExecuteCommand));
            this.OpenPopupCommand = new PopupCommand(new Action<object>(this.ExecuteOpenPopupCommand), new Func<object, bool>(this.CanExecuteCommand));
            // The "as" cast turns a missing or wrongly typed part into null, and the rest of the
            // setup then skips the popup-related steps.
            this.popup = base.GetTemplateChild(PopupName) as Popup;
            if (this.popup != null)
            {
                this.popupChild = this.popup.Child as FrameworkElement;
                this.OutsidePopup = new Canvas();
            }
            else
            {
                this.popupChild = null;
                this.OutsidePopup = null;
            }
            if (this.OutsidePopup != null)
            {
                // A transparent brush, unlike a null background, makes the canvas hit-testable, so
                // it receives clicks in areas where it draws nothing.
                this.OutsidePopup.Background = new SolidColorBrush(Colors.Transparent);
                this.OutsidePopup.MouseLeftButtonDown += new MouseButtonEventHandler(this.OutsidePopup_MouseDown);
            }
            // Forwards key presses to OnKeyDown, and through it to EditorKeyPressed. Popup content
            // is not inside this control's visual tree, so its key events do not bubble here on
            // their own. Events whose sender is this control are skipped because the OnKeyDown
            // override already handles them.
            KeyEventHandler keyDownEvent = delegate(object sender, KeyEventArgs e)
            {
                if (!object.ReferenceEquals(sender, this))
                {
                    this.OnKeyDown(e);
                }
            };
            base.KeyDown += keyDownEvent;
            // Resizing the host control changes the drop-down's minimum width and its placement,
            // so the bounds are recomputed.
            base.SizeChanged += new SizeChangedEventHandler(this.PopupChild_SizeChanged);
            if (this.popupChild != null)
            {
                this.popupChild.KeyDown += keyDownEvent;
                this.popupChild.GotFocus += new RoutedEventHandler(this.PopupChild_GotFocus);
                this.popupChild.LostFocus += new RoutedEventHandler(this.PopupChild_LostFocus);
                this.popupChild.MouseEnter += new MouseEventHandler(this.PopupChild_MouseEnter);
                this.popupChild.MouseLeave += new MouseEventHandler(this.PopupChild_MouseLeave);
                // The content's own size drives the drop-down's size, so any change in it
                // recomputes the bounds.
                this.popupChild.SizeChanged += new SizeChangedEventHandler(this.PopupChild_SizeChanged);
                this.PopupChildCanvas = new Canvas();
            }
            else
            {
                this.PopupChildCanvas = null;
            }
            if ((this.PopupChildCanvas != null) && (this.OutsidePopup != null))
            {
                // The Popup's child is replaced first, which detaches popupChild from the Popup.
                // Only then can popupChild be added to another panel, because an element can have
                // only one parent.
                this.popup.Child = this.PopupChildCanvas;
                // OutsidePopup is added before popupChild, so it sits underneath in z-order.
                // Clicks on the content reach popupChild, and clicks anywhere else reach
                // OutsidePopup.
                this.PopupChildCanvas.Children.Add(this.OutsidePopup);
                this.PopupChildCanvas.Children.Add(this.popupChild);
            }
        }
        private void OutsidePopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.ClosePopupOnOusideMouseDown(e);
        }
        /// <summary>
        /// This is virtual so a subclass can decide differently. The base version closes on any
        /// left click outside the content.
        /// </summary>
        protected virtual void ClosePopupOnOusideMouseDown(MouseButtonEventArgs e)
        {
            this.IsDropDownOpen = false;
        }
        /// <summary>
        /// This only ever closes the drop-down; gaining focus never opens it.
        /// </summary>
        protected void FocusChanged(bool hasFocus)
        {
            if (!hasFocus)
            {
                this.IsDropDownOpen = false;
            }
        }
        private void PopupChild_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus moving between elements inside the popup content raises GotFocus and
            // LostFocus, so both handlers ask HasFocus whether focus is still within this control
            // or its popup, instead of trusting the event alone.
            this.FocusChanged(this.HasFocus());
        }
        private void PopupChild_LostFocus(object sender, RoutedEventArgs e)
        {
            this.FocusChanged(this.HasFocus());
        }
        private void PopupChild_MouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOverPopup = true;
        }
        private void PopupChild_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOverPopup = false;
        }
        /// <summary>
        /// Sizes and places popupChild in root (window) coordinates, then divides by the control's
        /// scale so it can set Canvas positions and limits in the control's local units. Nothing
        /// happens unless the popup, its child and OutsidePopup all exist.
        /// </summary>
        protected virtual void CalculatePopupBounds()
        {
            if ((((this.popup != null) && (this.popupChild != null)) && ((this.OutsidePopup != null))))
            {
                Content content = Application.Current.Host.Content;
                double num = content.ActualWidth;
                double num2 = content.ActualHeight;
                // Explicit Width and Height are cleared to automatic size, so the content's
                // measured size, and not a pinned value, decides the drop-down size.
                this.popupChild.Height = double.NaN;
                this.popupChild.Width = double.NaN;
                double actualWidth = this.popupChild.ActualWidth;
                double actualHeight = this.popupChild.ActualHeight;
                // Before the plugin has a size, the content reports zero and no placement is
                // attempted.
                if ((num2 != 0.0) && (num != 0.0))
                {
                    GeneralTransform transform = null;
                    try
                    {
                        // Maps this control to root coordinates. If the control is not in the
                        // visual tree the call throws; the catch then closes the drop-down, and
                        // transform stays null so nothing else is changed.
                        transform = this.TransformToVisual(null);
                    }
                    catch
                    {
                        this.IsDropDownOpen = false;
                    }
                    if (transform != null)
                    {
                        Point point = new Point(0.0, 0.0);
                        Point point2 = new Point(1.0, 0.0);
                        Point point3 = new Point(0.0, 1.0);
                        // Transforming the origin and unit points gives the control's root
                        // position and its scale on each axis. For example, a control at (100, 50)
                        // drawn at double size maps (1, 0) to (102, 50), so num9 is 2.
                        Point point4 = transform.Transform(point);
                        Point point5 = transform.Transform(point2);
                        Point point6 = transform.Transform(point3);
                        double x = point4.X;
                        double y = point4.Y;
                        double num9 = Math.Abs((double)(point5.X - point4.X));
                        double num10 = Math.Abs((double)(point6.Y - point4.Y));
                        // num11 and num13 are the control's height and width in root pixels. A
                        // collapsed or zero-sized control skips the placement step.
                        double num11 = base.ActualHeight * num10;
                        double num13 = base.ActualWidth * num9;
                        if ((num11 != 0.0) && (num13 != 0.0))
                        {
                            // The content's natural size is brought into root pixels so it can be
                            // compared with the window size.
                            actualWidth *= num9;
                            actualHeight *= num10;
                            double num16 = this.MaxDropDownHeight;
                            if (double.IsInfinity(num16) || double.IsNaN(num16))
                            {
                                // The default height limit is three fifths of the window height
                                // minus the control's height. For a 600-pixel window and a
                                // 40-pixel control, that gives (600 − 40) × 3 / 5 = 336.
                                num16 = ((num2 - num11) * 3.0) / 5.0;
                            }
                            actualWidth = Math.Min(actualWidth, num);
                            actualHeight = Math.Min(actualHeight, num16);
                            // The width is clamped to the window width, then raised to at least
                            // the control's own width, and then capped at MaxDropDownWidth.
                            actualWidth = Math.Max(num13, actualWidth);
                            if (actualWidth >= this.MaxDropDownWidth)
                            {
                                actualWidth = this.MaxDropDownWidth;
                            }
                            double num17 = 0.0;
                            if (base.FlowDirection == System.Windows.FlowDirection.LeftToRight)
                            {
                                // In left-to-right layout, num17 becomes a negative shift that
                                // pulls the content back inside the window. With a window 800
                                // wide, x at 700 and a width of 200, the shift is 800 − 900 =
                                // −100.
                                if (num < (x + actualWidth))
                                {
                                    num17 = num - (actualWidth + x);
                                }
                            }
                            else if (0.0 > (x - actualWidth))
                            {
                                // In right-to-left layout the check is whether the content would
                                // extend past the left edge, and num17 is set to that negative
                                // amount.
                                num17 = x - actualWidth;
                            }
                            bool top = true;
                            double num18 = y + num11;
                            // Below the control is preferred (num18 = y + control height). If that
                            // would overflow the bottom, the content goes above. For a 600 window,
                            // y 500, control 40 and content 200: 540 + 200 > 600, so num18 = 300,
                            // which is above.
                            if (num2 < (num18 + actualHeight))
                            {
                                top = false;
                                num18 = y - actualHeight;
                                if (num18 < 0.0)
                                {
                                    // When neither side fits, the side with more room is chosen:
                                    // below if the control's top is in the upper half of the space
                                    // left after removing the control's height, otherwise above.
                                    if (y < ((num2 - num11) / 2.0))
                                    {
                                        top = true;
                                        num18 = y + num11;
                                    }
                                    else
                                    {
                                        top = false;
                                        num18 = y - actualHeight;
                                    }
                                }
                            }
                            // The height limit is then reduced to the space actually available on
                            // the chosen side: from num18 to the window bottom when below, or y
                            // pixels when above.
                            if (actualHeight != 0.0)
                            {
                                if (top)
                                {
                                    num16 = Math.Min((double)(num2 - num18), num16);
                                }
                                else
                                {
                                    num16 = Math.Min(y, num16);
                                }
                            }
                            // The calculation treats the popup's origin as the control's top-left
                            // corner (point4), so the offsets are cleared and all placement is
                            // done through Canvas coordinates.
                            this.popup.HorizontalOffset = 0.0;
                            this.popup.VerticalOffset = 0.0;
                            // OutsidePopup lives in the control's scaled space, so the window size
                            // is divided by the scale to cover the whole window.
                            this.OutsidePopup.Width = num / num9;
                            this.OutsidePopup.Height = num2 / num10;
                            Matrix identity = Matrix.Identity;
                            // Shifting by minus the control's origin, in local units, moves
                            // OutsidePopup's top-left corner to the window's top-left corner.
                            identity.OffsetX -= (double)(point4.X / num9);
                            identity.OffsetY -= (double)(point4.Y / num10);
                            MatrixTransform transform2 = new MatrixTransform
                            {
                                Matrix = identity
                            };
                            this.OutsidePopup.RenderTransform = transform2;
                            // The content is at least as wide as the control. Its maximum is the
                            // larger of that and the window width, then capped at
                            // MaxDropDownWidth, all in local units.
                            double num20 = num13 / num9;
                            this.popupChild.MinWidth = num20;
                            this.popupChild.MaxWidth = Math.Max(num20, num / num9);
                            this.popupChild.MaxWidth = Math.Min(this.popupChild.MaxWidth, this.MaxDropDownWidth);
                            this.popupChild.MinHeight = num11 / num10;
                            // Clamped to zero so a negative available height cannot become an
                            // invalid MaxHeight.
                            this.popupChild.MaxHeight = Math.Max(0.0, (double)(num16 / num10));
                            this.popupChild.HorizontalAlignment = HorizontalAlignment.Left;
                            this.popupChild.VerticalAlignment = VerticalAlignment.Top;
                            Canvas.SetLeft(this.popupChild, num17 / num9);
                            // The top is relative to the control. When placed below, (num18 − y)
                            // is the control's height, so the content starts at the control's
                            // bottom edge; when placed above, the value is negative.
                            Canvas.SetTop(this.popupChild, (num18 - y) / num10);
                        }
                    }
                }
            }
        }
        private void PopupChild_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.CalculatePopupBounds();
        }
        public void Open()
        {
            this.IsDropDownOpen = true;
        }
        /// <summary>
        /// Popup.IsOpen is also closed directly, so Close hides the popup even when a
        /// DropDownClosing handler cancels or when IsDropDownOpen was already false and no change
        /// callback runs.
        /// </summary>
        public void Close()
        {
            this.IsDropDownOpen = false;
            if (this.popup != null && this.popup.IsOpen)
            {
                this.popup.IsOpen = false;
            }
        }
        protected virtual void OnDropDownClosed(EventArgs e)
        {
            if (this.DropDownClosed != null)
            {
                this.DropDownClosed(this, e);
            }
        }
        protected virtual void OnDropDownOpened(EventArgs e)
        {
            if (this.DropDownOpened != null)
            {
                this.DropDownOpened(this, e);
            }
        }
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on PopupBase, so d is always a PopupBase here.
            PopupBase base2 = (PopupBase)d;
            base2.OnIsDropDownOpenChanged((bool)e.NewValue);
        }

        protected virtual void OnIsDropDownOpenChanged(bool isDropDownOpen)
        {
            if (isDropDownOpen)
            {
                // The bounds are computed before DropDownOpening is raised, so handlers see the
                // sized and positioned content. This happens even if they then cancel.
                this.CalculatePopupBounds();
                CancelEventArgs args = new CancelEventArgs();
                this.OnDropDownOpening(args);
                // On cancel, Popup.IsOpen is left as it was, while IsDropDownOpen keeps the new
                // value.
                if (!args.Cancel)
                {
                    if (this.popup != null)
                    {
                        this.popup.IsOpen = true;
                    }
                    // Raised even when the template has no Popup part.
                    this.OnDropDownOpened(EventArgs.Empty);
                }
            }
            else
            {
                CancelEventArgs args2 = new CancelEventArgs();
                this.OnDropDownClosing(args2);
                if (!args2.Cancel)
                {
                    if (this.popup != null)
                    {
                        this.popup.IsOpen = false;
                    }
                    this.OnDropDownClosed(EventArgs.Empty);
                }
            }
        }
        internal Point outsidePosition;

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Closes the drop-down only when focus has left both this control and its popup
            // content, as determined by HasFocus.
            this.FocusChanged(this.HasFocus());
        }
        /// <summary>
        /// newValue is not used; CalculatePopupBounds reads MaxDropDownHeight from the property
        /// itself.
        /// </summary>
        private void OnMaxDropDownHeightChanged(double newValue)
        {
            this.CalculatePopupBounds();
        }

        /// <summary>
        /// The static callback only forwards to the instance method.
        /// </summary>
        private static void OnMaxDropDownHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupBase)d).OnMaxDropDownHeightChanged((double)e.NewValue);
        }
        /// <summary>
        /// As with the height, the recomputation reads MaxDropDownWidth from the property, not from
        /// newValue.
        /// </summary>
        private void OnMaxDropDownWidthChanged(double newValue)
        {
            this.CalculatePopupBounds();
        }

        /// <summary>
        /// The static callback only forwards to the instance method.
        /// </summary>
        private static void OnMaxDropDownWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupBase)d).OnMaxDropDownWidthChanged((double)e.NewValue);
        }
    }
}
