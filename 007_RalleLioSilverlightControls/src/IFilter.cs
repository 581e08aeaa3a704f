using System;
using System.Text.RegularExpressions;
namespace RalleLio.Silverlight.Controls
{
	/*
	 * IFilter interface defines the basic structure of a filter
	 */
	public interface IFilterBase
	{
		/*
		 * Function which evaluates the filter against some object
		 */
		bool Evaluate(object value);
	}

	/*
	 * IFilter interface defines the basic structure of a filter. It is a generic
	 * cpass, so that when defining a specific implmentation of the filter, the
	 * type of the filter can be also defined.
	 */
	public interface IFilter<T> : IFilterBase
	{
		/*
		 * Filtering value to be used for comparison with evaluated objects
		 */
		T Value { set; get; }
	}

	/*
	 * Filter with a comparison operator for strings
	 */
	public class StringFilter : IFilter<string>
	{
		/*
		 * Filtering value, used for comparison.
		 */
		private string filterValue;

		/*
		 * Comparison operator
		 */
		private StringFilterComparisonOperator comparisonOperator
			= StringFilterComparisonOperator.NOT_EMPTY;

		/*
		 * Function that evaluates an object against the specified
		 * filter criteria.
		 */
		bool IFilterBase.Evaluate(object value)
		{
			// Null and DBNull are treated alike. Such a value passes only the NULL operator, so
			// every other operator, EMPTY included, rejects it.
			if (value == null || value == System.DBNull.Value)
			{
				if (comparisonOperator == StringFilterComparisonOperator.NULL)
				{
					return true;
				}
				return false;
			}

			string strvalue = "";
			try
			{
				// A value that is not a string fails this cast, and it then passes the filter
				// whatever the operator.
				strvalue = (string)value;
			}
			catch(Exception)
			{
				return true;
			}

			switch (comparisonOperator)
			{
				case StringFilterComparisonOperator.CONTAINS:
					// CONTAINS and DOES_NOT_CONTAIN compare case-sensitively, while STARTS_WITH
					// and ENDS_WITH ignore case under the current culture. For example, "Abc"
					// starts with "a" but does not contain "a".
					return strvalue.Contains(filterValue);

				case StringFilterComparisonOperator.DOES_NOT_CONTAIN:

					return !strvalue.Contains(filterValue);
				case StringFilterComparisonOperator.EMPTY:

					return (strvalue == string.Empty);

				case StringFilterComparisonOperator.NOT_EMPTY:

					return (strvalue != string.Empty);

				case StringFilterComparisonOperator.NOT_NULL:

					return (strvalue != null);
				case StringFilterComparisonOperator.REGEX:
					// The filter value is used as a regular expression pattern, so characters such
					// as '.' or '*' keep their special meaning, and a match anywhere in the string
					// passes.
					Match match = Regex.Match(strvalue, filterValue);
					return match.Success;
				case StringFilterComparisonOperator.STARTS_WITH:
					return strvalue.StartsWith(filterValue, StringComparison.CurrentCultureIgnoreCase);
				case StringFilterComparisonOperator.ENDS_WITH:
					return strvalue.EndsWith(filterValue, StringComparison.CurrentCultureIgnoreCase);

				// Any operator without a case here, NULL included, rejects a non-null string.
				default:
					return false;
			}

		}

		/*
		 * Property used for getting and setting the value of the filter
		 */
		public string Value
		{
			get { return filterValue; }
			set { filterValue = value; }
		}

		/*
		 * Property used for getting and setting the comparison operator
		 */
		public StringFilterComparisonOperator ComparisonOperator
		{
			get { return comparisonOperator; }
			set { comparisonOperator = value; }
		}
	}

	/*
	 * Filter with a comparison operator for numeric values
	 */
	public class NumericFilter : IFilter<double?>
	{
		/*
		 * Filtering value, used for comparison.
		 */
		private double? filterValue;

		/*
		 * Comparison operator
		 */
		private NumericComparisonOperator comparisonOperator;


