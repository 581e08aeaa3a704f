/*
 * Hosts a drop-down list box inside a templated Popup and lets the user pick an item or type text
 * to filter it. The private list box is created in the field initializer and wired up in the
 * constructor. OnApplyTemplate later places it in the popup and hooks up the text box, toggle
 * button and size grip. Selection flows from listBox_SelectionChanged through OnSelectionChanged
 * into the SelectedIndex and SelectedItem properties, and DoSelection shows the chosen item in the
 * text box or content presenter. Key-up in the text box sets SearchText, which pushes Filter,
 * FilterMode and SearchText into the list box and opens or closes the drop-down. IsDropDownOpen
 * drives the Popup, and CalculatePopupBounds sizes and places it on screen; each DoSelection that
 * reaches its end records the index in an undo/redo history.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using RalleLio.Silverlight.Utilities;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Windows.Interop;
using System.Windows.Markup;

namespace RalleLio.Silverlight.Controls
{

	/// <summary>
	/// Represents a control that allows you to select item from a list of items opened in a popup control.
	/// </summary>
	[TemplatePart(Name = "Popup", Type = typeof(Popup))]
	[TemplatePart(Name = "TextBox", Type = typeof(TextBox))]
	[TemplatePart(Name = "PopupBorder", Type = typeof(Border))]
	[TemplatePart(Name = "ContentPresenter", Type = typeof(ContentPresenter))]
	[TemplatePart(Name = "DropDownToggle", Type = typeof(DropDownButton))]
	[TemplatePart(Name = "ContentPresenterBorder", Type = typeof(Border))]
	[ContentProperty("Items")]
	[Description("Represents a control that allows you to select item from a list of items opened in a popup control.")]
	public class AutoCompleteEditor : Control, IEditorBase
	{
		#region Constants
		/// <summary>
		/// These names must match the element names in the control template, because
		/// OnApplyTemplate looks parts up by them. "PopupBorderChild" and "SizeGrip" are looked up
		/// by literal strings instead.
		/// </summary>
		public const string PopupBorderName = "PopupBorder";
		public const string PopupName = "Popup";
		public const string ContentPresenterBorderName = "ContentPresenterBorder";
		public const string ContentPresenterName = "ContentPresenter";
		public const string DropDownToggleName = "DropDownToggle";
		public const string TextBoxName = "TextBox";
		#endregion Constants

		#region Fields

		#region Static
		public static readonly DependencyProperty WatermarkProperty =
			DependencyProperty.Register("Watermark", typeof(object), typeof(AutoCompleteEditor), null);
		/// <summary>
		/// Every change runs OnIsDropDownOpenChanged, which opens or closes the Popup, updates the
		/// toggle button and raises DropDownOpened or DropDownClosed.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty =
			DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(AutoCompleteEditor), new PropertyMetadata(OnIsDropDownOpenChanged));
		public static readonly DependencyProperty IsResizableProperty =
			DependencyProperty.Register("IsResizable", typeof(bool), typeof(AutoCompleteEditor), new PropertyMetadata(true, OnIsResizableChanged));
		public static readonly DependencyProperty IsEditableProperty =
			DependencyProperty.Register("IsEditable", typeof(bool), typeof(AutoCompleteEditor), new PropertyMetadata(true, OnIsEditableChanged));
		/// <summary>
		/// Positive infinity or NaN means no explicit limit; CalculatePopupBounds then uses 3/5 of
		/// the screen height left over after the control's own height.
		/// </summary>
		public static readonly DependencyProperty MaxDropDownHeightProperty =
			DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(AutoCompleteEditor), new PropertyMetadata(double.PositiveInfinity, OnMaxDropDownHeightChanged));
		public static readonly DependencyProperty MaxDropDownWidthProperty =
			DependencyProperty.Register(" MaxDropDownWidth", typeof(double), typeof(AutoCompleteEditor), new PropertyMetadata(double.PositiveInfinity, OnMaxDropDownWidthChanged));
		/// <summary>
		/// Infinity or NaN lets the popup take its content width. Finite values below
		/// DropDownMinSize.Width are raised to that minimum by OnDropDownWidthChanged.
		/// </summary>
		public static readonly DependencyProperty DropDownWidthProperty =
			DependencyProperty.Register("DropDownWidth", typeof(double), typeof(AutoCompleteEditor), new PropertyMetadata(double.PositiveInfinity, OnDropDownWidthChanged));
		/// <summary>
		/// Infinity or NaN lets the popup take its content height. Finite values below
		/// DropDownMinSize.Height are raised to that minimum by OnDropDownHeightChanged.
		/// </summary>
		public static readonly DependencyProperty DropDownHeightProperty =
			DependencyProperty.Register("DropDownHeight", typeof(double), typeof(AutoCompleteEditor), new PropertyMetadata(double.PositiveInfinity, OnDropDownHeightChanged));
		private static readonly DependencyProperty SelectionBoxItemProperty =
			DependencyProperty.Register("SelectionBoxItem", typeof(object), typeof(AutoCompleteEditor), null);
		private static readonly DependencyProperty SelectionBoxItemTemplateProperty =
			DependencyProperty.Register("SelectionBoxItemTemplate", typeof(DataTemplate), typeof(AutoCompleteEditor), null);
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteEditor),
			  new PropertyMetadata(null, OnTextPropertyChanged));
		/// <summary>
		/// The callback hands the new value straight to the inner list box, so the editor never
		/// enumerates the source itself.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
		  "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteEditor), new PropertyMetadata(null, OnItemsSourcePropertyChanged));
		public static readonly DependencyProperty ListBoxStyleProperty = DependencyProperty.Register(
			"ListBoxStyle", typeof(Style), typeof(AutoCompleteEditor), new PropertyMetadata(null, OnListBoxStylePropertyChanged));
		/// <summary>
		/// The callback pushes the value to the inner list box. OnSelectionChanged writes it back
		/// when the list box's selection changes.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
			"SelectedItem", typeof(object), typeof(AutoCompleteEditor), new PropertyMetadata(null, OnSelectedItemPropertyChanged));
		/// <summary>
		/// -1 means no selection. The callback pushes the index to the inner list box, and
		/// OnSelectionChanged copies the list box's index back, so both sides stay equal.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty =
			DependencyProperty.Register("SelectedIndex", typeof(int), typeof(AutoCompleteEditor), new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));
		/// <summary>
		/// Each change re-runs the list box filter and decides whether the drop-down should be
		/// open; see OnSearchTextPropertyChanged.
		/// </summary>
		public static readonly DependencyProperty SearchTextProperty = 
			DependencyProperty.Register("SearchText", typeof(string), typeof(AutoCompleteEditor), new PropertyMetadata(string.Empty, OnSearchTextPropertyChanged));
		public static readonly DependencyProperty ShowOnlyFilteredItemsProperty =
		DependencyProperty.Register("ShowOnlyFilteredItems", typeof(bool), typeof(AutoCompleteEditor), new PropertyMetadata(false, OnShowOnlyFilteredItemsPropertyChanged));
		/// <summary>
		/// Changing this value clears SearchText on both the editor and the list box. When it is
		/// false, text typed in the text box no longer reaches SearchText.
		/// </summary>
		public static readonly DependencyProperty IsAutoCompleteEnabledProperty = 
			DependencyProperty.Register("IsFilteringEnabled", typeof(bool), typeof(AutoCompleteEditor), new PropertyMetadata(true, OnIsFilteringEnabledProperty));
		/// <summary>
		/// The default predicate comes from AutoCompleteSearch for EditFilterMode.Contains,
		/// matching the FilterMode default below.
		/// </summary>
		public static readonly DependencyProperty FilterProperty =
		DependencyProperty.Register("Filter", typeof(EditFilterPredicate<string>), typeof(AutoCompleteEditor), new PropertyMetadata(AutoCompleteSearch.GetFilter(EditFilterMode.Contains)));
		public static readonly DependencyProperty FilterModeProperty = DependencyProperty.Register("FilterMode", typeof(EditFilterMode), typeof(AutoCompleteEditor), new PropertyMetadata(EditFilterMode.Contains, OnFilterModePropertyChanged));
		public static readonly DependencyProperty ItemsPanelProperty =
			DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(AutoCompleteEditor), new PropertyMetadata(null, OnItemsPanelTemplatePropertyChanged));
		public static readonly DependencyProperty DisplayMemberPathProperty =
		DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(AutoCompleteEditor), new PropertyMetadata(string.Empty, OnDisplayMemberPathTemplatePropertyChanged));
		public static readonly DependencyProperty ItemTemplateProperty =
		   DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteEditor), new PropertyMetadata(null, OnItemTemplateTemplatePropertyChanged));
		/// <summary>
		/// Any mode other than Vertical makes CalculatePopupBounds give the list panel wrap sizes
		/// before measuring it.
		/// </summary>
		public static readonly DependencyProperty LayoutModesProperty =
		DependencyProperty.Register("LayoutModes", typeof(LayoutModes), typeof(AutoCompleteEditor), new PropertyMetadata(LayoutModes.Vertical, OnLayoutModesPropertyChanged));
		/// <summary>
		/// This value and ColumnsCount are only forwarded to the list box, which uses them for
		/// column layouts.
		/// </summary>
		public static readonly DependencyProperty ColumnsWidthProperty =
			DependencyProperty.Register("ColumnsWidth", typeof(double), typeof(AutoCompleteEditor), new PropertyMetadata(100d, OnColumnsWidthPropertyChanged));
		public static readonly DependencyProperty ColumnsCountProperty =
			DependencyProperty.Register("ColumnsCount", typeof(int), typeof(AutoCompleteEditor), new PropertyMetadata(2, OnColumnsCountPropertyChanged));

		#endregion Static

		#region Private

		/// <summary>
		/// The drop down toggle button.
		/// </summary>
		private ComboBoxToggleButton toggleButton;

		/// <summary>
		/// The drop down popupBorder.
		/// </summary>
		private Border popupBorder;
		/// <summary>
		/// The drop down list box.
		/// </summary>
		private ListBox listBox = new ListBox();

		/// <summary>
		/// The empty content shown when there is no selected item.
		/// </summary>
		private FrameworkElement emptyContent;

		/// <summary>
		/// The content presenter displaying the selected item.
		/// </summary>
		private ContentPresenter contentPresenter;
		/// <summary>
		/// The popup is placed relative to this element: its transform to the root supplies both
		/// the screen position and the scale factors used in CalculatePopupBounds.
		/// </summary>
		private FrameworkElement contentPresenterBorder;

		/// <summary>
		/// The hidden canvas on the Popup Location.
		/// </summary>
		private Canvas OutsidePopup;

		/// <summary>
		/// The Popup.
		/// </summary>
		private Popup popup;

		/// <summary>
		/// The Popup Child.
		/// </summary>
		private FrameworkElement popupChild;

		/// <summary>
		/// The Canvas child of the Popup.
		/// </summary>
		private Canvas PopupChildCanvas;
		/// <summary>
		/// The edit text box.
		/// </summary>
		private System.Windows.Controls.TextBox textBox;
		/// <summary>
		/// Dragging this border changes DropDownWidth and DropDownHeight. ApplyIsResizable
		/// collapses it when IsResizable is false.
		/// </summary>
		private Border sizeGrip;

		/// <summary>
		/// Gets the mouse position on mouse down on the size grip
		/// </summary>
		private Point mouseDownGrip;
		/// <summary>
		/// Gets the mouse position on mouse move over the size grip
		/// </summary>
		private Point mouseMoveGrip;
		/// <summary>
		/// Gets the mouse position on last mouse move over the size grip
		/// </summary>
		private Point lastMouseMownGrip;
		/// <summary>
		/// Gets the size of the popup on mouse down over the size grip
		/// </summary>
		private Size popupSize;
		/// <summary>
		/// Gets whether the mouse is over the main part of the control
		/// </summary>
		private bool isMouseOverMain;
		/// <summary>
		/// Gets whether the mouse is over the popup
		/// </summary>
		private bool isMouseOverPopup;
		/// <summary>
		/// Gets whether the popup is currently being resized
		/// </summary>
		private bool isResizingPopup;

		/// <summary>
		/// History of selected indices appended by SaveSelection. selectionMarker is the position
		/// of the current entry and stays -1 until the first save.
		/// </summary>
		private List<int> selectionCache = new List<int>();
		private int selectionMarker = -1;
		/// <summary>
		/// The index selected when the drop-down last opened; pressing Escape in the popup restores
		/// it.
		/// </summary>
		private int savedSelectedIndex = -1;
		/// <summary>
		/// False only while UndoSelection or RedoSelection runs, so the DoSelection they trigger
		/// does not append to the history again.
		/// </summary>
		private bool canSaveSelection = true;

		/// <summary>
		/// Gets the minimum size of the dropdown
		/// </summary>
		private Size dropDownMinSize = new Size(70, 70);
		#endregion Private

		#endregion Fields

		#region Constructor

		/// <summary>
		/// The list box already exists when this runs, so its selection, mouse and collection
		/// events are connected before any template is applied.
		/// </summary>
		public AutoCompleteEditor()
		{
			this.DefaultStyleKey = typeof(AutoCompleteEditor);
			this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(AutoCompleteEditor_IsEnabledChanged);
			// Gives the list box a reference back to this editor.
			listBox.associatedAutoCompleteEditor = this;
			listBox.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
			listBox.ItemMouseDown += new EventHandler<ListBoxMouseEventArgs>(listBox_ItemMouseDown);
			listBox.ItemMouseUp += new EventHandler<ListBoxMouseEventArgs>(listBox_ItemMouseUp);
			listBox.ItemsCollectionChanged += new EventHandler<NotifyCollectionChangedEventArgs>(listBox_ItemsCollectionChanged);
		}

		#endregion Constructor

		#region Events
		/// <summary>
		/// Occurs when the items collection is changed.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the items collection is changed.")]
		public event EventHandler<NotifyCollectionChangedEventArgs> ItemsCollectionChanged;

		/// <summary>
		/// Called when the AutoCompleteEditor items collection is changed.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			if (this.ItemsCollectionChanged != null)
			{
				this.ItemsCollectionChanged(this, args);
			}
		}

		/// <summary>
		/// Occurs when it is necessary to use a dynamically instatiated AutoCompleteEditorItem.
		/// </summary>
		public event EventHandler<AutoCompleteEditorEventArgs> AutoCompleteEditorConverter;

		/// <summary>
		/// Occurs when the items collection is updated.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the items collection is updated.")]
		public event EventHandler CollectionUpdated;
		/// <summary>
		/// Occurs when the mouse left button is down over a AutoCompleteEditorItem.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the mouse left button is down over a AutoCompleteEditorItem.")]
		public event EventHandler<ListBoxMouseEventArgs> ItemMouseDown;
		/// <summary>
		/// Occurs when the mouse left button is up over a AutoCompleteEditorItem.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the mouse left button is up over a AutoCompleteEditorItem.")]
		public event EventHandler<ListBoxMouseEventArgs> ItemMouseUp;

		/// <summary>
		/// Called when the AutoCompleteEditorItems dispatches MouseLeftButtonDown.
		/// </summary>
		protected internal virtual void OnItemMouseDown(ListBoxMouseEventArgs args)
		{


			// Inside a design tool the method returns at once, so ItemMouseDown handlers are not
			// raised there.
			if (DesignerProperties.IsInDesignTool)
				return;
			Licensing.LICheck(this);

			if (this.ItemMouseDown != null)
			{
				this.ItemMouseDown(this, args);
			}
		}
		/// <summary>
		/// Called when the AutoCompleteEditorItems dispatches MouseLeftButtonUp.
		/// </summary>
		protected internal virtual void OnItemMouseUp(ListBoxMouseEventArgs args)
		{
			if (this.ItemMouseUp != null)
			{
				this.ItemMouseUp(this, args);
			}
		}

		/// <summary>
		/// Gets an object that is used when calculating the size of the drop down control.
		/// </summary>
		[Browsable(false)]
		public Size DropDownMinSize
		{
			get { return this.dropDownMinSize; }
			set { this.dropDownMinSize = value; }
		}

		[Browsable(false)]
		internal object SelectionBoxItem
		{
			get { return (object)GetValue(SelectionBoxItemProperty); }
			set { SetValue(SelectionBoxItemProperty, value); }
		}

		internal DataTemplate SelectionBoxItemTemplate
		{
			get { return (DataTemplate)GetValue(SelectionBoxItemTemplateProperty); }
			set { SetValue(SelectionBoxItemTemplateProperty, value); }
		}

		/// <summary>
		/// Undoes the last selection
		/// </summary>
		public void UndoSelection()
		{
			// Steps one entry back in the history. With cache [2, 5, 7] and marker 2, newIndex is
			// cache[1] = 5, the marker becomes 1 and SelectedIndex becomes 5. The marker > 0 test
			// stops at the first entry.
			canSaveSelection = false;
			if (this.selectionCache.Count > 0 && selectionMarker > 0)
			{
				int newIndex = this.selectionCache[selectionMarker - 1];
				this.selectionMarker--;
				this.SelectedIndex = newIndex;
			}
			canSaveSelection = true;
		}
		/// <summary>
		/// Redo the last selection
		/// </summary>
		public void RedoSelection()
		{
			canSaveSelection = false;
			// Steps one entry forward. With cache [2, 5, 7] and marker 1, newIndex is 7 and the
			// marker becomes 2. The test stops at the last entry.
			if (this.selectionCache.Count > 0 && selectionMarker < this.selectionCache.Count - 1)
			{
				int newIndex = this.selectionCache[selectionMarker + 1];
				this.selectionMarker++;
				this.SelectedIndex = newIndex;
			}
			canSaveSelection = true;
		}
		/// <summary>
		/// Saves a selection
		/// </summary>
		public void SaveSelection()
		{

			// Always appends and moves the marker to the new last entry. Entries after the marker
			// are kept, so after an undo a new selection is added at the end rather than replacing
			// them.
			this.selectionCache.Add(SelectedIndex);
			selectionMarker = this.selectionCache.Count - 1;
		}

		/// <summary>
		/// Occurs when the DropDown is closed.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the DropDown is closed.")]
		public event EventHandler DropDownClosed;
		/// <summary>
		/// Occurs when the DropDown is opened.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the DropDown is opened.")]
		public event EventHandler DropDownOpened;
		/// <summary>
		/// Occurs when the currently selected item changes.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when the currently selected item changes.")]
		public event SelectionChangedEventHandler SelectionChanged;

		/// <summary>
		/// Called when the AutoCompleteEditor selection is changed.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnSelectionChanged(SelectionChangedEventArgs args)
		{
			if (!DesignerProperties.IsInDesignTool)
			{
				Licensing.LICheck(this);
			}
			// Copies the list box's selection into the editor only when the two differ. Setting
			// SelectedIndex pushes the same value back to the list box, where it changes nothing.
			if (listBox.SelectedIndex != SelectedIndex)
			{
				SelectedIndex = listBox.SelectedIndex;
				SelectedItem = listBox.SelectedItem;
			}
			// With no selection, a non-editable editor shows the emptyContent taken from the
			// template. An editable one focuses the text box and selects its text.
			if (SelectedIndex == -1)
			{
				if (!IsEditable)
				{
					this.contentPresenter.Content = this.emptyContent;

					this.contentPresenter.ContentTemplate = null;
				}
				else
				{
					this.textBox.Focus();
					textBox.SelectAll();
				}
			}
			else if (args.AddedItems.Count > 0)
			{
				// Only a selection that added items is displayed. SelectedItem is checked again
				// afterwards in case DoSelection changed it.
				DoSelection();
				if (SelectedItem != listBox.SelectedItem)
					SelectedItem = listBox.SelectedItem;
			}
			// Raised last, so handlers see SelectedIndex and SelectedItem already updated.
			if (this.SelectionChanged != null)
				this.SelectionChanged(this, args);
		}
		/// <summary>
		/// Resolution order: an AutoCompleteEditorItem is returned as is, and null gives null.
		/// Next, an AutoCompleteEditorConverter handler that sets Handled supplies the item.
		/// Otherwise a DataTemplate becomes the item's ContentTemplate, and anything else is
		/// wrapped by its ToString text. For the integer 42 the result is an item whose Content is
		/// "42". An empty ToString result returns null.
		/// </summary>
		protected virtual AutoCompleteEditorItem ConvertToAutoCompleteEditorItem(object item)
		{
			AutoCompleteEditorItem editorItem = null;
			if (item is AutoCompleteEditorItem)
				return item as AutoCompleteEditorItem;
			if (item == null)
				return null;
			AutoCompleteEditorEventArgs args = new AutoCompleteEditorEventArgs(item, null);
			if (AutoCompleteEditorConverter != null)
			{
				AutoCompleteEditorConverter(this, args);
				if (args.Handled)
				{
					editorItem = args.AutoCompleteItem;
					return editorItem;
				}
			}

			if (item is DataTemplate)
			{
				editorItem = new AutoCompleteEditorItem();
				editorItem.ContentTemplate = item as DataTemplate;
				return editorItem;
			}

			string s = item.ToString();
			if (!string.IsNullOrEmpty(s))
			{
				editorItem = new AutoCompleteEditorItem();
				editorItem.Content = s;
			}
			return editorItem;
		}
		/// <summary>
		/// Indices outside 0..Items.Count-1, including -1, leave the display and the history
		/// untouched. The generated container is used when one exists. If not, the raw list item is
		/// converted to get Text, Content and ContentTemplate.
		/// </summary>
		private void DoSelection()
		{
			if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
			{
				if (!IsEditable)
				{
					AutoCompleteEditorItem item = this.ListBox.ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as AutoCompleteEditorItem;
					if (item == null)
					{
						item = ConvertToAutoCompleteEditorItem(this.ListBox.Items[SelectedIndex]);
					}

					if (item != null)
					{
						// Non-empty Text is shown as plain text. Otherwise the item's Content is
						// shown with its ContentTemplate.
						if (!string.IsNullOrEmpty(item.Text))
						{
							this.contentPresenter.Content = item.Text;
							SelectionBoxItem = item.Text;
						}
						else
						{
							if (contentPresenter != null)
							{
								contentPresenter.ContentTemplate = item.ContentTemplate;
								contentPresenter.Content = item.Content;
							}
							SelectionBoxItem = item.Content;
							SelectionBoxItemTemplate = item.ContentTemplate;
						}
					}
				}
				else
				{
					// While a TextBox has focus the method returns here, so the user's typing is
					// not overwritten and no history entry is saved.
					DependencyObject focusedElement = FocusManager.GetFocusedElement() as DependencyObject;
					if (focusedElement is System.Windows.Controls.TextBox)
					{
						return;
					}

					AutoCompleteEditorItem item = this.ListBox.ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as AutoCompleteEditorItem;
					if (item == null)
					{
						item = ConvertToAutoCompleteEditorItem(this.ListBox.Items[SelectedIndex]);
					}
					if (item != null)
					{
						if (!string.IsNullOrEmpty(item.Text))
						{
							this.textBox.Text = item.Text;
							SelectionBoxItem = item.Text;
						}
						else
						{

							// A throwaway item with DataContext set to SelectedItem and a Binding
							// on DisplayMemberPath reads the display value. For example, with path
							// "Name" and a SelectedItem whose Name is "Oslo", the text box shows
							// "Oslo". A null result leaves the text unchanged.
							if (!string.IsNullOrEmpty(DisplayMemberPath))
							{
								AutoCompleteEditorItem item1 = new AutoCompleteEditorItem();
								item1.DataContext = this.SelectedItem;
								item1.SetBinding(AutoCompleteEditorItem.ContentProperty, new Binding(DisplayMemberPath));
								object content = item1.GetValue(AutoCompleteEditorItem.ContentProperty);
								if (content != null)
								{
									this.textBox.Text = content.ToString();
									SelectionBoxItem = content;
									SelectionBoxItemTemplate = item.ContentTemplate;
								}
							}
							else
							{
								// Without a path, the content's ToString text goes into the text
								// box.
								this.textBox.Text = item.Content.ToString();
								SelectionBoxItem = item.Content;
								SelectionBoxItemTemplate = item.ContentTemplate;
							}
						}
					}
					// Selecting all the text lets the next keystroke replace the chosen value.
					textBox.Focus();
					textBox.SelectAll();
				}
				// The history only records selections that got this far: a valid index and, in
				// editable mode, no focused TextBox.
				if (canSaveSelection)
					SaveSelection();

			}
		}
		#endregion Events

		#region Methods

		/// <summary>
		/// Collects the values of every public static field of type DependencyProperty on the
		/// element's runtime type. FlattenHierarchy includes those declared on base types. A null
		/// element gives an empty list.
		/// </summary>
		internal List<DependencyProperty> GetDependencyProperties(FrameworkElement element)
		{
			List<DependencyProperty> list = new List<DependencyProperty>();
			if (element != null)
			{
				Type type1 = element.GetType();
				FieldInfo[] fields = type1.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				foreach (FieldInfo info in fields)
				{
					if (info.FieldType == typeof(DependencyProperty))
					{
						list.Add((DependencyProperty)info.GetValue(null));
					}
				}
			}
			return list;
		}
		#endregion Methods

		#region Changed callbacks

		/// <summary>
		/// Raises ItemsCollectionChanged, then reapplies the editor's SelectedIndex to the list box
		/// after its items change. Any exception thrown by that assignment is ignored.
		/// </summary>
		private void listBox_ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnItemsCollectionChanged(e);
			try
			{
				if (listBox.SelectedIndex != SelectedIndex)
				{
					listBox.SelectedIndex = SelectedIndex;
				}
			}
			catch (Exception)
			{
			}

		}

		private void listBox_ItemMouseUp(object sender, ListBoxMouseEventArgs e)
		{
			OnItemMouseUp(e);
		}

		/// <summary>
		/// ItemMouseDown is raised first. Clicks on nothing or on the already selected item stop
		/// there. In editable mode, focusing the editor takes focus away from the text box, which
		/// DoSelection would otherwise treat as a reason to return early.
		/// </summary>
		private void listBox_ItemMouseDown(object sender, ListBoxMouseEventArgs e)
		{
			OnItemMouseDown(e);
			if (e.HitItem == SelectedItem)
				return;
			if (e.HitItem == null)
				return;
			if (IsEditable)
			{
				this.Focus();
				DoSelection();
			}
		}

		private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OnSelectionChanged(e);
		}

		/// <summary>
		/// Enabling or disabling closes the drop-down, clears both hover flags and switches the
		/// visual state.
		/// </summary>
		private void AutoCompleteEditor_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.IsDropDownOpen = false;
			this.isMouseOverMain = false;
			this.isMouseOverPopup = false;
			if (IsEnabled)
			{
				VisualStateManager.GoToState(this, "Normal", false);
			}
			else
			{
				VisualStateManager.GoToState(this, "Disabled", false);
			}
		}

		#endregion Changed callbacks
		#region Measure and arrange

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			Size size = base.ArrangeOverride(arrangeBounds);
			return size;
		}

		/// <summary>
		/// Calculates the dropdown size and position.
		/// </summary>
		private void CalculatePopupBounds()
		{
			// Sizing needs the popup, its child, the anchor border and the screen canvas from the
			// template. Without them, only the scroll at the end runs.
			if (DesignerProperties.IsInDesignTool)
				return;


			if (this.popup != null && this.popupChild != null && this.contentPresenterBorder != null && this.OutsidePopup != null)
			{
				if (this.listBox != null && this.listBox.GetListPanel() != null)
				{
					ListPanel panel = this.listBox.GetListPanel();
					// For wrapping layouts the wrap size is cleared, then defaults to a height of
					// 200 and the control's width whenever no explicit drop-down size is set.
					if (LayoutMode != LayoutModes.Vertical)
					{
						panel.WrapHeight = double.NaN;
						panel.WrapWidth = double.NaN;
						if (double.IsNaN(DropDownHeight) || double.IsInfinity(DropDownHeight))
							panel.WrapHeight = 200;
						if (double.IsNaN(DropDownWidth) || double.IsInfinity(DropDownWidth))
							panel.WrapWidth = ActualWidth;
					}

					// Forces the panel's layout now, so the popup child's ActualWidth and
					// ActualHeight below reflect the current items.
					panel.InvalidateMeasure();
					panel.InvalidateArrange();
					panel.UpdateLayout();

				}

				// The plug-in's content area serves as the screen bounds for all clamping below.
				Content content = Application.Current.Host.Content;
				double screenWidth = content.ActualWidth;
				double screenHeight = content.ActualHeight;

				// NaN lets the popup child size to content; explicit drop-down sizes override it,
				// with an immediate layout pass to update the actual sizes.
				popupChild.Height = double.NaN;
				popupChild.Width = double.NaN;
				if (!double.IsInfinity(DropDownHeight) && !double.IsNaN(DropDownHeight))
				{
					popupChild.Height = DropDownHeight;
					popupChild.UpdateLayout();
				}

				if (!double.IsInfinity(DropDownWidth) && !double.IsNaN(DropDownWidth))
				{
					popupChild.Width = DropDownWidth;
					popupChild.UpdateLayout();
				}
				double popupDesiredWidth = popupChild.ActualWidth;
				double popupDesiredHeight = popupChild.ActualHeight;

				if (screenHeight != 0 && screenWidth != 0)
				{

					GeneralTransform mainTransform = null;
					try
					{
						// If the anchor cannot be transformed to the root, the drop-down is closed
						// and no placement is done.
						mainTransform = this.contentPresenterBorder.TransformToVisual(null);
					}
					catch
					{
						this.IsDropDownOpen = false;
					}


					if (mainTransform != null)
					{
						// Transforming (0,0), (1,0) and (0,1) gives the origin and the per-axis
						// scale. An anchor at (100, 50) drawn at scale 2 maps (1,0) to (102, 50),
						// so scalingX is 2.
						Point p = new Point(0, 0);
						Point p2 = new Point(1, 0);
						Point p3 = new Point(0, 1);
						Point pos = mainTransform.Transform(p);
						Point pos2 = mainTransform.Transform(p2);
						Point pos3 = mainTransform.Transform(p3);



						double xPos = pos.X;
						double yPos = pos.Y;
						double scalingX = Math.Abs(pos2.X - pos.X);
						double scalingY = Math.Abs(pos3.Y - pos.Y);

						// The control's height and preferred width in screen units. An explicit
						// DropDownWidth replaces the width, capped by MaxDropDownWidth.
						double heightOusidePopup = ActualHeight * scalingY;
						double preferredDropDownWidth = ActualWidth * scalingX;
						if (!double.IsInfinity(this.DropDownWidth) && !double.IsNaN(this.DropDownWidth))
						{
							preferredDropDownWidth = Math.Min(DropDownWidth, this.MaxDropDownWidth);
						}

						if (heightOusidePopup != 0 && preferredDropDownWidth != 0)
						{
							popupDesiredWidth *= scalingX;
							popupDesiredHeight *= scalingY;
							double maxDropDownHeight = this.MaxDropDownHeight;
							if (double.IsInfinity(maxDropDownHeight) || double.IsNaN(maxDropDownHeight))
							{
								// Default height cap: on an 800-unit screen with a 20-unit
								// control, (800 - 20) * 3 / 5 = 468.
								maxDropDownHeight = (screenHeight - heightOusidePopup) * 3 / 5;
							}
							// Width is limited to the screen, raised to at least the preferred
							// width, then capped by MaxDropDownWidth. Height is capped by
							// maxDropDownHeight.
							popupDesiredWidth = Math.Min(popupDesiredWidth, screenWidth);
							popupDesiredHeight = Math.Min(popupDesiredHeight, maxDropDownHeight);
							popupDesiredWidth = Math.Max(preferredDropDownWidth, popupDesiredWidth);
							if (popupDesiredWidth >= this.MaxDropDownWidth)
								popupDesiredWidth = this.MaxDropDownWidth;
							// ltx is the horizontal shift that keeps the popup on screen. Left to
							// right, with screen 1000, xPos 900 and width 300, ltx = 1000 - 1200 =
							// -200. Right to left, a negative xPos - width becomes the shift.
							double ltx = 0;
							if (this.FlowDirection == FlowDirection.LeftToRight)
							{
								if (screenWidth < xPos + popupDesiredWidth)
								{
									ltx = screenWidth - (popupDesiredWidth + xPos);
								}
							}
							else
							{
								if (0 > xPos - popupDesiredWidth)
								{
									ltx = xPos - popupDesiredWidth;
								}
							}
							// openUp stays true while the popup is placed below the control at
							// yPos + heightOusidePopup. If that would pass the bottom edge it
							// moves above. If above would start at a negative y, it goes below
							// when the control sits in the upper half of the free height, and
							// above otherwise.
							bool openUp = true;
							double ly = yPos + heightOusidePopup;
							if (screenHeight < ly + ActualHeight)
							{
								openUp = false;
								ly = yPos - popupDesiredHeight;
								if (ly < 0)
								{
									if (yPos < (screenHeight - heightOusidePopup) / 2)
									{
										openUp = true;
										ly = yPos + heightOusidePopup;
									}
									else
									{
										openUp = false;
										ly = yPos - popupDesiredHeight;
									}
								}
							}
							// The height cap is cut to the room on the chosen side: from ly to the
							// bottom when below, or yPos when above.
							if (popupDesiredHeight != 0)
							{
								if (openUp)
								{
									maxDropDownHeight = Math.Min(screenHeight - ly, maxDropDownHeight);
								}
								else
								{
									maxDropDownHeight = Math.Min(yPos, maxDropDownHeight);
								}
							}
							// The popup offsets are zeroed because placement is done through
							// Canvas.SetLeft and Canvas.SetTop. OutsidePopup is sized to the whole
							// screen in local units and shifted back by the control's position, so
							// it covers the screen behind the list.
							this.popup.HorizontalOffset = 0;
							this.popup.VerticalOffset = 0;
							OutsidePopup.Width = screenWidth / scalingX;
							OutsidePopup.Height = screenHeight / scalingY;
							Matrix matrix = Matrix.Identity;
							matrix.OffsetX -= pos.X / scalingX;
							matrix.OffsetY -= pos.Y / scalingY;
							MatrixTransform mtf = new MatrixTransform() { Matrix = matrix };
							OutsidePopup.RenderTransform = mtf;
							// Size limits are converted back to local units by dividing by the
							// scale. The minimum width is the preferred width, and the maximum is
							// the screen width, capped by MaxDropDownWidth.
							double minWidth = preferredDropDownWidth / scalingX;
							popupChild.MinWidth = minWidth;
							popupChild.MaxWidth = Math.Max(minWidth, screenWidth / scalingX);
							popupChild.MaxWidth = Math.Min(popupChild.MaxWidth, this.MaxDropDownWidth);
							popupChild.MinHeight = heightOusidePopup / scalingY;
							popupChild.MaxHeight = Math.Max(0, maxDropDownHeight / scalingY);
							popupChild.HorizontalAlignment = HorizontalAlignment.Left;
							popupChild.VerticalAlignment = VerticalAlignment.Top;
							// Offsets are relative to the popup origin at the control's top-left:
							// ltx horizontally and (ly - yPos) vertically, both divided by the
							// scale.
							Canvas.SetLeft(popupChild, ltx / scalingX);
							Canvas.SetTop(popupChild, (ly - yPos) / scalingY);
						}
					}

				}
			}
			// Runs whether or not placement happened, so the current selection is brought into
			// view.
			ScrollIntoView(this.SelectedIndex);
		}


		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this.popupBorder = this.GetTemplateChild(PopupBorderName) as Border;

			// The list box is added to the template's "PopupBorderChild" grid only when a
			// PopupBorder part exists, and its border is removed.
			Grid popupBorderChild = this.GetTemplateChild("PopupBorderChild") as Grid;
			if (this.popupBorder != null)
			{

				popupBorderChild.Children.Add(listBox);
				listBox.BorderThickness = new Thickness();

			}
			// The grip's handlers drive the drag-to-resize behaviour. The grip is optional in the
			// template.
			sizeGrip = this.GetTemplateChild("SizeGrip") as Border;
			if (sizeGrip != null)
			{
				this.sizeGrip.MouseLeftButtonDown += new MouseButtonEventHandler(sizeGrip_MouseLeftButtonDown);
				this.sizeGrip.MouseLeftButtonUp += new MouseButtonEventHandler(sizeGrip_MouseLeftButtonUp);
				this.sizeGrip.MouseMove += new MouseEventHandler(sizeGrip_MouseMove);
				this.sizeGrip.MouseLeave += new MouseEventHandler(sizeGrip_MouseLeave);

			}
			// The drop-down always starts closed after a template is applied.
			this.IsDropDownOpen = false;
			this.toggleButton = this.GetTemplateChild(DropDownToggleName) as ComboBoxToggleButton;
			this.popup = this.GetTemplateChild(PopupName) as Popup;



			this.contentPresenterBorder = this.GetTemplateChild(ContentPresenterBorderName) as FrameworkElement;
			this.contentPresenter = this.GetTemplateChild(ContentPresenterName) as ContentPresenter;
			textBox = this.GetTemplateChild(TextBoxName) as System.Windows.Controls.TextBox;
			if (textBox != null)
			{
				textBox.TextChanged += textBox_TextChanged;
				textBox.KeyDown += textBox_KeyDown;
				textBox.KeyUp += textBox_KeyUp;
			}
			// The presenter's initial template content is kept as emptyContent and shown again
			// whenever the selection is cleared.
			if (this.contentPresenter != null)
				emptyContent = this.contentPresenter.Content as FrameworkElement;
			if (this.toggleButton != null)
			{
				// The toggle button takes no tab stop. Its arrow click opens or closes the
				// drop-down through ToggleOpenedState.
				this.toggleButton.IsTabStop = false;
				this.toggleButton.OpenDropDownOnFocus = false;
				this.toggleButton.Click += new RoutedEventHandler(this.ToggleButton_Click);
				this.toggleButton.ArrowButtonClick += new EventHandler(this.toggleButton_ArrowButtonClick);
			}

			if (this.popup != null)
			{
				this.popupChild = this.popup.Child as FrameworkElement;
				// OutsidePopup is the transparent full-screen canvas placed behind the list. A
				// click on it closes the drop-down.
				this.OutsidePopup = new Canvas();
			}
			else
			{
				this.popupChild = null;
				this.OutsidePopup = null;
			}


			if (this.OutsidePopup != null)
			{
				this.OutsidePopup.Background = new SolidColorBrush(Colors.Transparent);
				this.OutsidePopup.MouseLeftButtonDown += new MouseButtonEventHandler(this.OutsidePopup_MouseDown);
			}

			// Key presses raised by the popup child are passed to OnKeyDown. When the sender is
			// the editor itself the handler does nothing, because the OnKeyDown override already
			// receives those.
			KeyEventHandler keyDownHandler = new KeyEventHandler((object sender, KeyEventArgs e) =>
			{
				if (!object.ReferenceEquals(sender, this))
					OnKeyDown(e);
			});
			this.KeyDown += keyDownHandler;
			// A change in the control's own size also re-runs popup placement.
			this.SizeChanged += new SizeChangedEventHandler(this.PopupChild_SizeChanged);

			if (this.popupChild != null)
			{
				this.popupChild.KeyDown += keyDownHandler;
				this.popupChild.GotFocus += new RoutedEventHandler(this.PopupChild_GotFocus);
				this.popupChild.LostFocus += new RoutedEventHandler(this.PopupChild_LostFocus);
				this.popupChild.MouseEnter += new MouseEventHandler(this.PopupChild_MouseEnter);
				this.popupChild.MouseLeave += new MouseEventHandler(this.PopupChild_MouseLeave);
				this.popupChild.SizeChanged += new SizeChangedEventHandler(this.PopupChild_SizeChanged);
				this.PopupChildCanvas = new Canvas();
			}
			else
			{
				this.PopupChildCanvas = null;
			}

			// The popup's child is replaced by a canvas that holds OutsidePopup first and the
			// original child second, so the list is drawn above the click-catching layer.
			if (this.PopupChildCanvas != null && this.OutsidePopup != null)
			{
				this.popup.Child = this.PopupChildCanvas;
				this.PopupChildCanvas.Children.Add(this.OutsidePopup);
				this.PopupChildCanvas.Children.Add(this.popupChild);
			}
			
			// ApplyIsEditable uses both contentPresenter and textBox, so the template must provide
			// both parts.
			ApplyIsEditable(this, IsEditable);
			ApplyIsResizable();
			if (!IsEnabled)
			{
				VisualStateManager.GoToState(this, "Disabled", false);
			}
		}

		private void sizeGrip_MouseLeave(object sender, MouseEventArgs e)
		{

		}

		/// <summary>
		/// When not resizing, only the cursor is set: within 10 units of the grip's right edge it
		/// shows diagonal resizing, elsewhere vertical only. The position is measured relative to
		/// the editor.
		/// </summary>
		private void sizeGrip_MouseMove(object sender, MouseEventArgs e)
		{
			mouseMoveGrip = e.GetPosition(this);
			if (!isResizingPopup)
			{
				if (mouseMoveGrip.X > sizeGrip.ActualWidth - 10)
					this.sizeGrip.Cursor = Cursors.SizeNWSE;
				else
					this.sizeGrip.Cursor = Cursors.SizeNS;
				return;
			}

			// The drag delta from the mouse-down point is added to the border size captured then.
			// A 200 x 150 border dragged by (+30, +20) targets 230 x 170.
			double deltaX = -mouseDownGrip.X + mouseMoveGrip.X;
			double deltaY = -mouseDownGrip.Y + mouseMoveGrip.Y;

			double newTargetWidth = popupSize.Width + deltaX;
			double newTargetHeight = popupSize.Height + deltaY;
			bool setPopupSize = false;
			// Width changes only under the diagonal cursor. Both dimensions must stay positive and
			// at least DropDownMinSize.
			if (this.sizeGrip.Cursor != Cursors.SizeNS && newTargetWidth > 0 && newTargetWidth >= dropDownMinSize.Width)
			{
				this.DropDownWidth = newTargetWidth;
				setPopupSize = true;
			}

			if (newTargetHeight > 0 && newTargetHeight >= dropDownMinSize.Height)
			{
				this.DropDownHeight = newTargetHeight;
				if (!setPopupSize && double.IsNaN(DropDownWidth))
				{
					this.DropDownWidth = this.ActualWidth;
				}
				setPopupSize = true;
			}


			// After a size change the popup is placed again, and the panel and list box are
			// re-laid out at once so the drag follows the mouse.
			if (setPopupSize)
			{
				this.CalculatePopupBounds();
				ListPanel panel = this.ListBox.GetListPanel();
				if (panel != null)
				{
					panel.InvalidateMeasure();
					panel.InvalidateArrange();
					panel.UpdateLayout();
				}

				this.listBox.InvalidateMeasure();
				this.listBox.InvalidateArrange();
				this.listBox.UpdateLayout();

			}
			lastMouseMownGrip = e.GetPosition(this.sizeGrip);
		}

		private void sizeGrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			isResizingPopup = false;

			sizeGrip.ReleaseMouseCapture();
		}

		/// <summary>
		/// Mouse capture keeps move events coming while the pointer leaves the grip. The
		/// PopupBorder's current size is the base for the drag.
		/// </summary>
		private void sizeGrip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.mouseDownGrip = e.GetPosition(this);
			isResizingPopup = true;
			sizeGrip.CaptureMouse();
			popupSize = new Size(this.popupBorder.ActualWidth, this.popupBorder.ActualHeight);
		}

		/// <summary>
		/// Arrow and Enter keys are skipped so that navigating the list does not refilter it. Other
		/// keys copy the text into SearchText when auto-complete is enabled.
		/// </summary>
		private void textBox_KeyUp(object sender, KeyEventArgs e)
		{

			if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Enter)
				return;

			if (this.IsAutoCompleteEnabled)
			{
				SearchText = textBox.Text;
			}
		}

		/// <summary>
		/// Up and Down open the drop-down if needed and move the list selection. Marking them
		/// handled keeps the text box from using them for the caret.
		/// </summary>
		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				if (IsDropDownOpen == false)
					IsDropDownOpen = true;

				listBox.HandleKeyboardNavigation(e);
				e.Handled = true;
			}
			else if (e.Key == Key.Down)
			{
				if (IsDropDownOpen == false)
					IsDropDownOpen = true;

				listBox.HandleKeyboardNavigation(e);
				e.Handled = true;
			}
		}

		private void textBox_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		#region Properties
		[Browsable(false)]
		/// <summary>
		/// Gets whether the popup is beeing resized.
		/// </summary>
		public bool IsResizing
		{
			get { return isResizingPopup; }
		}

		/// <summary>
		/// Gets the drop down list box of the auto complete editor.
		/// </summary>
		[Browsable(false)]
		public ListBox ListBox
		{
			get { return listBox; }
		}
		#endregion Properties

	
		#region Text



		private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
		}

		/// <summary>
		/// Gets or sets the editor's text.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the editor's text.")]
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		#endregion Text

		#region ItemsSource

		private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null)
			{
				box.ListBox.ItemsSource = box.ItemsSource;
			}
		}

		/// <summary>
		/// Gets or sets the ItemsSource
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the ItemsSource")]
		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
		#endregion ItemsSource

		#region ListBoxStyle


		private static void OnListBoxStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null)
			{
				box.ListBox.Style = box.ListBoxStyle;
			}
		}
		/// <summary>
		/// Gets or sets the style of the ListBox control which is shown when the popup is opened.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets the style of the ListBox control which is shown when the popup is opened.")]
		public Style ListBoxStyle
		{
			get { return (Style)GetValue(ListBoxStyleProperty); }
			set { SetValue(ListBoxStyleProperty, value); }
		}
		#endregion ListBoxStyle

		#region Items
		/// <summary>
		/// Gets the AutoCompleteEditor's Items collection.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets the AutoCompleteEditor's Items collection.")]
		public ItemCollection Items
		{
			// Because Items is the ContentProperty, children declared in XAML land directly in the
			// inner list box's collection.
			get { return this.listBox.Items; }
		}



		#endregion Items

		#region Event handlers
		/// <summary>
		/// Occurs when the user clicks on the up/down button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ToggleButton_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Copies the toggle button's checked state into IsDropDownOpen; a null IsChecked closes.
		/// The toggle button must exist.
		/// </summary>
		public void ToggleOpenedState()
		{
			this.Focus();
			if (this.toggleButton.IsChecked == true)
				this.IsDropDownOpen = true;
			else
				this.IsDropDownOpen = false;
		}
		/// <summary>
		/// Gets the mouse when user clicks over the arrow button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toggleButton_ArrowButtonClick(object sender, EventArgs e)
		{

			if (IsEnabled)
			{
				ToggleOpenedState();
			}

		}

		#region Popup

		/// <summary>
		/// A click anywhere on the screen-covering canvas outside the list closes the drop-down.
		/// </summary>
		private void OutsidePopup_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.IsDropDownOpen = false;
		}

		/// <summary>
		/// Focus moving inside the popup closes the drop-down once focus is no longer within this
		/// editor.
		/// </summary>
		private void PopupChild_GotFocus(object sender, RoutedEventArgs e)
		{
			this.FocusChanged(this.HasFocus());
		}
		private void PopupChild_LostFocus(object sender, RoutedEventArgs e)
		{
			this.FocusChanged(this.HasFocus());
		}

		private void PopupChild_MouseEnter(object sender, MouseEventArgs e)
		{
			isMouseOverPopup = true;
		}

		private void PopupChild_MouseLeave(object sender, MouseEventArgs e)
		{
			isMouseOverPopup = false;
		}

		private void PopupChild_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			CalculatePopupBounds();
		}
		#endregion Popup

		#endregion Event handlers

		#region Misc

		private void FocusChanged(bool hasFocus)
		{
			if (!hasFocus)
			{
				this.IsDropDownOpen = false;
			}
		}

		/// <summary>
		/// Walks up from the focused element looking for this editor. When an element has no visual
		/// parent, its logical Parent is used instead, so the walk can continue from elements
		/// hosted in the popup.
		/// </summary>
		internal bool HasFocus()
		{
			DependencyObject obj2 = FocusManager.GetFocusedElement() as DependencyObject;
			while (obj2 != null)
			{
				if (object.ReferenceEquals(obj2, this))
				{
					return true;
				}
				DependencyObject parent = VisualTreeHelper.GetParent(obj2);
				if (parent == null)
				{
					FrameworkElement element = obj2 as FrameworkElement;
					if (element != null)
					{
						parent = element.Parent;
					}
				}
				obj2 = parent;
			}
			return false;
		}

		/// <summary>
		/// Handles keys while the drop-down is closed. Enter and Space open it, and navigation keys
		/// move the selection without opening. Down opens it only with Alt held, and F4 toggles it.
		/// A non-editable editor marks every key handled.
		/// </summary>
		private void MainKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Enter:
				case Key.Space:
					this.IsDropDownOpen = true;
					break;
				case Key.End:
				case Key.Home:
				case Key.Left:
				case Key.Up:
				case Key.Right:
					this.listBox.HandleKeyboardNavigation(e);
					break;
				case Key.Down:
					if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.None)
					{
						this.listBox.HandleKeyboardNavigation(e);
					}
					else
					{
						this.IsDropDownOpen = true;
					}
					break;
				case Key.F4:
					this.IsDropDownOpen = !this.IsDropDownOpen;
					break;
				default:
					e.Handled = false;
					break;
			}

			if (!IsEditable)
			{
				e.Handled = true;
			}
		}
		#endregion Misc

		#region Override

		protected virtual void OnDropDownClosed(EventArgs e)
		{
			if (this.DropDownClosed != null)
				this.DropDownClosed(this, e);
		}
		/// <summary>
		/// Also refreshes the size grip's visibility and stores the current index for Escape to
		/// restore.
		/// </summary>
		protected virtual void OnDropDownOpened(EventArgs e)
		{
			if (this.DropDownOpened != null)
				this.DropDownOpened(this, e);
			ApplyIsResizable();

			savedSelectedIndex = SelectedIndex;
		}
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			FocusChanged(HasFocus());
		}

		/// <summary>
		/// The 16-unit margin leaves room for the arrow on whichever side of the text box it is
		/// placed.
		/// </summary>
		private void OnIsArrowBeforeContentChanged(bool isBeforeContent)
		{
			if (toggleButton == null)
				return;
			if (this.textBox == null)
			{
				return;
			}
			if (isBeforeContent)
			{
				this.toggleButton.ArrowAlignment = HorizontalAlignment.Left;
				this.textBox.Margin = new Thickness(16, 1, 1, 1);

			}
			else
			{
				this.toggleButton.ArrowAlignment = HorizontalAlignment.Right;
				this.textBox.Margin = new Thickness(1, 1, 16, 1);
			}
		}

		/// <summary>
		/// When opening, bounds are computed before IsOpen is set, so the popup appears at its
		/// final size and position.
		/// </summary>
		private void OnIsDropDownOpenChanged(bool isDropDownOpen)
		{


			if (isDropDownOpen)
			{
				this.CalculatePopupBounds();
				if (this.popup != null)
				{
					this.popup.IsOpen = true;
				}
				if (this.toggleButton != null)
				{
					this.toggleButton.IsChecked = true;
				}
				OnDropDownOpened(EventArgs.Empty);
			}
			else
			{
				if (this.toggleButton != null)
				{
					this.toggleButton.IsChecked = false;
				}
				if (this.popup != null)
				{
					this.popup.IsOpen = false;
				}
				OnDropDownClosed(EventArgs.Empty);
			}


		}


		#region IsResizable



		private static void OnIsResizableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = (AutoCompleteEditor)d;
			if (box != null)
			{
				box.ApplyIsResizable();
			}
		}

		/// <summary>
		/// Does nothing until OnApplyTemplate has found the size grip.
		/// </summary>
		private void ApplyIsResizable()
		{
			if (this.sizeGrip == null)
				return;
			if (!this.IsResizable)
			{
				this.sizeGrip.Visibility = Visibility.Collapsed;
			}
			else
			{
				this.sizeGrip.Visibility = Visibility.Visible;
			}
		}

		#endregion IsResizable
		#region IsEditable

		/// <summary>
		/// Called when the <see cref="IsEditableProperty"/> is changed.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnIsEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Before the template supplies the presenter and text box, the change is only stored;
			// OnApplyTemplate applies it later.
			AutoCompleteEditor box = (AutoCompleteEditor)d;
			if (box != null)
			{
				bool value = (bool)e.NewValue;
				if (box.contentPresenter == null || box.textBox == null)
				{
					return;
				}
				ApplyIsEditable(box, value);
			}
		}

		/// <summary>
		/// Clearing SearchText first runs OnSearchTextPropertyChanged, which closes the drop-down
		/// when auto-complete is on. Then the matching display part is shown and the current
		/// selection is displayed in it.
		/// </summary>
		private static void ApplyIsEditable(AutoCompleteEditor box, bool value)
		{
			if (!string.IsNullOrEmpty(box.SearchText))
			{
				box.SearchText = null;
			}
			if (value)
			{
				box.contentPresenter.Visibility = Visibility.Collapsed;
				box.textBox.Visibility = Visibility.Visible;
				box.DoSelection();
			}
			else
			{
				box.contentPresenter.Visibility = Visibility.Visible;
				box.textBox.Visibility = Visibility.Collapsed;
				box.DoSelection();
			}
		}

		#endregion IsEditable

		/// <summary>
		/// Called when the arrow position relative to the content is changed.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnIsArrowBeforeContent(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = (AutoCompleteEditor)d;
			box.OnIsArrowBeforeContentChanged((bool)e.NewValue);
		}

		/// <summary>
		/// Called when the <see cref="IsDropDownOpenProperty"/> is changed.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = (AutoCompleteEditor)d;
			box.OnIsDropDownOpenChanged((bool)e.NewValue);
		}

		/// <summary>
		/// EditorKeyPressed is raised first, so a handler that sets Handled stops the built-in key
		/// handling. Otherwise keys go to PopupKeyDown while open and MainKeyDown while closed.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			OnEditorKeyPressed(e);
			base.OnKeyDown(e);
			if ((!e.Handled && this.IsEnabled))
			{
				if (this.IsDropDownOpen)
				{
					this.PopupKeyDown(e);
				}
				else
				{
					this.MainKeyDown(e);
				}
			}
		}


		/// <summary>
		/// Indices outside 0..Items.Count-1, including -1, are ignored.
		/// </summary>
		public void ScrollIntoView(int index)
		{
			if (index >= 0 && index < Items.Count)
			{
				this.listBox.ScrollIntoView(index);
			}

		}
		/// <summary>
		/// Enter closes the drop-down and commits the highlighted item through DoSelection. Escape
		/// closes it and restores the index saved on opening. Every key, including these, is then
		/// passed to the list box's navigation.
		/// </summary>
		private void PopupKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{

				case Key.Enter:
					{
						this.IsDropDownOpen = false;
						this.Focus();
						DoSelection();
						e.Handled = true;
					}
					break;
				case Key.Escape:
					IsDropDownOpen = false;
					SelectedIndex = savedSelectedIndex;
					e.Handled = true;
					break;
			}
			listBox.HandleKeyboardNavigation(e);


		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			FocusChanged(HasFocus());
		}

		private void OnMaxDropDownHeightChanged(double newValue)
		{
			this.CalculatePopupBounds();
		}
		private void OnMaxDropDownWidthChanged(double newValue)
		{
			this.CalculatePopupBounds();
		}
		/// <summary>
		/// A value below the minimum is replaced, which runs this callback again with the minimum.
		/// For example, 50 becomes 70 with the default 70 x 70 minimum. Infinity passes unchanged.
		/// </summary>
		private void OnDropDownWidthChanged(double newValue)
		{
			if (newValue < this.DropDownMinSize.Width)
				this.DropDownWidth = this.DropDownMinSize.Width;
		}

		private void OnDropDownHeightChanged(double newValue)
		{
			if (newValue < this.DropDownMinSize.Height)
				this.DropDownHeight = this.DropDownMinSize.Height;
		}

		private static void OnMaxDropDownHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AutoCompleteEditor)d).OnMaxDropDownHeightChanged((double)e.NewValue);
		}
		private static void OnMaxDropDownWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AutoCompleteEditor)d).OnMaxDropDownWidthChanged((double)e.NewValue);
		}
		private static void OnDropDownWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AutoCompleteEditor)d).OnDropDownWidthChanged((double)e.NewValue);
		}

		private static void OnDropDownHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AutoCompleteEditor)d).OnDropDownHeightChanged((double)e.NewValue);
		}


		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			this.isMouseOverMain = true;
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			this.isMouseOverMain = false;
		}

		/// <summary>
		/// Any unhandled click on the control is marked handled and moves focus to the editor.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (!e.Handled)
			{
				e.Handled = true;
				this.Focus();
			}
		}
		#endregion Override

		#region Selection

		#region SelectedItem

		/// <summary>
		/// Any exception from assigning the item to the list box is ignored.
		/// </summary>
		private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null)
			{
				try
				{
					box.ListBox.SelectedItem = box.SelectedItem;

				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected item
		/// </summary>
		[Browsable(false)]
		public object SelectedItem
		{
			get { return (object)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}
		#endregion SelectedItem

		#region SelectedIndex

		/// <summary>
		/// Gets or sets the selected index
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the selected index")]
		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null)
			{
				try
				{
					box.ListBox.SelectedIndex = box.SelectedIndex;

				}
				catch (Exception)
				{
				}
			}
		}

		#endregion SelectedIndex

		#region SearchTextProperty



		/// <summary>
		/// Switching auto-complete on or off resets the search text on the editor and the list box.
		/// </summary>
		private static void OnIsFilteringEnabledProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null)
			{
				box.SearchText = string.Empty;

				if (box.listBox != null)
				{
					box.listBox.SearchText = string.Empty;
				}
			}
		}

		private static void OnShowOnlyFilteredItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null)
			{
				box.listBox.ShowOnlyFilteredItems = box.ShowOnlyFilteredItems;
			}
		}

		/// <summary>
		/// The list box's listboxItems is cleared, then the current Filter, FilterMode and
		/// SearchText are pushed in. The drop-down opens only when the text is non-empty and the
		/// list box's collection has entries, and closes otherwise. Nothing happens while
		/// auto-complete is disabled.
		/// </summary>
		private static void OnSearchTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;
			if (box != null && box.IsAutoCompleteEnabled)
			{
				box.listBox.listboxItems = null;
				box.listBox.Filter = box.Filter;
				box.listBox.FilterMode = box.FilterMode;
				box.listBox.SearchText = box.SearchText;


				if (!string.IsNullOrEmpty(box.SearchText) && box.listBox.collection.Count > 0)
				{
					box.IsDropDownOpen = true;
				}
				else
				{
					box.IsDropDownOpen = false;
				}
				box.ScrollIntoView(box.SelectedIndex);

			}
		}

		/// <summary>
		/// Gets or sets whether the filtering feature is enabled.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets whether the filtering feature is enabled.")]
		public bool IsAutoCompleteEnabled
		{
			get { return (bool)GetValue(IsAutoCompleteEnabledProperty); }
			set { SetValue(IsAutoCompleteEnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether to show only the filtered items.
		/// </summary>
		[Description("Gets or sets whether to show only the filtered items.")]
		[Category("Behavior")]
		public bool ShowOnlyFilteredItems
		{
			get { return (bool)GetValue(ShowOnlyFilteredItemsProperty); }
			set { SetValue(ShowOnlyFilteredItemsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the text used in the Filtering process.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the text used in the Filtering process.")]
		public string SearchText
		{
			get { return (string)GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}

		/// <summary>
		/// Gets or sets the auto complete filter.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the auto complete filter.")]
		public EditFilterPredicate<string> Filter
		{
			get { return GetValue(FilterProperty) as EditFilterPredicate<string>; }
			set { SetValue(FilterProperty, value); }
		}
		#endregion SearchTextProperty

		#region FilterModeProperty

		/// <summary>
		/// Gets or sets the filter mode
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the filter mode")]
		public EditFilterMode FilterMode
		{
			get { return (EditFilterMode)GetValue(FilterModeProperty); }
			set { SetValue(FilterModeProperty, value); }
		}

		/// <summary>
		/// Pushes the new mode to the list box, then copies the list box's Filter back into Filter.
		/// </summary>
		private static void OnFilterModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor box = d as AutoCompleteEditor;

			if (box != null)
			{
				box.listBox.FilterMode = box.FilterMode;
				box.Filter = box.ListBox.Filter;
			}

		}

		#endregion FilterModeProperty

		#endregion //Selection

		#region ItemsPanelProperty

		/// <summary>
		/// Exposes the inner list box's generator, which DoSelection also uses to find item
		/// containers.
		/// </summary>
		[Browsable(false)]
		public ItemContainerGenerator ItemContainerGenerator
		{
			get { return this.listBox.ItemContainerGenerator; }
		}

		private static void OnItemsPanelTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor control = d as AutoCompleteEditor;

			if (control != null)
			{
				control.ListBox.ItemsPanel = control.ItemsPanel;

			}

		}


		[Browsable(false)]
		public ItemsPanelTemplate ItemsPanel
		{
			get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
			set { SetValue(ItemsPanelProperty, value); }
		}
		#endregion

		#region DisplayMemberPathTemplateProperty


		private static void OnDisplayMemberPathTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor control = d as AutoCompleteEditor;

			if (control != null)
			{
				control.ListBox.DisplayMemberPath = control.DisplayMemberPath;

			}

		}


		/// <summary>
		/// Gets or sets the DisplayMemberPath.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets the DisplayMemberPath.")]
		public string DisplayMemberPath
		{
			get { return (string)GetValue(DisplayMemberPathProperty); }
			set { SetValue(DisplayMemberPathProperty, value); }
		}
		#endregion

		#region ItemTemplateProperty


		private static void OnItemTemplateTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor control = d as AutoCompleteEditor;

			if (control != null)
			{
				control.ListBox.ItemTemplate = control.ItemTemplate;

			}

		}
		[Browsable(false)]
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}


		#endregion

		#region Layout

		public LayoutModes LayoutMode
		{
			get { return (LayoutModes)GetValue(LayoutModesProperty); }
			set { SetValue(LayoutModesProperty, value); }
		}

		private static void OnColumnsWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor control = d as AutoCompleteEditor;

			if (control != null)
			{
				control.listBox.ColumnsWidth = control.ColumnsWidth;

			}

		}


		/// <summary>
		/// This property is taken into account when the LayoutMode is set to Columns.
		/// </summary>
		[Category("Layout")]
		[Description("This property is taken into account when the LayoutMode is set to Columns.")]
		public int ColumnsCount
		{
			get { return (int)GetValue(ColumnsCountProperty); }
			set { SetValue(ColumnsCountProperty, value); }
		}

		protected static void OnColumnsCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor control = d as AutoCompleteEditor;

			if (control != null)
			{
				control.listBox.ColumnsCount = control.ColumnsCount;

			}

		}

		private static void OnLayoutModesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteEditor control = d as AutoCompleteEditor;

			if (control != null)
			{
				control.listBox.LayoutMode = control.LayoutMode;

			}

		}


		/// <summary>
		/// Gets or sets the columns width.
		/// </summary>
		[Category("Layout")]
		[Description("Gets or sets the columns width.")]
		public double ColumnsWidth
		{
			get { return (double)GetValue(ColumnsWidthProperty); }
			set { SetValue(ColumnsWidthProperty, value); }
		}
		#endregion

		#endregion Changed callbacks
		#region Properties

		#region Watermark

		/// <summary>
		/// Gets or sets the watermark.
		/// </summary>
		public object Watermark
		{
			get { return GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}

		#endregion Watermark

		#region IsDropDownOpen

		[Browsable(false)]
		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		public void Open()
		{
			this.IsDropDownOpen = true;
		}
		public void Close()
		{
			this.IsDropDownOpen = false;
		}
		#endregion IsDropDownOpen

		#region IsEditable

		/// <summary>
		/// Gets or sets whether the combo box displays a content presenter or a tex box.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets whether the combo box displays a content presenter or a tex box.")]
		internal bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}

		#endregion IsEditable

		#region IsResizable

		/// <summary>
		/// Gets or sets whether the combo box popup is resizable.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets whether the combo box popup is resizable.")]
		public bool IsResizable
		{
			get { return (bool)GetValue(IsResizableProperty); }
			set { SetValue(IsResizableProperty, value); }
		}
		/// <summary>
		/// True while the pointer is over either the control or its popup; both flags are cleared
		/// when IsEnabled changes.
		/// </summary>
		internal bool IsMouseOver
		{
			get { return this.isMouseOverMain || this.isMouseOverPopup; }
		}
		#endregion IsResizable

		#region DropDownHeight

		[Browsable(false)]
		public double MaxDropDownHeight
		{
			get { return (double)GetValue(MaxDropDownHeightProperty); }
			set { SetValue(MaxDropDownHeightProperty, value); }
		}

		#endregion DropDownHeight

		#region DropDownWidth

		[Browsable(false)]
		public double MaxDropDownWidth
		{
			get { return (double)GetValue(MaxDropDownWidthProperty); }
			set { SetValue(MaxDropDownWidthProperty, value); }
		}

		[Browsable(false)]
		public double DropDownWidth
		{
			get { return (double)GetValue(DropDownWidthProperty); }
			set { SetValue(DropDownWidthProperty, value); }
		}

		#endregion DropDownWidth

		#region DropDownHeight

		[Browsable(false)]
		public double DropDownHeight
		{
			get { return (double)GetValue(DropDownHeightProperty); }
			set { SetValue(DropDownHeightProperty, value); }
		}

		#endregion DropDownHeight



		#endregion Properties

		#region Events

		/// <summary>
		/// Occurs when a key is pressed.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when a key is pressed.")]
		public event EventHandler<KeyEventArgs> EditorKeyPressed;

		/// <summary>
		/// Called at the start of OnKeyDown for every key press the editor receives.
		/// </summary>
		protected virtual void OnEditorKeyPressed(KeyEventArgs args)
		{
			if (this.EditorKeyPressed != null)
			{
				this.EditorKeyPressed(this, args);
			}
		}

		#endregion Events
	}
}
