using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents the Rendered part of the HeaderItem in Scheduler
    /// </summary>
    public class HeaderPart : ContentControl ,ISchedulerElement,INotifyPropertyChanged
    {

        #region Visual States

        /// <summary>
        /// Indicates whether the mouse is over the header item
        /// </summary>
        public bool IsMouseOver { get; set; }
        
        #endregion Visual States
        #region VARS
        private const string ContentPresenterName = "ContentPresenter";
        private const string BackgroundNormalName = "BackgroundNormal";
        private const string BackgroundOverName = "BackgroundOver";
        private const string BackgroundPressedName = "BackgroundPressed";
        private const string BackgroundDisabledName = "BackgroundDisabled";
        private const string BackgroundResourceName = "BackgroundResource";
        private const string TodayBorderName = "TodayBorder";
        private const string SpecialDatesName = "SpecialDatesArea";
        private Scheduler scheduler;
        private View view;
        #endregion

        #region TEMPLATE_PARTS
        private ContentPresenter contentPresenter;
        internal ContentPresenter ContentPresenter { get { return contentPresenter; } }
        internal protected Border specialDatesArea = null;

        protected Border todayBorder = null;
        protected Border backgroundResource = null;
        protected Border backgroundNormal = null;
        protected Border backgroundOver = null;
        protected Border backgroundPressed = null;
        protected Border backgroundDisabled = null;
        #endregion
        #region HashCode

        /// <summary>
        /// Gets the hash code of the current instance.
        /// </summary>
        /// <returns>the hash code of the instance of this type.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
        /// <summary>
        /// Set on the first Loaded event and never cleared.
        /// </summary>
        private bool isLoaded = false;
        
        #region Mouse Events

        /// <summary>
        /// Handles the MouseEnter event of the Control control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IsMouseOver = true;
            ChangeVisualState(true);
        }

        /// <summary>
        /// Handles the MouseLeave event of the Control control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsMouseOver = false;
            ChangeVisualState(true);
        }

        /// <summary>
        /// Handles the MouseMove event of the control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Restores the hover state if a move arrives while the flag is false.
            if (!IsMouseOver)
            {
                IsMouseOver = true;
                ChangeVisualState(true);
            }

        }

        #endregion Mouse Events

        /// <summary>
        /// Changes the visual state.
        /// </summary>
        internal void ChangeVisualState(bool useTransitions)
        {
            // Determine what state the header should be transitioned to.
            if (!IsEnabled)
            {
                VisualStates.GoToState(this, useTransitions, "Disabled");
            }
            else
            {
                // The final MouseOver or Normal call decides between those two states after the
                // today and resource states are set.
                VisualStates.GoToState(this, useTransitions, "Normal");

                // Only the date parts are compared, so any time of day on today's local date
                // counts as today. The highlight is not re-evaluated at midnight, only on the next
                // call here (mouse, Date, IsEnabled or style change).
                DateTime now = DateTime.Now;
                DateTime nowDate = now.Date;
                DateTime headerDate = this.Date.Date;

                if (nowDate.Equals(headerDate))
                    VisualStates.GoToState(this, useTransitions,
                                           "TodayEnabled");
                else
                    VisualStates.GoToState(this, useTransitions,
                                           "TodayDisabled");
                if (this.IsResourceEnabled)
                {
                    VisualStates.GoToState(this, useTransitions,
                                           "ResourceEnabled");
                }
                else
                {
                    VisualStates.GoToState(this, useTransitions,
                                           "ResourceDisabled");
                }
                if (this.IsMouseOver)
                    VisualStates.GoToState(this, useTransitions, "MouseOver");
                else
                    VisualStates.GoToState(this, useTransitions, "Normal");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loaded.
        /// </summary>
        /// <value><c>true</c> if this instance is loaded; otherwise, <c>false</c>.</value>
        public bool IsLoaded { get { return isLoaded; } }
        #region CTOR
        public HeaderPart()
        {
            DefaultStyleKey = typeof(HeaderPart);
            // Content is built on Loaded, so Scheduler must be set by then.
            this.Loaded += new RoutedEventHandler(DaysHeaderItem_Loaded);
        }

        /// <summary>
        /// Creates a header part for the specified scheduler and view
        /// </summary>
        public HeaderPart(Scheduler scheduler, View view)
            : this()
        {
            // View goes through the property and raises PropertyChanged. The scheduler is stored
            // directly without notification.
            this.View = view;
            this.scheduler = scheduler;
        }
        #endregion
        #region DEPENDENCY_PROPS

        /// <summary>
        /// Represents the dependency property of the RalleLioStyle property
        /// </summary>
        public static readonly DependencyProperty RalleLioStyleProperty = DependencyProperty.Register("RalleLioStyle", typeof(StyleBlock), typeof(HeaderPart), new PropertyMetadata(new StyleBlock(), OnRalleLioStylePropertyChanged));

        private static void OnRalleLioStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderPart instance = d as HeaderPart;

            if (instance != null)
            {
                instance.ApplyStyle();
            }
        }

        /// <summary>
        /// Applies the style of the parent buttons tab.
        /// </summary>
        internal protected virtual void ApplyStyle()
        {
            // Does nothing until OnApplyTemplate has found all five borders. A template missing
            // any of them is never styled.
            if (backgroundNormal == null) return;
            if (backgroundOver == null) return;
            if (backgroundPressed == null) return;
            if (backgroundDisabled == null) return;
            if (backgroundResource == null) return;

            StyleBlock.ApplyStylePart(backgroundNormal, RalleLioStyle.StyleNormal);
            StyleBlock.ApplyStylePart(backgroundPressed, RalleLioStyle.StyleSelected);
            StyleBlock.ApplyStylePart(backgroundDisabled, RalleLioStyle.StyleDisabled);
            StyleBlock.ApplyStylePart(backgroundResource, RalleLioStyle.StyleResource);
            ChangeVisualState(true);

        }

        /// <summary>
        /// Gets/Sets a RalleLio Style class that will be applied
        /// </summary>
        public StyleBlock RalleLioStyle
        {
            get { return (StyleBlock)GetValue(RalleLioStyleProperty); }
            set { SetValue(RalleLioStyleProperty, value); }
        }
        #region IsResourceEnabled

        /// <summary>
        /// Represents the dependency property of the IsResourceEnabled property
        /// </summary>
        public static readonly DependencyProperty IsResourceEnabledProperty = DependencyProperty.Register("IsResourceEnabled", typeof(bool), typeof(HeaderPart), new PropertyMetadata(false, OnIsResourceEnabledPropertyChanged));

        private static void OnIsResourceEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderPart instance = d as HeaderPart;

            if (instance != null)
            {
                // Only notifies. Restyling happens in the CLR setter, so setting the value through
                // SetValue or a binding skips ApplyStyle.
                instance.OnPropertyChanged("IsResourceEnabled");

            }
        }

        /// <summary>
        /// Gets/Sets a flag indicating whether this part is enabled according to given resource
        /// </summary>
        internal bool IsResourceEnabled
        {
            get { return (bool)GetValue(IsResourceEnabledProperty); }
            set
            {
                SetValue(IsResourceEnabledProperty, value);
                // Restyles on every set, even when the value is unchanged.
                ApplyStyle();
            }
        }
        #endregion

        #region Date Property

        /// <summary>
        /// Represents the dependency property object of the Date property
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register("Date", typeof(DateTime), typeof(HeaderPart), new PropertyMetadata(new DateTime(2011, 1, 1, 0, 0, 0), OnDatePropertyChanged));

        private static void OnDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderPart instance = d as HeaderPart;

            if (instance != null)
            {
                // Content is rebuilt through OnPropertyChanged before the visual state is updated.
                instance.OnPropertyChanged("Date");
                instance.ChangeVisualState(true);
            }

        }

        /// <summary>
        /// Gets/Sets the Date of the Header
        /// </summary>
        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        #endregion Date Property

        /// <summary>
        /// Gets a reference to a Scheduler object for which is the header part
        /// </summary>
        public Scheduler Scheduler
        {
            get
            {
                return this.scheduler;
            }
            internal set
            {
                this.scheduler = value;
            }
        }
        /// <summary>
        /// Gets a reference to a View object for which is the header part
        /// </summary>
        public View View
        {
            get
            {
                return this.view;
            }
            set
            {
                if (value != this.View)
                {
                    this.view = value;
                    OnPropertyChanged("View");
                }

            }
        }

        #endregion
        #region PUBLIC+INTERNAL
        public override void OnApplyTemplate()
        {
            // All parts are looked up before ApplyStyle so it can find them. A missing part stays
            // null.
            backgroundNormal = GetTemplateChild(BackgroundNormalName) as Border;
            backgroundOver = GetTemplateChild(BackgroundOverName) as Border;
            backgroundPressed = GetTemplateChild(BackgroundPressedName) as Border;
            backgroundDisabled = GetTemplateChild(BackgroundDisabledName) as Border;
            backgroundResource = GetTemplateChild(BackgroundResourceName) as Border;
            contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            todayBorder = GetTemplateChild(TodayBorderName) as Border;
            specialDatesArea = GetTemplateChild(SpecialDatesName) as Border;
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(HeaderPart_IsEnabledChanged);
            base.OnApplyTemplate();
            // Styling and the content refresh run after the base call, once the parts are in
            // place.
            ApplyStyle();
            // Update header content
            UpdateContent();
        }
        #endregion
        #region PRIVATE+PROTECTED

        void HeaderPart_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualState(true);
        }
        private void DaysHeaderItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.isLoaded = true;
            UpdateContent();
        }
        #endregion
        #region PropertyChanged

        /// <summary>
        /// Indicates that the object has changed a property
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;



        protected virtual void OnPropertyChanged(string propertyName)
        {
            // A Date change rebuilds Content before listeners are notified, so they already see
            // the new content.
            if (propertyName == "Date")
                UpdateContent();
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region UpdateContent
        public virtual void UpdateContent()
        {
            // Needs a non-null Scheduler. This runs on Loaded, on template application and on
            // every Date change, so a part made with the parameterless constructor needs its
            // Scheduler before any of these. A new DateTimeData replaces the content each time.
            this.Content = new DateTimeData()
            {
                Date = this.Date,
                Culture = this.Scheduler.Culture
            };

        }
        #endregion
        #endregion

        #region IEquatable<UIElement> Members

        /// <summary>
        /// determines if the specified object equals to the current one
        /// </summary>
        /// <param name="obj">the specified object to compare with the current one</param>
        /// <returns>a boolean value indicating if the specified object equals to the current one or not</returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a Control becomes null and compares unequal.
            return Equals(obj as Control);
        }
        #endregion

        #region Equals

        /// <summary>
        /// determines if the specified control equals to the current one
        /// </summary>
        /// <param name="other">the specified control</param>
        /// <returns>a boolean value that indicates if the specified control equals to the current one</returns>
        public bool Equals(Control other)
        {
            HeaderPart header = other as HeaderPart;
            if (header != null)
            {
                // Tag is compared by reference. Two header parts with the same Tag object, or both
                // with a null Tag, are equal.
                if (Tag == header.Tag)
                    return true;
            }
            return false;
        }
        #endregion

        #region IComparable<UIElement> Members

        /// <summary>
        /// Compares the current UIElement with another
        /// </summary>
        /// <param name="other">a UIElement to compare with</param>
        /// <returns>0 if the other element is a header part with the same tag, otherwise -1.</returns>
        public int CompareTo(Control other)
        {
            HeaderPart header = other as HeaderPart;
            if (header != null)
            {
                // Only 0 or -1 is returned. It signals equality by Tag and gives no ordering.
                if (Tag == header.Tag)
                    return 0;
            }
            return -1;
        }
        #endregion
    }

    /// <summary>
    /// Represents the <see cref="HeaderPart" />
    /// part of the HeaderLevel
    /// </summary>
    public class DayViewHeaderPart : HeaderPart, ISchedulerElement, INotifyPropertyChanged
    {
        #region VARS
        private const string ContentPresenterName = "ContentPresenter";
        private DayViewHeader parentHeader;
        #endregion
        #region Properties
        /// <summary>
        /// Gets/Sets a reference to the containing header object
        /// </summary>
        public DayViewHeader ParentHeader
        {
            get { return parentHeader; }
            internal set
            {
                if(value != parentHeader)
                {
                    parentHeader = value;
                    OnPropertyChanged("ParentHeader");
                }
            }
        }
        #endregion

        protected internal override void ApplyStyle()
        {
            if (backgroundNormal == null) return;
            if (backgroundOver == null) return;
            if (backgroundPressed == null) return;
            if (backgroundDisabled == null) return;
            if (backgroundResource == null) return;
            // Also needs the today border. ParentHeader and its ParentDayViewElement are used
            // unchecked, so both must be set before the template is applied or the style changes.
            if (todayBorder == null) return;
            if (RalleLioStyle == null || ParentHeader.ParentDayViewElement.RalleLioStyle == null)
                return;
            // Thickness(0, 1, 0, 0) leaves only a 1-pixel top border. The StyleBlock objects are
            // changed in place, so every part sharing them gets this thickness too.
            RalleLioStyle.StyleNormal.BorderThickness = new Thickness(0, 1, 0, 0);
            RalleLioStyle.StyleSelected.BorderThickness = new Thickness(0, 1, 0, 0);
            RalleLioStyle.StyleDisabled.BorderThickness = new Thickness(0, 1, 0, 0);
            RalleLioStyle.StyleResource.BorderThickness = new Thickness(0, 1, 0, 0);

            StyleBlock.ApplyStylePart(backgroundNormal, this.RalleLioStyle.StyleNormal);
            // The today style and header template come from the parent element's style, not this
            // part's.
            StyleBlock.ApplyStylePart(todayBorder, this.ParentHeader.ParentDayViewElement.RalleLioStyle.TodayStyle);
            StyleBlock.ApplyStylePart(backgroundPressed, this.RalleLioStyle.StyleSelected);
            StyleBlock.ApplyStylePart(backgroundDisabled, this.RalleLioStyle.StyleDisabled);
            StyleBlock.ApplyStylePart(backgroundResource, this.RalleLioStyle.StyleResource);
            this.ContentTemplate = this.ParentHeader.ParentDayViewElement.RalleLioStyle.HeaderTemplate;
            // Set after ApplyStylePart so this top-only thickness is what remains on the today
            // border.
            todayBorder.BorderThickness = new Thickness(0, 1, 0, 0);
            ChangeVisualState(true);
        }

        public override void OnApplyTemplate()
        {
            // Base runs first so parts, style and content are ready before the parent header
            // re-renders. ParentHeader must be set.
            base.OnApplyTemplate();
            ParentHeader.UpdateRendering();
        }


        /// <summary>
        /// Handles the MouseMove event of the control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
           if (!IsMouseOver)
            {
                IsMouseOver = true;
                ChangeVisualState(true);
            }
            // Updates the cursor first. Resizing proceeds only while the cursor is SizeWE and the
            // button went down in the grip.
            CanResize(e);
            if (this.Cursor == Cursors.SizeWE)
                if(this.isMouseDown)
            {
                Point mousePoint = e.GetPosition(this);
                if (!this.isResizing)
                {
                    // A 3-pixel dead zone applies. With the button down at X=100, resizing starts
                    // once the pointer reaches X≤97 or X≥103.
                    bool checkRange = Math.Abs(this.mouseDownPoint.X - mousePoint.X) >= 3;
                    if (checkRange)
                    {
                        this.isResizing = true;
                        // The parent header is flagged too for the duration of the drag.
                        this.ParentHeader.isResizing = true;
                    }
                }

                else
                {
                    // Width follows the pointer's offset from the press point. For example,
                    // initial width 120, pressed at X=118, now at X=140 gives 142. Widths of 20 or
                    // less are ignored, so the last accepted width stays. The column index is this
                    // part's position in HeaderItems.
                    double width = initialWidth - this.mouseDownPoint.X + mousePoint.X;
                    if (width > 20)
                        ParentHeader.ParentDayViewElement.SetColumnWidth(ParentHeader.HeaderItems.IndexOf(this), width);
                }
            }
        }
        /// <summary>
        /// Handles the MouseLeftButtonDown event of the control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The cursor check uses the press position, so a drag starts only from the grip.
            CanResize(e);
            if (this.Cursor == Cursors.SizeWE)
            {
                mouseDownPoint = e.GetPosition(this);
                // Capture keeps move and up events coming when the pointer leaves the part during
                // the drag.
                this.CaptureMouse();
                initialWidth = ActualWidth;
                isMouseDown = true;
            }
            // Base runs whether or not a resize started.
            base.OnMouseLeftButtonDown(e);
        }


        /// <summary>
        /// Drag state, set on a press in the grip and cleared on release.
        /// </summary>
        private Point mouseDownPoint;
        private bool isResizing;
        private double initialWidth;
        private bool isMouseDown = false;
        /// <summary>
        /// Handles the MouseLeftButtonUp event of the control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Runs on every left-button release, resize or not: flags reset, default layout is
            // reapplied and capture is released.
            this.isResizing = false;
            this.isMouseDown = false;
            ParentHeader.isResizing = false;
            ParentHeader.ParentDayViewElement.DoDefaultLayout();
            this.ReleaseMouseCapture();
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Changes the cursor if can resize.
        /// </summary>
        /// <returns></returns>
        protected virtual void CanResize(MouseEventArgs e)
        {
            // During a drag the cursor stays SizeWE even when the pointer moves out of the grip.
            if (isResizing)
                return;
            // Can resize if parent is header and is enabled
            if (ParentHeader != null && Scheduler.EnableColumnResize)
            {
                // Reached only with a ParentHeader and column resize enabled. Scheduler must be
                // non-null whenever ParentHeader is set.
                Point thisPoint = e.GetPosition(this);
                if (!isMouseDown)
                {
                    // The grip is the rightmost 3 pixels: with ActualWidth 120, X from 117 on.
                    // While the button is down the cursor is left unchanged.
                    if (thisPoint.X >= ActualWidth - 3)
                    {
                        Cursor = Cursors.SizeWE;
                        return;
                    }
                    Cursor = Cursors.Arrow;
                }
            }
            else
                if (!isResizing)
                    this.Cursor = Cursors.Arrow;
        }
        #region CTOR
        public DayViewHeaderPart()
            : base()
        {

        }

        public DayViewHeaderPart(Scheduler scheduler, View view)
            : base(scheduler,view)
        {
        }
        #endregion

    }

}
