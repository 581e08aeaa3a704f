using System.Windows;
using System.Windows.Controls;


namespace RalleLio.Silverlight.Controls
{
	/*
	 * This class is used to create column for BoundPivotGrid control
	 * BoundValue columns are columns that display data grouped by some criteria
	 * according to some function.
	 */
	public class BoundValueField : BoundField
	{
		/*
		 * Field containing the Fuction with which grouping will
		 * be applied to the column.
		 */
		private PivotFieldFunction pivotFunction;
		
		/*
		 * Property for getting and setting the Column's function
		 */
		public PivotFieldFunction Function
		{
			get { return pivotFunction; }
			set { pivotFunction = value; }
		}

		/*
		 * Constructor for the class
		 */
		public BoundValueField()
		{
			// Unlike the parameterless BoundField constructor, this one sets the header text and
			// data field to empty strings rather than null, and makes Sum the default function.
			text = "";
			dataField = "";
			pivotFunction = PivotFieldFunction.Sum;
		}

		/*
		 * Constructor for the class. This constructor accepts the following parameters:
		 * The header text, the Data field name and the function used to group the column
		 */
		public BoundValueField(string text, string dataField, PivotFieldFunction function)
			: base(text, dataField)
		{
			pivotFunction = function;
		}
	}
}
