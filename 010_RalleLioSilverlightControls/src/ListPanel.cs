/*
 * Lays out child elements in one of four modes: a single stacked list, columns that wrap by
 * height, rows that wrap by width, or a fixed number of columns. When the mode changes, it
 * animates children from their old positions to their new ones. MeasureOverride works out the
 * desired size for the current mode, and ArrangeOverride places each visible child and records its
 * top-left corner in that mode's list of points. Setting LayoutMode stores the previous mode and
 * starts a zero-interval DispatcherTimer that raises a shared progress value by 0.04 per tick and
 * invalidates layout each time. On each pass, ArrangeOverride blends from the previous mode's
 * recorded point to the new target, matching children by their position among the visible
 * children. Changes to size, to the panel properties or to the vertical scroll bar visibility of
 * an enclosing vScrollViewer force a synchronous re-layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Utilities;
using System.Windows.Threading;
using System.Collections;
using System.Windows.Media.Effects;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a control that arranges child elements.
    /// </summary>
    [Description("Represents a control that arranges child elements.")]
    public class ListPanel : Panel
    {
        /// <summary>
        /// Set from the old value in the LayoutMode change callback, before any design-tool check.
        /// ArrangeOverride reads it to pick which recorded point list supplies start positions
        /// while animating.
        /// </summary>
        private LayoutModes oldLayoutMode;
        /// <summary>
        /// Drives the mode-change animation. The interval is zero and each tick adds 0.04 to
        /// progress, so a transition takes about 25 ticks, paced by how often the dispatcher runs
        /// it.
        /// </summary>
        private DispatcherTimer layoutTimer = new DispatcherTimer();

        /// <summary>
        /// The four point lists hold the top-left corner each visible child got in the most recent
        /// arrange in that mode, in visible-child order. Only the current mode's list is cleared
        /// and refilled on each pass. The others keep what they held when their mode was last
        /// arranged, and they serve as start points for a transition away from that mode.
        /// </summary>
        private List<Point> verticalPositions = new List<Point>();
        private List<Point> verticalWrapPositions = new List<Point>();
        private List<Point> horizontalWrapPositions = new List<Point>();
        private List<Point> columnPositions = new List<Point>();
        /// <summary>
        /// Animation fraction passed to the interpolation. The change callback resets it to 0, each
        /// tick raises it by 0.04, and it is forced to 1 for the final arrange of a transition.
        /// </summary>
        private double progress;
        /// <summary>
        /// True from a mode change (when animations are enabled) until the timer's last tick.
        /// ArrangeOverride interpolates positions only while it is set.
        /// </summary>
        private bool isAnimating;

        /// <summary>
        /// Read-only view of the animation flag. It reports whether a mode transition is still
        /// running.
        /// </summary>
        public bool IsAnimating
        {
            get { return isAnimating; }
        }

        /// <summary>
        /// A plain field, not a dependency property, so it cannot be bound. It is read only when
        /// LayoutMode changes, so toggling it during a transition does not stop that transition.
        /// </summary>
        private bool enableLayoutAnimations = true;

        /// <summary>
        /// Controls only transitions started after it is set. With false, a mode change jumps
        /// children straight to their new positions.
        /// </summary>
        public bool EnableLayoutAnimations
        {
            get { return enableLayoutAnimations; }
            set { enableLayoutAnimations = value; }
        }
        
        /// <summary>
        /// Nearest vScrollViewer ancestor, found once when the panel loads. It stays null if there
        /// is none, and then scroll bar changes are not watched.
        /// </summary>
        private vScrollViewer parentScrollViewer = null;


        /// <summary>
        /// Last seen ComputedVerticalScrollBarVisibility of the enclosing vScrollViewer. It is
        /// compared on each of that viewer's layout updates, so the panel re-lays itself out only
        /// when the scroll bar appears or disappears.
        /// </summary>
        private Visibility lastVerticalScrollBarVisibility;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListPanel"/> class.
        /// </summary>
        public ListPanel()
        {
            // Any change to the panel's own size triggers a full synchronous re-layout through
            // ListPanel_SizeChanged. Parent hooks are wired up later, on Loaded, once the tree
            // exists.
            base.SizeChanged += new SizeChangedEventHandler(ListPanel_SizeChanged);
            base.Loaded += new RoutedEventHandler(ListPanel_Loaded);
            // A zero TimeSpan lets the timer tick as soon as the dispatcher gets to it. The
            // animation speed therefore depends on dispatcher load, not on a fixed frame time.
            layoutTimer.Interval = new TimeSpan(0, 0, 0, 0, 0);
            layoutTimer.Tick += new EventHandler(layoutTimer_Tick);
        }

        /// <summary>
        /// Blends two points by result = from + alpha * (to - from) on each axis, where alpha comes
        /// from the interpolation's GetAlpha for the given progress. For example, from (1,1) to
        /// (101,201) with alpha 0.5 gives (51,101).
        /// </summary>
        private Point GetCalculatedPoint(Interpolation interpolation, Point from, Point to, double progress)
        {
            Point result = new Point();
            double alfa = interpolation. GetAlpha(progress);
            result.X = from.X + alfa * (to.X - from.X);
            result.Y = from.Y + alfa * (to.Y - from.Y);
            return result;
        }

        /// <summary>
        /// Advances one animation frame. While progress is below 1 it only invalidates, so the next
        /// layout pass picks up the new value. Once progress reaches 1, the tick stops the timer,
        /// clears the flag and lays out synchronously at full progress, so children land exactly on
        /// their targets. It then resets progress to 0 for the next transition.
        /// </summary>
        private void layoutTimer_Tick(object sender, EventArgs e)
        {
            if (DesignerProperties.IsInDesignTool) return;
            progress += 0.04;
            if (progress >= 1)
            {
                layoutTimer.Stop();
                // Clamps progress to exactly 1, because repeated adding of 0.04 can overshoot.
                // isAnimating is cleared before UpdateLayout, so this last pass uses the target
                // positions with no blending.
                progress = 1;
                isAnimating = false; 
                this.InvalidateArrange();
                this.InvalidateMeasure();
                this.UpdateLayout();
                progress = 0;
                return;
            }
            // Intermediate frames only mark the panel dirty. The layout system then runs
            // MeasureOverride and ArrangeOverride, and those read the progress value just set.
            this.InvalidateArrange();
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Runs once the panel is in the tree. If the logical Parent is null, for example when the
        /// panel is created by a template, it falls back to the visual parent and also re-lays
        /// itself out when that element's size changes. It then looks for an enclosing
        /// vScrollViewer so that scroll bar changes can be watched.
        /// </summary>
        private void ListPanel_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement parent = this.Parent as FrameworkElement;
            if (this.Parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                if (parent != null)
                {
                    parent.SizeChanged += new SizeChangedEventHandler(ListPanel_SizeChanged);
                    parent.LayoutUpdated += new EventHandler(parent_LayoutUpdated); 
                }                
            }
            // The search starts at the visual parent and then climbs logical parents. The handler
            // is attached only if a vScrollViewer is found.
            parentScrollViewer = GetParentScrollViewer();
            if (parentScrollViewer != null)
            {
                parentScrollViewer.LayoutUpdated += 
                    new EventHandler(parentScrollViewer_LayoutUpdated);
            }
        }

        /// <summary>
        /// LayoutUpdated fires after every layout pass anywhere in the tree, so the stored
        /// visibility filters out passes where the vertical scroll bar did not change. A scroll bar
        /// toggle changes the viewport width that MeasureOverride reads in Vertical mode.
        /// </summary>
        void parentScrollViewer_LayoutUpdated(object sender, EventArgs e)
        {
            if (parentScrollViewer != null)
            {
                if (parentScrollViewer.ComputedVerticalScrollBarVisibility != lastVerticalScrollBarVisibility)
                {
                    if (DesignerProperties.IsInDesignTool) return;
                    this.InvalidateMeasure();
                    this.InvalidateArrange();
                    this.UpdateLayout();
                }
                lastVerticalScrollBarVisibility = parentScrollViewer.ComputedVerticalScrollBarVisibility;
            }
        }

        /// <summary>
        /// Returns the nearest vScrollViewer ancestor, or null. The first step uses the visual
        /// parent and later steps use logical Parent, so the walk ends at the first ancestor that
        /// is not a FrameworkElement or has no logical parent.
        /// </summary>
        private vScrollViewer GetParentScrollViewer()
        {
            FrameworkElement current = VisualTreeHelper.GetParent(this) as FrameworkElement;
            while (current != null)
            {
                if (current is vScrollViewer)
                {
                    return current as vScrollViewer;
                }
                current = current.Parent as FrameworkElement;
            }
            return null;
        }

        /// <summary>
        /// Number of columns in Columns mode, 2 by default. The change callback rejects values
        /// below 1, which also keeps the divisions in the layout code away from zero.
        /// </summary>
        public int ColumnsCount
        {
            get { return (int)GetValue(ColumnsCountProperty); }
            set { SetValue(ColumnsCountProperty, value); }
        }

        /// <summary>
        /// WrapWidth defaults to NaN, which means the wrap width comes from the parent or from the
        /// arrange size. Because NaN &lt; 1 is false, setting it back to NaN passes the validation
        /// in the change callback.
        /// </summary>
        public static readonly DependencyProperty WrapWidthProperty =
        DependencyProperty.Register("WrapWidth",
                                    typeof(double),
                                    typeof(ListPanel),
                                    new PropertyMetadata(double.NaN, OnWrapWidthPropertyChanged));

        /// <summary>
        /// WrapHeight defaults to NaN in the same way. It is used only in VerticalWrap mode, as the
        /// column height at which children start a new column.
        /// </summary>
        public static readonly DependencyProperty WrapHeightProperty =
        DependencyProperty.Register("WrapHeight",
                                    typeof(double),
                                    typeof(ListPanel),
                                    new PropertyMetadata(double.NaN, OnWrapHeightPropertyChanged));

        public static readonly DependencyProperty ColumnsCountProperty =
        DependencyProperty.Register("ColumnsCount",
                                    typeof(int),
                                    typeof(ListPanel),
                                    new PropertyMetadata(2, OnColumnsCountPropertyChanged));

        /// <summary>
        /// Rejects counts below 1 with an ArgumentException. Valid counts trigger an immediate
        /// measure, arrange and UpdateLayout, except inside a design tool.
        /// </summary>
        protected static void OnColumnsCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPanel panel = d as ListPanel;
            if (panel != null)
            {
                int value = (int)e.NewValue;
                if (value < 1)
                {
                    throw new ArgumentException("ColumnsCount property value is not valid");
                }
                if (DesignerProperties.IsInDesignTool) return;
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
                panel.UpdateLayout();
            }
        }

        public double WrapWidth
        {
            get { return (double)GetValue(WrapWidthProperty); }
            set { SetValue(WrapWidthProperty, value); }
        }

        public double WrapHeight
        {
            get { return (double)GetValue(WrapHeightProperty); }
            set { SetValue(WrapHeightProperty, value); }
        }

        /// <summary>
        /// Rejects heights below 1 but lets NaN through, since every comparison with NaN is false.
        /// A valid value re-lays out the panel at once, outside design tools.
        /// </summary>
        protected static void OnWrapHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPanel panel = d as ListPanel;
            if (panel != null)
            {
                double value = (double)e.NewValue;
                if (value < 1)
                {
                    throw new ArgumentException("WrapHeight property value is not valid");
                }
                if (DesignerProperties.IsInDesignTool) return;
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
                panel.UpdateLayout();
            }
        }

        /// <summary>
        /// Same checks as WrapHeight: values below 1 throw, NaN is accepted, and anything else
        /// forces a synchronous re-layout.
        /// </summary>
        protected static void OnWrapWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPanel panel = d as ListPanel;
            if (panel != null)
            {
                double value = (double)e.NewValue;
                if (value < 1)
                {
                    throw new ArgumentException("WrapWidth property value is not valid");
                }
                if (DesignerProperties.IsInDesignTool) return;
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
                panel.UpdateLayout();
            }
        }

        /// <summary>
        /// Shared by the panel's own SizeChanged and, when the panel has no logical parent, its
        /// visual parent's SizeChanged. Calls Licensing.LICheck on every size change and then lays
        /// out synchronously.
        /// </summary>
        private void ListPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DesignerProperties.IsInDesignTool) return;
            Licensing.LICheck(this);
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.UpdateLayout();
        }

        /// <summary>
        /// Records the old mode before anything else, so ArrangeOverride knows which point list to
        /// animate from. The synchronous UpdateLayout here runs with whatever progress is current.
        /// progress is then reset to 0, so the timer's first tick starts the blend from the
        /// beginning. A change made mid-transition starts from the old mode's recorded targets, not
        /// from where the children are on screen.
        /// </summary>
        private static void OnLayoutModesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPanel panel = d as ListPanel;
            if (panel != null)
            {
                panel.oldLayoutMode = (LayoutModes)e.OldValue;
                if (DesignerProperties.IsInDesignTool) return;
                // When animations are disabled the timer never starts, so no transition is
                // flagged and items go straight to their new-mode positions.
                if (panel.EnableLayoutAnimations)
                {
                    panel.layoutTimer.Start();
                }
                panel.isAnimating = panel.EnableLayoutAnimations;
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
                panel.UpdateLayout();
                panel.progress = 0;
            }
        }

        /// <summary>
        /// Registered under the name LayoutModes while the wrapper property is LayoutMode. The
        /// default is Vertical.
        /// </summary>
        public static readonly DependencyProperty LayoutModesProperty =
        DependencyProperty.Register("LayoutModes",
                                    typeof(LayoutModes),
                                    typeof(ListPanel),
                                    new PropertyMetadata(LayoutModes.Vertical, OnLayoutModesPropertyChanged));

        public LayoutModes LayoutMode
        {
            get { return (LayoutModes)GetValue(LayoutModesProperty); }
            set { SetValue(LayoutModesProperty, value); }
        }

        /// <summary>
        /// Width of every slot in VerticalWrap, HorizontalWrap and Columns modes, 100 by default.
        /// It is not validated, and a change re-lays out the panel at once.
        /// </summary>
        public static readonly DependencyProperty ColumnsWidthProperty =
        DependencyProperty.Register("ColumnsWidth",
                                    typeof(double),
                                    typeof(ListPanel),
                                    new PropertyMetadata(100.0, OnColumnsWidthPropertyChanged));

        static void OnColumnsWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPanel panel = d as ListPanel;
            if (panel != null)
            {
                if (DesignerProperties.IsInDesignTool) return;
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
                panel.UpdateLayout();
            }
        }

        public double ColumnsWidth
        {
            get { return (double)GetValue(ColumnsWidthProperty); }
            set { SetValue(ColumnsWidthProperty, value); }
        }

        /// <summary>When overridden in a derived class, measures the size in
        ///     layout required for child elements and determines a size for the
        ///     <see cref="T:System.Windows.FrameworkElement"/>-derived class.</summary>
        /// <returns>The size that the <see cref="T:System.Windows.Controls.Panel"/> determines it has to`
        ///     be while measuring during layout process.</returns>
        /// <param name="availableSize">The available size that was given by the
        ///     parent <see cref="T:System.Windows.Controls.Panel"/> during layout.</param>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            Size final = new Size();
            double widthResult = 0.0;
            double heightResult = 0.0;
            // constraint starts as the available size and has its height or width replaced in the
            // wrap modes by a viewport, the parent's size or the WrapHeight/WrapWidth value. The
            // heigth and width accumulators start at 1 to match the 1-pixel offset that
            // ArrangeOverride starts from.
            Size constraint = availableSize;
            double heigth = 1.0;
            double width = 1.0;
            // Same parent lookup as on Loaded: the logical parent, or the visual parent when there
            // is none. Only its size and its own parent are read here.
            FrameworkElement parent = this.Parent as FrameworkElement;
            if (this.Parent == null)
            {
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
            }
            switch (LayoutMode)
            {
                // Stacks visible children. The height is 2 plus the sum of their desired heights,
                // and the width is the widest child unless a scroll viewer or a finite available
                // width overrides it. Collapsed children are neither measured nor counted.
                case LayoutModes.Vertical:
                    heightResult = 2;
                    foreach (FrameworkElement child in this.Children)
                    {
                        if (child.Visibility == Visibility.Visible)
                        {
                            child.Measure(availableSize);
                            heightResult += child.DesiredSize.Height;
                            widthResult = Math.Max(widthResult, child.DesiredSize.Width);
                        }
                    }
                    #region ScrollViewer code
                    if (parent != null)
                    {
                        if (parent is FrameworkElement)
                        {
                            FrameworkElement parentAsFE = (FrameworkElement)parent;
                            // Applies only when the parent has been laid out and the height is
                            // unconstrained, as inside a vertical scroller. The width then grows
                            // to the viewport of a ScrollViewer or vScrollViewer found at the
                            // parent or grandparent, with ScrollViewer taking precedence. If
                            // neither exists, the parent's ActualWidth replaces the width
                            // outright.
                            if (parentAsFE.ActualWidth > 0 && double.IsInfinity(availableSize.Height))
                            {
                                System.Windows.Controls.ScrollViewer scrollViewer =
                                    parent as System.Windows.Controls.ScrollViewer;
                                vScrollViewer VscrollViewer = parent as vScrollViewer;
                                if (scrollViewer == null)
                                {
                                    scrollViewer = parent.Parent as System.Windows.Controls.ScrollViewer;
                                }
                                if (VscrollViewer == null)
                                {
                                    VscrollViewer = parent.Parent as vScrollViewer;
                                }
                                if (scrollViewer != null)
                                {
                                    widthResult = Math.Max(widthResult, scrollViewer.ViewportWidth);
                                    scrollViewer.InvalidateScrollInfo();
                                    scrollViewer.InvalidateMeasure();
                                    scrollViewer.UpdateLayout();
                                }
                                else
                                    if (VscrollViewer != null)
                                    {
                                        widthResult = Math.Max(widthResult, VscrollViewer.ViewportWidth);
                                        VscrollViewer.InvalidateScrollInfo();
                                        VscrollViewer.InvalidateMeasure();
                                        VscrollViewer.UpdateLayout();
                                    }
                                    else
                                    {
                                        widthResult = parentAsFE.ActualWidth;
                                    }
                            }
                        }
                        
                    }
                    #endregion
                    #region Compute width, if specified
                    // A finite available width wins over everything above. For example, children
                    // up to 120 wide with 300 available give a width of 300, so items stretch to
                    // the panel width in ArrangeOverride.
                    if (!Double.IsNaN(availableSize.Width) && !double.IsInfinity(availableSize.Width))
                    {
                        widthResult = availableSize.Width;
                    }
                    #endregion
                    break;
                case LayoutModes.VerticalWrap:
                    {
                        // Starts with one column plus the 1-pixel margin, and each column break
                        // adds another ColumnsWidth.
                        widthResult = 1 + ColumnsWidth;
                        #region ScrollViewer code
                        if (parent != null)
                        {
                            if (parent is FrameworkElement)
                            {
                                FrameworkElement parentAsFE = (FrameworkElement)parent;
                                // When the height is unconstrained, the column height limit comes
                                // from the viewport of a scroll viewer found at the parent or
                                // grandparent, otherwise from the parent's ActualHeight. An
                                // explicit WrapHeight overrides this just below.
                                if (parentAsFE.ActualHeight > 0 && double.IsInfinity(availableSize.Height))
                                {
                                    System.Windows.Controls.ScrollViewer scrollViewer =
                                        parent as System.Windows.Controls.ScrollViewer;
                                    vScrollViewer vScrollViewer = parent as vScrollViewer;
                                    if (scrollViewer == null)
                                    {
                                        scrollViewer = parent.Parent as System.Windows.Controls.ScrollViewer;
                                    }
                                    else
                                        if (vScrollViewer == null)
                                        {
                                            vScrollViewer = parent.Parent as vScrollViewer; 
                                        }
                                        
                                    if (scrollViewer != null)
                                    {
                                        scrollViewer.InvalidateScrollInfo();
                                        constraint.Height = scrollViewer.ViewportHeight;                                        
                                    }
                                    else
                                        if (vScrollViewer != null)
                                        {
                                            vScrollViewer.InvalidateScrollInfo();
                                            constraint.Height = vScrollViewer.ViewportHeight;
                                        }
                                        else
                                        {
                                            constraint.Height = parentAsFE.ActualHeight;
                                        }
                                }
                            }
                            
                        }
                        #endregion
                        #region Compute Height, if specified
                        if (!double.IsNaN(WrapHeight) && WrapHeight >= 0)
                        {
                            constraint.Height = WrapHeight;
                        }
                        #endregion
                        // Unlike Vertical mode, every child is measured here, but only visible
                        // ones are stacked. A column ends once the running height plus the same
                        // child's height again reaches the limit. For example, with a limit of 250
                        // and 50-high children the running height goes 51, 101, 151, 201; at 201,
                        // 201 + 50 = 251 >= 250, so four children fit per column and maxValue
                        // becomes 201.
                        double maxValue = 0.0;
                        foreach (FrameworkElement child in this.Children)
                        {
                            child.Measure(availableSize);
                            if (child.Visibility == Visibility.Visible)
                            {
                                heigth += child.DesiredSize.Height;
                                if (heigth + child.DesiredSize.Height >= constraint.Height)
                                {
                                    // IndexOf counts all children, including collapsed ones, so a
                                    // break on the last child adds no extra column, while a break
                                    // followed only by collapsed children still does.
                                    int currentIndex = ((IList)this.Children).IndexOf(child);
                                    maxValue = Math.Max(maxValue, heigth);
                                    if (currentIndex < this.Children.Count - 1)
                                    {
                                        widthResult += ColumnsWidth;
                                    }
                                    heigth = 1.0;
                                }                                
                            }
                        }
                        // The height is the tallest completed column, or the partial column still
                        // being filled if that is taller. With an infinite limit no break occurs,
                        // and the height is just the running sum.
                        heightResult = Math.Max(maxValue, heigth);
                        break;
                    }
                // Places children left to right in ColumnsWidth slots and wraps to a new row when
                // the next slot would reach the width limit. The height starts at 1 and grows by
                // each row's tallest child.
                case LayoutModes.HorizontalWrap:
                    {
                        heightResult = 1.0;
                        #region ScrollViewer code
                        if (parent != null)
                        {
                            if (parent is FrameworkElement)
                            {
                                FrameworkElement parentAsFE = (FrameworkElement)parent;
                                // When the width is unconstrained, a ScrollViewer at the parent or
                                // grandparent is asked to refresh its scroll info and its
                                // ViewportWidth becomes the limit. Without one, the parent's
                                // ActualWidth is used. An explicit WrapWidth overrides either.
                                if (parentAsFE.ActualWidth > 0 && double.IsInfinity(availableSize.Width))
                                {
                                    System.Windows.Controls.ScrollViewer scrollViewer =
                                        parent as System.Windows.Controls.ScrollViewer;
                                    vScrollViewer vScrollViewer = parent as vScrollViewer;
                                    if (scrollViewer == null)
                                    {
                                        scrollViewer = parent.Parent as System.Windows.Controls.ScrollViewer;
                                        if (scrollViewer != null)
                                        {
                                            scrollViewer.InvalidateScrollInfo();  
                                        }
                                    }
                                    else
                                        if (vScrollViewer == null)
                                        {
                                            vScrollViewer = parent.Parent as vScrollViewer;
                                            if (vScrollViewer != null)
                                            {
                                                vScrollViewer.InvalidateScrollInfo();
                                            }
                                        }
                                    if (scrollViewer != null)
                                    {
                                        constraint.Width = scrollViewer.ViewportWidth;
                                    }
                                    else
                                    {
                                        constraint.Width = parentAsFE.ActualWidth;                                        
                                    }
                                }
                            }
                            
                        }
                        #endregion
                        #region Compute width, if specified
                        if (!double.IsNaN(WrapWidth) && WrapWidth >= 0)
                        {
                            constraint.Width = WrapWidth;
                        }
                        #endregion
                        double maxHeight = 0.0;
                        widthResult = 0;
                        // Example with ColumnsWidth 100 and a limit of 350: the running width goes
                        // 101, 201, 301, and 301 + 100 = 401 >= 350 ends the row. So three
                        // children fit per row, the tallest of them is added to the height and the
                        // width reaches 301. A child that ends the children list without
                        // completing a row adds only its own height, not the tallest in its row.
                        foreach (FrameworkElement child in this.Children)
                        {
                            child.Measure(availableSize);
                            if (child.Visibility == Visibility.Visible)
                            {
                                width += ColumnsWidth; 
                                maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
                                if (width + ColumnsWidth >= constraint.Width)
                                {
                                    heightResult += maxHeight;
                                    widthResult = width;
                                    maxHeight = 0.0;
                                    width = 1.0;
                                }
                                else
                                    if (((IList)this.Children).IndexOf(child) == this.Children.Count - 1)
                                    {
                                        heightResult += child.DesiredSize.Height;
                                    }
                            }
                        }
                        // Takes the wider of the last full row and the partial row, clamps it to a
                        // finite limit, and then raises it to at least one slot width so a single
                        // item is never cut off.
                        widthResult = Math.Max(widthResult, width);
                        if (!double.IsNaN(constraint.Width) && !double.IsInfinity(constraint.Width))
                        {
                            if (widthResult > constraint.Width)
                            {
                                widthResult = constraint.Width;
                            }
                        }
                        if (widthResult < ColumnsWidth)
                        {
                            widthResult = ColumnsWidth;
                        }
                        break;
                    }
                case LayoutModes.Columns:

                    // The children are split into columns: rowsCount = Count / ColumnsCount, and
                    // the first column also takes the remainder. For example, 7 children in 3
                    // columns gives rowsCount 2 and rest 1, so the columns hold 3, 2 and 2. The
                    // counts include collapsed children, although only visible ones are measured
                    // and stacked.
                    int rowsCount = this.Children.Count / ColumnsCount;
                    int currentIndex3 = 0;
                    int rest = this.Children.Count % ColumnsCount;
                    int currentRest = 0;
                    // The width is fixed at all columns plus the 1-pixel margin, whatever the
                    // children's desired widths.
                    widthResult = 1 + ColumnsWidth * ColumnsCount;
                    double localHeightResult = 0.0;
                    for (int i = 0; i < Children.Count; i++)
                    {
                        FrameworkElement child = (FrameworkElement)Children[i];
                        if (child.Visibility == Visibility.Visible)
                        {
                            child.Measure(availableSize);
                            int temp = rowsCount;
                            if (currentRest == 0)
                            {
                                temp = rowsCount + rest;
                            }
                            // currentIndex3 is the position within the current column. When it
                            // reaches the column's size, the column's summed height goes into the
                            // running maximum and the count starts over for the next column.
                            if (currentIndex3 < temp - 1)
                            {
                                // same row local index
                                localHeightResult += child.DesiredSize.Height;
                                currentIndex3++;
                            }
                            else
                            {
                                // next row local index
                                localHeightResult += child.DesiredSize.Height;
                                currentIndex3 = 0;
                                currentRest++;
                                heightResult = Math.Max(localHeightResult, heightResult);
                                localHeightResult = 0;
                            }
                        }
                    }
                    // Includes a partly filled last column, then adds 4 to the height as padding.
                    heightResult = Math.Max(localHeightResult, heightResult);
                    heightResult += 4;
                    break;
            }
            final.Width = widthResult;
            final.Height = heightResult;
            return final;
        }

        void parent_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>When overridden in a derived class, positions child elements
        ///     and determines a size for a <see cref="T:System.Windows.FrameworkElement" />
        ///     derived class.</summary>
        /// <returns>Returns the actual size that is used after the element is
        ///     arranged in layout.</returns>
        /// <param name="finalSize">The final area within the parent that this object
        ///     should use to arrange itself and its children.</param>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            #region Initialize
            // Both accumulators start at 1, giving the same 1-pixel offset that MeasureOverride
            // allows for. When WrapHeight or WrapWidth is NaN, the arrange size sets the wrap
            // point. index counts visible children and links a child's slot in one mode to its
            // slot in the next.
            double heigth = 1.0;
            double width = 1.0;
            double wrapHeight = WrapHeight;
            if (double.IsNaN(wrapHeight))
            {
                wrapHeight = finalSize.Height;
            }
            double wrapWidth = WrapWidth;
            if (double.IsNaN(wrapWidth))
            {
                wrapWidth = finalSize.Width;
            }
            int index = 0;
            #endregion
            #region Arrange depending on specific layout mode
            switch (LayoutMode)
            {
                case LayoutModes.Vertical:
                    {
                        // Each visible child gets the full arrange width minus 1 at x = 1, stacked
                        // by desired height. The target is recorded before any blending, so the
                        // list holds final positions, not the positions shown during an animation.
                        verticalPositions.Clear();
                        foreach (FrameworkElement child in this.Children)
                        {
                            if (child.Visibility == Visibility.Visible)
                            {
                                Rect r = new Rect(1, heigth, finalSize.Width - 1, child.DesiredSize.Height);
                                heigth = heigth + r.Height;
                                verticalPositions.Add(new Point(r.Left, r.Top));
                                Point to = new Point(r.Left, r.Top);
                                Point from = new Point(r.Left, r.Top);
                                // If the old mode is Vertical itself, or the old mode's list has
                                // no entry at this index, from stays equal to to and the child
                                // does not move during the transition.
                                if (IsAnimating)
                                {
                                    if (progress <= 1)
                                    {
                                        switch (this.oldLayoutMode)
                                        {
                                            case LayoutModes.VerticalWrap:
                                                if (index < this.verticalWrapPositions.Count)
                                                {
                                                    from = verticalWrapPositions[index];
                                                }
                                                break;
                                            case LayoutModes.Columns:
                                                if (index < this.columnPositions.Count)
                                                {
                                                    from = columnPositions[index];
                                                }
                                                break;
                                            case LayoutModes.HorizontalWrap:
                                                if (index < this.horizontalWrapPositions.Count)
                                                {
                                                    from = horizontalWrapPositions[index];
                                                }
                                                break;
                                        }
                                    }
                                    // A new ExponentialInterpolation is created for every child on
                                    // every frame. Only the position is blended, and the slot size
                                    // stays the new mode's size.
                                    Point point = GetCalculatedPoint(new ExponentialInterpolation(),
                                                        from, to, progress);
                                    r = new Rect(point.X, point.Y, r.Width, r.Height);
                                }
                                index++;
                                child.Arrange(r);
                            }
                        }
                        break;
                    }
                case LayoutModes.VerticalWrap:
                    {
                        verticalWrapPositions.Clear();
                        foreach (FrameworkElement child in this.Children)
                        {
                            if (child.Visibility == Visibility.Visible)
                            {
                                // The slot is computed before the wrap test, so a break moves the
                                // next child, not this one, into a new column. This is the same
                                // test MeasureOverride uses, so both agree when the wrap height
                                // matches.
                                Rect r = new Rect(width, heigth, ColumnsWidth, child.DesiredSize.Height);
                                heigth = heigth + r.Height;
                                if (heigth + child.DesiredSize.Height >= wrapHeight)
                                {
                                    heigth = 1.0;
                                    width += ColumnsWidth;
                                }
                                Point to = new Point(r.Left, r.Top);
                                Point from = new Point(r.Left, r.Top);
                                verticalWrapPositions.Add(to);
                                // Animates from the Vertical, Columns or HorizontalWrap list by
                                // visible index. Coming from VerticalWrap itself, or past the end
                                // of the old list, the child is placed directly.
                                if (IsAnimating)
                                {
                                    if (progress <= 1)
                                    {
                                        switch (this.oldLayoutMode)
                                        {
                                            case LayoutModes.Vertical:
                                                if (index < this.verticalPositions.Count)
                                                {
                                                    from = verticalPositions[index];
                                                }
                                                break;
                                            case LayoutModes.Columns:
                                                if (index < this.columnPositions.Count)
                                                {
                                                    from = columnPositions[index];
                                                }
                                                break;
                                            case LayoutModes.HorizontalWrap:
                                                if (index < this.horizontalWrapPositions.Count)
                                                {
                                                    from = horizontalWrapPositions[index];
                                                }
                                                break;
                                        }
                                    }
                                    Point point = GetCalculatedPoint(new ExponentialInterpolation(),
                                                        from, to, progress);
                                    r = new Rect(point.X, point.Y, ColumnsWidth, child.DesiredSize.Height);
                                }
                                child.Arrange(r);
                                index++;
                            }
                        }
                        break;
                    }
                case LayoutModes.HorizontalWrap:
                    {
                        double maxHeigth = 0.0;
                        horizontalWrapPositions.Clear();
                        foreach (FrameworkElement child in this.Children)
                        {
                            if (child.Visibility == Visibility.Visible)
                            {
                                // Each child fills one ColumnsWidth slot. After the width
                                // advances, the row ends if another slot would reach the wrap
                                // width, and the next row starts below the tallest child placed in
                                // this row.
                                Rect r = new Rect(width, heigth, ColumnsWidth, child.DesiredSize.Height);
                                width = width + r.Width;
                                maxHeigth = Math.Max(maxHeigth, r.Height);
                                if (width + ColumnsWidth >= wrapWidth)
                                {
                                    heigth += maxHeigth;
                                    width = 1.0;
                                    maxHeigth = 0.0;
                                }
                                horizontalWrapPositions.Add(new Point(r.Left, r.Top));
                                Point to = new Point(r.Left, r.Top);
                                Point from = new Point(r.Left, r.Top);
                                // Animates from the VerticalWrap, Columns or Vertical list by
                                // visible index. Children with no old entry are placed directly at
                                // their new slot.
                                if (IsAnimating)
                                {
                                    if (progress <= 1)
                                    {
                                        switch (this.oldLayoutMode)
                                        {
                                            case LayoutModes.VerticalWrap:
                                                if (index < this.verticalWrapPositions.Count)
                                                {
                                                    from = verticalWrapPositions[index];
                                                }
                                                break;
                                            case LayoutModes.Columns:
                                                if (index < this.columnPositions.Count)
                                                {
                                                    from = columnPositions[index];
                                                }
                                                break;
                                            case LayoutModes.Vertical:
                                                if (index < this.verticalPositions.Count)
                                                {
                                                    from = verticalPositions[index];
                                                }
                                                break;
                                        }
                                    }
                                    Point point = GetCalculatedPoint(new ExponentialInterpolation(),
                                                        from, to, progress);
                                    r = new Rect(point.X, point.Y, r.Width, r.Height);
                                }
                                index++;
                                child.Arrange(r);
                            }
                        }
                        break;
                    }
                case LayoutModes.Columns:
                    columnPositions.Clear();
                    // Column sizes come from the total child count: the first column takes
                    // rowsCount + rest and the others rowsCount. The extra test currentRest ==
                    // ColumnsCount - 1 keeps every remaining child in the last column. With 7
                    // children in 3 columns, children 0 to 2 go in the first column, 3 and 4 in
                    // the second, and 5 and 6 in the last.
                    int rowsCount = this.Children.Count / ColumnsCount;
                    int rest = this.Children.Count % ColumnsCount;
                    int index2 = 0;
                    int currentRest = 0;
                    for (int i = 0; i < Children.Count; i++)
                    {
                        FrameworkElement child = (FrameworkElement)Children[i];
                        if (child.Visibility == Visibility.Visible)
                        {
                            Rect r = new Rect(width, heigth, ColumnsWidth, child.DesiredSize.Height);
                            columnPositions.Add(new Point(r.Left, r.Top));
                            Point to = new Point(r.Left, r.Top);
                            Point from = new Point(r.Left, r.Top);
                            // Animates from the VerticalWrap, HorizontalWrap or Vertical list by
                            // visible index. Children with no old entry are placed directly at
                            // their new slot.
                            if (IsAnimating)
                            {
                                if (progress <= 1)
                                {
                                    switch (this.oldLayoutMode)
                                    {
                                        case LayoutModes.VerticalWrap:
                                            if (index < this.verticalWrapPositions.Count)
                                            {
                                                from = verticalWrapPositions[index];
                                            }
                                            break;
                                        case LayoutModes.HorizontalWrap:
                                            if (index < this.horizontalWrapPositions.Count)
                                            {
                                                from = horizontalWrapPositions[index];
                                            }
                                            break;
                                        case LayoutModes.Vertical:
                                            if (index < this.verticalPositions.Count)
                                            {
                                                from = verticalPositions[index];
                                            }
                                            break;
                                    }
                                }
                                Point point = GetCalculatedPoint(new ExponentialInterpolation(),
                                                    from, to, progress);
                                r = new Rect(point.X, point.Y, r.Width, r.Height);
                            }
                            index++;
                            child.Arrange(r);
                            // The column counters are updated only after this child is arranged,
                            // so they decide where the next visible child goes: either below this
                            // one or at the top of the next column, one ColumnsWidth to the right.
                            int temp = rowsCount;
                            if (currentRest == 0)
                            {
                                temp = rowsCount + rest;
                            }
                            if (index2 < temp - 1 || currentRest == ColumnsCount - 1)
                            {
                                // same column next row
                                heigth = heigth + child.DesiredSize.Height;
                                index2++;
                            }
                            else
                            {
                                // next column first row
                                width = width + ColumnsWidth;
                                currentRest++;
                                index2 = 0;
                                heigth = 1.0;
                            }
                        }
                    }
                    break;
            }
            #endregion
            // Returns the given size unchanged, whatever space the children actually took up.
            return finalSize;
        }
    }
}
