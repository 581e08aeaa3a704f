/*
 * Declares the supporting types of the grid control: position comparers for hierarchy items, the
 * templated cell element, and the enums, dependency properties, sort comparers and event delegates
 * of the partial DataGrid class, plus a keyed queue. GridCellElement works out its
 * CurrentBackground and visual state from IsEnabled, IsSelected and IsAlternate. It recomputes
 * both whenever one of these changes through its wrappers. The sort comparer finds the sort item
 * on the grid, fetches cell values or GridCell objects, and orders them as dates, numbers or
 * strings. ReverseComparer negates any comparer to give descending order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    ///DataGrid item hierarchy comparer, for comparing items horizontally
    /// </summary>
    class HierarchyItemHorizontalComparer : IComparer<HierarchyItem>
    {
        public int Compare(HierarchyItem a, HierarchyItem b)
        {
            // The double difference is truncated toward zero, so items less than one unit apart
            // compare as equal; for example, X values of 10.0 and 10.7 give -0.7, which becomes 0.
            return (int)(a.X - b.X);
        }
    }

    /// <summary>
    /// DataGrid item hierarchy comparer, for comparing items vertically
    /// </summary>
    class HierarchyItemVerticalComparer : IComparer<HierarchyItem>
    {
        public int Compare(HierarchyItem a, HierarchyItem b)
        {
            // Uses the same truncating rule as the horizontal comparer, applied to Y, so a Y
            // difference of 0.9 also counts as equal.
            return (int) (a.Y - b.Y);
        }
    }

    /// <summary>
    /// A templated cell whose look comes from the brush, visibility and text properties below. It
    /// picks CurrentBackground and one of the three ViewStates states from IsEnabled, IsSelected
    /// and IsAlternate, in that order of priority.
    /// </summary>
    [TemplatePart(Name = "Content", Type = typeof(FrameworkElement))]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "ViewStates", Name = "Disabled")]
    public class GridCellElement : ContentControl
    {
        /// <summary>
        /// Registered with null metadata, so it defaults to false and has no change callback; a
        /// state refresh happens only when the value is set through the IsSelected wrapper.
        /// </summary>
        public static DependencyProperty IsSelectedProperty = DependencyProperty.Register(
           "IsSelected", typeof(bool), typeof(GridCellElement), null);
        /// <summary>
        /// The default brush in the metadata is one instance, shared by every cell that does not
        /// set its own value.
        /// </summary>
        public static DependencyProperty HorizontalCellBordersBrushProperty = DependencyProperty.Register(
            "HorizontalCellBordersBrush", typeof(Brush), typeof(GridCellElement),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 192, 192, 192))));
        public static DependencyProperty VerticalCellBordersBrushProperty = DependencyProperty.Register(
            "VerticalCellBordersBrush", typeof(Brush), typeof(GridCellElement),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 192, 192, 192))));
        /// <summary>
        /// With null metadata both visibilities default to the first enum value, Visible.
        /// </summary>
        public static DependencyProperty VerticalCellBordersVisibilityProperty = DependencyProperty.Register(
            "VerticalCellBordersVisibility", typeof(Visibility), typeof(GridCellElement), null);
        public static DependencyProperty HorizontalCellBordersVisibilityProperty = DependencyProperty.Register(
            "HorizontalCellBordersVisibility", typeof(Visibility), typeof(GridCellElement), null);
        public static DependencyProperty BackgroundAlternateProperty = DependencyProperty.Register(
            "BackgroundAlternate", typeof(Brush), typeof(GridCellElement), null);
        public static DependencyProperty BackgroundSelectedProperty = DependencyProperty.Register(
            "BackgroundSelected", typeof(Brush), typeof(GridCellElement), null);
        public static DependencyProperty BackgroundAlternateSelectedProperty = DependencyProperty.Register(
            "BackgroundAlternateSelected", typeof(Brush), typeof(GridCellElement), null);
        public static DependencyProperty BackgroundDisabledProperty = DependencyProperty.Register(
            "BackgroundDisabled", typeof(Brush), typeof(GridCellElement), null);
        /// <summary>
        /// Holds the brush chosen by UpdateBackgroundColors; the CLR setter is private, so outside
        /// code cannot set it through the wrapper.
        /// </summary>
        public static DependencyProperty CurrentBackgroundProperty = DependencyProperty.Register(
            "CurrentBackground", typeof(Brush), typeof(GridCellElement), null);
        public static DependencyProperty UseDefaultContentTemplateProperty = DependencyProperty.Register(
            "UseDefaultContentTemplate",typeof(Visibility), typeof(GridCellElement), null);
        public static DependencyProperty UseCustomContentTemplateProperty = DependencyProperty.Register(
            "UseCustomContentTemplate", typeof(Visibility), typeof(GridCellElement), null);
        public static DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(GridCellElement), null);
        public static DependencyProperty TextBlockStyleProperty = DependencyProperty.Register(
            "TextBlockStyle", typeof(Style), typeof(GridCellElement), null);

        /// <summary>
        /// A plain field rather than a dependency property; it is changed only from inside the
        /// assembly through IsAlternate.
        /// </summary>
        bool isAlternate;

        public GridCellElement()
        {
            this.DefaultStyleKey = typeof(GridCellElement);
            // Enabling or disabling the cell re-runs the state logic, so the Disabled state and
            // its background follow IsEnabled.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(GridCellElement_IsEnabledChanged);
        }

        void GridCellElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.UpdateStates(true);
        }

        private void UpdateStates(bool useTransitions)
        {
            // Recomputes the background first, then moves to exactly one ViewStates state:
            // Disabled takes precedence over Selected, and Normal is the fallback.
            this.UpdateBackgroundColors();
            if (!this.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (this.IsSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Uses the same precedence as UpdateStates. A disabled cell gets BackgroundDisabled. A
        /// selected cell gets BackgroundAlternateSelected on alternate rows, else
        /// BackgroundSelected. Any other cell gets BackgroundAlternate on alternate rows, else the
        /// inherited Background. For example, an enabled, selected, alternate cell gets
        /// BackgroundAlternateSelected. None of these brushes has a default, so the result can be
        /// null.
        /// </summary>
        internal void UpdateBackgroundColors()
        {
            if (!this.IsEnabled)
            {
                this.CurrentBackground = this.BackgroundDisabled;
            }
            else if (this.IsSelected)
            {
                this.CurrentBackground = this.IsAlternate ? this.BackgroundAlternateSelected : this.BackgroundSelected;
            }
            else
            {
                this.CurrentBackground = this.IsAlternate ? this.BackgroundAlternate : this.Background;
            }
        }
        
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set
            {
                // Skips the refresh when the value is unchanged, so assigning the same selection
                // again does not replay the transition.
                if ((bool)GetValue(IsSelectedProperty) != value)
                {
                    SetValue(IsSelectedProperty, value);
                    UpdateStates(true);
                }
            }
        }
        
        public Brush HorizontalCellBordersBrush
        {
            get { return (Brush)GetValue(HorizontalCellBordersBrushProperty); }
            set { SetValue(HorizontalCellBordersBrushProperty, value); }
        }
        public Brush VerticalCellBordersBrush
        {
            get { return (Brush)GetValue(VerticalCellBordersBrushProperty); }
            set { SetValue(VerticalCellBordersBrushProperty, value); }
        }
        public Visibility VerticalCellBordersVisibility
        {
            get { return (Visibility)GetValue(VerticalCellBordersVisibilityProperty); }
            set{SetValue(VerticalCellBordersVisibilityProperty, value);}
        }
        public Visibility HorizontalCellBordersVisibility
        {
            get { return (Visibility)GetValue(HorizontalCellBordersVisibilityProperty); }
            set { SetValue(HorizontalCellBordersVisibilityProperty, value); }
        }
        public Brush CurrentBackground
        {
            get { return (Brush)GetValue(CurrentBackgroundProperty); }
            private set { SetValue(CurrentBackgroundProperty, value); }
        }
        public Brush BackgroundAlternate
        { 
            get { return (Brush)GetValue(BackgroundAlternateProperty); }
            set { SetValue(BackgroundAlternateProperty, value); }
        }
        public Brush BackgroundSelected
        { 
            get { return (Brush)GetValue(BackgroundSelectedProperty); }
            set { SetValue(BackgroundSelectedProperty, value); }
        }
        public Brush BackgroundAlternateSelected
        { 
            get { return (Brush)GetValue(BackgroundAlternateSelectedProperty); }
            set { SetValue(BackgroundAlternateSelectedProperty, value); }
        }
        public Brush BackgroundDisabled
        { 
            get { return (Brush)GetValue(BackgroundDisabledProperty); }
            set { SetValue(BackgroundDisabledProperty, value); }
        }
        internal bool IsAlternate
        {
            get { return this.isAlternate; }
            set 
            { 
                // Unlike IsSelected, every assignment refreshes the state, even when the value
                // does not change.
                this.isAlternate = value;
                this.UpdateStates(true);
            }
        }
        internal long CellID { get; set; }
        internal DataTemplate TemplateKey { get; set; }
        
        public Visibility UseDefaultContentTemplate
        {
            get { return (Visibility)GetValue(UseDefaultContentTemplateProperty); }
            set
            {
                // This refresh, like the ones in the setters below, runs only when code assigns
                // through the wrapper. Values applied by bindings or styles go straight to the
                // dependency property and never reach this setter.
                SetValue(UseDefaultContentTemplateProperty, value);
                this.UpdateStates(true);
            }
        }
        public Visibility UseCustomContentTemplate
        {
            get { return (Visibility)GetValue(UseCustomContentTemplateProperty); }
            set
            {
                SetValue(UseCustomContentTemplateProperty, value);
                this.UpdateStates(true);
            }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                this.UpdateStates(true);
            }
        }
        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            set
            {
                SetValue(TextBlockStyleProperty, value);
                this.UpdateStates(true);
            }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Once the template has been applied its visual states exist, so the current state is
            // set here.
            this.UpdateStates(true);
        }
    }

    public partial class DataGrid : UserControl, INotifyPropertyChanged, IDisposable
    {
    	#region[Enums]

    	internal enum INTERNAL_SELECT_MODE
        {
            /// <summary>
            /// NO_SELECT sits at -1, outside the 0 to 2 range used by the real modes.
            /// </summary>
            NO_SELECT = -1,
            COL_SELECT = 0,
            ROW_SELECT = 1,
            CELLS_SELECT = 2
        }

        public enum SELECTION_MODE
        {
            FULL_ROW_SELECT,
            FULL_COLUMN_SELECT,
            CELL_SELECT
        }

        /// <summary>
        /// Apart from DISABLED, each value is a distinct bit, so modes can be combined with OR;
        /// COLUMN | ROW gives 6. The enum has no Flags attribute, so ToString shows such a
        /// combination as its number.
        /// </summary>
        public enum CELLS_HIGHLIGHT_MODE
        {
            DISABLED = 0,
            SINGLE_CELL = 1,
            COLUMN = 2,
            ROW = 4
        }

        private enum COL_RESIZE_STATES
        {
            NO_RESIZE,
            READY_RESIZE,
            RESIZING
        }

        private enum CURSOR_TYPE
        {
            ARROW,
            CROSS,
            COLUMN_RESIZE,
            ROW_RESIZE,
            HAND
        };

		public enum ScrollAnimationModes
		{
			NO_ANIMATION,
			DEFAULT, 
			SMOOTH_SCROLL
		}

		#endregion

		#region[Dependency properties]

		public static DependencyProperty VerticalGridlinesBrushProperty = DependencyProperty.Register(
            "VerticalGridlinesBrush", typeof(Brush), typeof(DataGrid), null);
        public static DependencyProperty HorizontalGridlinesBrushProperty = DependencyProperty.Register(
            "HorizontalGridlinesBrush", typeof(Brush), typeof(DataGrid), null);
        public static DependencyProperty SelectionBorderBrushProperty = DependencyProperty.Register(
            "SelectionBorderBrush", typeof(Brush), typeof(DataGrid), null);
        /// <summary>
        /// The default is black at alpha 50 out of 255, a translucent overlay.
        /// </summary>
        public static DependencyProperty DisabledBackgroundBrushProperty = DependencyProperty.Register(
            "DisabledBackgroundBrush", typeof(Brush), typeof(DataGrid),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(50, 0, 0, 0))));

		public static DependencyProperty CellsAreaBackgroundProperty =
			DependencyProperty.Register("CellsAreaBackground", typeof(Brush), typeof(DataGrid), null);

		public static readonly DependencyProperty AutoGenerateColumnsProperty =
			DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(DataGrid), null);
		
		/// <summary>
		/// Assigning a new source, including null, invokes OnItemsSourcePropertyChanged; dependency
		/// property callbacks fire only when the value actually changes.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataGrid),
			new PropertyMetadata(OnItemsSourcePropertyChanged));

		public static DependencyProperty CellsHighlightBrushProperty = DependencyProperty.Register(
			"CellsHighlightBrush", typeof(Brush), typeof(DataGrid),
			new PropertyMetadata(new SolidColorBrush(Color.FromArgb(92, 164, 164, 164))));
        /// <summary>
        /// Both scroll positions start at 0 and report every change to their callbacks, so bindings
        /// and storyboards can drive them as well as code.
        /// </summary>
        public static DependencyProperty VerticalScrollPositionProperty = DependencyProperty.Register(
            "VerticalScrollPosition", typeof(double), typeof(DataGrid), 
            new PropertyMetadata(0d, OnVerticalScrollPositionChanged));
        public static DependencyProperty HorizontalScrollPositionProperty = DependencyProperty.Register(
            "HorizontalScrollPosition", typeof(double), typeof(DataGrid), 
            new PropertyMetadata(0d, OnHorizontalScrollPositionChanged));

		/// <summary>
		/// One callback serves both scroll bar styles; the property named in its event args tells
		/// which one changed.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollBarStyleProperty =
			DependencyProperty.Register("VerticalScrollBarStyle", typeof(Style), typeof(DataGrid),
			new PropertyMetadata(null, OnScrollBarStylePropertyChanged));

		public static readonly DependencyProperty HorizontalScrollBarStyleProperty =
			DependencyProperty.Register("HorizontalScrollBarStyle", typeof(Style), typeof(DataGrid),
			new PropertyMetadata(null, OnScrollBarStylePropertyChanged));

        /// <summary>
        /// The default is 600 milliseconds.
        /// </summary>
        public static readonly DependencyProperty ScrollAnimationTimeProperty =
			DependencyProperty.Register("ScrollAnimationTime", typeof(TimeSpan), typeof(DataGrid),
            new PropertyMetadata(new TimeSpan(0, 0, 0, 0, 600)));

		public static readonly DependencyProperty ScrollAnimationModeProperty = 
			DependencyProperty.Register("ScrollAnimationMode", typeof(ScrollAnimationModes), typeof(DataGrid),
			new PropertyMetadata(ScrollAnimationModes.DEFAULT));

		#endregion

		#region[Comparer classes]

		/// <summary>
		/// Default value comparer class
		/// </summary>
		class DefaultValueComparer : IComparer<HierarchyItem>
		{
			/// <summary>
			/// compare two values
			/// </summary>
			public int Compare(HierarchyItem item1, HierarchyItem item2)
			{
				// The grid is reached only through the first item's hierarchy; the second item's
				// grid is not checked.
				DataGrid grid =  item1.Hierarchy.GridControl;
				// Sorting rows reads values along the grid's sort column, and sorting columns
				// reads them along the sort row.
				HierarchyItem hItem = item1.IsRowsHierarchyItem ? grid.sortColumnItem : grid.sortRowItem;

				object value1 = null, value2 = null;
				GridCell cell1 = null, cell2 = null;

				CellsArea c = item1.Hierarchy.GridControl.CellsArea;

				// GridCell and GetCellValue take the item from the rows side first and the
				// columns-side item second, so the argument order flips with the orientation of
				// the sort item.
				if (hItem.IsColumnsHierarchyItem)
				{
					if (grid.GridCellSortComparer != null)
					{
						cell1 = new GridCell(item1, hItem, c);
						cell2 = new GridCell(item2, hItem, c);
					}
					else
					{
						value1 = GetCellValue(c, item1, hItem);
						value2 = GetCellValue(c, item2, hItem);
					}
				}
				else
				{
					if (grid.GridCellSortComparer != null)
					{
						cell1 = new GridCell(hItem, item1, c);
						cell2 = new GridCell(hItem, item2, c);
					}
					else
					{
						value1 = GetCellValue(c, hItem, item1);
						value2 = GetCellValue(c, hItem, item2);
					}
				}
				// A custom GridCellSortComparer decides the order on its own, and the value-based
				// rules below are skipped.
				if (grid.GridCellSortComparer != null)
				{
					int cellComparison = grid.GridCellSortComparer.Compare(cell1, cell2);
					return cellComparison;
				}
				else
				{
					// The == operator on object compares references, so the loop runs when both
					// values are null or are the same instance. It then moves both items down one
					// step together, to their first child or else to their first summary item, and
					// reads the values again. It stops when the levels differ or either item has
					// nothing to move to.
					while (value1 == value2 || ( value1 == null && value2 == null ) )
					{
						if (item1.itemLevel == item2.itemLevel)
						{
							if (item1.Items.Count > 0 && item2.Items.Count > 0)
							{
								item1 = item1.Items[0];
								item2 = item2.Items[0];
							}
							else if (item1.SummaryItems.Count > 0 && item2.SummaryItems.Count > 0)
							{
								item1 = item1.SummaryItems[0];
								item2 = item2.SummaryItems[0];
							}
							else
								break;
							
							value1 = hItem.IsColumnsHierarchyItem ? GetCellValue(c, item1, hItem) : GetCellValue(c, hItem, item1);
							value2 = hItem.IsColumnsHierarchyItem ? GetCellValue(c, item2, hItem) : GetCellValue(c, hItem, item2);
						}
						else
							break;
					}	
				}

				// From here on a null value compares as an empty string.
				if (value1 == null)
					value1 = "";
				if (value2 == null)
					value2 = "";

				DateTime dt1 = DateTime.MinValue;
				DateTime dt2 = DateTime.MinValue;

				// Dates are tried first and apply only when both strings parse under the current
				// culture; otherwise the numeric rule and then the string rule follow.
				if (DateTime.TryParse(value1.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out dt1) &&
					DateTime.TryParse(value2.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out dt2))
					return dt1.CompareTo(dt2);

				double num1 = 0;
				double num2 = 0;
				string s1 = value1.ToString();
				string s2 = value2.ToString();
				// Two empty values are equal. A single empty value fails number parsing, so ""
				// against "5" falls through to the string comparison and sorts first.
				if (s1.Length == s2.Length && s2.Length == 0)
					return 0;

				// NumberStyles.Any accepts signs, group separators, currency symbols and
				// exponents. So, if neither value parses as a date, "1,000" against "900" compares
				// as 1000 > 900 in a culture with comma grouping, while a string comparison would
				// put "1,000" first.
				if (double.TryParse(s1, NumberStyles.Any, CultureInfo.CurrentCulture, out num1) &&
					double.TryParse(s2, NumberStyles.Any, CultureInfo.CurrentCulture, out num2))
					return num1.CompareTo(num2);

				// The last resort is culture-sensitive string ordering through string.CompareTo.
				return s1.CompareTo(s2);
			}
		}

		/// <summary>
		/// reverse comparer class, used to compare (reverse) with other comparers
		/// </summary>
		class ReverseComparer : IComparer<HierarchyItem>
		{
			/// <summary>
			/// Comparer to use
			/// </summary>
			public IComparer<HierarchyItem> Comparer { get; set; }

			/// <summary>
			/// Compares two hierarchyitems (reverse)
			/// </summary>
			public int Compare(HierarchyItem item1, HierarchyItem item2)
			{
				// Comparer must be assigned before sorting starts; negating its result turns an
				// ascending order into a descending one.
				return -Comparer.Compare(item1, item2);
			}
		}

		#endregion

		private struct TextValuePair
		{
			public string Text { get; set; }
			public object Value { get; set; }
		}

        /// <summary>
        /// Reprsents the method that will be executed on bind events
        /// </summary>
        public delegate void BindFieldHandler(object sender, BoundFieldEventArgs args);

        /// <summary>
        /// Each event delegate follows the (sender, args) pattern, typed to its own argument class.
        /// </summary>
        public delegate void CellCancelEventHandler(object sender, CellCancelEventArgs args);
        public delegate void CellDataExportFormatEventHandler(object sender, CellDataExportEventArgs args);
        public delegate void CellEditorActivateEventHandler(
            object sender,
            EditorActivationCancelEventArgs args);
        public delegate void CellEventHandler(object sender, CellEventArgs args);
        public delegate void CellKeyEventHandler(object sender, CellKeyEventArgs args);
        public delegate void CellMouseButtonEventHandler(object sender, CellMouseButtonEventArgs args);
        public delegate void CellMouseEventHandler(object sender, CellMouseEventArgs args);
        public delegate void CellValueChangingEventHandler(object sender, CellValueChangingEventArgs args);
        public delegate void CellValueNeededEventHandler(object sender, CellValueNeededEventArgs args);
        public delegate void HierarchyItemCancelEventHandler(
            object sender,
            HierarchyItemCancelEventArgs args);
        public delegate void HierarchyItemDragCancelEventHandler(
            object sender,
            HierarchyItemDragCancelEventArgs args);
        public delegate void HierarchyItemDragEventHandler(
            object sender,
            HierarchyItemDragEventArgs args);
        public delegate void HierarchyItemEventHandler(object sender, HierarchyItemEventArgs args);
        public delegate void HierarchyItemMouseButtonEventHandler(
            object sender,
            HierarchyItemMouseButtonEventArgs args);
        public delegate void HierarchyItemMouseEventHandler(
            object sender,
            HierarchyItemMouseEventArgs args);

        public delegate void ToolTipEventHandler(object sender, ToolTipEventArgs args);
    }

    #region[DataGridEvents]

    /// <summary>
    /// Keeps a separate first-in-first-out queue for each key, created on the first Enqueue; for
    /// example, Enqueue(k, 1) then Enqueue(k, 2) makes Dequeue(k) return 1.
    /// </summary>
    internal class MultiQueue<TKey, TValue>
    {
        public void Enqueue(TKey key, TValue val)
        {
            if (!dict.ContainsKey(key))
            {
                dict.Add(key, new Queue<TValue>());
            }

            dict[key].Enqueue(val);
        }

        public TValue Dequeue(TKey key)
        {
            // Throws KeyNotFoundException for a key that was never enqueued, and
            // InvalidOperationException when that key's queue is empty; check Count first.
            return dict[key].Dequeue();
        }

        public int Count(TKey key)
        {
            // An unknown key counts as 0 instead of throwing.
            if (!dict.ContainsKey(key))
            {
                return 0;
            }

            return dict[key].Count;
        }

        public void Clear(TKey key)
        {
            if (!dict.ContainsKey(key))
                return;

            // Empties the queue but keeps the key, so Count returns 0 afterwards and the queue
            // object is reused by later Enqueue calls.
            dict[key].Clear();
        }

        public void Clear()
        {
            var enumerator = dict.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // Clearing each queue does not modify the dictionary, so the enumeration stays
                // valid; dict.Clear then removes the keys.
                this.Clear(enumerator.Current.Key);
            }

            dict.Clear();
        }
        private Dictionary<TKey, Queue<TValue>> dict = new Dictionary<TKey, Queue<TValue>>();
    }

    #endregion
}
