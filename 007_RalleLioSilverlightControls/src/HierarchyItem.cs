/*
 * Models one node of a grid's row or column header tree. Each node keeps its children in two
 * collections: regular Items and SummaryItems. During a pre-render pass it works out its own
 * position and the size of its whole subtree, and later pushes that layout and its state into a
 * HierarchyItemElement. The host Hierarchy coordinates this work. Its PreRenderRequired flag
 * decides when cached sizes, bounds and counts are recomputed, and its per-column width table
 * holds the widths of row items. Its property bag holds visual settings and the per-item dirty
 * flag. The expected order is PreRender(x, y) on the tree first, then Render for each registered
 * item. Every property change marks the item dirty and notifies both PropertyChanged subscribers
 * and the owning grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using RalleLio.Utilities;
using System.Collections.ObjectModel;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a HierarchyItem that can be added to a Hierarchy
    /// </summary>
    public class HierarchyItem : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Container for none custom HierarchyItems
        /// </summary>
        static RowsHierarchy tempHierarchyHost = new RowsHierarchy(null);
        /// <summary>
        /// Both child collections start with no owner and no hierarchy. The four-argument
        /// constructor wires them to this item and its host; the parameterless constructor leaves
        /// them unwired.
        /// </summary>
        private HierarchyItemsCollection items = new HierarchyItemsCollection(null, null);
        private HierarchyItemsCollection summaryItems = new HierarchyItemsCollection(null, null);
        /// <summary>
        /// Selected assignments are forwarded to the host only while this flag is true; otherwise
        /// the setter does nothing.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Null until a host is assigned. While it is null, the Hierarchy getter returns the shared
        /// temporary host and ItemProperties returns null.
        /// </summary>
        private Hierarchy hierarchyHost;
        /// <summary>
        /// Null for a top-level item. IsSummaryItem, Delete and the compact-mode indent all branch
        /// on it.
        /// </summary>
        internal HierarchyItem parentItem;
        /// <summary>
        /// Depth in the tree, with 0 meaning top level. In compact row mode it multiplies the
        /// indent, and it is the first column summed in CalculateWidthWithChildren.
        /// </summary>
        internal int itemLevel;

        /// <summary>
        /// HierarchyItems initializer.
        /// </summary>
        internal HierarchyItem()
        {
            // -1 marks that no bound field index has been assigned. DesiredWidth starts at the
            // 18-unit minimum. Because no host exists yet, ItemProperties is null, so setting
            // IsDirty has no effect here, and IsDirty still reads true.
            boundFieldIndex = -1;
            hierarchyItemHeight = 23;
            DesiredWidth = MinimumWidth;
            IsDirty = true;
        }

        /// <summary>
        /// Raised by the attached element. Going through Expanded means the change still passes the
        /// ExpandInternal checks and the grid's cancelable collapsing callback.
        /// </summary>
        private void control_Collapsing(object sender, EventArgs e)
        {
            Expanded = false;
        }

        /// <summary>
        /// Same path as collapsing: the grid's OnHierarchyItemExpanding can still veto the change.
        /// </summary>
        private void control_Expanding(object sender, EventArgs e)
        {
            Expanded = true;
        }

        /// <summary>
        /// Empties both child collections when the item is finalized.
        /// </summary>
        ~HierarchyItem()
        {
            items.Clear();
            summaryItems.Clear();
        }

        private double minimumWidth = 18;

        /// <summary>
        /// Gets or sets the minimum width that this HierarchyItem can have.
        /// </summary>
        public double MinimumWidth
        {
            get { return minimumWidth; }
            set 
            {
                // Returning early on an equal value avoids a needless re-layout and notification.
                // Hierarchy is never null here because of the temporary-host fallback.
                if (minimumWidth == value) return;
                minimumWidth = value;
                // A new minimum changes how Width and DisplayWidth clamp, so the host must lay out
                // again.
                Hierarchy.PreRenderRequired = true;
                RaisePropertyChanged("MinimumWidth");
            }
        }

        private double minimumHeight = 23;

        /// <summary>
        /// Gets or sets the minimum height that this HierarchyItem can have.
        /// </summary>
        public double MinimumHeight
        {
            get { return minimumHeight; }
            set 
            {
                // Same pattern as MinimumWidth: it only triggers a re-layout and notification on a
                // real change.
                if (minimumHeight == value) return;
                minimumHeight = value; 
                Hierarchy.PreRenderRequired = true;
                RaisePropertyChanged("MinimumHeight");
            }
        }

        /// <summary>
        /// Double.MaxValue means no upper clamp unless one is set.
        /// </summary>
        private double maximumWidth = Double.MaxValue;
        
        /// <summary>
        /// Gets or sets the maximum width that this HierarchyItem can have.
        /// </summary>
        public double MaximumWidth
        {
            get { return maximumWidth; }
            set 
            {
                // Clamping against this value happens in the Width setter and in AutoResize.
                if (maximumWidth == value) return;
                maximumWidth = value;
                Hierarchy.PreRenderRequired = true;
                RaisePropertyChanged("MaximumWidth");
            }
        }

        double maximumHeight = Double.MaxValue;

        /// <summary>
        /// Gets or sets the maximum height that this HierarchyItem can have.
        /// </summary>
        public double MaximumHeight
        {
            get { return maximumHeight; }
            set 
            {
                // MaximumHeight is applied when Height is assigned, not when it is read.
                if (maximumHeight == value) return;
                maximumHeight = value;
                Hierarchy.PreRenderRequired = true;
                RaisePropertyChanged("MaximumHeight");
            }
        }



        /// <summary>
        /// Builds an item owned by a host. It ties both child collections to this item and the
        /// host, and sets the position within the parent (ItemIndex) and the display text.
        /// </summary>
        internal HierarchyItem(Hierarchy ParentHierarchy, HierarchyItem ParentItem, int ItemIndex, string Text)
        {
            hierarchyItemHeight = 23;
            // Assigning Hierarchy runs SetHierarchyHost. That captures and re-applies selection,
            // hidden state and width, and marks the host for re-layout.
            Hierarchy = ParentHierarchy;
            this.parentItem = ParentItem;
            items.parentHierarchy = Hierarchy;
            items.OwnerItem = this;
            summaryItems.parentHierarchy = Hierarchy;
            summaryItems.OwnerItem = this;
            // Items is still empty, so ExpandInternal returns at once. isExpanded keeps its false
            // default and no expand or collapse events fire.
            Expanded = false;
            // A null or empty Text is stored as the empty string, so Text never returns null
            // straight after construction.
            this.text = string.IsNullOrEmpty(Text) ? "" : Text;
            itemLevel = 0;
            this.itemData = null;
            column = 0;
            isHidden = false;
            itemIndex = ItemIndex;
            boundField = null;
            IsDirty = true;
        }

        /// <summary>
        /// Fixed is inherited: the getter is true if this item or any ancestor has isFixed set. For
        /// example, a child whose parent is fixed reports true even with its own flag false. The
        /// setter changes only this item's own flag.
        /// </summary>
        internal bool Fixed
        {
            get 
            {
                if (isFixed) return true;
                if (parentItem != null) return parentItem.Fixed;
                return false;
            }
            set
            {
                if (isFixed == value) return;
                isFixed = value;
                // Rebuilds the rendered-items list of the host's top-level collection of the
                // matching kind, so fixed items are reordered in the collection they belong to.
                if (IsSummaryItem) this.Hierarchy.SummaryItems.RePopulateRenderedItemsBasedOnFixedState();
                else this.Hierarchy.Items.RePopulateRenderedItemsBasedOnFixedState();
                RaisePropertyChanged("Fixed");
            }
        }

        private bool isFixed;
        /// <summary>
        /// Checks if the HierarchyItem is a Total of other items in the same collection.
        /// </summary>
        [Description("Checks if the HierarchyItem is a Total of other items in the same collection.")]
        public bool IsTotal
        {
            // Only code inside the assembly can set this flag.
            get;
            internal set;
        }


        /// <summary>
        /// With NotSortable, clicks on the sort button are ignored and UpdateControlState keeps the
        /// sort button collapsed.
        /// </summary>
        GridItemSortMode sortMode = GridItemSortMode.NotSortable;

        [Category("Behavior")]
        public GridItemSortMode SortMode
        {
            get { return sortMode; }
            set 
            { 
                sortMode = value;
                RaisePropertyChanged("SortMode");
            }
        }

        bool isFilteringEnabled = false;

        [Category("Behavior")]
        public bool AllowFiltering
        {
            get { return isFilteringEnabled; }
            set 
            {
                isFilteringEnabled = value;
                RaisePropertyChanged("AllowFiltering");
            }
        }

        /// <summary>
        /// Directly readable inside the assembly. The public property below only exposes it for
        /// reading outside.
        /// </summary>
        internal BoundField boundField;

        public BoundField BoundField
        {
            get { return boundField; }
            internal set { boundField = value; }
        }

        public Hierarchy Hierarchy
        {
            get 
            {
                // Falls back to the shared RowsHierarchy, so callers always get a host object,
                // even for an item that has not been placed yet.
                if (hierarchyHost == null) return tempHierarchyHost;
                return hierarchyHost;
            }
            internal set { SetHierarchyHost(this, value); }
        }

        /// <summary>
        /// Moves an item and its whole subtree to a new host. While the new host's grid is binding,
        /// it only updates the reference and skips the state transfer and re-layout. Otherwise it
        /// carries over selection, hidden state and width, detaches the item from the temporary
        /// host, recurses into both child collections (re-linking each child's parent) and requests
        /// a pre-render.
        /// </summary>
        void SetHierarchyHost(HierarchyItem item, Hierarchy newHierarchy)
        {
            if (newHierarchy != null && newHierarchy.gridControl.bindingInProgress)
            {
                // Although the item is not owned by this hierarchy it should 
                // have correct hierarchy to avoid exessive null checks
                item.hierarchyHost = newHierarchy;
                return;
            }
            
            // These values are read before the switch because Selected is answered by the host and
            // a row item's Width comes from the host's column table. Reading them afterwards would
            // return the new host's values instead.
            bool fIsSelected = item.Selected;
            bool fIsHidden = item.Hidden;
            double nWidth = item.Width;

            // Items created without a host may sit in the temporary host's collections, so they
            // are removed from there before joining the real host.
            if (item.Hierarchy == tempHierarchyHost && newHierarchy != tempHierarchyHost)
            {
                tempHierarchyHost.Items.Remove(item);
                tempHierarchyHost.SummaryItems.Remove(item);
            }

            item.hierarchyHost = newHierarchy;

            // Re-applying Hidden propagates to all descendants through SetHidden. Re-applying
            // Selected registers the item with the new host when selection is enabled.
            item.Hidden = fIsHidden;
            item.Selected = fIsSelected;

            if (hierarchyHost != null)
            {
                hierarchyHost.SetColumnWidth(item.column, nWidth);
            }

            // The collection and every child are re-pointed at the new host. Each child's
            // parentItem is restored to this item, so the tree stays consistent after a move.
            if (item.Items != null)
            {
                item.Items.parentHierarchy = newHierarchy;
                foreach (HierarchyItem itm in item.Items)
                {
                    SetHierarchyHost(itm, newHierarchy);
                    itm.parentItem = item;
                }
            }

            if (item.SummaryItems != null)
            {
                item.SummaryItems.parentHierarchy = newHierarchy;
                foreach (HierarchyItem itm in item.SummaryItems)
                {
                    SetHierarchyHost(itm, newHierarchy);
                    itm.parentItem = item;
                }
            }
            // The moved subtree changes layout, so the new host must run PreRender before sizes
            // are trusted.
            if (newHierarchy != null)
            {
                newHierarchy.PreRenderRequired = true;
                
            }
        }

        /// <summary>
        /// Collects only the topmost hidden items. It does not descend below a hidden item, because
        /// SetHidden already marks every descendant hidden, so listing them would be redundant.
        /// </summary>
        internal void GetHiddenItems(ref List<HierarchyItem> list)
        {
            if (Hidden)
            {
                list.Add(this);
                return;
            }
            foreach (HierarchyItem item in Items)
            {
                item.GetHiddenItems(ref list);
            }
            foreach (HierarchyItem item in SummaryItems)
            {
                item.GetHiddenItems(ref list);
            }
        }

        /// <summary>
        /// Walks the whole subtree, adding every selected item in pre-order. In compact row mode a
        /// selected item stands for its subtree, so its descendants are not examined.
        /// </summary>
        internal void GetSelectedItems(ref List<HierarchyItem> list)
        {
            if (Selected)
            {
                list.Add(this);
                
                if (IsRowsHierarchyItem && ((RowsHierarchy)hierarchyHost).CompactStyleRenderingEnabled)
                {
                    return;
                }
            }
            foreach (HierarchyItem item in Items)
            {
                item.GetSelectedItems(ref list);
            }
            foreach (HierarchyItem item in SummaryItems)
            {
                item.GetSelectedItems(ref list);
            }
        }

        bool expandCollapseEnabled = true;
        
        /// <summary>
        /// Gets or sets if the Item can be collapsed or expanded.
        /// </summary>
        public bool ExpandCollapseEnabled
        {
            get { return expandCollapseEnabled; }
            set 
            {
                expandCollapseEnabled = value;
                RaisePropertyChanged("ExpandCollapseEnabled");
            }
        }

        bool doubleClickExpandCollapseEnabled = true;

        
        /// <summary>
        /// Gets or sets value that indicates wether the item will be expanded/collapse when clicked twice
        /// </summary>
        public bool DoubleClickExpandCollapseEnabled
        {
            get { return doubleClickExpandCollapseEnabled; }
            set 
            {
                doubleClickExpandCollapseEnabled = value;
                RaisePropertyChanged("DoubleClickExpandCollapseEnabled");
            }
        }

        /// <summary>
        /// Counts levels including this item. A leaf returns 1 and each parent adds 1 to its
        /// deepest child of either kind. For example, item → child → grandchild gives 1, 2 and then
        /// 3 for the item.
        /// </summary>
        public int ChildItemsDepth
        {
            get { 
                int nDepth = 0;
                int nChildItemDepth;
                foreach (HierarchyItem item in items)
                {
                    nChildItemDepth = item.ChildItemsDepth;
                    if (nChildItemDepth > nDepth)
                    {
                        nDepth = nChildItemDepth;
                    }
                }
                int nSumChildDepth;
                foreach (HierarchyItem item in summaryItems)
                {
                    nSumChildDepth = item.ChildItemsDepth;
                    if (nSumChildDepth > nDepth)
                    {
                        nDepth = nSumChildDepth;
                    }
                }
                return nDepth + 1; 
            }

        }

        /// <summary>
        /// Gets the children count
        /// </summary>
        [Category("Behavior")]
        [Description("Gets the children count")]
        public int ItemsCount
        {
            // Counts only regular children. Summary items are excluded.
            get { return items.Count; }
        }

        internal static double DefaultRowWidth
        {
            get { return 30; }
        }

        internal static double DefaultColumnWidth
        {
            get { return 50; }
        }

        internal static double DefaultItemHeight
        {
            get { return 22; }
        }

        internal static double DefaultGroupRowItemHeight
        {
            get { return 30; }
        }

        /// <summary>
        /// Filled by CalculateWidthWithChildren during PreRender, or lazily by WidthWithChildren
        /// while the host still needs a pre-render.
        /// </summary>
        internal double widthWithChildrenCached = 0;

        /// <summary>
        /// Computes the horizontal span of the item together with its subtree. Hidden items get 0.
        /// In compact row mode the span is column 0's width. Non-compact row items always get the
        /// summed widths of the level columns. Column items get the sum of their visible children's
        /// spans when any are visible, and otherwise keep their own Width.
        /// </summary>
        internal void CalculateWidthWithChildren()
        {
            if (isHidden)
            {
                widthWithChildrenCached = 0;
                return;
            }
            
            // In compact row mode every level shares column 0, so the subtree span is just that
            // column's width and there is nothing to sum.
            bool fIndentChildItems = (!IsColumnsHierarchyItem && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled);
            if (fIndentChildItems)
            {
                widthWithChildrenCached = ((RowsHierarchy)Hierarchy).GetColumnWidth(0); 
                return;
            }
            else
            {
                widthWithChildrenCached = Width;
            }
            if (Items != null && SummaryItems != null)
            {
                
                
                List<HierarchyItem> list = Items.ItemsRendered;
                List<HierarchyItem> listSum = SummaryItems.ItemsRendered;
                
                // For non-compact row items the level-column sum is always used, even with no
                // visible children. For column items it is used only when VisibleItemsCount is
                // positive, which needs expanded children or at least one visible summary item.
                if (VisibleItemsCount > 0 || (IsRowsHierarchyItem && !fIndentChildItems))
                {
                    double nChildItemsWidth = 0;

                    if (!IsColumnsHierarchyItem)
                    {
                        // Adds the widths of the columns from this item's level through the
                        // deepest visible level, inclusive. For example, with itemLevel 1,
                        // MaxVisibleLevelDepth 3 and column widths 40, 50 and 60 for levels 1 to
                        // 3, the result is 150.
                        for(int i=((RowsHierarchy)Hierarchy).MaxVisibleLevelDepth, k = itemLevel;k<=i;k++)
                        {
                            nChildItemsWidth += ((RowsHierarchy)Hierarchy).GetColumnWidth(k);
                        }
                    }
                    else
                    {
                        nChildItemsWidth = 0;
                        // Regular children add to the span only when the item is expanded. Summary
                        // children, handled next, always add to it.
                        if (Expanded)
                        {
                            for (int k = 0; k < list.Count; k++)
                            {
                                if (list[k].Hidden) continue;
                                nChildItemsWidth += list[k].WidthWithChildren;
                            }
                        }
                        for (int k = 0; k < listSum.Count; k++)
                        {
                            if (listSum[k].Hidden) continue;
                            nChildItemsWidth += listSum[k].WidthWithChildren;
                        }
                    }
                    // This replaces the item's own Width set earlier in this method. A parent
                    // column is therefore exactly as wide as its visible children together.
                    widthWithChildrenCached = nChildItemsWidth;
                }
            }
        }

        
        /// <summary>
        /// Returns the width of the Item as it is rendered
        /// </summary>
        [Category("Behavior")]
        [Description("Returns the width of the Item as it is rendered")]
        public double WidthWithChildren
        {
            get {
                // A stale host triggers a recompute on read. Otherwise the value from the last
                // PreRender is returned.
                if (Hierarchy.PreRenderRequired)
                {
                    CalculateWidthWithChildren();
                }
                return widthWithChildrenCached; 
            }
        }

        /// <summary>
        /// Returns the width actually drawn. A column header spans its children when expanded or
        /// when it has visible summaries. A row item that is collapsed and has no visible summaries
        /// stretches to the right edge of the rows area. The result never goes below MinimumWidth.
        /// </summary>
        public double DisplayWidth
        {
            get 
            {
                bool fHasVisibleSummaryItems = HasVisibleSummaryItems;
                
                double nDisplayWidth = 0;
                if (IsColumnsHierarchyItem)
                {
                    nDisplayWidth = (Expanded || fHasVisibleSummaryItems) ? WidthWithChildren : Width;
                }
                else
                {
                    nDisplayWidth = (!Hierarchy.IsColumnsHierarchy && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled) ? WidthWithChildren : Width;
                    // Makes a collapsed leaf-like row item fill the rest of the rows area. For
                    // example, a hierarchy width of 200 and X of 50 give 150.
                    if (!Expanded && !fHasVisibleSummaryItems) nDisplayWidth = ((RowsHierarchy)Hierarchy).Width - X;
                }
                if (nDisplayWidth < MinimumWidth) nDisplayWidth = MinimumWidth;
                return nDisplayWidth;
            }
        }

        /// <summary>
        /// Cached subtree height, refreshed by CalculateHeightWithChildren.
        /// </summary>
        internal double heightWithChildren = 0;

        /// <summary>
        /// Computes the vertical extent of the item with its subtree, then adds the details area
        /// when it is visible. Column headers stack children below themselves, so the result is the
        /// item's own height plus the tallest child subtree. Row items stack children vertically,
        /// so child heights are summed. Hidden or filtered items measure 0.
        /// </summary>
        internal void CalculateHeightWithChildren()
        {
            if (isHidden || isFiltered)
            {
                heightWithChildren = 0;
                return;
            }

            bool fIndentChildItems = (!IsColumnsHierarchyItem && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled);

            if (Expanded || HasVisibleSummaryItems)
            {
                
                double nChildItemsHeight = 0;
                
                if (IsColumnsHierarchyItem)
                {
                    // For example, a column header 23 high with child subtrees 23 and 46 high
                    // gives 23 + 46 = 69. Children sit side by side, so only the tallest one
                    // counts.
                    nChildItemsHeight = hierarchyItemHeight;
                    double nMaxChildHeight = 0;
                    if (Expanded)
                    {
                        for (int k = 0; k < RenderedItems.Count; k++)
                        {
                            double nItemHeight = RenderedItems[k].HeightWithChildren;
                            if (nMaxChildHeight < nItemHeight) nMaxChildHeight = nItemHeight;
                        }
                    }
                    for (int k = 0; k < RenderedSummaryItems.Count; k++)
                    {
                        double nItemHeight = RenderedSummaryItems[k].HeightWithChildren;
                        if (nMaxChildHeight < nItemHeight) nMaxChildHeight = nItemHeight;
                    }
                    if (nMaxChildHeight > 0)
                    {
                        nChildItemsHeight += nMaxChildHeight;
                    }
                }
                else
                {
                    // In compact mode children are drawn below the item, so its own height is
                    // included. In non-compact mode children start on the same row, to the right,
                    // so the sum of their heights is the whole extent.
                    nChildItemsHeight = fIndentChildItems ? Height : 0;
                    if (Expanded)
                    {
                        for (int k = 0; k < RenderedItems.Count; k++)
                        {
                            // Hidden and filtered children add nothing. Their own
                            // HeightWithChildren would also be 0, and this check just skips the
                            // call.
                            if (RenderedItems[k].isHidden || RenderedItems[k].isFiltered) continue;
                            nChildItemsHeight += RenderedItems[k].HeightWithChildren;
                        }
                    }
                    for (int k = 0; k < RenderedSummaryItems.Count; k++)
                    {
                        if (RenderedSummaryItems[k].isHidden || RenderedSummaryItems[k].isFiltered) continue;
                        nChildItemsHeight += RenderedSummaryItems[k].HeightWithChildren;
                    }
                }
                heightWithChildren = nChildItemsHeight;
            }
            else
            {
                // A collapsed item with no visible summaries takes only its own row or header
                // height.
                heightWithChildren = hierarchyItemHeight;
            }
            // Applies to every branch. Only row items can make the details area visible, because
            // the RowDetails setters ignore column items.
            if(rowDetailsVisibility == Visibility.Visible)
            {
                heightWithChildren += rowDetailsHeight;
            }

        }

        /// <summary>
        /// Returns the height of the Item as it is rendered
        /// </summary>
        [Category("Behavior")]
        [Description("Returns the height of the Item as it is rendered")]
        [DefaultValue(23)]
        public double HeightWithChildren
        {
            get {
                // Unlike width, height is also recomputed when the item alone is dirty, for
                // example after its Height or details settings change.
                if (Hierarchy.PreRenderRequired || IsDirty)
                {
                    CalculateHeightWithChildren();
                }
                return heightWithChildren; 
            }
        }

        /// <summary>
        /// Returns the height actually drawn. A collapsed column leaf with no visible summaries
        /// stretches down to the bottom of the columns area. Expanded headers use only their own
        /// height plus details, because their children draw below them. Compact rows use their own
        /// row plus details, and non-compact rows span their whole subtree. The result is clamped
        /// to MinimumHeight.
        /// </summary>
        public double DisplayHeight
        {
            get 
            {
                bool fHasVisibleSummaryItems = HasVisibleSummaryItems;

                double nDisplayHeight = 0;
                if (IsColumnsHierarchyItem)
                {
                    // For example, a columns area 60 high and a leaf at Y 23 give 37, so the
                    // header reaches down to the cells.
                    nDisplayHeight = (Expanded || fHasVisibleSummaryItems) ? TotalHeight : ((ColumnsHierarchy)Hierarchy).Height - Y;
                }
                else
                {
                    if (((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled)
                    {
                        nDisplayHeight = Height;
                        if (rowDetailsVisibility == Visibility.Visible)
                        {
                            nDisplayHeight += RowDetailsHeight;
                        }
                    }
                    else
                    {
                        nDisplayHeight = HeightWithChildren;
                    }
                }
                if (nDisplayHeight < MinimumHeight) nDisplayHeight = minimumHeight;
                
                return nDisplayHeight;
            }
        }

        /// <summary>
        /// Gets or sets the Width of the item
        /// </summary>
        [Description("Gets or sets the Width of the item")]
        [Category("Behavior")]
        public double Width
        {
            get 
            {
                // Hidden or filtered items report a width of 0. Render and the layout sums rely on
                // this to skip them.
                if (Hidden || Filtered) return 0;
                if (Hierarchy == null) return 0;
                // Row items share width per column: every row item in the same column reads the
                // same slot of the host's table. In compact mode that slot is column 0.
                int nColumn = column;
                if (!Hierarchy.IsColumnsHierarchy && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled)
                {
                    nColumn = 0;
                }
                double nHierarchyItemWidth = MinimumWidth;
                if (IsRowsHierarchyItem)
                {
                    nHierarchyItemWidth = Hierarchy.GetColumnWidth(nColumn);
                }
                else
                {
                    // Column items keep their own width in hieararchyItemWidth instead of the host
                    // table.
                    nHierarchyItemWidth = hieararchyItemWidth;
                }
                return nHierarchyItemWidth;
            }
            set
            {
                // Negative values throw. A value of 0 is accepted and then raised to the minimum
                // width below.
                if (value < 0)
                    throw new Exception("Invalid HierarchyItem Width value. The value must greater than 0");
                if (Hierarchy == null) return;
                int nColumn = column;
                if (!Hierarchy.IsColumnsHierarchy && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled)
                {
                    nColumn = 0;
                }
                // Grows the host's column bookkeeping before writing, when the target column lies
                // past the known count.
                if (hierarchyHost.ColumnsCount < nColumn)
                {
                    hierarchyHost.UpdateColumnsCount();
                }
                // For example, with minimum 18 and maximum 100, assigning 10 stores 18 and
                // assigning 150 stores 100.
                if (value < minimumWidth) value = minimumWidth;
                if (value > maximumWidth) value = maximumWidth;
                if (IsColumnsHierarchyItem)
                {
                    hieararchyItemWidth = value;
                }
                else
                {
                    // Writing a row item's width changes the shared column width, so every row
                    // item in that column is affected.
                    hierarchyHost.SetColumnWidth(nColumn, value);
                }
                Hierarchy.PreRenderRequired = true;
                RaisePropertyChanged("Width");
            }
        }


        /// <summary>
        /// Used only by column items. It starts at DefaultColumnWidth, which is 50.
        /// </summary>
        internal double hieararchyItemWidth = DefaultColumnWidth;
        /// <summary>
        /// Set to 23 by both constructors. Height and TotalHeight read it whenever the item is
        /// neither hidden nor filtered.
        /// </summary>
        internal double hierarchyItemHeight;
        
        /// <summary>
        /// Gets or sets the Height of the item excluding the details area.
        /// </summary>
        [Description("Gets or sets the Height of the item excluding the details area.")]
        [Category("Behavior")]
        public double Height
        {
            get {
                if (isHidden || isFiltered) return 0;
                return hierarchyItemHeight;
            }
            set
            {
                // Values outside 0–10000 throw before any clamping. Values inside that range are
                // then clamped to the minimum and maximum height.
                if (value < 0 || value > 10000)
                    throw new Exception("Invalid HierarchyItem Height value. The value must be between 0 and 10000");
                if (value < minimumHeight) value = minimumHeight;
                if (value > maximumHeight) value = maximumHeight;
                hierarchyItemHeight = value;
                if (Hierarchy != null)
                {
                    Hierarchy.PreRenderRequired = true;
                }
                RaisePropertyChanged("Height");
            }
        }


        /// <summary>
        /// Gets the Height of the item including the details area is visible.
        /// </summary>
        [Description("Gets the Height of the item including the details area is visible.")]
        [Category("Behavior")]
        public double TotalHeight
        {
            // Adds the details area only while it is visible. For example, a height of 23 with
            // visible details of 100 gives 123.
            get {
                if (isHidden || isFiltered) return 0;
                return hierarchyItemHeight + (rowDetailsVisibility == Visibility.Visible ? rowDetailsHeight : 0);
            }
        }


        double rowDetailsHeight = 0;
        /// <summary>
        /// Gets or sets the Height of the Item's details area
        /// </summary>
        [Description("Gets or sets the Height of the Item's details area")]
        [Category("Behavior")]
        public double RowDetailsHeight
        {
            get { return rowDetailsHeight; }
            set 
            {
                // Column items silently ignore this setting, so their details height stays 0.
                if (IsColumnsHierarchyItem) return;
                if (value < 0 || value > 10000)
                    throw new Exception("Invalid HierarchyItem DetailsHeight value. The value must be between 0 and 10000");
                rowDetailsHeight = value;
                if (Hierarchy != null)
                {
                    Hierarchy.PreRenderRequired = true;
                }
                RaisePropertyChanged("RowDetailsHeight");
            }
        }

        Visibility rowDetailsVisibility = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets whether the details area is visible.
        /// </summary>
        [Description("Gets or sets whether the details area is visible.")]
        [Category("Behavior")]
        public Visibility RowDetailsVisiblity
        {
            get { return rowDetailsVisibility; }
            set 
            {
                // Ignored for column items, so their details area stays collapsed.
                if (IsColumnsHierarchyItem) return;
                rowDetailsVisibility = value;
                if (Hierarchy != null)
                {
                    Hierarchy.PreRenderRequired = true;
                }
                RaisePropertyChanged("RowDetailsVisiblity");
            }
        }

        /// <summary>
        /// Position in the hierarchy's own coordinate space, assigned during PreRender.
        /// GridCoordinates converts it to grid space.
        /// </summary>
        internal Point position = new Point(0, 0);

        public double X
        {
            get { return position.X; }
            internal set { position.X = value; }
        }

        public double Y
        {
            get { return position.Y; }
            internal set { position.Y = value; }
        }

        bool enabled = true;

        /// <summary>
        /// Gets or sets the enabled state
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the enabled state")]
        public bool Enabled
        {
            get { return enabled; }
            set 
            {
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Returns wether the Item is in visible range
        /// </summary>
        public bool Visible
        {
            // True only when the whole drawn rectangle lies inside the viewport, so a partly
            // scrolled-out item reports false. It checks the hidden flag but not the filtered
            // flag.
            get 
            {
                if (isHidden) return false;
                Rect rect = DrawBounds;
                if (rect.Y < Hierarchy.ViewPort.Y || rect.Y + DisplayHeight>Hierarchy.ViewPort.Bottom) return false;
                if (rect.X < Hierarchy.ViewPort.Left || rect.X + DisplayWidth > Hierarchy.ViewPort.Right) return false;
                return true;
            }

        }

        /// <summary>
        /// Gets or sets the selected state
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets the selected state")]
        [Category("Behavior")]
        public bool Selected
        {
            get 
            {
                if (this.Hierarchy == null) return false;
                // Selection state is held by the host, not by the item.
                return this.Hierarchy.IsItemSelected(this);
            }
            set 
            { 
                // When isInitialized is false the assignment is dropped, and no PropertyChanged
                // event is raised.
                if (isInitialized)
                {
                    if (value) Hierarchy.SelectItem(this);
                    else Hierarchy.UnSelectItem(this);
                    RaisePropertyChanged("Selected");
                }
            }
        }

        /// <summary>
        /// Reports whether the item counts as selected through its cells. That is the case when its
        /// own cells or a merged span it belongs to are selected. Otherwise, for a parent that is
        /// not a compact row, it is the case when every visible child counted reports this
        /// recursively. Regular children count only while the item is expanded, summary children
        /// always. For example, an expanded parent with two visible leaves, only one of them
        /// selected, returns false.
        /// </summary>
        public bool IsItemCellSelected
        {
            get
            {
                if (GridControl.CellsArea.HierarchyItemHasSelectedCells(this))
                {
                    return true;
                }

                if (GridControl != null && GridControl.AllowCellMerge)
                {
                    List<CellSpan> spans = GridControl.CellsArea.GetItemSpans(this);
                    if (spans != null)
                    {
                        foreach (CellSpan span in spans)
                        {
                            if (GridControl.CellsArea.IsCellSelected(span.RowItem, span.ColumnItem))
                            {
                                return true;
                            }
                        }
                    }
                }

                if (items.Count + summaryItems.Count == 0)
                {
                    return false;
                }

                // Compact row parents draw their children below themselves, so they do not inherit
                // selection from their children.
                if (IsRowsHierarchyItem && GridControl.RowsHierarchy.CompactStyleRenderingEnabled)
                {
                    return false;
                }

                int nSelected = 0;
                
                if (Expanded)
                {
                    foreach (HierarchyItem item in items)
                    {
                        if (item.Hidden || item.Filtered) continue;
                        if (!item.IsItemCellSelected)
                        {
                            return false;
                        }
                        nSelected++;
                    }
                }

                foreach (HierarchyItem item in summaryItems)
                {
                    if (item.Hidden || item.Filtered) continue;
                    if (!item.IsItemCellSelected)
                    {
                        return false;
                    }
                    nSelected++;
                }

                // Requires at least one counted child. If every child was hidden or filtered, the
                // result is false rather than an empty "all selected".
                return nSelected > 0;
            }
}

        internal bool IsSorted
        {
            get
            {
                if (GridControl == null) return false;
                // An item is sorted when it is the grid's current sort item on either axis.
                return GridControl.sortColumnItem == this || GridControl.sortRowItem == this;
            }
        }


        internal bool HasFilterRule
        {
            get
            {
                // Filters that target column items are stored on the rows hierarchy, and filters
                // that target row items on the columns hierarchy.
                Hierarchy hierarchy = IsColumnsHierarchyItem ? (Hierarchy)GridControl.RowsHierarchy : GridControl.ColumnsHierarchy;
                foreach (HierarchyItemFilter filter in hierarchy.Filters)
                {
                    if (filter.Item == this) return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Rect.Empty forces the first read of DrawBounds to compute the rectangle.
        /// </summary>
        Rect drawBounds = Rect.Empty;

        /// <summary>
        /// Gets the rectangle that the HierarchyItem will use to render itself
        /// </summary>
        public Rect DrawBounds
        {
            get {
                // Recomputed whenever the item is dirty or the host needs a pre-render, because
                // DisplayWidth and DisplayHeight depend on both.
                if (IsDirty || Hierarchy.PreRenderRequired || drawBounds.IsEmpty)
                {
                    drawBounds = new Rect(X, Y, DisplayWidth, DisplayHeight);
                }
                return drawBounds;
            }
        }


        internal void UnsubscribeControlEvents(HierarchyItemElement control)
        {
            // Removing a newly created delegate works because delegate equality compares target
            // and method. This must mirror SubscribeControlEvents exactly, or the element would
            // keep calling back into this item.
            control.Expanding -= new EventHandler(control_Expanding);
            control.Collapsing -= new EventHandler(control_Collapsing);
            control.SortButtonClicked -= new EventHandler(control_SortButtonClicked);
            control.FilterButtonClicked -= new EventHandler(control_FilterButtonClicked);
        }




        void SubscribeControlEvents(HierarchyItemElement control)
        {
            // Called from Attach. Each subscription needs a matching Detach, otherwise handlers
            // pile up on an element that is reused.
            control.Expanding += new EventHandler(control_Expanding);
            control.Collapsing += new EventHandler(control_Collapsing);
            control.SortButtonClicked += new EventHandler(control_SortButtonClicked);
            control.FilterButtonClicked += new EventHandler(control_FilterButtonClicked);
        }

        void control_FilterButtonClicked(object sender, EventArgs e)
        {
            // Opens the grid's filter UI for this item, whether or not filtering is enabled here.
            GridControl.ShowFilterForm(this);
        }

        /// <summary>
        /// Items with NotSortable ignore the click. If rowsSortingByValIsDESC is set and this item
        /// is the sort item, the value sort is removed. Otherwise SortBy runs with fToggle true
        /// only when this item is already sorted and the descending flag of the opposite axis is
        /// false. That flag is columnsSortingByValIsDESC for row items and rowsSortingByValIsDESC
        /// for column items.
        /// </summary>
        void control_SortButtonClicked(object sender, EventArgs e)
        {
            if (sortMode != GridItemSortMode.NotSortable)
            {
                if (GridControl.rowsSortingByValIsDESC && IsSorted)
                {
                    GridControl.RemoveValueSort(this);
                    return;
                }
                bool fToggle = IsSorted && ((IsRowsHierarchyItem && !GridControl.columnsSortingByValIsDESC) || (IsColumnsHierarchyItem && !GridControl.rowsSortingByValIsDESC));
                GridControl.SortBy(this, fToggle);
            }
        }

        private bool IsInFilter
        {
            get
            {
                // Same axis swap as HasFilterRule: a column item's filter rules live on the rows
                // hierarchy.
                ObservableCollection<HierarchyItemFilter> filters = 
                    IsColumnsHierarchyItem ? GridControl.RowsHierarchy.Filters : GridControl.ColumnsHierarchy.Filters;

                foreach (HierarchyItemFilter rule in filters)
                {
                    if (rule.Item == this) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Highlight state last pushed to the element. Render compares the newly computed selection
        /// with it and marks the item dirty only when it changes.
        /// </summary>
        private bool IsSelectHighlighted { get; set; }

        public bool IsHover
        {
            get 
            {
                // Hover is derived from the grid's FocusedItem and not stored on the item.
                return this == GridControl.FocusedItem;
            }
            private set 
            {
                // The assigned value is ignored. Setting it only marks the item dirty and raises
                // "Hover", so the next Render refreshes the element.
                IsDirty = true;
                RaisePropertyChanged("Hover");
            }
        }


        /// <summary>
        /// This methods updates the controls state but does not render the control.
        /// </summary>
        /// <param name="control">The HierarchyItemElement that will be updated</param>
        
        private void UpdateControlState(HierarchyItemElement control)
        {
            // Pushes the item's state flags onto the element without measuring or arranging it.
            // Grouping column headers get no hover effect.
            if (IsColumnsHierarchyItem && ((ColumnsHierarchy)Hierarchy).IsGroupingColumn(this))
            {
                control.IsHoverEffectEnabled = false;
            }
            control.IsSelected = IsSelectHighlighted;
            control.IsHover = IsHover;
            control.IsExpanded = Expanded;
            // The sort button shows only when this item is sortable and is the current sort item
            // on either axis.
            if (sortMode != GridItemSortMode.NotSortable && (GridControl.SortColumnItem == this || GridControl.SortRowItem == this))
            {
                control.SortButtonVisibility = Visibility.Visible;
            }
            else
            {
                control.SortButtonVisibility = Visibility.Collapsed;
            }
            // Column items read the rows sort order flag and row items read the columns flag,
            // mirroring how sorting by a header orders the opposite axis.
            control.IsSortOrderAscending = 
                IsColumnsHierarchyItem ? !GridControl.IsRowsSortOrderDESC : !GridControl.IsColumnsSortOrderDESC;
            control.IsFilterButtonEnabled = AllowFiltering;
            // The filtered indicator requires filtering to be enabled as well as a matching filter
            // rule.
            control.IsFiltered = AllowFiltering && IsInFilter;
        }

        private void UpdateControlContent(HierarchyItemElement control)
        {

            // The item's own template and context win over the host defaults. When a template
            // exists but no context was found, the bound pivot value becomes the context.
            DataTemplate dataTemplate = DataTemplate != null ? DataTemplate : Hierarchy.HierarchyItemDataTemplate;
            object dataContext = DataContext != null ? DataContext : Hierarchy.HierarchyItemDataContext;

            if (dataContext == null && dataTemplate != null && BoundPivotValue != null) dataContext = BoundPivotValue;

            if (dataTemplate != null)
            {
                // Content is loaded only when the element's template differs from the chosen one.
                // Rendering again with the same template reuses the loaded visual tree.
                if (control.ContentTemplate != dataTemplate)
                {
                    control.ContentTemplate = dataTemplate;
                    FrameworkElement fe = dataTemplate.LoadContent() as FrameworkElement;

                    if (fe != null)
                    {
                        control.Content = fe;
                        if (dataContext != null)
                        {
                            fe.DataContext = dataContext;
                        }
                        control.UseCustomContentTemplate = Visibility.Visible;
                        control.UseDefaultContentTemplate = Visibility.Collapsed;
                    }

                }
            }
            else
            {
                // Without a template, the element falls back to the default presentation of text
                // and image. Any exception while setting these is swallowed.
                control.ContentTemplate = null;
                control.Content = null;

                try
                {
                    control.UseCustomContentTemplate = Visibility.Collapsed;
                    control.UseDefaultContentTemplate = Visibility.Visible;
                    control.Text = text;
                    control.ImageSource = ImageSource;
                }catch(Exception)
                {
                }
                
            }

            ((FrameworkElement)control).DataContext = (dataContext != null ? dataContext : this);
            // The item's Style comes from the host property bag. When it is unset, the host's
            // default item style is used.
            Style style = Style;
            if (style == null) style = hierarchyHost.HierarchyItemDefaultStyle;
            ((FrameworkElement)control).Style= style;
            control.IsExpanded = Expanded;
        }



        internal Point GridCoordinates
        {
            // Converts hierarchy space to grid space by adding the hierarchy's origin and
            // subtracting the scroll offset. For example, X 100, hierarchy X 30 and viewport X 60
            // give 70.
            get { return new Point(X + Hierarchy.X - Hierarchy.ViewPort.X, Y + Hierarchy.Y - Hierarchy.ViewPort.Y); }
        }

        /// <summary>
        /// Renders the UIElement using the appropriate rendering engine for this HierarchyItem
        /// </summary>
        public void Render()
        {
            // The rendering manager supplies the element currently paired with this item. If there
            // is none, nothing happens.
            if (Hierarchy != null && Hierarchy.RenderingManager != null)
            {
                UIElement element = Hierarchy.RenderingManager.GetUIElement(this);
                if (element != null)
                {
                    Render(element);
                }
            }
        }

        internal void Attach(UIElement element)
        {
            // Marking dirty guarantees that the first Render after pairing with an element fully
            // updates it.
            IsDirty = true;
            SubscribeControlEvents((HierarchyItemElement)element);
        }
        internal void Detach(UIElement element)
        {
            // Must be called before the element is handed to another item, so its events stop
            // reaching this one.
            UnsubscribeControlEvents((HierarchyItemElement)element);
        }

        internal UIElement CreateUIElement()
        {
            // The element is returned unattached. Attach subscribes to its events.
            HierarchyItemElement element = new HierarchyItemElement();
            return element;
        }

        internal void Render(UIElement uiElement)
        {
            // Selection highlight is worked out before any early return, so IsSelectHighlighted
            // and the dirty flag stay current even for items that end up not being drawn.
            bool fIsItemInSelectedCell = GridControl.AllowHierarchyItemHighlightOnCellSelection && IsItemCellSelected;
            
            // Is item selected
            bool fIsSelected = this.Hierarchy.IsItemSelected(this) ? true : fIsItemInSelectedCell;
            
            // Is this the hover item
            if(GridControl != null && (GridControl.FocusedItem == this) != IsHover)
            {
                // Assigning IsHover marks the item dirty so the element can pick up the new hover
                // state.
                IsHover = (GridControl.FocusedItem == this);
            }

            // Disable selected style state for grouping HierarchyItems
            if (IsColumnsHierarchyItem && ((ColumnsHierarchy)Hierarchy).IsGroupingColumn(this))
            {
                // Grouping column headers never show the selected look, even when they or their
                // cells are selected.
                fIsSelected = false;
            }
            // Update the IsSelectedHighlighted state
            if (IsSelectHighlighted != fIsSelected)
            {
                IsSelectHighlighted = fIsSelected;
                IsDirty = true;
            }

            // The HierarchyItem is hidden, there is nothing for us to do, exit
            if (isHidden || isFiltered) return;

            // The HierarchyItem cannot be rendered because its width is 0, exit
            if (Width == 0 || TotalHeight == 0) return;

            // The item is outside of the visible boundaries, exit
            Rect rect = DrawBounds;
            // Zero-sized bounds skip drawing. The extra unit on each side makes neighbouring
            // elements overlap by one unit, and HitTest uses the same enlargement.
            if (rect.Width <= 0 || rect.Height <= 0) return;
            rect.Width+=1;
            rect.Height += 1;

            bool fHasVisibleSummaryItems = HasVisibleSummaryItems;


            // Renders only if the item is dirty or it is waiting to be rendered
            if (IsDirty)
            {
                // Only dirty items touch the element. Clean items keep whatever was drawn last.
                HierarchyItemElement control = (HierarchyItemElement)uiElement;

                // The grid is updating the selection, exit
                if (GridControl.isUpdatingSelection)
                {
                    // While the grid is updating the selection, only the state flags are
                    // refreshed. Layout and content are left alone.
                    UpdateControlState(control);
                    return;
                }

                bool fIndentChildItems = (!IsColumnsHierarchyItem && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled);

                control.Width = rect.Width;
                control.Height = rect.Height;
                // Places the element through the Canvas.Left and Canvas.Top attached properties,
                // using the item's hierarchy coordinates.
                control.SetValue(Canvas.LeftProperty, X);
                control.SetValue(Canvas.TopProperty, Y);
                if (HorizontalContentAlignment != null)
                {
                    control.HorizontalContentAlignment = HorizontalContentAlignment.Value;
                }
                if (VerticalContentAlignment != null)
                {
                    control.VerticalContentAlignment = VerticalContentAlignment.Value;
                }

                if (fIndentChildItems && parentItem != null)
                {
                    // Indents compact child rows by level. For example, an indent of 15 at
                    // itemLevel 2 gives 30 units of left padding. Top-level items get none.
                    double indent = ((RowsHierarchy)Hierarchy).CompactStyleRenderingItemsIndent * itemLevel;
                    control.Padding = new Thickness(indent, 0, 0, 0);
                }
                else
                {
                    control.Padding = new Thickness(0, 0, 0, 0);
                }

                // State is set first, then content, which also applies the style and the expanded
                // flag, then the text style. Measuring and arranging come last, once all of these
                // are in place.
                UpdateControlState(control);

                UpdateControlContent(control);

                control.TextBlockStyle = TextBlockStyle;

                control.Measure(new Size(rect.Width, rect.Height));
                control.Arrange(rect);
                
                
                // The toggle button appears only when at least one rendered regular child is
                // neither hidden nor filtered, and expand/collapse is enabled both here and on the
                // hierarchy. Summary children do not count.
                int nHiddenItemsCount = 0;
                for (int k = 0; k < RenderedItems.Count; k++)
                {
                    if (RenderedItems[k].isHidden || RenderedItems[k].isFiltered) 
                        nHiddenItemsCount++;
                }
                
                bool fToggleButtonVisibility = (RenderedItems.Count > 0 &&
                    RenderedItems.Count > nHiddenItemsCount && ExpandCollapseEnabled && Hierarchy.ShowExpandCollapseButtons);

                
                control.ToggleButtonVisibility = fToggleButtonVisibility ? Visibility.Visible : Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Changes the expanded state with the grid's cancelable callbacks. It does nothing when
        /// there are no regular children, expand/collapse is disabled, or the state already
        /// matches. With fExpandAll, every child runs the same logic first and raises its own
        /// events. The item's flag then changes, the host is marked for re-layout, visible leaves
        /// are optionally refreshed, and the Expanded or Collapsed callback fires.
        /// </summary>
        internal void ExpandInternal(bool fExpand, bool fPerformHierarchyRefresh, bool fExpandAll)
        {
            if (Items.Count == 0)
            {
                return;
            }

            if (!ExpandCollapseEnabled) return;
            if (Expanded == fExpand) return;

            bool fCancel = false;

            if (Expanded)
            {
                // A false return from the grid's Collapsing or Expanding callback cancels the
                // change before any state is touched.
                fCancel = !GridControl.OnHierarchyItemCollapsing(this);
            }
            else
            {
                fCancel = !GridControl.OnHierarchyItemExpanding(this);
            }

            if (fCancel) return;
            if (items.Count == 0 && summaryItems.Count == 0) return;

            if (fExpandAll)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].ExpandInternal(fExpand, fPerformHierarchyRefresh, fExpandAll);
                }
                for (int i = 0; i < summaryItems.Count; i++)
                {
                    summaryItems[i].ExpandInternal(fExpand, fPerformHierarchyRefresh, fExpandAll);
                }
            }

            // The flag changes only after children are processed and only when not cancelled, so
            // the Expanded or Collapsed callback sees the final state.
            Hierarchy.PreRenderRequired = true;
            isExpanded = fExpand;

            // The Expanded setter passes true, so each single toggle refreshes the visible leaves
            // at once. Callers that change many items can pass false and refresh once afterwards.
            if (fPerformHierarchyRefresh)
            {
                Hierarchy.UpdateVisibleLeaves();
            }
            if (isExpanded)
            {
                GridControl.OnHierarchyItemExpanded(this);
            }
            else
            {
                GridControl.OnHierarchyItemCollapsed(this);
            }

            RaisePropertyChanged("Expanded");
        }

        public void Expand()
        {
            Expanded = true;
        }
        public void Collapse()
        {
            Expanded = false;
        }

        bool isExpanded = false;

        /// <summary>
        /// Gets or sets the Expanded state of the item
        /// </summary>
        public bool Expanded
        {
            get { return isExpanded; }
            set 
            {
                // Every assignment goes through ExpandInternal, so the checks, cancellation and
                // events also apply to Expand, Collapse and the element's toggle events.
                ExpandInternal(value, true, false);
            }
        }




        /// <summary>
        /// Returns a boolean value indicating wheather this item has visible summary items
        /// </summary>
        internal bool HasVisibleSummaryItems
        {
            get 
            { 
                // Only the rendered summary list is checked. A summary item counts when it is
                // neither hidden nor filtered.
                foreach(HierarchyItem itm in summaryItems.ItemsRendered)
                {
                    if (!itm.Hidden && !itm.Filtered) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the HierarhcyItem that is located at the specified point
        /// </summary>
        /// <param name="pt">The location to look at</param>
        /// <returns>HierarchyItem that is located at specified point or null if the point is outside this HierarchyItem boundaries</returns>
        internal HierarchyItem HitTest(Point pt)
        {
            // Tests only this item's own rectangle, not its children, in hierarchy coordinates.
            // The one-unit enlargement matches Render. For example, bounds starting at X 0 with
            // width 50 accept X up to 51.
            if (isHidden || isFiltered) return null;
            Rect drawRect = DrawBounds;
            drawRect.Height += 1;
            drawRect.Width += 1;
            if (drawRect.Contains(pt)) return this;
            return null;
        }


        /// <summary>
        /// The HierarchyItem children
        /// </summary>
        public HierarchyItemsCollection Items
        {
            // The live collection. Callers that add or remove children through it change the tree
            // directly.
            get { return items; }
        }
        public HierarchyItemsCollection SummaryItems
        {
            get { return summaryItems; }
        }

        object tooltipContent=null;

        /// <summary>
        /// The content of the tooltip
        /// </summary>
        [Category("Appearance"),Description("Gets or sets the tooltip text of this item")]
        public object TooltipContent
        {
            get {
                // A null tooltip falls back to Text, so the tooltip follows later text changes
                // until content is set explicitly.
                if (tooltipContent != null)
                {
                    return tooltipContent;
                }
                return Text;
            }
            set { 
                tooltipContent = value;
                RaisePropertyChanged("TooltipContent");
            }
        }

        string text = "";

        /// <summary>
        /// Gets or sets the text of this item
        /// </summary>
        [Description("Gets or sets the text of this item")]
        [DefaultValue("Item")]
        [Category("Appearance")]
        public string Text
        {
            get { return text; }
            set 
            { 
                // No re-layout is requested. The next Render of the dirty item picks up the new
                // text.
                text = value;
                RaisePropertyChanged("Text");
            }
        }

        System.Type contentType = null;

        /// <summary>
        /// Gets or sets the cells content type for this item
        /// </summary>
        [Category("Data"),Description("Gets or sets the cells content type for this item")]
        public System.Type ContentType
        {
            get { return contentType; }
            set 
            { 
                contentType = value;
                RaisePropertyChanged("ContentType");
            }
        }


        /// <summary>
        /// Deletes this HierarchyItem from its parent
        /// </summary>
        public void Delete()
        {
            // Removes the item by its ItemIndex from whichever collection holds it. That is the
            // host's or the parent's, summary or regular as IsSummaryItem reports. ItemIndex must
            // match the item's current slot for the right entry to be removed.
            if (ParentItem == null)
            {
                if (IsSummaryItem)
                {
                    Hierarchy.SummaryItems.RemoveAt(ItemIndex);
                }
                else
                {
                    Hierarchy.Items.RemoveAt(ItemIndex);
                }
            }
            else
            {
                if (IsSummaryItem)
                {
                    ParentItem.SummaryItems.RemoveAt(ItemIndex);
                }
                else
                {
                    ParentItem.Items.RemoveAt(ItemIndex);
                }
            }

            Hierarchy.PreRenderRequired = true;
        }


        /// <summary>
        /// Returns this item's children count including the total count of children of each child
        /// </summary>
        public int TotalItemsCount
        {
            // Counts leaves in the subtree, not nodes. A leaf counts 1 and a parent sums its
            // children. For example, an item whose two children have 1 and 3 leaves returns 4.
            get
            {
                int n = 0;
                if (items.Count == 0 && summaryItems.Count == 0)
                {
                    n = 1;
                }
                else
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        n += items[i].TotalItemsCount;
                    }
                    for (int i = 0; i < summaryItems.Count; i++)
                    {
                        n += summaryItems[i].TotalItemsCount;
                    }
                }
                return n;
            }
        }
        /// <summary>
        /// Counts visible descendants at every depth. A collapsed item with no summary items
        /// returns 0. After that check, regular children are counted even when the item is
        /// collapsed. For example, an expanded item with one visible child that has 3 visible
        /// children returns 1 + 3 = 4.
        /// </summary>
        public int VisibleItemsCountRecursive
        {
            get
            {
                if (isHidden || isFiltered) return 0;
                int n = 0;
                if (!Expanded || items.Count == 0)
                {
                    if (summaryItems.Count == 0) return n;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].isHidden || items[i].isFiltered) continue;
                    n += 1 + items[i].VisibleItemsCountRecursive;
                }
                for (int i = 0; i < summaryItems.Count; i++)
                {
                    if (summaryItems[i].isHidden || summaryItems[i].isFiltered) continue;
                    n += 1 + summaryItems[i].VisibleItemsCountRecursive;
                }
                return n;
            }
        }
        /// <summary>
        /// Same gate as VisibleItemsCountRecursive, but counts direct children only.
        /// CalculateWidthWithChildren and AutoResizeBestCellFit use it to decide whether an item
        /// has visible children.
        /// </summary>
        public int VisibleItemsCount
        {
            get
            {
                if (isHidden || isFiltered) return 0;
                int n = 0;
                if (!Expanded || items.Count == 0)
                {
                    if (summaryItems.Count == 0) return n;
                }
                n = 0;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Hidden || items[i].Filtered) continue;
                    n += 1;
                    
                }
                for (int i = 0; i < summaryItems.Count; i++)
                {
                    if (summaryItems[i].Hidden || summaryItems[i].Filtered) continue;
                    n += 1;

                }
                return n;
            }
        }
        private int HiddenChildItemsCount
        {
            get
            {
                // Counts direct children, regular and summary, whose hidden flag is set.
                int n = 0;
                foreach (HierarchyItem itm in Items)
                {
                    if (itm.Hidden) n++;
                }
                foreach (HierarchyItem itm in SummaryItems)
                {
                    if (itm.Hidden) n++;
                }
                return n;
            }
        }
        internal int FilteredChildItemsCount
        {
            get
            {
                // Counts direct children, regular and summary, that are filtered.
                int n = 0;
                foreach (HierarchyItem itm in Items)
                {
                    if (itm.Filtered) n++;
                }
                foreach (HierarchyItem itm in SummaryItems)
                {
                    if (itm.Filtered) n++;
                }
                return n;
            }
        }
        /// <summary>
        /// -1 marks the cache as not computed. PreRender resets it for each layout pass.
        /// </summary>
        int nonHiddenNonFilteredItemsCount = -1;
        /// <summary>
        /// Counts visible leaves, ignoring expansion, so collapsed branches still contribute. A
        /// leaf returns 1, and hidden or filtered children contribute nothing. The result is cached
        /// until the item is dirty or the host needs a pre-render.
        /// </summary>
        internal int NonHiddenNonFilteredItemsCount
        {
            get
            {
                if (IsDirty || Hierarchy.PreRenderRequired || nonHiddenNonFilteredItemsCount == -1)
                {
                    int n = 0;
                    if (items.Count > 0 || summaryItems.Count > 0)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (items[i].Hidden || items[i].Filtered) continue;
                            n += items[i].NonHiddenNonFilteredItemsCount;
                        }
                        for (int i = 0; i < summaryItems.Count; i++)
                        {
                            if (summaryItems[i].Hidden || summaryItems[i].Filtered) continue;
                            n += summaryItems[i].NonHiddenNonFilteredItemsCount;
                        }
                    }
                    else n = 1;
                    nonHiddenNonFilteredItemsCount = n;
                }
                return nonHiddenNonFilteredItemsCount;
            }
        }

        /// <summary>
        /// Sets the parent HierarchyItem
        /// </summary>
        /// <param name="parent">The parent HierarchyItem to set</param>
        
        internal void SetParentItem(HierarchyItem parent)
        {
            // Changes only the back reference. The item is not moved between collections.
            this.parentItem = parent;
        }


        /// <summary>
        /// Scratch width built up during AutoResize from content and cell measurements, before it
        /// is applied through Width.
        /// </summary>
        internal double DesiredWidth { get; set; }


        /// <summary>
        /// Sizes the item and its subtree to their content. DesiredWidth is reset to the minimum,
        /// grown by content and/or cell measurement, then each child is resized recursively and the
        /// result is clamped to the width limits. A wider existing column is kept rather than
        /// shrunk. Finally, a column header wider than its children hands the extra width to them
        /// one unit at a time.
        /// </summary>
        public void AutoResize(AutoResizeMode autoResizeMode)
        {
            DesiredWidth = MinimumWidth;
            if (autoResizeMode == AutoResizeMode.FIT_ALL || autoResizeMode == AutoResizeMode.FIT_ITEM_CONTENT)
            {
                AutoResizeBestItemContent();
            }
            if (autoResizeMode == AutoResizeMode.FIT_ALL || autoResizeMode == AutoResizeMode.FIT_CELL_CONTENT)
            {
                AutoResizeBestCellFit();   
            }
            foreach (HierarchyItem item in Items)
            {
                item.AutoResize(autoResizeMode);
            }
            foreach (HierarchyItem item in SummaryItems)
            {
                item.AutoResize(autoResizeMode);
            }

            if (DesiredWidth < MinimumWidth)
            {
                DesiredWidth = MinimumWidth;
            }

            if (DesiredWidth > MaximumWidth)
            {
                DesiredWidth = MaximumWidth;
            }

            double nMaxWidth = 0;
            int nColumn = column;
            bool fIsCompactModeRowHierarchyItemItem = !IsColumnsHierarchyItem && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled;
            double nIndent = 0;

            // Compact rows all live in column 0, so the indent for their level is added to the
            // desired width.
            if (fIsCompactModeRowHierarchyItemItem)
            {
                nIndent = ((RowsHierarchy)Hierarchy).CompactStyleRenderingItemsIndent*itemLevel;
                nColumn = 0;
            }

            if (hierarchyHost.ColumnsCount > nColumn)
            {
                nMaxWidth = hierarchyHost.GetColumnWidth(nColumn);
            }
            // For example, an existing column width of 80 with desired 60 keeps 80. Desired 100
            // with an indent of 30 sets 130.
            if (nMaxWidth > DesiredWidth)
            {
                Width = nMaxWidth;
            }
            else
            {
                Width = DesiredWidth + nIndent;
            }

            if (IsColumnsHierarchyItem)
            {
                if (Items.Count > 0 || SummaryItems.Count > 0)
                {
                    // Only a parent header wider than its children's combined span distributes the
                    // surplus, first to regular children and then whatever is left to summary
                    // children.
                    if (Width > WidthWithChildren)
                    {
                        double availableSize = Width - WidthWithChildren;
                        availableSize = ProportionallyAutoResizeSubItems(availableSize, Items);
                        ProportionallyAutoResizeSubItems(availableSize, SummaryItems);
                    }
                }
            }
            if (hierarchyHost != null)
            {
                hierarchyHost.PreRenderRequired = true;
            }
        }

        /// <summary>
        /// Hands out the available width one unit per child in turn. For example, 4 units across 2
        /// children: the first pass takes it to 3 then 2, the second to 1 then 0, each child gains
        /// 2, and 0 is returned. The leftover, which can be negative, goes to the next collection.
        /// </summary>
        double ProportionallyAutoResizeSubItems(double availableSize, HierarchyItemsCollection items)
        {
            if (items.Count > 0)
            {
                while (availableSize > 0)
                {

                    foreach (HierarchyItem itm in items)
                    {
                        itm.Width++;
                        availableSize--;
                        if (availableSize < 0) break;
                    }
                    if (items.Count == 0) break;
                }
            }
            return availableSize;
        }

        void AutoResizeBestItemContent()
        {
            // Measuring needs the layout to be current, so a pending pre-render is run first.
            if (hierarchyHost != null && hierarchyHost.PreRenderRequired)
            {
                hierarchyHost.PreRender();
            }
            
            // The size comes from the grid's shared measuring element, filled with this item's
            // content. It is measured a second time when the first result is narrower than 30.
            Size bestItemContentSize = CalculateSize();
            int nMinWidth = 30; //minimum width for expander buttons
            if (bestItemContentSize.Width < nMinWidth)
            {
                bestItemContentSize = CalculateSize();
            }
            if (Column < hierarchyHost.ColumnsCount)
            {
                Hierarchy.UpdateColumnsCount(Column);
            }
            // Only grows DesiredWidth. A smaller content size never reduces it.
            if (DesiredWidth < bestItemContentSize.Width)
            {
                DesiredWidth = bestItemContentSize.Width;
            }
            
        }



        /// <summary>
        /// Widens column items to fit their cells. Expanded items with visible children are skipped
        /// because their cells belong to the leaves. Every non-empty cell is measured at its
        /// best-fit size. For a column item the widest cell plus 10 becomes the minimum desired
        /// width, so a widest cell of 72 gives 82. Row items are measured but their width is left
        /// unchanged.
        /// </summary>
        void AutoResizeBestCellFit()
        {
            if (hierarchyHost != null && hierarchyHost.PreRenderRequired)
            {
                hierarchyHost.PreRender();
            }
            // Hidden items may have changed the column count, so it is refreshed before cells are
            // looked up.
            if (hierarchyHost != null && hierarchyHost.ColumnsCountRequresUpdate)
            {
                hierarchyHost.UpdateColumnsCount();
            }
            if (VisibleItemsCount > 0 && Expanded) return;

            if (hierarchyHost != null && GridControl != null && GridControl.CellsArea != null && GridControl.RowsHierarchy != null && GridControl.ColumnsHierarchy != null)
            {
                Size bestCellFitSize = new Size(1,1);
                List<GridCell> cells = new List<GridCell>();
                GridControl.CellsArea.GetCells(ref cells, this, false);

                foreach (GridCell cell in cells)
                {
                    Size size = GridControl.CellsArea.MeasureBestFitSize(cell.RowItem, cell.ColumnItem);
                    if (bestCellFitSize.Width < size.Width)
                        bestCellFitSize.Width = size.Width;
                    if (bestCellFitSize.Height < size.Height)
                        bestCellFitSize.Height = size.Height;
                }

                if (!IsRowsHierarchyItem && DesiredWidth < bestCellFitSize.Width + 10)
                {
                    DesiredWidth = bestCellFitSize.Width + 10;
                }
            }
        }

        /// <summary>
        /// Measures this item's natural size on the grid's shared measuring element, filled with
        /// this item's content and state and measured with unlimited space. When no toggle button
        /// would show, 16 units are taken off the width. Compact child rows keep the full width.
        /// For example, a measured width of 90 without a toggle returns 74, and a width of 16 or
        /// less is returned unchanged.
        /// </summary>
        internal System.Windows.Size CalculateSize()
        {
            bool fIsItemSelected = this.Hierarchy.IsItemSelected(this);
            double nExpanderButtonWidth = 0;

            bool fToggleButtonVisibility = (Items.Count > 0 &&
                ExpandCollapseEnabled && Hierarchy.ShowExpandCollapseButtons);

            nExpanderButtonWidth = fToggleButtonVisibility ? 0 : -16;

            
            bool fIndentChildItems = (!IsColumnsHierarchyItem && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled);

            if (fIndentChildItems && itemLevel > 0)
            {
                nExpanderButtonWidth = 0;
            }


            HierarchyItemElement control = GridControl.MeasureHierarchyItemElement;


            UpdateControlContent(GridControl.MeasureHierarchyItemElement);
            UpdateControlState(GridControl.MeasureHierarchyItemElement);

            Size bestSize = new Size(1, 1);

            // If measuring throws, the result falls back to 1 by 1, minus the button adjustment.
            try
            {
                control.InvalidateMeasure();
                control.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                control.UpdateLayout();
                bestSize = control.DesiredSize;
            }
            catch (Exception)
            {
                
            }

            if (bestSize.Width > -nExpanderButtonWidth)
            {
                return new Size(bestSize.Width + nExpanderButtonWidth, bestSize.Height);
            }
            else
            {
                return new Size(bestSize.Width, bestSize.Height);
            }
        }

        /// <summary>
        /// Column index in the host's width table. Row items read and write their width through it.
        /// </summary>
        internal int column = 0;

        /// <summary>
        /// Gets the column that is associated with that HierarchyItem
        /// </summary>
        internal int Column
        {
            get { return column; }
            set { column = value; }
        }

        /// <summary>
        /// Gets the depth location of the item
        /// </summary>
        [Category("Behavior")]
        [Description("Gets the depth of the item in the hierarchy")]
        public int Depth
        {
            // Depth as stored in itemLevel, where 0 is top level.
            get { return itemLevel; }
        }

        /// <summary>
        /// Gets an indication whether the item belongs to Rows hierarchy
        /// </summary>
        public bool IsRowsHierarchyItem
        {
            // Both axis checks go through Hierarchy. An item with no host therefore reports the
            // temporary rows host's axis.
            get { return !Hierarchy.IsColumnsHierarchy; }
        }
        /// <summary>
        /// Gets an indication whether the item belongs to a Columns hierarchy
        /// </summary>
        public bool IsColumnsHierarchyItem
        {
            get { return Hierarchy.IsColumnsHierarchy; }
        }

        /// <summary>
        /// Gets the grid instance that this item belongs to
        /// </summary>
        public DataGrid GridControl
        {
            get 
            {
                if (Hierarchy != null)
                {
                    // Items without a real host get the temporary host's grid, which may be null.
                    return Hierarchy.GridControl;
                }
                return null;
            }
        }

        /// <summary>
        /// Hides/shows the item and its children if applyToChildItems is true
        /// </summary>
        /// <param name="hidden">Wether to hide or show</param>
        /// <param name="applyToChildItems">Wether to apply the hidden state to all children and their children of this item</param>
        internal void SetHidden(bool hidden, bool applyToChildItems)
        {
            // Sets the flag here and then on every descendant of both kinds. Children are always
            // passed true, whatever applyToChildItems holds.
            this.isHidden = hidden;
            if (items != null)
            {
                foreach (HierarchyItem itm in items)
                {
                    itm.SetHidden(hidden, true);
                }
            }
            if (summaryItems != null)
            {
                foreach (HierarchyItem itm in summaryItems)
                {
                    itm.SetHidden(hidden, true);
                }
            }
            Hierarchy.PreRenderRequired = true;
            if (GridControl != null)
            {
                // Hiding changes which columns are in use, so the column count is flagged for
                // recomputation. AutoResizeBestCellFit consumes this flag.
                Hierarchy.ColumnsCountRequresUpdate = true;
            }
        }

        /// <summary>
        /// -1 means no bound field index has been assigned.
        /// </summary>
        internal int boundFieldIndex = -1;
        public int BoundFieldIndex
        {
            get
            {
                return boundFieldIndex;
            }
            internal set
            {
                boundFieldIndex = value;
            }
        }

        /// <summary>
        /// Used by UpdateControlContent as a fallback data context when a template is present but
        /// no context is set.
        /// </summary>
        private object boundPivotValue = null;

        public object BoundPivotValue
        {
            get { return boundPivotValue; }
            internal set { boundPivotValue = value; }
        }

        int itemIndex;

        /// <summary>
        /// Gets the item at this HierarchyItem level
        /// </summary>
        public int ItemIndex
        {
            get { return itemIndex; }
        }

        /// <summary>
        /// Sets the item's position under its parent HierarchyItem or under the Hierarchy
        /// This method and the indexing it returns is not reliable as it's not updated on each add/remove operation
        /// </summary>
        /// <param name="nIndex">The number we want this item to be under it's parent</param>
        internal void SetItemIndex(int nIndex)
        {
            itemIndex = nIndex;
        }
        /// <summary>
        /// Cached result of GetAbsoluteIndex. -1 means not computed or not found, and PreRender
        /// resets it.
        /// </summary>
        int absoluteIndex = -1;

        /// <summary>
        /// Returns this item's index among the visible leaves of its own axis hierarchy, or -1 when
        /// it is not one of them. The answer is cached until the next pre-render. A binary search
        /// by position is tried first, then a linear search by reference.
        /// </summary>
        internal int GetAbsoluteIndex()
        {
            if (!Hierarchy.PreRenderRequired && absoluteIndex != -1) return absoluteIndex;
            
            // The probe point is moved one unit inside the item, so it falls within this item's
            // bounds and not on the shared edge with the previous leaf.
            Point pos = position;
            pos.Y += 1;
            pos.X += 1;
            
            if (!IsColumnsHierarchyItem)
            {
                List<HierarchyItem> items = null;
                GridControl.RowsHierarchy.GetVisibleLeafLevelItems(out items);
                int nIndex = -1;
                if (hierarchyHost != null) 
                {
                    nIndex = hierarchyHost.BinSearchItems(items, pos);
                    if (nIndex != -1)
                    {
                        absoluteIndex = nIndex;
                        return nIndex;
                    }
                }
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == this)
                    {
                        absoluteIndex = i;
                        return i;
                    }
                }

            }
            else
            {
                List<HierarchyItem> items = null;
                GridControl.ColumnsHierarchy.GetVisibleLeafLevelItems(out items);
                int nIndex = -1;
                if (hierarchyHost != null)
                {
                    nIndex = hierarchyHost.BinSearchItems(items, pos);
                    if (nIndex != -1)
                    {
                        absoluteIndex = nIndex;
                        return nIndex;
                    }
                }
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == this)
                    {
                        absoluteIndex = i;
                        return i;
                    }
                }
            }
            absoluteIndex = -1;
            return -1;
        
        }
        
        /// <summary>
        /// Lays out this item and its subtree for one pass. It clears the per-pass caches, stores
        /// the position and registers with the rendering manager. Row children go below each other:
        /// to the right of the item in non-compact mode, or under it at the same X in compact mode.
        /// Column children go side by side under the header. Hidden or filtered items are neither
        /// positioned nor registered. The return value is always true.
        /// </summary>
        internal bool PreRender(double x, double y)
        {
            nonHiddenNonFilteredItemsCount = -1;
            absoluteIndex = -1;
            if (isHidden || isFiltered)
            {
                return true;
            }
            X = x;
            Y = y;
            bool fIndentChildItems = (!IsColumnsHierarchyItem && ((RowsHierarchy)Hierarchy).CompactStyleRenderingEnabled);
            double nChildItemsHeight = 0;
            // Compact rows start their children below the item's own row and details. For example,
            // a row 23 high places its first child at Y + 23. Non-compact rows start their
            // children on the item's own row.
            nChildItemsHeight = fIndentChildItems ? TotalHeight : 0;
            
            // Only registered items get an element and are drawn by the rendering manager during
            // this pass.
            hierarchyHost.RenderingManager.Add(this);

            double xOffset;

            if (Expanded)
            {
                foreach (HierarchyItem itm in this.RenderedItems)
                {
                    if (itm.Hidden || itm.Filtered) continue;
                    if (!IsColumnsHierarchyItem)
                    {
                        xOffset = x;
                        // In non-compact mode each child starts to the right of this item. For
                        // example, an item at X 0 with width 40 places its children at X 40.
                        xOffset += fIndentChildItems ? 0 : Width;
                        if (false == itm.PreRender(xOffset, Y + nChildItemsHeight)) break;
                        // The child's subtree height was just computed by its own PreRender, so
                        // the next child goes directly beneath it.
                        nChildItemsHeight += itm.HeightWithChildren;
                    }
                    else
                    {
                        // Column children sit below the header, at y plus its own height, and are
                        // placed left to right by their spans.
                        if (false == itm.PreRender(X + nChildItemsHeight, y + TotalHeight)) break;
                        nChildItemsHeight += itm.WidthWithChildren;
                    }
                }
            }

            double xOffset2;
            // Summary children are laid out after the regular ones, even when the item is
            // collapsed, continuing the same running offset.
            foreach (HierarchyItem itm in this.RenderedSummaryItems)
            {
                if (itm.Hidden || itm.Filtered) continue;
                
                if (!IsColumnsHierarchyItem)
                {
                    xOffset2 = x;
                    xOffset2 += fIndentChildItems ? 0 : Width;
                    if (false == itm.PreRender(xOffset2, Y + nChildItemsHeight)) break;
                    nChildItemsHeight += itm.HeightWithChildren;
                }
                else
                {
                    if (false == itm.PreRender(X + nChildItemsHeight, y + TotalHeight)) break;
                    nChildItemsHeight += itm.WidthWithChildren;
                }

            }

            // These run after the children are laid out, so the spans are summed from fresh child
            // values.
            CalculateWidthWithChildren();
            CalculateHeightWithChildren();
            return true;
        }


        internal bool isHidden = false;

        /// <summary>
        /// Gets or sets wether the item is visible
        /// </summary>
        [Description("Determines whether the item is visible")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Hidden
        {
            get { return isHidden; }
            set
            {
                // Hiding or showing always cascades to every descendant and marks the host for
                // re-layout.
                SetHidden(value, true);
                RaisePropertyChanged("Hidden");
            }
        }


        internal bool isFiltered = false;

        public bool Filtered
        {
            get { return isFiltered; }
            internal set 
            {
                // Only the flag changes and the item is marked dirty. No re-layout is requested
                // here.
                isFiltered = value;
                RaisePropertyChanged("Filtered");
            }
        }

        /// <summary>
        /// Finds the first visible leaf by descending into the first visible rendered child.
        /// Regular children are tried only while the item is expanded, and summary children after
        /// them. An item with no visible descendants is returned as is.
        /// </summary>
        internal static HierarchyItem GetFirstVisibleLeaf(HierarchyItem item)
        {
            if (item.Expanded)
            {
                bool bFound = false;
                for (int i = 0; i < item.RenderedItems.Count; i++)
                {
                    if(!item.RenderedItems[i].Hidden && !item.RenderedItems[i].Filtered)
                    {
                        item = item.RenderedItems[i];
                        item = GetFirstVisibleLeaf(item);
                        bFound = true;
                        break;
                    }
                }
                if (bFound) return item;
            }

            if (item.HasVisibleSummaryItems)
            {
                bool bFound = false;
                for (int i = 0; i < item.RenderedSummaryItems.Count; i++)
                {
                    if (!item.RenderedSummaryItems[i].Hidden && !item.RenderedSummaryItems[i].Filtered)
                    {
                        item = item.RenderedSummaryItems[i];
                        item = GetFirstVisibleLeaf(item);
                        bFound = true;
                        break;
                    }
                }
                if (bFound) return item;
            }
            return item;
        }

        /// <summary>
        /// Mirrors GetFirstVisibleLeaf from the end. Summary children come first because they are
        /// laid out after regular ones. Regular children count only while the item is expanded.
        /// </summary>
        internal static HierarchyItem GetLastVisibleLeaf(HierarchyItem item)
        {
            bool bFound = false;
            for (int i = item.RenderedSummaryItems.Count - 1; i >= 0; i--)
            {
                if (!item.RenderedSummaryItems[i].Hidden && !item.RenderedSummaryItems[i].Filtered)
                {
                    item = item.RenderedSummaryItems[i];
                    item = GetLastVisibleLeaf(item);
                    bFound = true;
                    break;
                }
            }
            if (bFound) return item;
            for (int i = item.RenderedItems.Count - 1; i >= 0 && item.Expanded; i--)
            {
                if (!item.RenderedItems[i].Hidden && !item.RenderedItems[i].Filtered)
                {
                    item = item.RenderedItems[i];
                    item = GetLastVisibleLeaf(item);
                    break;
                }
            }
            return item;
        }

        private object itemData = null;

        /// <summary>
        /// Gets or sets the Item custom data
        /// </summary>
        public object ItemData
        {
            get { return itemData; }
            set 
            {
                itemData = value;
                RaisePropertyChanged("ItemData");
            }
        }


        internal List<HierarchyItem> RenderedItems
        {
            get
            {
                // The collection's render-order list, which PreRender, Render and the leaf
                // searches iterate.
                return items.ItemsRendered;
            }
        }
        internal List<HierarchyItem> RenderedSummaryItems
        {
            get
            {
                return summaryItems.ItemsRendered;
            }
        }


        /// <summary>
        /// Gets a value indicating whether this HierarchyItem represents Summary, Total or SubTotal item
        /// </summary>
        public bool IsSummaryItem
        {
            // A top-level item asks its host. Otherwise it searches the parent's SummaryItems by
            // reference, so the cost grows with the number of siblings.
            get 
            {
                if (parentItem == null)
                {
                    if (Hierarchy == null) return false;
                    return Hierarchy.IsSummaryItem(this);
                }
                foreach (HierarchyItem itm in parentItem.SummaryItems)
                {
                    if (itm == this) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the parent HierarchyItem
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(null)]
        [Description("Gets the parent item if exists")]
        public HierarchyItem ParentItem
        {
            get { return parentItem; }
        }

        /// <summary>
        /// The dirty flag lives in the host's property bag. With no host the getter returns true
        /// and the setter is ignored.
        /// </summary>
        internal bool IsDirty
        {
            get
            {
                if (ItemProperties == null) return true;
                return ItemProperties.IsDirty(this);
            }
            set
            {
                if (ItemProperties == null) return;
                if (value)
                {
                    ItemProperties.SetDirty(this);
                }
                else
                {
                    ItemProperties.ClearDirty(this);
                }
            }
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            // Every change marks the item dirty first, so the next Render refreshes the element
            // even when nobody listens to the event.
            IsDirty = true;
            if (propertyChangedHandler != null)
            {
                OnNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
            // The grid is notified on every change, whether or not PropertyChanged has
            // subscribers.
            if (GridControl != null)
            {
                GridControl.OnHierarchyItemPropertyChanged(this, propertyName);
            }
        }

        PropertyChangedEventHandler propertyChangedHandler;
        /// <summary>
        /// Occurs when a HierarhcyItem property has changed.
        /// </summary>
        [Description("Occurs when a HierarhcyItem property has changed.")]
        [Category("Action")]
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adds a handler without locking. It combines with a snapshot and swaps it in only if
            // the field still holds that snapshot, retrying with the newer value when another
            // thread got there first.
            add
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, combined, original);
                } while (current != original);
            }
            // Same retry loop as add, using Delegate.Remove, so concurrent add and remove calls do
            // not lose each other's changes.
            remove
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, remaining, original);
                } while (current != original);
            }
        }
        protected virtual void OnNotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (propertyChangedHandler != null)
            {
                // Raised on the caller's thread, with this item as sender.
                propertyChangedHandler(this, e);
            }
        }


        public HierarchyItem ItemAbove
        {
            get
            {
                if (this.Hierarchy == null) return null;
                // Probes two units above the top edge, near the right edge. The Y value is
                // converted to the hierarchy's outer space by adding its Y and subtracting the
                // viewport offset. The X value is used as is.
                Point pt = new Point(DrawBounds.Right - 2, Hierarchy.Y + DrawBounds.Top - Hierarchy.ViewPort.Y - 2);
                HierarchyItem itemAbove = Hierarchy.HitTest(pt, false);
                return itemAbove;
            }
        }
        public HierarchyItem ItemBelow
        {
            get
            {
                if (this.Hierarchy == null) return null;
                // Probes two units below the bottom edge, near the right edge, with the same Y
                // conversion as ItemAbove.
                Point pt = new Point(DrawBounds.Right - 2, Hierarchy.Y - Hierarchy.ViewPort.Y + 2 + DrawBounds.Bottom);
                HierarchyItem itemBelow = Hierarchy.HitTest(pt, false);
                return itemBelow;
            }
        }

        public HierarchyItem ItemLeft
        {
            get
            {
                if (this.Hierarchy == null) return null;
                Rect view = this.Hierarchy.ViewPort;
                // Probes two units left of the left edge, near the bottom. Here the X value is
                // converted by adding the hierarchy's X and subtracting the viewport offset, while
                // Y is used as is.
                Point pt = new Point(-view.X + Hierarchy.X + DrawBounds.Left - 2, DrawBounds.Bottom - 2);
                HierarchyItem itemLeft = Hierarchy.HitTest(pt, false);
                return itemLeft;
            }
        }
        public HierarchyItem ItemRight
        {
            get
            {
                if (this.Hierarchy == null) return null;
                Rect view = this.Hierarchy.ViewPort;
                // Probes two units right of the right edge, near the bottom, with the same X
                // conversion as ItemLeft.
                Point pt = new Point(-view.X + Hierarchy.X + DrawBounds.Right + 2, DrawBounds.Bottom - 2);
                HierarchyItem itemRight = Hierarchy.HitTest(pt, false);
                return itemRight;
            }
        }

        /// <summary>
        /// Registered with no metadata, so the default is null and UpdateControlContent falls back
        /// to the host's template.
        /// </summary>
        public static readonly DependencyProperty DataTemplateProperty = DependencyProperty.Register("DataTemplate", typeof(DataTemplate), typeof(HierarchyItem), null);

        public DataTemplate DataTemplate
        {
            get { return GetValue(DataTemplateProperty) as DataTemplate; }
            set 
            { 
                SetValue(DataTemplateProperty, value);
                RaisePropertyChanged("DataTemplate");
            }
        }

        /// <summary>
        /// Registered with no metadata, so the default is null and the host's data context is used
        /// instead.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(HierarchyItem), null);

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set 
            {
                SetValue(DataContextProperty, value);
                RaisePropertyChanged("DataContext");
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // Stored in the host's property bag under a string key. A missing entry reads as
                // null.
                object val = ItemProperties.GetPropertyValue("ImageSource", this);
                if (val == null) return null;
                return (ImageSource)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("ImageSource", this, value);
                RaisePropertyChanged("ImageSource");
            }
        }

        public Style Style
        {
            get
            {
                // When null, UpdateControlContent uses the host's HierarchyItemDefaultStyle.
                object val = ItemProperties.GetPropertyValue("Style", this);
                if (val == null) return null;
                return (Style)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("Style", this, value);
                RaisePropertyChanged("Style");
            }
        }

        public GridCellDataSource CellDataSource
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("GridCellDataSource", this);
                // A missing entry reads as GridCellDataSource.NotSet.
                if (val == null) return GridCellDataSource.NotSet;
                return (GridCellDataSource)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("GridCellDataSource", this, value);
                RaisePropertyChanged("GridCellDataSource");
            }
        }

        public EditorActivationFlags CellEditorActivationFlags
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("CellEditorActivationFlags", this);
                // A missing entry reads as PROGRAMMATIC.
                if (val == null) return EditorActivationFlags.PROGRAMMATIC;
                return (EditorActivationFlags)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellEditorActivationFlags", this, value);
                RaisePropertyChanged("CellEditorActivationFlags");
            }
        }

        public EditorActivationFlags CellEditorDeActivationFlags
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("CellEditorDeActivationFlags", this);
                // A missing entry reads as PROGRAMMATIC, the same default as the activation flags.
                if (val == null) return EditorActivationFlags.PROGRAMMATIC;
                return (EditorActivationFlags)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellEditorDeActivationFlags", this, value);
                RaisePropertyChanged("CellEditorDeActivationFlags");
            }
        }

        public Style CellStyle
        {
            get
            {
                // A missing entry reads as null.
                object val = ItemProperties.GetPropertyValue("CellStyle", this);
                if (val == null) return null;
                return (Style)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellStyle", this, value);
                RaisePropertyChanged("CellStyle");
            }
        }
        public object CellDataContext
        {
            get
            {
                // Returned as stored, so a missing entry is null.
                object val = ItemProperties.GetPropertyValue("CellDataContext", this);
                return val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellDataContext", this, value);
                RaisePropertyChanged("CellDataContext");
            }
        }
        public DataTemplate CellDataTemplate
        {
            get
            {
                // A missing entry reads as null.
                object val = ItemProperties.GetPropertyValue("CellDataTemplate", this);
                if (val == null) return null;
                return (DataTemplate)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellDataTemplate", this, value);
                RaisePropertyChanged("CellDataTemplate");
            }
        }
        public DataTemplate CellEditTemplate
        {
            get
            {
                // A missing entry reads as null.
                object val = ItemProperties.GetPropertyValue("CellEditTemplate", this);
                if (val == null) return null;
                return (DataTemplate)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellEditTemplate", this, value);
                RaisePropertyChanged("CellEditTemplate");
            }
        }

        public DataTemplate RowDetailsDataTemplate
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("RowDetailsDataTemplate", this);
                if (val == null) return null;
                return (DataTemplate)val;
            }
            set
            {
                // Row details apply only to row items. Column items ignore the assignment.
                if (IsColumnsHierarchyItem) return;
                ItemProperties.SetPropertyValue("RowDetailsDataTemplate", this, value);
                RaisePropertyChanged("RowDetailsDataTemplate");
            }
        }
        public object RowDetailsDataContext
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("RowDetailsDataContext", this);
                return val;
            }
            set
            {
                // Column items ignore this setting too, like the other row-details settings.
                if (IsColumnsHierarchyItem) return;
                ItemProperties.SetPropertyValue("RowDetailsDataContext", this, value);
                RaisePropertyChanged("RowDetailsDataContext");
            }
        }

        public string CellTextFormatString
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("CellTextFormatString", this);
                // A missing entry reads as the empty string, not null.
                if (val == null) return "";
                return (string)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellTextFormatString", this, value);
                RaisePropertyChanged("CellTextFormatString");
            }
        }

        public Style CellTextBlockStyle
        {
            get
            {
                // A missing entry reads as null.
                object val = ItemProperties.GetPropertyValue("CellTextBlockStyle", this);
                if (val == null) return null;
                return (Style)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellTextBlockStyle", this, value);
                // The change is announced under the name "TextBlockStyle".
                RaisePropertyChanged("TextBlockStyle");
            }
        }

        public HorizontalAlignment? CellHorizontalContentAlignment
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("CellHorizontalContentAlignment", this);
                // A missing entry reads as null.
                return val as HorizontalAlignment?;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellHorizontalContentAlignment", this, value);
                RaisePropertyChanged("CellHorizontalContentAlignment");
            }
        }
        public VerticalAlignment? CellVerticalContentAlignment
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("CellVerticalContentAlignment", this);
                // A missing entry reads as null.
                return val as VerticalAlignment?;
            }
            set
            {
                ItemProperties.SetPropertyValue("CellVerticalContentAlignment", this, value);
                RaisePropertyChanged("CellVerticalContentAlignment");
            }
        }
        public HorizontalAlignment? HorizontalContentAlignment
        {
            get
            {
                object val = ItemProperties.GetPropertyValue("HorizontalContentAlignment", this);
                // Render applies it to the element only when it has a value. Otherwise the element
                // keeps its current alignment.
                return val as HorizontalAlignment?;
            }
            set
            {
                ItemProperties.SetPropertyValue("HorizontalContentAlignment", this, value);
                RaisePropertyChanged("HorizontalContentAlignment");
            }
        }
        public VerticalAlignment? VerticalContentAlignment
        {
            get
            {
                // Handled the same way: Render applies it only when it has a value.
                object val = ItemProperties.GetPropertyValue("VerticalContentAlignment", this);
                return val as VerticalAlignment?;
            }
            set
            {
                ItemProperties.SetPropertyValue("VerticalContentAlignment", this, value);
                RaisePropertyChanged("VerticalContentAlignment");
            }
        }

        public Style TextBlockStyle
        {
            get
            {
                // Assigned to the element's TextBlockStyle on every full render, including null.
                object val = ItemProperties.GetPropertyValue("TextBlockStyle", this);
                if (val == null) return null;
                return (Style)val;
            }
            set
            {
                ItemProperties.SetPropertyValue("TextBlockStyle", this, value);
                RaisePropertyChanged("TextBlockStyle");
            }
        }

        /// <summary>
        /// Gets the Children items of this HierarchyItem and all its Children items recursively
        /// </summary>
        /// <returns>A list contating all children of all depth levels</returns>
        public List<HierarchyItem> GetChildItemsRecursive()
        {
            // Returns all descendants in depth-first pre-order, regular children before summary
            // children at each node, and excludes the item itself. For example, A with child B
            // (which has child C) and summary S gives B, C, S.
            List<HierarchyItem> list = new List<HierarchyItem>();
            GetChildItems(ref list);

            return list;
        }

        internal void GetChildItems(ref List<HierarchyItem> list)
        {
            foreach (HierarchyItem child in this.Items)
            {
                list.Add(child);
                child.GetChildItems(ref list);
            }
            foreach (HierarchyItem child in this.SummaryItems)
            {
                list.Add(child);
                child.GetChildItems(ref list);
            }
        }

        /// <summary>
        /// Gets the grid cells that are associated with this HierarchyItem
        /// </summary>
        public GridCell[] Cells
        {
            // Passes true to GetCells, where NonEmptyCells passes false. Without a host or grid
            // the result is an empty array.
            get 
            {
                List<GridCell> list = new List<GridCell>();
                if (hierarchyHost != null && hierarchyHost.GridControl != null)
                {
                    hierarchyHost.GridControl.CellsArea.GetCells(ref list, this, true);
                }
                return list.ToArray();
            }
        }


        /// <summary>
        /// Gets the grid cells that are associated with this HierarchyItem that are not in the EmptyStric state
        /// </summary>
        public GridCell[] NonEmptyCells
        {
            get
            {
                List<GridCell> list = new List<GridCell>();
                // Passes false to GetCells, the same call AutoResizeBestCellFit uses to collect
                // cells for measuring.
                if (hierarchyHost != null && hierarchyHost.GridControl != null)
                {
                    hierarchyHost.GridControl.CellsArea.GetCells(ref list, this, false);
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// All items of one host share this bag, keyed per item. It is null until a host is
        /// assigned, and the property getters and setters above all go through it.
        /// </summary>
        internal PropertyBagWithDirtyFlags<HierarchyItem> ItemProperties
        {
            get
            {
                if(hierarchyHost == null)
                {
                    return null;
                }
                return hierarchyHost.ItemProperties;
            }
        }
    }
}
