/*
 * Implements mouse-driven drag and drop among a registered set of FrameworkElements.
 * AddDragDropElement hooks each element's mouse, capture and unload events. A left-button press
 * over an allowed element captures the mouse. Moving at least three pixels raises
 * ItemDragStarting, and later moves raise ItemDragging and DragOver, place a popup near the
 * pointer and pulse a highlight border over the target. Release raises DragDrop on the first
 * accepting element under the pointer. EndDrag resets the shared state (dragElement, isDragging,
 * both popups), and Escape, lost capture or unloading the dragged element also end the drag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Defines a class that provides basic drag-and-drop functionality
    /// </summary>
    public class DragDropManager
    {
        /// <summary>
        /// Collection of draggable elements
        /// </summary>
        private List<FrameworkElement> elements;

        /// <summary>
        /// Object represents the "draggable" data
        /// </summary>            
        private object data;

        /// <summary>
        /// Event on drag over
        /// </summary>
        private EventHandler<DragEventArgs> dragOver;

        /// <summary>
        /// Event on drop
        /// </summary>       
        private EventHandler<DragEventArgs> dragDrop;

        /// <summary>
        /// Event when item is beeing dragged
        /// </summary>        
        private EventHandler<DragFeedbackEventArgs> itemDragging;

        /// <summary>
        /// Event raised when the dragging item is about to start
        /// </summary>       
        private EventHandler<DragCancelEventArgs> itemDragStarting;

        /// <summary>
        /// Event raised when drag cancelled
        /// </summary>       
        private EventHandler dragCanceled;

        /// <summary>
        /// Default drag-drop popup
        /// </summary>
        Popup dragPopup = new Popup();

        /// <summary>
        /// Highlight placed over the current drop target; its Opacity is pulsed by
        /// feedbackTimer_Tick.
        /// </summary>
        Border feedbackBorder = new Border();

        /// <summary>
        /// Popup hosting feedbackBorder, positioned and sized to the element under the pointer.
        /// </summary>
        Popup feedbackPopup = new Popup();

        /// <summary>
        /// Timer for the feedback animation
        /// </summary>
        System.Windows.Threading.DispatcherTimer feedbackTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Element picked by the last left-button press, which also holds the mouse capture.
        /// Non-null with isDragging false means the button is down but the movement threshold has
        /// not yet been crossed; EndDrag sets it back to null.
        /// </summary>
        FrameworkElement dragElement;

        /// <summary>
        /// Press position relative to dragElement, used to measure the movement threshold.
        /// </summary>
        Point mouseDownPoint;

        /// <summary>
        /// True only between a drag start that was not cancelled and EndDrag or Clear.
        /// </summary>
        bool isDragging;


        /// <summary>
        /// Dictionary containing the elements which can be dragged
        /// </summary>
        private Dictionary<UIElement, bool> allowDragDictionary = new Dictionary<UIElement, bool>();


        /// <summary>
        /// Determines if drag-drop is allowed for the specified element
        /// </summary>
        public bool GetAllowDrag(UIElement element)
        {
            // Unlike Contains, a null element is rejected here instead of yielding false.
            if (element == null)
            {
                throw new System.ArgumentNullException("element");
            }
            // Elements never passed to SetAllowDrag default to draggable.
            if (!allowDragDictionary.ContainsKey(element))
            {
                return true;
            }
            return allowDragDictionary[element];
        }

        /// <summary>
        /// Set the GetAllowDrag value
        /// </summary>
        public void SetAllowDrag(UIElement element, bool value)
        {
            if (element == null)
            {
                throw new System.ArgumentNullException("element");
            }
            // Adds a new entry or overwrites an existing one; the element does not have to be
            // registered with the manager.
            allowDragDictionary[element] = value;
        }
      
        /// <summary>
        /// The highlight border hosted in the target feedback popup; callers can restyle it, and
        /// the timer keeps changing its Opacity.
        /// </summary>
        public Border FeedbackBorder
        {
            get { return feedbackBorder; }
        }

        /// <summary>
        /// Called when animation tick
        /// </summary>
        void feedbackTimer_Tick(object sender, EventArgs e)
        {
            // Turning ShowTargetFeedback off while the pulse is running stops the timer on its
            // next tick.
            if (!ShowTargetFeedback)
            {                
                feedbackTimer.Stop();
                return;
            }
            // Ping-pongs Opacity between 0 and 1 in steps of 0.02. At 0.99 the next step would
            // pass 1, so direction flips and Opacity drops to 0.97. At the default Opacity of 1
            // the first tick already turns backward. At 10 ms per tick a full sweep takes about 50
            // ticks.
            if (FeedbackBorder.Opacity + 0.02 > 1)
            {
                isAnimatingForward = false;
            }
            else if (FeedbackBorder.Opacity - 0.02 < 0)
            {
                isAnimatingForward = true;
            }

            if (isAnimatingForward)
            {
                FeedbackBorder.Opacity += 0.02;
            }
            else
            {
                FeedbackBorder.Opacity -= 0.02;
            }
        }

        public object Data
        {
            get { return data; }
        }             

        /// <summary>
        /// Read on each mouse move and timer tick, so changing it takes effect during a drag.
        /// </summary>
        bool showTargetFeedback = true;

        /// <summary>
        /// Gets or sets a value indicating whether to show the target feedback.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets a value indicating whether to show the target feedback.")]
        public bool ShowTargetFeedback
        {
            get { return showTargetFeedback; }
            set { showTargetFeedback = value; }
        }              

        /// <summary>
        /// Defines the DragOver event.
        /// </summary>
        [Category("Action")]
        public event EventHandler<DragEventArgs> DragOver
        {
            add { dragOver += value; }
            remove { dragOver -= value; }
        }

        /// <summary>
        /// Defines the DragDrop event.
        /// </summary>
        [Category("Action")]
        public event EventHandler<DragEventArgs> DragDrop
        {
            add { dragDrop += value; }
            remove { dragDrop -= value; }
        }

        /// <summary>
        /// Defines the ItemDragging event.
        /// </summary>
        [Category("Action")]
        public event EventHandler<DragFeedbackEventArgs> ItemDragging
        {
            add { itemDragging += value; }
            remove { itemDragging -= value; }
        }

        /// <summary>
        /// Defines the ItemDragStarting event.        
        /// </summary>
        [Category("Action")]
        public event EventHandler<DragCancelEventArgs> ItemDragStarting
        {
            add { itemDragStarting += value; }
            remove { itemDragStarting -= value; }
        }

        /// <summary>
        /// Defines the DragCanceled event.        
        /// </summary>
        [Category("Action")]
        public event EventHandler DragCanceled
        {
            add { dragCanceled += value; }
            remove { dragCanceled -= value; }
        }

        /// <summary>
        /// Raises the DragCanceled event.
        /// </summary>       
        protected virtual void OnDragCanceled()
        {
            // Raised only from the Escape key handler, after EndDrag has already run, so DragEnded
            // fires before DragCanceled.
            if (dragCanceled != null)
            {
                dragCanceled(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the ItemDragStarting event.
        /// </summary>
        protected virtual void OnItemDragStarting(DragCancelEventArgs args)
        {
            // Handlers may set Cancel to refuse the drag and Data to choose the payload carried by
            // later events.
            if (itemDragStarting != null)
            {
                itemDragStarting(this, args);
            }
        }

        /// <summary>
        /// Raises the OnDragOver event.
        /// </summary>
        /// <param name="args">DragEventArgs args.</param>
        protected virtual void OnDragOver(DragEventArgs args)
        {
            if (dragOver != null)
            {
                dragOver(this, args);
            }
        }

        /// <summary>
        /// Raises the DragDrop event.
        /// </summary>
        protected virtual void OnDragDrop(DragEventArgs args)
        {
            if (dragDrop != null)
            {
                dragDrop(this, args);
            }
        }

        /// <summary>
        /// Raises the ItemDragging event.
        /// </summary>
        protected virtual void OnItemDragging(DragFeedbackEventArgs args)
        {
            // Handlers may set FeedbackContent for the pointer popup, and may end the drag; the
            // move handler checks dragElement afterwards.
            if (itemDragging != null)
            {
                itemDragging(this, args);
            }
        }

        /// <summary>
        /// Initializes a new instance of the DragDropManager class.
        /// </summary>
        public DragDropManager()
        {
            elements = new List<FrameworkElement>();

            // Only the target highlight popup is built here. The pointer popup gets its child
            // lazily from FeedbackContent during a drag.
            feedbackPopup.Child = feedbackBorder;
            feedbackBorder.BorderThickness = new Thickness(1);
            feedbackBorder.CornerRadius = new CornerRadius(3);
            feedbackBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 41, 57, 85));
          
            // A 10 ms interval drives the opacity pulse of the highlight border.
            feedbackTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            feedbackTimer.Tick += new EventHandler(feedbackTimer_Tick);
        }

        /// <summary>
        /// Determines if the dragable elements contains the specified element
        /// </summary>
        public bool Contains(FrameworkElement element)
        {
            if (element == null)
            {
                return false;
            }
            // Null and an empty list both give false without searching the list.
            if (elements.Count == 0)
            {
                return false;
            }
            return elements.Contains(element);            
        }

        /// <summary>
        /// Gets the count of the elements which can be dragable.
        /// </summary>
        public int Count
        {
            get { return elements.Count; }
        }

        /// <summary>
        /// Add support for drag&amp;drop to the specific element.
        /// </summary>
        public void AddDragDropElement(FrameworkElement element)
        {
            // Duplicates are ignored, so handlers are never attached twice to the same element.
            // The mouse button handlers use handledEventsToo, so presses and releases already
            // handled by inner controls, such as buttons, still reach the manager. A new element
            // is marked draggable, overwriting any earlier flag.
            if (!elements.Contains(element))
            {
                elements.Add(element);
                element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(element_MouseLeftButtonDown), true);
                element.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(element_MouseLeftButtonUp), true);
                element.LostMouseCapture += new MouseEventHandler(element_LostMouseCapture);
                element.MouseMove += new MouseEventHandler(element_MouseMove);
                element.Unloaded += new RoutedEventHandler(element_Unloaded);
                SetAllowDrag(element, true);
            }
        }

        /// <summary>
        /// Called when the element is unloaded
        /// </summary>
        void element_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only the element currently being dragged ends the drag. Unloading any other
            // registered element has no effect, and neither does unloading when no drag is in
            // progress.
            if (dragElement != null && IsDragging && sender != null)
            {
                // Sender and dragElement are matched by their hash codes rather than by reference.
                if (sender.GetHashCode().Equals(dragElement.GetHashCode()))
                {
                    EndDrag();
                }
            }
        }

        /// <summary>
        /// Called when the mouse capture is lost
        /// </summary>
        void element_LostMouseCapture(object sender, MouseEventArgs e)
        {
            EndDrag();
        }

        /// <summary>
        /// Add support for drag&amp;drop to the specific element.
        /// </summary>
        public void AddDragDropElement(FrameworkElement element, bool allowDrag)
        {
            // Losing the capture ends a drag started from these elements.
            if (!elements.Contains(element))
            {
                // Same registration as the single-argument overload, but stores the supplied
                // allowDrag flag; an element that is already registered keeps its existing flag.
                elements.Add(element);
                element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(element_MouseLeftButtonDown), true);
                element.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(element_MouseLeftButtonUp), true);
                element.LostMouseCapture += new MouseEventHandler(element_LostMouseCapture);
                element.MouseMove += new MouseEventHandler(element_MouseMove);
                element.Unloaded += new RoutedEventHandler(element_Unloaded);
                SetAllowDrag(element, allowDrag);
            }
        }

        private void element_Loaded(object sender, RoutedEventArgs e)
        {
            this.Initialize();
        }

        /// <summary>
        /// For each registered ItemsControl, attaches the press, release and move handlers to every
        /// item container. When no container has been generated, the item itself is used if it is a
        /// FrameworkElement. Item containers are not added to elements.
        /// </summary>
        private void Initialize()
        {
            foreach (FrameworkElement element in elements)
            {
                if (element is ItemsControl)
                {
                    ItemsControl itemsControl = element as ItemsControl;
                    for (int i = 0; i < itemsControl.Items.Count; i++)
                    {
                        FrameworkElement itemContainer = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                        if (itemContainer == null)
                        {
                            itemContainer = itemsControl.Items[i] as FrameworkElement;
                        }
                        if (itemContainer != null)
                        {
                            itemContainer.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(element_MouseLeftButtonDown), true);
                            itemContainer.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(element_MouseLeftButtonUp), true);
                            itemContainer.MouseMove += new MouseEventHandler(element_MouseMove);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attached to the root visual only while a drag is active. Escape ends the drag and then
        /// reports it as cancelled.
        /// </summary>
        void frameWorkElement_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                EndDrag();
                OnDragCanceled();
            }
        }

        void element_MouseMove(object sender, MouseEventArgs e)
        {
            // Pressed but not yet dragging: the drag starts only once the pointer has moved at
            // least three pixels on either axis from the press point. For example, a press at
            // (10,10) and a move to (12,13) gives deltaY 3 and starts the drag.
            if ((!isDragging) && (dragElement != null))
            {
                Point point = e.GetPosition(dragElement);
                double deltaX = System.Math.Abs(point.X - mouseDownPoint.X);
                double deltaY = System.Math.Abs(point.Y - mouseDownPoint.Y);
                if ((deltaX >= 0x03) || (deltaY >= 0x03))
                {

                    DragCancelEventArgs args = new DragCancelEventArgs(point.X, point.Y, dragElement,null);
                    OnItemDragStarting(args);
                    // Data is stored even when the start is cancelled. A cancelled start leaves
                    // dragElement set and isDragging false, so the next move past the threshold
                    // raises ItemDragStarting again.
                    data = args.Data;

                    if (!args.Cancel)
                    {
                        if (Application.Current.RootVisual != null)
                        {
                            // Removing before adding keeps repeated drag starts from stacking the
                            // Escape handler. Delegates to the same method on the same instance
                            // compare equal, so the newly built delegate removes the earlier one.
                            // handledEventsToo lets Escape end the drag even if a focused control
                            // handled the key.
                            Application.Current.RootVisual.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(frameWorkElement_KeyDown));
                            Application.Current.RootVisual.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(frameWorkElement_KeyDown), true);
                        }
                        isDragging = true;
                    }
                }
            }
            else if ((isDragging) && (dragElement != null))
            {
                Point point = e.GetPosition(dragElement);

                // content starts null on every move, so whenever a handler supplies
                // FeedbackContent, a new ContentPresenter replaces the pointer popup's child.
                object content = null;
                // The hit test runs over registered elements only, in registration order, and can
                // return dragElement itself.
                FrameworkElement hitControl = this.GetElementAtPoint(e);
                DragFeedbackEventArgs args = new DragFeedbackEventArgs(this.Data, point.X, point.Y, dragElement,hitControl,e);
                this.OnItemDragging(args);
                // dragElement may be disposed in OnItemDragging 
                if (dragElement == null)
                {
                    feedbackTimer.Stop();
                    feedbackPopup.IsOpen = false;
                    dragPopup.IsOpen = false;
                    return;
                }
                if (content != args.FeedbackContent)
                {
                    content = args.FeedbackContent;
                    ContentPresenter contentPresenter = new ContentPresenter() { Content = content };
                    dragPopup.Child = contentPresenter;
                }
                if (!dragPopup.IsOpen)
                {
                    dragPopup.IsOpen = true;
                }
                // Places the popup 10 pixels right of and below the pointer in root coordinates.
                // For example, with dragElement's origin at (100,50) in the root and the pointer
                // at (20,30) inside it, the popup lands at (130,90). Elements with no size are
                // skipped, and any failure of the transform leaves the popup where it was.
                if (dragElement.ActualWidth > 0 && dragElement.ActualHeight > 0)
                {
                    try
                    {
                        GeneralTransform gt = dragElement.TransformToVisual(Application.Current.RootVisual);
                        Point p = gt.Transform(new Point(0, 0));

                        dragPopup.VerticalOffset = point.Y + p.Y + 10;
                        dragPopup.HorizontalOffset = point.X + p.X + 10;
                    }
                    catch (Exception)
                    {
                    }
                }
                // Feedback and DragOver apply only to a registered element other than the one
                // being dragged. Leaving all targets, or returning over the source, stops the
                // pulse and hides the highlight.
                if (hitControl != null && hitControl != dragElement)
                {
                    OnDragOver(new DragEventArgs(this.Data, point.X, point.Y, dragElement, hitControl));
                    if (ShowTargetFeedback)
                    {
                        // The highlight is shown only on targets that accept drops and are
                        // visible, although DragOver is raised for any target.
                        if ((hitControl.AllowDrop) && (hitControl.Visibility == Visibility.Visible))
                        {
                            Point p = e.GetPosition(hitControl);
                            try
                            {
                                GeneralTransform gt = hitControl.TransformToVisual(Application.Current.RootVisual);
                                Point pt = gt.Transform(new Point(0, 0));
                                feedbackPopup.IsOpen = true;
                                feedbackPopup.VerticalOffset = pt.Y;
                                feedbackPopup.HorizontalOffset = pt.X;

                                feedbackBorder.Width = hitControl.ActualWidth;
                                feedbackBorder.Height = hitControl.ActualHeight;
                                feedbackPopup.Width = hitControl.ActualWidth;
                                feedbackPopup.Height = hitControl.ActualHeight;

                                // Clips the highlight to the target's parent. A target whose top
                                // lies above the parent's top hides the popup. One overflowing the
                                // bottom is shortened by the overflow. For example, a parent 200
                                // high with a target at y 180 and 40 high gives delta 20 and a
                                // highlight 20 high. The shortening is skipped when it would leave
                                // no positive height.
                                FrameworkElement parent = hitControl.Parent as FrameworkElement;
                                if (parent != null)
                                {
                                    Point itemPoint = hitControl.TransformToVisual(parent).Transform(new Point(0, 0));
                                    if (itemPoint.Y < 0)
                                    {
                                        feedbackPopup.IsOpen = false;
                                    }
                                    else if (itemPoint.Y + hitControl.ActualHeight > parent.ActualHeight)
                                    {
                                        double delta = itemPoint.Y + hitControl.ActualHeight - parent.ActualHeight;
                                        if (delta > 0)
                                        {
                                            if (feedbackBorder.Height - delta > 0)
                                            {
                                                feedbackBorder.Height -= delta;
                                                feedbackPopup.Height -= delta;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // The timer is started even if the clipping step closed the popup.
                            if (!feedbackTimer.IsEnabled)
                            {
                                feedbackTimer.Start();
                            }
                        }
                    }
                }
                else
                {
                    if (ShowTargetFeedback)
                    {
                        feedbackTimer.Stop();
                        feedbackPopup.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the element at the specified position.
        /// </summary>
        /// <param name="args">MouseEventArgs args.</param>
        /// <returns>A FrameworkElement object.</returns>
        public FrameworkElement GetElementAtPoint(MouseEventArgs args)
        {
            // Bounds are tested in each element's own coordinates, and the first element in
            // registration order that contains the pointer wins. The result is null when no
            // element contains it.
            foreach (FrameworkElement element in elements)
            {
                Point point = args.GetPosition(element);
                Rect r = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                if (r.Contains(point))
                {
                    return element;
                }
            }
            return null;
        }

        void element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A drop requires an active drag. It goes to the first registered element, in order,
            // that allows drops, is not the dragged element, has a non-zero size and contains the
            // pointer; at most one DragDrop is raised.
            if ((dragElement != null) && isDragging)
            {
                foreach (FrameworkElement element in elements)
                {
                    UIElement control = (UIElement)element;
                    Rect r = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                    Point point = e.GetPosition(element);

                    if ((control.AllowDrop) && (dragElement != element) && (r.Width > 0 && r.Height > 0 && r.Contains(point)))
                    {
                        DragEventArgs args = new DragEventArgs(Data, point.X, point.Y,dragElement, element);
                        OnDragDrop(args);
                        break;
                    }
                }
            }

            // Runs on every release, including a press that never passed the threshold, so the
            // capture taken on press is always released.
            this.EndDrag();
        }

        /// <summary>
        /// Determines if the manager is dragging an item or not.
        /// </summary>
        public bool IsDragging
        {
            get { return isDragging; }
        }

        /// <summary>
        /// Gets the default drag-drop popup.
        /// </summary>
        public Popup FeedbackPopup
        {
            // Returns the popup that follows the pointer, not the target highlight popup.
            get { return dragPopup; }
        }       

        /// <summary>
        /// Defines the DragEnded event.
        /// </summary>
        public event EventHandler DragEnded;

        /// <summary>
        /// Raises the DragEnded event.
        /// </summary>
        protected virtual void OnDragEnded()
        {
            if (DragEnded != null)
            {
                DragEnded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ends the Drag of the current element.
        /// </summary>
        public virtual void EndDrag()
        {
            // With no pressed element, only DragEnded is raised, so it can fire even when no drag
            // took place.
            if (dragElement != null)
            {
                dragElement.ReleaseMouseCapture();
                dragElement = null;
                isDragging = false;
                if (Application.Current.RootVisual != null)
                {
                    Application.Current.RootVisual.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(frameWorkElement_KeyDown));
                }
                dragPopup.IsOpen = false;
                feedbackPopup.IsOpen = false;
            }
            OnDragEnded();
        }

        /// <summary>
        /// Called when left mouse button is down
        /// </summary>
        void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With fewer than two registered elements a press is ignored, so there is nothing to
            // drag between.
            if (elements.Count <= 1)
                return;
            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null)
            {
                return;
            }
            if (!elements.Contains(fe))
            {
                return;
            }
            // The sender must be registered and allowed to drag. The element actually chosen below
            // is the first registered, allowed, non-empty element under the pointer, which may
            // differ from the sender when elements overlap.
            if (!GetAllowDrag(fe))
            {
                return;
            }

            foreach (FrameworkElement element in elements)
            {
                Rect r = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                Point point = e.GetPosition(element);
                if (r.Width > 0 && r.Height > 0 && r.Contains(point) && GetAllowDrag(element))
                {
                    mouseDownPoint = point;
                    dragElement = element;
                    // Capture keeps move and release events arriving while the pointer is outside
                    // the element; losing it ends the drag through element_LostMouseCapture.
                    dragElement.CaptureMouse();
                    break;
                }
            }
        }

        /// <summary>
        /// Ends any drag, detaches the handlers AddDragDropElement attached, closes both popups and
        /// forgets every element and allow-drag flag. Handlers attached by Initialize to item
        /// containers are not removed here.
        /// </summary>
        public void Clear()
        {
            if (IsDragging)
            {
                EndDrag();
            }

            foreach (FrameworkElement element in elements)
            {              
                element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(element_MouseLeftButtonDown));
                element.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(element_MouseLeftButtonUp));
                element.MouseMove -= new MouseEventHandler(element_MouseMove);
                element.Unloaded -= new RoutedEventHandler(element_Unloaded);
                element.LostMouseCapture -= new MouseEventHandler(element_LostMouseCapture);
            }

            if (dragPopup.IsOpen)
            {
                dragPopup.IsOpen = false;
            }
            if (dragElement != null)
            {
                dragElement.ReleaseMouseCapture();
                dragElement = null;
            }
            if (feedbackPopup != null)
            {
                feedbackPopup.IsOpen = false;
            }
            isDragging = false;

            allowDragDictionary.Clear();
            elements.Clear();
        }

        /// <summary>
        /// Removes support for drag&amp;drop to the specific element.
        /// </summary>
        public void RemoveDragDropElement(FrameworkElement element)
        {
            // The element's allow-drag flag stays in the dictionary; adding the element again
            // overwrites it.
            if (elements.Contains(element))
            {
                elements.Remove(element);
                element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(element_MouseLeftButtonDown));
                element.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(element_MouseLeftButtonUp));
                element.Unloaded -= new RoutedEventHandler(element_Unloaded);
                element.MouseMove -= new MouseEventHandler(element_MouseMove);
                element.LostMouseCapture -= new MouseEventHandler(element_LostMouseCapture);
            }
        }

        /// <summary>
        /// Direction of the opacity pulse; true means opacity is rising.
        /// </summary>
        bool isAnimatingForward = true;

    }
}
