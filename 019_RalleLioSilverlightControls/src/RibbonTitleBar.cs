/*
 * Lays out a ribbon title bar made of three template parts: a quick access toolbar holder, a
 * header holder and a panel of contextual tab groups. MeasureOverride normalizes the constraint,
 * then CalculateSizes fills the three Rect fields, and each part is measured against its rect.
 * ArrangeOverride later places the parts at those same rects, so a measure pass must run before
 * arrange for the positions to be current. When visible contextual groups with tabs exist and the
 * ribbon cannot scroll, the header and toolbar are fitted around the span of those tabs; otherwise
 * the toolbar sits at the left and the header uses the remaining width. OnApplyTemplate picks up
 * the parts and hooks Loaded, which links the toolbar to the enclosing RibbonBar and forces a
 * layout.
 */
namespace RalleLio.Silverlight.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Media;
	using RalleLio.Silverlight.Utilities;

	/// <summary>
	/// Represents a RibbonTitleBar widget.
	/// </summary>
	[TemplatePart(Name = "ItemsContainer", Type = typeof(Panel))]
	[TemplatePart(Name = "QuickAccessToolbarHolder", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "HeaderHolder", Type = typeof(FrameworkElement))]
	[StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(RibbonContextualTabGroup))]
	public class RibbonTitleBar : HeaderedItemsControl 
	{
		#region Fields

		/// <summary>
		/// The toolbar taken from the template, kept apart from the QuickAccessToolBar dependency
		/// property; OnQuickAccessToolbarChanged compares the two to decide which element the
		/// holder should contain.
		/// </summary>
		internal QuickAccessToolbar quickAccessToolbar;

		FrameworkElement headerHolder;
		/// <summary>
		/// The rects are written by CalculateSizes during measure and read by ArrangeOverride; they
		/// stay empty until a measure pass runs with all three parts present.
		/// </summary>
		Rect headerRect;
		/// <summary>
		/// Starts as the template's ItemsContainer panel when there are no items, and is replaced
		/// by the RibbonContextualGroupsContainer hosting the generated groups in
		/// PrepareContainerForItemOverride.
		/// </summary>
		Panel itemsContainer;
		Rect itemsRect;
		Grid quickAccessToolbarHolder;
		Rect quickAccessToolbarRect;
		/// <summary>
		/// Cache for the RibbonBar getter, which fills it on the first successful parent walk.
		/// </summary>
		RibbonBar ribbonBar;
		#endregion

		#region DependencyProperties

		/// <summary>
		/// Identifies the <see cref="QuickAccessToolBarVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty QuickAccessToolBarVisibilityProperty =
			DependencyProperty.Register("QuickAccessToolBarVisibility", typeof(Visibility), typeof(RibbonTitleBar),
			new PropertyMetadata(Visibility.Visible, OnQuickAccessToolBarVisibilityPropertyChanged));

		/// <summary>
		/// Pushes the new visibility onto the current QuickAccessToolBar element; if none is set
		/// yet, OnApplyTemplate and the Loaded handler apply the value later.
		/// </summary>
		private static void OnQuickAccessToolBarVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RibbonTitleBar titleBar = (RibbonTitleBar)d;
			if (titleBar != null && titleBar.QuickAccessToolBar != null)
			{
				((UIElement)titleBar.QuickAccessToolBar).Visibility = titleBar.QuickAccessToolBarVisibility;
			}
		}

		/// <summary>
		/// Gets or sets the QAT visibility.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the QAT visibility.")]
		public Visibility QuickAccessToolBarVisibility
		{
			get { return (Visibility)GetValue(QuickAccessToolBarVisibilityProperty); }
			set { SetValue(QuickAccessToolBarVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="HeaderAlignment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderAlignmentProperty =
			DependencyProperty.Register("HeaderAlignment", typeof(HorizontalAlignment), typeof(RibbonTitleBar),
			new PropertyMetadata(HorizontalAlignment.Center, OnHeaderAlignmentPropertyChanged));

		/// <summary>
		/// Header placement is computed during measure, so an alignment change invalidates measure
		/// and arrange and runs layout at once.
		/// </summary>
		private static void OnHeaderAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RibbonTitleBar titleBar = d as RibbonTitleBar;
			if (titleBar != null)
			{
				titleBar.InvalidateMeasure();
				titleBar.InvalidateArrange();
				titleBar.UpdateLayout();
			}
		}

		/// <summary>
		/// Gets or sets the header alignment
		/// </summary>
		[Description("Gets or sets the header alignment")]
		public HorizontalAlignment HeaderAlignment
		{
			get { return (HorizontalAlignment)GetValue(HeaderAlignmentProperty); }
			set { SetValue(HeaderAlignmentProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="HeaderVerticalAlignment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderVerticalAlignmentProperty =
			DependencyProperty.Register("HeaderVerticalAlignment", typeof(VerticalAlignment), typeof(RibbonTitleBar),
			new PropertyMetadata(VerticalAlignment.Center));

		/// <summary>
		/// Gets or sets the header vertical alignment.
		/// </summary>
		[Description("Gets or sets the header vertical alignment.")]
		public VerticalAlignment HeaderVerticalAlignment
		{
			get { return (VerticalAlignment)GetValue(HeaderVerticalAlignmentProperty); }
			set { SetValue(HeaderVerticalAlignmentProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="QuickAccessToolBar"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty QuickAccessToolBarProperty =
			DependencyProperty.Register("QuickAccessToolBar", typeof(UIElement), typeof(RibbonTitleBar),
			new PropertyMetadata(null, OnQuickAccessToolbarChanged));

		/// <summary>
		/// Gets or sets the quick access tool bar.
		/// </summary>
		[Description("Gets or sets the quick access tool bar.")]
		public UIElement QuickAccessToolBar
		{
			get { return (UIElement)GetValue(QuickAccessToolBarProperty); }
			set { SetValue(QuickAccessToolBarProperty, value); }
		}

		#endregion
		
		#region initialize

		/// <summary>
		/// Initializes the <see cref="RibbonTitleBar"/> class.
		/// </summary>
		public RibbonTitleBar()
			: base()
		{
			// Points template lookup at the default style registered for this type.
			this.DefaultStyleKey = typeof(RibbonTitleBar);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Prepares the container for item override.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="item">The item.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			// While the container is unset or still a Grid, it is replaced by the parent of the
			// prepared group; if that parent is not a RibbonContextualGroupsContainer the field
			// becomes null, and MeasureOverride falls back to the base behavior until a later
			// container resets it.
			if (this.itemsContainer == null || this.itemsContainer is Grid)
			{
				this.itemsContainer = VisualTreeHelper.GetParent(element) as RibbonContextualGroupsContainer;
				if (this.itemsContainer != null)
				{
					// Forces the newly found panel through a layout pass so the groups it now
					// holds are placed.
					this.itemsContainer.InvalidateMeasure();
					this.itemsContainer.InvalidateArrange();
					this.itemsContainer.UpdateLayout();
				}
			}
			base.PrepareContainerForItemOverride(element, item);
		}

		/// <summary>
		/// Arranges the content of a <see cref="T:System.Windows.Controls.ContentControl"/> element.
		/// </summary>
		/// <param name="arrangeBounds">The size that is used to arrange the content.</param>
		/// <returns>
		/// The size of the <see cref="T:System.Windows.Controls.ContentControl"/> element.
		/// </returns>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			// Without all three parts the custom rects are meaningless, so the default arrange is
			// used.
			if (quickAccessToolbarHolder == null || headerHolder == null || itemsContainer == null)
			{
				return base.ArrangeOverride(arrangeBounds);
			}
			// The base arrange runs first, then the three parts are repositioned at the rects from
			// the last measure, and the full bounds are claimed.
			base.ArrangeOverride(arrangeBounds);
			itemsContainer.Arrange(itemsRect);
			headerHolder.Arrange(headerRect);
			quickAccessToolbarHolder.Arrange(quickAccessToolbarRect);
			return arrangeBounds;
		}

		/// <summary>
		/// Creates or identifies the element that is used to display the given item.
		/// </summary>
		/// <returns>
		/// The element that is used to display the given item.
		/// </returns>
		protected override System.Windows.DependencyObject GetContainerForItemOverride()
		{
			// Each item that is not already a group is wrapped in a new RibbonContextualTabGroup.
			return new RibbonContextualTabGroup();
		}

		/// <summary>
		/// Determines if the specified item is (or is eligible to be) its own container.
		/// </summary>
		/// <param name="item">The item to check.</param>
		/// <returns>
		/// true if the item is (or is eligible to be) its own container; otherwise, false.
		/// </returns>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is RibbonContextualTabGroup;
		}

		/// <summary>
		/// Measures the child elements of a <see cref="T:System.Windows.Controls.Control"/> in anticipation of arranging them during the 
		/// <see cref="M:System.Windows.Controls.Control.ArrangeOverride(System.Windows.Size)"/>
		/// pass.
		/// </summary>
		/// <param name="constraint">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded.</param>
		/// <returns>
		/// A <see cref="T:System.Windows.Size"/> that represents the required size to arrange the child content.
		/// </returns>
		protected override Size MeasureOverride(Size constraint)
		{
			// Same fallback as ArrangeOverride when a template part is missing.
			if (quickAccessToolbarHolder == null || headerHolder == null || itemsContainer == null)
			{
				return base.MeasureOverride(constraint);
			}
			// Normalizes the constraint into a finite size: infinite height becomes ActualHeight,
			// which is 0 before the first layout; if either side is still infinite the base
			// desired size is used instead, and any infinity left after that becomes 0. Example:
			// (Infinity, 30) is replaced by the base desired size for (Infinity, 30).
			Size point = constraint;
			if (double.IsPositiveInfinity(constraint.Height))
			{
				point.Height = this.ActualHeight;
			}
			if (double.IsPositiveInfinity(point.Width) || double.IsPositiveInfinity(point.Height))
			{
				point = base.MeasureOverride(point);
			}
			if (double.IsPositiveInfinity(point.Width))
			{
				point.Width = 0;
			}
			if (double.IsPositiveInfinity(point.Height))
			{
				point.Height = 0;
			}
			// Base measure with the original constraint gives template children their desired
			// sizes before CalculateSizes reads them.
			base.MeasureOverride(constraint);
			UpdateItemsContainer();
			CalculateSizes(new Size(point.Width, point.Height));
			itemsContainer.Measure(new Size(itemsRect.Width, itemsRect.Height));
			headerHolder.Measure(new Size(headerRect.Width, itemsRect.Height));
			quickAccessToolbarHolder.Measure(new Size(quickAccessToolbarRect.Width, quickAccessToolbarRect.Height));
			// Returns the normalized size, so the bar claims the whole finite constraint rather
			// than its content size.
			return point;
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// Gets or sets the RibbonBar of the RibbonTitleBar.
		/// </summary>
		[Category("Behavior")]
		public RibbonBar RibbonBar
		{
			// Walks the Parent chain from this control and caches the first RibbonBar found; when
			// none is found it returns null and searches again on the next read.
			get
			{
				if (this.ribbonBar != null)
				{
					return this.ribbonBar;
				}
				FrameworkElement parent = this;
				while (parent != null)
				{
					if (parent is RibbonBar)
					{
						this.ribbonBar = parent as RibbonBar;
						break;
					}
					parent = parent.Parent as FrameworkElement;
				}
				return this.ribbonBar;
			}
			internal set { this.ribbonBar = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element displays in an application. 
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// The holder must be a Grid, because the toolbar is added to its Children; any other
			// element gives null here and layout falls back to the base behavior.
			this.quickAccessToolbarHolder = this.GetTemplateChild("QuickAccessToolbarHolder") as Grid;
			this.headerHolder = this.GetTemplateChild("HeaderHolder") as FrameworkElement;
			this.quickAccessToolbar = this.GetTemplateChild("QuickAccessToolbar") as QuickAccessToolbar;
			// When items already exist, the container is instead taken from the parent of the
			// generated groups in PrepareContainerForItemOverride.
			if (this.Items.Count == 0)
			{
				this.itemsContainer = this.GetTemplateChild("ItemsContainer") as Panel;
			}
			if (quickAccessToolbar != null)
			{
				quickAccessToolbar.RibbonBar = RibbonBar;
				// Setting the dependency property runs OnQuickAccessToolbarChanged, which puts the
				// toolbar into its holder.
				this.QuickAccessToolBar = quickAccessToolbar;
				this.QuickAccessToolBar.Visibility = this.QuickAccessToolBarVisibility;
			}
			// Visibility and the RibbonBar link are applied again on Loaded, since the parent walk
			// can only find the RibbonBar once the control is in the tree.
			this.Loaded += (sender, args) =>
			{
				this.UpdateItemsContainer();
				if (quickAccessToolbar != null)
				{
					this.QuickAccessToolBar.Visibility = this.QuickAccessToolBarVisibility;
					quickAccessToolbar.RibbonBar = RibbonBar;
					if (RibbonBar != null)
					{
						quickAccessToolbar.Style = RibbonBar.QuickAccessToolbarStyle;
						RibbonBar.quickAccessToolbar = quickAccessToolbar;
						// The toolbar is filled from RibbonBar.QuickAccessItems only while empty,
						// so a repeated Loaded does not add the items twice.
						if (quickAccessToolbar.Items.Count == 0)
						{
							foreach (UIElement item in RibbonBar.QuickAccessItems)
							{
								quickAccessToolbar.Items.Add(item);
							}
						}
						RibbonBar.UpdateQuickAccessToolBarPosition();
					}
				}
				// Outside the designer layout runs synchronously with UpdateLayout; in the
				// designer measure and arrange are only invalidated.
				if (!DesignerProperties.IsInDesignTool)
				{
					this.UpdateItemsContainer();
					this.InvalidateMeasure();
					this.InvalidateArrange();
					this.UpdateLayout();
				}
				else
				{
					this.UpdateItemsContainer();
					this.InvalidateMeasure();
					this.InvalidateArrange();
				}
			};
		}

		/// <summary>
		/// Invalidates the items container and, outside the designer, updates its layout at once;
		/// does nothing while the container is null.
		/// </summary>
		private void UpdateItemsContainer()
		{
			if (DesignerProperties.IsInDesignTool && itemsContainer != null)
			{
				itemsContainer.InvalidateMeasure();
				itemsContainer.InvalidateArrange();
				return;
			}
			if (itemsContainer != null)
			{
				itemsContainer.InvalidateMeasure();
				itemsContainer.InvalidateArrange();
				itemsContainer.UpdateLayout();
			}
		}

		/// <summary>
		/// Keeps the holder's children in step with the property: a null value removes the template
		/// toolbar; a different element replaces the template toolbar in the holder; the template
		/// toolbar itself is added only if the holder is empty. Before the template is applied
		/// there is no holder and only measure is invalidated.
		/// </summary>
		private static void OnQuickAccessToolbarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RibbonTitleBar titleBar = d as RibbonTitleBar;
			if (titleBar != null)
			{
				if (titleBar.quickAccessToolbarHolder != null)
				{
					if (e.NewValue == null)
					{
						titleBar.quickAccessToolbarHolder.Children.Remove(titleBar.quickAccessToolbar);
					}
					else
					{
						if (titleBar.quickAccessToolbar != titleBar.QuickAccessToolBar)
						{
							if (titleBar.quickAccessToolbarHolder.Children.Count > 0)
							{
								titleBar.quickAccessToolbarHolder.Children.Remove(titleBar.quickAccessToolbar);
							}
							titleBar.quickAccessToolbarHolder.Children.Add(titleBar.QuickAccessToolBar);
						}
						else
						{
							if (titleBar.quickAccessToolbarHolder.Children.Count == 0)
							{
								titleBar.quickAccessToolbarHolder.Children.Add(titleBar.quickAccessToolbar);
							}
						}
					}
				}
				((RibbonTitleBar)d).InvalidateMeasure();

				((RibbonTitleBar)d).UpdateItemsContainer();
			}
		}

		/// <summary>
		/// Calculates the sizes.
		/// </summary>
		/// <param name="constraint">The constraint.</param>
		protected virtual void CalculateSizes(Size constraint)
		{
			// Only items that are themselves groups, visible and holding at least one tab, take
			// part in the layout.
			List<RibbonContextualTabGroup> groups = new List<RibbonContextualTabGroup>();
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i] is RibbonContextualTabGroup)
				{
					RibbonContextualTabGroup g = Items[i] as RibbonContextualTabGroup;
					if (g.Visibility == Visibility.Visible && g.RibbonTabItems.Count > 0)
					{
						groups.Add(g);
					}
				}
			}
			// Infinite space lets the tabs, header and toolbar report their natural widths.
			Size availableSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
			// Uses the simple layout when no group qualifies or when the first tab's ribbon bar
			// can scroll; both helpers return a width that is discarded here.
			if (groups.Count == 0 || groups[0].RibbonTabItems[0].RibbonBar.CanScroll)
			{
				UpdateHeaderAndQATWithoutContextualTabs(ref constraint, ref availableSize);
			}
			else
			{
				UpdateHeaderAndQATWithContextualTabs(ref constraint, groups, ref availableSize);
			}
		}

		private double UpdateHeaderAndQATWithContextualTabs(ref Size constraint, List<RibbonContextualTabGroup> groups, ref Size availableSize)
		{
			double w = 0;
			try
			{
				// fc is the first tab of the first group and lc the last tab of the last group;
				// together they bound the contextual tabs horizontally.
				RibbonTabItem fc = groups[0].RibbonTabItems[0];
				RibbonTabItem lc = groups[groups.Count - 1].RibbonTabItems[groups[groups.Count - 1].RibbonTabItems.Count - 1];

				fc.Measure(availableSize);
				lc.Measure(availableSize);

				// Positions come from TransformToVisual, which needs both tabs loaded; otherwise
				// the rects keep their previous values.
				if (fc.IsLoaded && lc.IsLoaded)
				{

					Point fcCorner = fc.TransformToVisual(this).Transform(new Point(0, 0));
					double p1 = fcCorner.X;

					Point lcCorner = lc.TransformToVisual(this).Transform(new Point(lc.DesiredSize.Width, 0));
					double p2 = lcCorner.X;

					// Items span from p1 to p2, clipped to the control width. Example: p1 = 200,
					// p2 = 500, width 800 gives x 200, width 300.
					itemsRect = new Rect(p1, 0, Math.Max(0, Math.Min(p2, constraint.Width) - p1), constraint.Height);

					quickAccessToolbarHolder.Measure(availableSize);
					double qs = quickAccessToolbarHolder.DesiredSize.Width;

					// The toolbar width is capped at p1 so it never reaches under the first
					// contextual tab.
					quickAccessToolbarRect = new Rect(0, 0, Math.Min(qs, p1), Math.Max(constraint.Height, quickAccessToolbarHolder.DesiredSize.Height));

					headerHolder.Measure(availableSize);

					// Left: the header goes between toolbar and tabs when that gap exceeds 150,
					// otherwise right of the tabs. Example: qs = 100, p1 = 300 gives a gap of 200,
					// so the header starts at 100 with width up to 200.
					if (this.HeaderAlignment == HorizontalAlignment.Left)
					{
						if (p1 - qs > 150)
						{
							w = p1 - qs;
							headerRect = new Rect(quickAccessToolbarRect.Width, 0, Math.Min(w, headerHolder.DesiredSize.Width), constraint.Height);
						}
						else
						{
							w = Math.Max(0, constraint.Width - p2);
							headerRect = new Rect(Math.Min(p2, constraint.Width), 0, Math.Min(w, headerHolder.DesiredSize.Width), constraint.Height);
						}
					}
					else if (this.HeaderAlignment == HorizontalAlignment.Center)
					{
						// Center: the header goes right of the tabs when the left gap is positive,
						// under 150 and smaller than the space right of p2, or when the tabs end
						// before mid-width. Example: width 800, p2 = 300, header 200 gives x =
						// max(300, 400 - 100) = 300.
						if (((p1 - qs) < 150 && (p1 - qs) > 0 && (p1 - qs) < constraint.Width - p2) || p2 < constraint.Width / 2)
						{
							w = Math.Max(0, constraint.Width - p2);
							headerRect = new Rect(Math.Min(Math.Max(p2, constraint.Width / 2 - headerHolder.DesiredSize.Width / 2), constraint.Width), 0, Math.Min(w, headerHolder.DesiredSize.Width), constraint.Height);
						}
						else
						{
							// Otherwise the header is centered within the gap between toolbar and
							// first tab.
							w = Math.Max(0, p1 - qs);
							headerRect = new Rect(quickAccessToolbarHolder.DesiredSize.Width + Math.Max(0, w / 2 - headerHolder.DesiredSize.Width / 2), 0, Math.Min(w, headerHolder.DesiredSize.Width), constraint.Height);
						}
					}
					else if (this.HeaderAlignment == HorizontalAlignment.Right)
					{
						// Right: the same 150 threshold; the header is right-aligned in the left
						// gap, or against the control's right edge but not left of p2.
						if (p1 - qs > 150)
						{
							w = Math.Max(0, p1 - qs);
							headerRect = new Rect(quickAccessToolbarHolder.DesiredSize.Width + Math.Max(0, w - headerHolder.DesiredSize.Width), 0, Math.Min(w, headerHolder.DesiredSize.Width), constraint.Height);
						}
						else
						{
							w = Math.Max(0, constraint.Width - p2);
							headerRect = new Rect(Math.Min(Math.Max(p2, constraint.Width - headerHolder.DesiredSize.Width), constraint.Width), 0, Math.Min(w, headerHolder.DesiredSize.Width), constraint.Height);
						}
					}
					else if (this.HeaderAlignment == HorizontalAlignment.Stretch)
					{
						// Stretch: the header fills the chosen gap entirely instead of its desired
						// width.
						if (p1 - qs > 150)
						{
							w = p1 - qs;
							headerRect = new Rect(quickAccessToolbarRect.Width, 0, w, constraint.Height);
						}
						else
						{
							w = Math.Max(0, constraint.Width - p2);
							headerRect = new Rect(Math.Min(p2, constraint.Width), 0, w, constraint.Height);
						}
					}
				}
			}
			catch (Exception)
			{
				return constraint.Width;
			}
			return w;
		}

		private double UpdateHeaderAndQATWithoutContextualTabs(ref Size constraint, ref Size availableSize)
		{
			double w = 0;
			// Without contextual tabs the items container gets a zero rect and takes no space.
			this.itemsRect = new Rect(0, 0, 0, 0);
			this.quickAccessToolbarHolder.Measure(availableSize);
			// The header needs more than 50 beyond the toolbar's desired width. Example: width
			// 400, toolbar 120 gives a toolbar rect 120 wide and w = 280 for the header.
			if (constraint.Width > this.quickAccessToolbarHolder.DesiredSize.Width + 50)
			{
				this.quickAccessToolbarRect = new Rect(0, 0, this.quickAccessToolbarHolder.DesiredSize.Width, Math.Max(constraint.Height, this.quickAccessToolbarHolder.DesiredSize.Height));
				double qs = quickAccessToolbarHolder.DesiredSize.Width;
				this.headerHolder.Measure(availableSize);
				w = constraint.Width - this.quickAccessToolbarHolder.DesiredSize.Width;
				if (HeaderAlignment == HorizontalAlignment.Left)
				{
					this.headerRect = new Rect(this.quickAccessToolbarHolder.DesiredSize.Width, 0, Math.Min(w, this.headerHolder.DesiredSize.Width), constraint.Height);
				}
				else if (HeaderAlignment == HorizontalAlignment.Center)
				{
					// Center: centered on the whole width but never starting before the toolbar
					// ends. Example: width 800, header 200, toolbar 120 gives x = max(120, 300) =
					// 300.
					this.headerRect = new Rect(Math.Max(qs, Math.Max(0, constraint.Width / 2 - this.headerHolder.DesiredSize.Width / 2)), 0, Math.Min(w, this.headerHolder.DesiredSize.Width), constraint.Height);
				}
				else if (HeaderAlignment == HorizontalAlignment.Right)
				{
					this.headerRect = new Rect(this.quickAccessToolbarHolder.DesiredSize.Width + Math.Max(0, w - this.headerHolder.DesiredSize.Width), 0, Math.Min(w, this.headerHolder.DesiredSize.Width), constraint.Height);
				}
				else if (HeaderAlignment == HorizontalAlignment.Stretch)
				{
					this.headerRect = new Rect(this.quickAccessToolbarHolder.DesiredSize.Width, 0, w, constraint.Height);
				}
			}
			else
			{
				// When space is short the toolbar shrinks to width minus 50 and the header takes
				// the last 50. Example: width 100 gives the toolbar 50 and the header x 50, width
				// 50.
				this.quickAccessToolbarRect = new Rect(0, 0, Math.Max(0, constraint.Width - 50), Math.Max(constraint.Height, this.quickAccessToolbarHolder.DesiredSize.Height));
				this.headerRect = new Rect(Math.Max(0, constraint.Width - 50), 0, 50, constraint.Height);
			}

			return w;
		}

		#endregion
	}
}
