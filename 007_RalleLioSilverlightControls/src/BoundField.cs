using System;
using System.Windows;
using System.Windows.Controls;


namespace RalleLio.Silverlight.Controls
{
	/*
	 * Class BoundField contains the metadata for the properties for regular column its used in VGrid in order
	 * to create columns.
	 */
	public class BoundField
	{
		/*
		 * The header text for a column.
		 */
		protected string text;
		
		/*
		 * The header text for a column.
		 */
		public string Text
		{
			// Text and DataField are backed by protected fields so that derived columns such as
			// BoundValueField can set them directly in their constructors without going through
			// the properties.
			get { return text; }
			set { text = value; }
		}

		/*
		 * The header text block style for a column.
		 */
		public Style TextBlockStyle { get; set; }

		/*
		 * The name of the column in the datasource that is binded to the VGrid
		 */
		protected string dataField;

		/*
		 * The name of the column in the datasource that is binded to the VGrid
		 */
		public string DataField
		{
			// DataField holds the name of the data source column the grid binds to; nothing here
			// checks that such a column exists.
			get { return dataField; }
			set { dataField = value; }
		}
		/*
		 * The DataTemplate used to style the column
		 */
		public DataTemplate CellDataTemplate { get; set; }

		/*
		 * The DataTemplate used for editing the column
		 */
		public DataTemplate CellEditTemplate { get; set; }

		/*
		 * The EditorActivationFlags used to activate the cell
		 * editor when being in edit mode.
		 */
		public EditorActivationFlags CellEditorActivationFlags { get; set; }

		/*
		 * The EditorActivationFlags used to de-activate the cell
		 * editor when being in edit mode.
		 */
		public EditorActivationFlags CellEditorDeActivationFlags { get; set; }

		/*
		 * Horizontal content alignment for cells member defined for verbose control.
		 */
		private HorizontalAlignment? cellHorizontalContentAlignment = null;

		/*
		 * Horizontal content alignment for cells member defined for verbose control.
		 */
		public HorizontalAlignment? CellHorizontalContentAlignment
		{
			// A null alignment means no alignment was given for this column; all four alignment
			// properties start as null.
			get { return cellHorizontalContentAlignment; }
			set { cellHorizontalContentAlignment = value; }
		}

		/*
		 * Vertical content alignment for cells member defined for verbose control of VGrid.
		 */
		private VerticalAlignment? cellVerticalContentAlignment = null;

		/*
		 * Vertical content alignment for cells member defined for verbose control of VGrid.
		 */
		public VerticalAlignment? CellVerticalContentAlignment
		{
			get { return cellVerticalContentAlignment; }
			set { cellVerticalContentAlignment = value; }
		}

		/*
		 * Horizontal content alignment member defined for verbose control of VGrid
		 */
		private HorizontalAlignment? horizontalContentAlignment = null;

		/*
		 * Horizontal content alignment member defined for verbose control of VGrid.
		 */
		public HorizontalAlignment? HorizontalContentAlignment
		{
			get { return horizontalContentAlignment; }
			set { horizontalContentAlignment = value; }
		}

		/*
		 * Vertical content alignment member defined for verbose control of VGrid.
		 */
		private VerticalAlignment? verticalContentAlignment = null;

		/*
		 * Vertical content alignment member defined for verbose control of VGrid.
		 */
		public VerticalAlignment? VerticalContentAlignment
		{
			get { return verticalContentAlignment; }
			set { verticalContentAlignment = value; }
		}

		/*
		 * String format member that is constructed and used when
		 * binding the column in order to format the column values.
		 */
		public string CellTextFormatString { get; set; }

		/*
		 * The text block style for all of the column's cells 
		 */
		public Style CellTextBlockStyle { get; set; }

		/*
		 * The style for all of the cells in the column 
		 * it contains Setter for any property of the CellPresenterControl.
		 */
		public Style CellStyle { get; set; }

		/*
		 * The DataTemplate for the column.
		 */
		public DataTemplate DataTemplate { get; set; }

		/*
		 * The data context of the column.
		 */
		public object DataContext { get; set; }

		
		/*
		 * Boolean indicating whether or not the filter button should be displayed for the column.
		 * Only if the property IsFilteringEnabled of the grid is true
		 */
		public bool AllowFiltering { get; set; }

		/*
		 * The column style compared to the Style property of the CellPresenterControl.
		 * Created for verbouse control of the columns.
		 */
		public Style Style { get; set; }

		/*
		 * Apply sorting to the column.
		 */
		public GridItemSortMode SortMode { get; set; }

		/*
		 * Specifies the width of the column
		 */
		public double Width {get;set;}

		/*
		 * "tag" property of the column
		 */
		public object Tag { set; get; }

		/*
		 * Constructior of the class
		 */
		public BoundField()
		{
		}

		/*
		 * Constructor of the class. Accepts the column's header text and the name
		 * of the column in the datasource.
		 */
		public BoundField(string text, string dataField)
		{
			// The parameterless constructor leaves text and dataField null, while this one stores
			// whatever is passed, including null or empty strings. Auto-properties keep their type
			// defaults until set, so AllowFiltering is false and Width is 0.
			this.text = text;
			this.dataField = dataField;
		}
	}
}