		/*
		 * Function that evaluates an object against the specified
		 * filter criteria.
		 */
		bool IFilterBase.Evaluate(object value)
		{
			// Null and DBNull pass only the NULL operator. For a non-null value, NULL fails and
			// NOT_NULL passes before any parsing is tried.
			if (value == null || value == System.DBNull.Value)
			{
				if (comparisonOperator == NumericComparisonOperator.NOT_NULL)
				{
					return false;
				} 
				if (comparisonOperator == NumericComparisonOperator.NULL)
				{

					return true;

				}
				return false;
								
			}
			if (comparisonOperator == NumericComparisonOperator.NULL)
			{
				return false;
			}
			if (comparisonOperator == NumericComparisonOperator.NOT_NULL)
			{

				return true;

			}

			double i_value = 0;

			// The value is parsed from its text under the current culture with NumberStyles.Any,
			// so thousands separators, a currency symbol and parentheses are accepted. Under
			// en-US, "(1,234.50)" gives -1234.5.
			if (!double.TryParse(value.ToString(),
						System.Globalization.NumberStyles.Any,
						System.Globalization.CultureInfo.CurrentCulture, out i_value) ||
						string.IsNullOrEmpty(value.ToString()))
			{

				return false;
			}



			switch (comparisonOperator)
			{
				// filterValue is nullable. With no filter value set, EQUAL and every ordering
				// comparison are false, and NOT_EQUAL is true.
				case NumericComparisonOperator.EQUAL:
					return (i_value == filterValue);
				case NumericComparisonOperator.NOT_EQUAL:
					return (i_value != filterValue);
				case NumericComparisonOperator.GREATER_THAN:
					return (i_value > filterValue);
				case NumericComparisonOperator.GREATER_THAN_OR_EQUAL:
					return (i_value >= filterValue);
				case NumericComparisonOperator.LESS_THAN:
					return (i_value < filterValue);
				case NumericComparisonOperator.LESS_THAN_OR_EQUAL:
					return (i_value <= filterValue);


				default:
					return true;
			}

		}

		/*
		 * Property used for getting and setting the value of the filter
		 */
		public double? Value
		{
			get { return filterValue; }
			set { filterValue = value; }
		}

		/*
		 * Property used for getting and setting the comparison operator
		 */
		public NumericComparisonOperator ComparisonOperator
		{
			get { return comparisonOperator; }
			set { comparisonOperator = value; }
		}
	}

	/*
	 * Filter with a comparison operator for DateTime values
	 */
	public class DateTimeFilter : IFilter<DateTime?>
	{
		/*
		 * Filtering value, used for comparison.
		 */
		private DateTime? filterValue;

		/*
		 * Comparison operator
		 */
		private DateTimeComparisonOperator comparisonOperator;


		/*
		 * Function that evaluates an object against the specified
		 * filter criteria.
		 */
		bool IFilterBase.Evaluate(object value)
		{
			// Null and DBNull pass only the NULL operator. For a non-null value, NULL fails and
			// NOT_NULL passes before any parsing is tried.
			if (value == null || value == System.DBNull.Value)
			{
				if (comparisonOperator == DateTimeComparisonOperator.NOT_NULL)
				{
					return false;
				} 
				if
					(comparisonOperator == DateTimeComparisonOperator.NULL)
				{

					return true;
				}
				return false;
								
			}

			if (comparisonOperator == DateTimeComparisonOperator.NULL)
			{
				return false;
			}
			if (comparisonOperator == DateTimeComparisonOperator.NOT_NULL)
			{

				return true;

			}

			DateTime? dt_value = DateTime.MinValue;
			try
			{
				// The value goes through its text in the current culture, and a DateTime's default
				// ToString drops fractions of a second, so 10:00:00.500 is compared as 10:00:00.
				dt_value = DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture);
				
			}
			catch (Exception)
			{
				if (string.IsNullOrEmpty(value.ToString()))
				{

					return false;
				}
				return false;
				
				
			}


			switch (comparisonOperator)
			{
				// With no filter value set, EQUAL and every ordering comparison are false, and
				// NOT_EQUAL is true.
				case DateTimeComparisonOperator.EQUAL:
					return (dt_value == filterValue);
				case DateTimeComparisonOperator.NOT_EQUAL:
					return (dt_value != filterValue);
				case DateTimeComparisonOperator.GREATER_THAN:
					return (dt_value > filterValue);
				case DateTimeComparisonOperator.GREATER_THAN_OR_EQUAL:
					return (dt_value >= filterValue);
				case DateTimeComparisonOperator.LESS_THAN:
					return (dt_value < filterValue);
				case DateTimeComparisonOperator.LESS_THAN_OR_EQUAL:
					return (dt_value <= filterValue);


				default:
					return true;
			}

		}

		/*
		 * Property used for getting and setting the value of the filter
		 */
		public DateTime? Value
		{
			get { return filterValue; }
			set { filterValue = value; }
		}

		/*
		 * Property used for getting and setting the comparison operator
		 */
		public DateTimeComparisonOperator ComparisonOperator
		{
			get { return comparisonOperator; }
			set { comparisonOperator = value; }
		}
	}
}
