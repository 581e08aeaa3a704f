/*
 * Shows HierarchyItem objects virtually: only the items that overlap the ViewPort get UI elements.
 * Items are added to a list, which is sorted by X or Y according to Orientation before a render. A
 * binary search then picks the index range to draw on an inner canvas hosted by ParentCanvas. Each
 * element comes from a per-item dictionary or a recycle queue, or the item creates it. After
 * rendering, elements outside the viewport are collapsed, removed, detached and queued for reuse.
 * Scrolling shifts the inner canvas and renders again without redrawing items that already have
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls {
    
    internal class RenderingManager<T> {

        #region Fields
        /// <summary>
        /// Maps each rendered item to the element that currently shows it. An entry is removed when
        /// its element falls outside the viewport.
        /// </summary>
        private Dictionary<HierarchyItem, UIElement> ht = new Dictionary<HierarchyItem,UIElement>();
        /// <summary>
        /// Sorted by position in Arrange so that BinarySearch works. Anything that could break this
        /// order clears isArranged.
        /// </summary>
        private List<HierarchyItem> items = new List<HierarchyItem>();
        /// <summary>
        /// Holds every item element. Scrolling moves this canvas, not the elements inside it.
        /// </summary>
        private Canvas elementsCanvas = new Canvas();
        private Rect rectVirtual = new Rect();
        private Canvas parentCanvas;
        private Rect viewPort = new Rect();
        private Rect renderedRect = new Rect();
        private bool isArranged = false;
        private Orientation orientation = Orientation.Horizontal;
        /// <summary>
        /// Elements taken from items that left the viewport. They are reused before new ones are
        /// created, and GCElements caps the queue at 5000.
        /// </summary>
        private Queue<HierarchyItemElement> queueRecycleElements = new Queue<HierarchyItemElement>();
        /// <summary>
        /// Elements that UpdateVisible found outside the viewport, waiting for GCElements to remove
        /// them.
        /// </summary>
        private List<UIElement> gcElements = new List<UIElement>();

        #endregion

        public List<HierarchyItem> Items { get { return items; } }

        public Canvas ParentCanvas {
            get { return parentCanvas; }
            set { 
                if (parentCanvas != value) {
                    
                    if(parentCanvas != null && elementsCanvas.Parent != null)
                        parentCanvas.Children.Remove(elementsCanvas);
                    
                    parentCanvas = value;
                    // Switching parent empties the item list and the recycle queue. The dictionary
                    // is left as it is.
                    items.Clear();
                    queueRecycleElements.Clear();

                    if (parentCanvas != null) {
                        parentCanvas.Children.Add(elementsCanvas);
                        elementsCanvas.Width = parentCanvas.Width;
                        elementsCanvas.Height = parentCanvas.Height;
                        elementsCanvas.SetValue(Canvas.LeftProperty, 0d);
                        elementsCanvas.SetValue(FrameworkElement.TagProperty, 0d);
                    }

                }
            }
        }

        public void Clear() {
            if (elementsCanvas != null) {
                // Removal goes through the dictionary, so items that were never rendered are
                // skipped.
                for (int i = 0; i < items.Count; i++) {
                    UIElement el = null;
                    if(ht.TryGetValue(items[i], out el))
                        elementsCanvas.Children.Remove(el);
                }
            }
            items.Clear();
            ht.Clear();
            queueRecycleElements.Clear();
            rectVirtual = Rect.Empty;
            renderedRect = Rect.Empty;
            isArranged = false;
            
        }

        public Rect VirtualBound {
            get { return rectVirtual; }
            set { 
                if(rectVirtual != value)
                    rectVirtual = value;
            }
        }

        public Rect ViewPort {
            get { return viewPort; }
            set {
                if (viewPort != value) {
                    viewPort = value;
                    // Grows the stored size by one unit in each dimension, so 300x200 becomes
                    // 301x201, and the inner canvas takes that size.
                    viewPort.Width += 1;
                    viewPort.Height += 1;
                    elementsCanvas.Width = viewPort.Width;
                    elementsCanvas.Height = viewPort.Height;
                }
            }
        }

        public void ScrollToOffset(double x, double y) {
            viewPort.X = x;
            viewPort.Y = y;
            // Negative offsets slide the inner canvas so that the content at (x, y) lands at the
            // parent's top-left. The elements keep their own coordinates.
            elementsCanvas.SetValue(Canvas.LeftProperty, -x);
            elementsCanvas.SetValue(Canvas.TopProperty, -y);
            // This is an incremental render: only items that still lack an element are drawn.
            Render(false);
        }

        public void Add(HierarchyItem element) {
            items.Add(element);
            isArranged = false;
        }

        public Orientation Orientation {
            get { return orientation; }
            set { 
                orientation = value;
                isArranged = false;
            }
        }

        /// <summary>
        /// Horizontal sorts by X and anything else by Y. BinarySearch and the start and end indices
        /// depend on this order.
        /// </summary>
        private void Arrange() {
            if (Orientation == Orientation.Horizontal)
                items.Sort(new HierarchyItemHorizontalComparer());
            else
                items.Sort(new HierarchyItemVerticalComparer());

            isArranged = true;
        }

        /// <summary>
        /// Returns the index of an item whose span contains value, or -1 if none does. A span runs
        /// from the item's X (or Y) to the next item's start; for the last item in the range it
        /// runs to its start plus DisplayWidth (or DisplayHeight). Example with X = 0, 100, 200 and
        /// widths of 100: for value 150 the probe is m = 1, 100 ≤ 150 and the next start 200 is not
        /// below 150, so 1 is returned. Value 350 and value -10 both end with -1.
        /// </summary>
        private int BinarySearch(double value, bool isMinPosSearch) 
        {
            if (items.Count == 0)
                return -1;

            int left = 0;
            int right = items.Count;

            while (left < right)
            {
                int m = (left + right) / 2;
                HierarchyItem item = items[m];

                if (Orientation == Orientation.Horizontal)
                {

                    if (item.X > value)
                    {
                        right = m;
                    }
                    else if ((m + 1 < right ? items[m + 1].X : item.X + item.DisplayWidth) < value)
                    {
                        left = m + 1;
                    }
                    else {
                        // Items can share a start. The walk goes to the first of them for a start
                        // index (bounded by 0) and to the last for an end index (bounded by
                        // right), so all of them fall inside the range.
                        if (isMinPosSearch)
                        {
                            while (m > 0 && items[m - 1].X == items[m].X)
                                m--;
                        }
                        else 
                        {
                            while (m + 1 < right && items[m + 1].X == items[m].X)
                                m++;
                        }
                        return m;
                    }
                }
                else
                {
                    
                    if (item.Y > value)
                    {
                        right = m;
                    }
                    else if ((m + 1 < right ? items[m + 1].Y : item.Y + item.DisplayHeight) < value)
                    {
                        left = m + 1;
                    }
                    else {
                        if (isMinPosSearch)
                        {
                            while (m > 0 && items[m - 1].Y == items[m].Y)
                                m--;
                        }
                        else 
                        {
                            while (m + 1 < right  && items[m + 1].Y == items[m].Y)
                                m++;
                        }
                        return m;
                    }
                }
            }
            return -1;
        }

        public int GetStartIndex(Rect viewPort) {
            double viewPortX1 = viewPort.Left;
            double viewPortY1 = viewPort.Top;
            
            int minPos = Orientation == Orientation.Vertical ? this.BinarySearch(viewPortY1, true) : this.BinarySearch(viewPortX1, true);
            // A miss falls back to the first item, so a viewport starting before all items, or
            // past them, begins at index 0.
            if (minPos == -1)
                minPos = 0;
            
            return minPos;
        }

        public int GetEndIndex(Rect viewPort) {
            double viewPortX2 = viewPort.Right;
            double viewPortY2 = viewPort.Bottom;
            
            int maxPos = Orientation == Orientation.Vertical ? this.BinarySearch(viewPortY2, false) :
                this.BinarySearch(viewPortX2, false);
            // A miss falls back to the last item. With no items this gives -1, so Render's loop
            // does nothing.
            if (maxPos == -1)
                maxPos = items.Count - 1;
            return maxPos;
        }

        private int StartIndex { get { return GetStartIndex(ViewPort); } }
        private int EndIndex { get { return GetEndIndex(ViewPort); } }

        internal UIElement GetUIElement(HierarchyItem element) {
            UIElement result = null;
            ht.TryGetValue(element, out result);
            return result;
        }

        public void Render(bool fullUpdate) {
            if (!isArranged) {
                Arrange();
            }
  
            // A full update forces every item in range to redraw, even if it already has an
            // element.
            if(fullUpdate)
                renderedRect = Rect.Empty;
            int startIndex = StartIndex;
            int endIndex = EndIndex;

            for (int i = startIndex; i <= endIndex; i++) {
                RenderHierarchyItem(items[i], fullUpdate);
            }

            UpdateVisible(ViewPort);
        }

        private void RenderHierarchyItem(HierarchyItem item, bool isFullUpdate) {
            // Parents are rendered first, recursively, so an item's ancestors get elements even
            // when they lie outside the searched range.
            if (item.ParentItem != null)
                RenderHierarchyItem(item.ParentItem, isFullUpdate);
            
            UIElement element;
            var needed = isFullUpdate;
            bool isNewInVisualTree = true;
            // Lookup order is dictionary, then recycle queue, then CreateUIElement.
            // isNewInVisualTree stays true only for an element already mapped to this item, and
            // only then is Attach skipped.
            if (!ht.TryGetValue(item, out element)) {
                needed = true;
                isNewInVisualTree = false;
                if (queueRecycleElements.Count > 0)
                    element = queueRecycleElements.Dequeue();
            }

            if (element == null) {
                needed = true;
                isNewInVisualTree = false;
                element = item.CreateUIElement();
            }

            if (element != null && !isNewInVisualTree) {
                item.Attach(element);
                ((HierarchyItemElement)element).HierarchyItem = item;
            }

            // An element taken from the queue was removed from the canvas in GCElements, so it is
            // added back here.
            if (!elementsCanvas.Children.Contains(element))
                elementsCanvas.Children.Add(element);

            if (needed) {
                item.IsDirty = true;
                item.Render(element);
            }

            // Stores a new mapping and leaves an existing entry unchanged.
            if(!ht.ContainsKey(item))
                ht[item] = element;

            
        }

        /// <summary>
        /// Checks each HierarchyItemElement's Canvas.Left, Canvas.Top, Width and Height against the
        /// viewport. Both use inner-canvas coordinates, because ScrollToOffset sets the viewport's
        /// X and Y to the scroll offset.
        /// </summary>
        private void UpdateVisible(Rect rect) {
            
            for(int i = 0; i < elementsCanvas.Children.Count; i++){
                UIElement elem = elementsCanvas.Children[i] as UIElement;
                if (elem is HierarchyItemElement) {
                    double X = (double)elem.GetValue(Canvas.LeftProperty);
                    double Y = (double)elem.GetValue(Canvas.TopProperty);
                    double W = (double)elem.GetValue(FrameworkElement.WidthProperty);
                    double H = (double)elem.GetValue(FrameworkElement.HeightProperty);

                    Rect r = rect;
                    r.Intersect(new Rect(X, Y, W, H));
                    // Any overlap keeps the element visible. An element at Left 0 with width 100
                    // has no overlap with a viewport starting at X 150, so it is collapsed and
                    // queued for removal.
                    if (!r.IsEmpty) {
                        elem.Visibility = Visibility.Visible;
                    } else {
                        elem.Visibility = Visibility.Collapsed;
                        gcElements.Add(elem);
                    }
                }
            }

            // Removal waits until after the loop because GCElements changes
            // elementsCanvas.Children, which the loop indexes.
            GCElements();
            
        }

        private void GCElements() {

            int visibleCount = 0;

            HierarchyItem item;
            foreach (UIElement el in gcElements) {
                elementsCanvas.Children.Remove(el);
                // visibleCount stays 0, so this runs while the dictionary holds any entry. The
                // element is recycled only while the queue has fewer than 5000 entries; its item
                // is always detached and dropped from the dictionary, so a later render gives it a
                // new element.
                if (ht.Count > visibleCount) {
                    if(queueRecycleElements.Count < 5000)
                        queueRecycleElements.Enqueue((HierarchyItemElement)el);
                    item = ((HierarchyItemElement)el).HierarchyItem;
                    item.Detach(el);
                    if(ht.ContainsKey(item))
                        ht.Remove(item);
                }
            }
            // Cleared so the next pass does not process the same elements again.
            gcElements.Clear();
        }

    }
}
