/*
 * Binds grid columns and pivot hierarchies to fields of the data source by reflection, then reads,
 * writes and aggregates cell values from them. A field path can be a plain property name, a dotted
 * path such as "Address.City", or a bracketed indexer such as "[3]" or "[Name]"; GetSubProperties,
 * GetIndexer and GetSubProperty resolve these for columns, pivot levels and cells alike.
 * AppendPivotHierarchy is run per source row and records in hashPivotItemsToTableRows which rows
 * feed each pivot item. A pivot cell's value comes from intersecting the row lists of its row and
 * column items into drillThroughResults and aggregating over those rows, so those lists must be
 * filled first. The rest forwards property changes and event subscriptions.
 */
namespace RalleLio.Silverlight.Controls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using System.Reflection;

	using System.Text;
	using System.ComponentModel;
	using System.Globalization;

	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	using RalleLio.Silverlight.Utilities;

	#region DataGrid

	/// <summary>
	/// DataGrid
	/// </summary>
	public partial class DataGrid : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.IDisposable
	{
		/// <summary>
		/// Copies settings from a bound field onto a hierarchy item, but only those the field sets.
		/// A null style or template, an empty format string, a Stretch alignment, a PROGRAMMATIC
		/// activation flag or a zero width counts as "not set" and leaves the item's current value.
		/// AllowFiltering and SortMode are copied every time. An exception from any setter is
		/// swallowed, so properties applied before it stay applied.
		/// </summary>
		private void ApplyBoundFieldProperties(BoundField bf, HierarchyItem item)
		{
			try
			{
				if (bf.CellDataTemplate != null)
				{
					item.CellDataTemplate = bf.CellDataTemplate;
				}

				if (bf.CellEditTemplate != null)
				{
					item.CellEditTemplate = bf.CellEditTemplate;
				}

				// horizontal & vertical content alignment

				if (bf.CellHorizontalContentAlignment != null)
				{
					// Stretch acts as the default, so a field set to Stretch never overrides an
					// alignment the item already has.
					if (bf.CellHorizontalContentAlignment.Value != System.Windows.HorizontalAlignment.Stretch)
					{
						item.CellHorizontalContentAlignment = bf.CellHorizontalContentAlignment;
					}
				}

				if (bf.CellVerticalContentAlignment != null)
				{
					if (bf.CellVerticalContentAlignment.Value != System.Windows.VerticalAlignment.Stretch)
					{
						item.CellVerticalContentAlignment = bf.CellVerticalContentAlignment;
					}
				}

				if (bf.HorizontalContentAlignment != null)
				{
					if (bf.HorizontalContentAlignment.Value != System.Windows.HorizontalAlignment.Stretch)
					{
						item.HorizontalContentAlignment = bf.HorizontalContentAlignment;
					}
				}

				if (bf.VerticalContentAlignment != null)
				{
					if (bf.VerticalContentAlignment.Value != System.Windows.VerticalAlignment.Stretch)
					{
						item.VerticalContentAlignment = bf.VerticalContentAlignment;
					}
				}

				// PROGRAMMATIC is the "unset" marker, so this method cannot push PROGRAMMATIC onto
				// an item.
				if (bf.CellEditorActivationFlags != EditorActivationFlags.PROGRAMMATIC)
				{
					item.CellEditorActivationFlags = bf.CellEditorActivationFlags;
				}

				if (bf.CellEditorDeActivationFlags != EditorActivationFlags.PROGRAMMATIC)
				{
					item.CellEditorDeActivationFlags = bf.CellEditorDeActivationFlags;
				}

				if (!string.IsNullOrEmpty(bf.CellTextFormatString))
				{
					item.CellTextFormatString = bf.CellTextFormatString;
				}

				if (bf.CellTextBlockStyle != null)
				{
					item.CellTextBlockStyle = bf.CellTextBlockStyle;
				}

				if (bf.TextBlockStyle != null)
				{
					item.TextBlockStyle = bf.TextBlockStyle;
				}

				if (bf.CellStyle != null)
				{
					item.CellStyle = bf.CellStyle;
				}

				if (bf.DataTemplate != null)
				{
					item.DataTemplate = bf.DataTemplate;
				}

				if (bf.DataContext != null)
				{
					item.DataContext = bf.DataContext;
				}

				// Copied without a check, so a field whose AllowFiltering is false turns filtering
				// off on the item.
				item.AllowFiltering = bf.AllowFiltering;

				if (bf.Style != null)
				{
					item.Style = bf.Style;
				}

				item.SortMode = bf.SortMode;

				if (bf.Width != 0)
				{
					item.Width = bf.Width;
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Adds a column for the field and resolves where its data comes from, setting
		/// BoundFieldIndex and ContentType. The cases are tried in order: primitive data without
		/// properties, a bracketed indexer, a dotted path, then an exact property-name match, which
		/// gives the property's position. If none matches, the method returns before the final
		/// step, leaving BoundFieldIndex at whatever the new item already had.
		/// </summary>
		private void CreateBoundColumns(BoundField columnBoundField)
		{
			HierarchyItem item = this.ColumnsHierarchy.Items.Add(columnBoundField.Text);
			item.BoundField = columnBoundField;

			ApplyBoundFieldProperties(columnBoundField, item);

			// For a list of primitives, such as ints, there is no property to choose, so the
			// single column shows the record itself at index 0.
			if (this.DataConnection.DataIsPrimitive)
			{
				if (this.DataConnection.DataProperties == null || this.DataConnection.DataProperties.Length == 0)
				{
					item.BoundFieldIndex = 0;
					item.ContentType = DataConnection.DataType;

					// fire binding override event
					if (this.q != null)
						this.q(this, new BoundFieldEventArgs(item, columnBoundField, this));

					return;
				}
			}

			// The search leaves propIndex equal to Length when no name matches. That sentinel is
			// only checked after the indexer and dotted-path cases have had their turn.
			PropertyInfo[] propCollection = this.DataConnection.DataProperties;
			int propIndex = 0;
			for (; propIndex < propCollection.Length; propIndex++)
			{
				if (propCollection[propIndex].Name == columnBoundField.DataField)
				{
					break;
				}
			}

			// For DataField "[3]" or "[Name]" the column reads the record's indexer.
			// BoundFieldIndex 0 only marks the column as bound: GetCellValueFromDataSourceNonPivot
			// resolves the bracket path again from DataField.
			if (columnBoundField.DataField.Length > 0 && columnBoundField.DataField[0] == '[')
			{
				object[] index;
				PropertyInfo p = GetIndexer(DataConnection.DataType, columnBoundField.DataField, out index);
				if (p != null)
				{
					item.BoundFieldIndex = 0;
					item.ContentType = p.PropertyType;

					// fire binding override event
					if (this.q != null)
						this.q(this, new BoundFieldEventArgs(item, columnBoundField, this));
					return;
				}
			}

			if (!string.IsNullOrEmpty(columnBoundField.DataField))
			{
				// A dot anywhere marks a nested path. GetSubProperty walks it over the data type,
				// and the column takes the type of the last property, e.g. City's type for
				// "Address.City".
				var lastDotIndex = columnBoundField.DataField.LastIndexOfAny(new char[] { '.' });

				if (lastDotIndex >= 0)
				{
					var property = GetSubProperty(DataConnection.DataType, columnBoundField.DataField);
					if (property != null)
					{
						item.BoundFieldIndex = 0;
						item.ContentType = property.PropertyType;

						// fire binding override event
						if (this.q != null)
							this.q(this, new BoundFieldEventArgs(item, columnBoundField, this));
						return;

					}
				}
			}

			if (propIndex == propCollection.Length)
			{
				return;
			}

			// The property position is written only while BoundFieldIndex is still -1.
			if (item.BoundFieldIndex == -1)
			{
				item.BoundFieldIndex = propIndex;
				item.ContentType = propCollection[propIndex].PropertyType;

				// fire binding override event
				if (this.q != null)
					this.q(this, new BoundFieldEventArgs(item, columnBoundField, this));
			}
		}


		/// <summary>
		/// Passes a null instance, so the path walk resolves only property metadata and reads no
		/// values. Returns null for a null type.
		/// </summary>
		internal PropertyInfo GetSubProperty(Type parentType, string propertyPath)
		{
			if (parentType != null)
			{
				object item = null;
				return GetSubProperty(parentType, propertyPath, ref item);
			}

			return null;
		}

		#region Pivot Processing Code

		/// <summary>
		/// Reads the property once, then returns true at the first filter whose Evaluate rejects
		/// the value. An empty filter collection skips no row.
		/// </summary>
		private bool IsRowSkipped(object gridRow, PropertyInfo pi, ObservableCollection<IFilterBase> filters)
		{
			object value = pi.GetValue(gridRow, null);

			foreach (IFilterBase filter in filters)
			{
				if (!filter.Evaluate(value))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the position of the first property whose name equals propertyName by exact,
		/// case-sensitive comparison. Returns -1 for a null array or when no name matches.
		/// </summary>
		private int GetPropertyIndex(PropertyInfo[] propCollection, string propertyName)
		{
			if (propCollection == null)
			{
				return -1;
			}

			int i = 0;
			for (; i < propCollection.Length; i++)
			{
				if (propCollection[i].Name == propertyName)
				{
					break;
				}
			}

			if (i == propCollection.Length)
			{
				return -1;
			}

			return i;
		}

		/// <summary>
		/// An int indexer is returned at once when the trimmed text parses with NumberStyles.None
		/// (no sign, digits only), e.g. " 3 " gives {3} while "-1" does not parse. Otherwise the
		/// last string-typed indexer seen is kept, with the raw text as its argument. Properties
		/// that take more than one index parameter are passed over.
		/// </summary>
		private PropertyInfo FindIndexerInMembers(MemberInfo[] members, string stringIndex, out object[] index)
		{
			index = null;
			PropertyInfo pndx = null;

			foreach (MemberInfo mi in members)
			{
				PropertyInfo pi = mi as PropertyInfo;
				if (pi == null) continue;

				// check there is only 0-1 indexer parameters
				ParameterInfo[] pars = pi.GetIndexParameters();
				if (pars.Length > 1) continue;

				if (pars[0].ParameterType == typeof(int))
				{
					int intIndex = -1;
					if (int.TryParse(stringIndex.Trim(), NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out intIndex))
					{
						index = new object[] { intIndex };
						return pi;
					}
				}
				else if (pars[0].ParameterType == typeof(string))
				{
					index = new object[] { stringIndex };
					pndx = pi;
				}
			}

			return pndx;
		}

		/// <summary>
		/// Resolves one path segment. A segment without a leading '[' is looked up as a public
		/// property by name, and index stays null. "[key]" has its brackets removed and is matched
		/// against the type's default members, then, if the type implements IList, against IList's
		/// default members. For example, "[2]" on List&lt;string&gt; resolves Item(int) with index
		/// {2}. A segment such as "[" or "[abc" that lacks the closing bracket gives null.
		/// </summary>
		internal PropertyInfo GetIndexer(Type type, string propertyPath, out object[] index)
		{
			index = null;

			if (string.IsNullOrEmpty(propertyPath) || propertyPath[0] != '[')
			{
				return type.GetProperty(propertyPath);
			}

			if (propertyPath.Length < 2 || propertyPath[propertyPath.Length - 1] != ']')
			{
				return null;
			}

			PropertyInfo pndx = null;
			string stringIndex = propertyPath.Substring(1, propertyPath.Length - 2);

			pndx = FindIndexerInMembers(type.GetDefaultMembers(), stringIndex, out index);

			if (pndx != null)
			{
				return pndx;
			}

			if (typeof(System.Collections.IList).IsAssignableFrom(type))
			{
				pndx = FindIndexerInMembers(typeof(System.Collections.IList).GetDefaultMembers(), stringIndex, out index);
			}

			return pndx;
		}

		/// <summary>
		/// Reads one bound field from a row, trying in turn: a bracketed indexer on the row's
		/// runtime type, a dotted path (used only when its value is non-null), and then the
		/// property in propCollection whose name equals DataField. Returns null for a null field or
		/// array, or when nothing matches.
		/// </summary>
		private object GetBoundFieldValue(object gridRow, PropertyInfo[] propCollection, BoundField boundField)
		{
			if (boundField == null || propCollection == null)
			{
				return null;
			}

			object[] index = null;

			int propIndex = 0;
			for (; propIndex < propCollection.Length; propIndex++)
			{
				if (propCollection[propIndex].Name == boundField.DataField)
				{
					break;
				}
			}

			if (!string.IsNullOrEmpty(boundField.DataField) && boundField.DataField.Length > 0 && boundField.DataField[0] == '[')
			{
				PropertyInfo p = GetIndexer(gridRow.GetType(), boundField.DataField, out index);

				if (p != null)
				{
					return p.GetValue(gridRow, index);
				}
			}

			// A dotted path that yields null does not return here; it falls through to the plain
			// name lookup below.
			if (!string.IsNullOrEmpty(boundField.DataField))
			{
				var lastDotIndex = boundField.DataField.LastIndexOfAny(new char[] { '.' });
				if (lastDotIndex >= 0)
				{
					object value = GetSubPropertyValue(gridRow, boundField.DataField);
					if (value != null)
					{
						return value;
					}
				}
			}

			if (propIndex == propCollection.Length)
			{
				return null;
			}

			return propCollection[propIndex].GetValue(gridRow, null);
		}

		/// <summary>
		/// Evaluates a path against an instance. An empty path returns the item itself. A null
		/// instance, a segment that does not resolve, or a null value partway along the path gives
		/// null.
		/// </summary>
		internal object GetSubPropertyValue(object item, string propertyPath)
		{
			if (item != null)
			{
				Type parentType = item.GetType();
				if (string.IsNullOrEmpty(propertyPath))
					return item;

				if (parentType != null)
				{
					object result = item;

					GetSubProperty(parentType, propertyPath, ref result);

					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Walks the path one segment at a time, using each property's declared PropertyType as the
		/// parent type of the next. For "Customer.Address.City", Customer is resolved on the row
		/// type, Address on Customer's type, and City on Address's type; the last PropertyInfo is
		/// returned. A non-null item is replaced by each segment's value in step. Once that value
		/// is null, reading stops while the type walk continues, so item ends null. Any segment
		/// that fails to resolve sets item to null and returns null.
		/// </summary>
		internal PropertyInfo GetSubProperty(Type parentType, string propertyPath, ref object item)
		{
			if (parentType == null || string.IsNullOrEmpty(propertyPath))
			{
				item = null;
				return null;
			}

			PropertyInfo propInfo = null;
			Type localParentType = parentType;
			List<string> subProperties = GetSubProperties(propertyPath);

			for (int i = 0; i < subProperties.Count; i++)
			{
				object[] index = null;
				propInfo = GetIndexer(localParentType, subProperties[i], out index);

				if (propInfo == null)
				{
					item = null;
					return null;
				}

				if (item != null)
				{
					item = propInfo.GetValue(item, index);
				}

				localParentType = propInfo.PropertyType;
			}

			return propInfo;
		}

		/// <summary>
		/// Splits at each dot and before each '[' that does not begin a segment. "Orders[0].Total"
		/// gives "Orders", "[0]", "Total", and "[k].Name" gives "[k]", "Name". A trailing dot adds
		/// no segment, because the continue skips the end-of-string check.
		/// </summary>
		internal static List<string> GetSubProperties(string propertyPath)
		{
			List<string> subProperties = new List<string>();

			if (!string.IsNullOrEmpty(propertyPath))
			{
				int previousIndex = 0;
				for (int i = 0; i < propertyPath.Length; i++)
				{
					if (propertyPath[i] == '.')
					{
						subProperties.Add(propertyPath.Substring(previousIndex, i - previousIndex));
						previousIndex = i + 1;
						continue;
					}
					else
					{
						if (previousIndex != i)
						{
							if (propertyPath[i] == '[')
							{
								subProperties.Add(propertyPath.Substring(previousIndex, i - previousIndex));
								previousIndex = i;
								continue;
							}
						}
					}

					if (i == propertyPath.Length - 1)
					{
						subProperties.Add(propertyPath.Substring(previousIndex));
					}
				}
			}

			return subProperties;
		}

		/// <summary>
		/// Returns null instead of throwing for a null array or an index outside 0..Length-1.
		/// </summary>
		private object GetBoundFieldValue(object gridRow, PropertyInfo[] propCollection, int propIndex)
		{
			if (propCollection == null)
			{
				return null;
			}

			if (propIndex < 0 || propIndex >= propCollection.Length)
			{
				return null;
			}

			return propCollection[propIndex].GetValue(gridRow, null);
		}

		/// <summary>
		/// Adds one entry per field in field order, nulls included, so values[i] always belongs to
		/// boundFields[i].
		/// </summary>
		private void GetBoundFieldsValues(object gridRow, PropertyInfo[] propCollection, BoundItemsCollection<BoundField> boundFields, ref List<object> values)
		{
			object value;
			foreach (BoundField boundField in boundFields)
			{
				value = GetBoundFieldValue(gridRow, propCollection, boundField);
				values.Add(value);
			}
		}

		/// <summary>
		/// Adds one source row to a pivot hierarchy. The row's values for the bound fields form a
		/// path from the root: fields Region, Year with values "East", 2020 give items East then
		/// 2020. Each level is found through a cumulative key in hashPrefixes, so rows with the
		/// same values reuse the same items, and an equal value under a different parent gets its
		/// own item. A null value is skipped without descending, so the next non-null value lands
		/// at the current depth. Returns true in every case.
		/// </summary>
		private bool AppendPivotHierarchy(int gridRowIndex, object gridRowValue, Dictionary<string, HierarchyItem> hashPrefixes, Hierarchy hierarchy, PropertyInfo[] propCollection, BoundItemsCollection<BoundField> boundFields, BoundItemsCollection<BoundValueField> boundValueFields)
		{
			List<object> objValues = new List<object>(boundFields.Count);

			StringBuilder strPrefix = new StringBuilder(1024);

			GetBoundFieldsValues(gridRowValue, propCollection, boundFields, ref objValues);

			strPrefix.Remove(0, strPrefix.Length);

			HierarchyItem item = null;

			// With no bound fields, item is still null, so the row goes only to the summary items
			// on the hierarchy itself.
			if (objValues.Count == 0)
			{
				if (boundValueFields != null)
				{
					// summary only
					AttachValueFieldAsSummaryItem(gridRowIndex, hashPrefixes, item, strPrefix.ToString(), boundValueFields);
				}
				return true;
			}

			for (int i = 0; i < objValues.Count; i++)
			{
				if (objValues[i] != null)
				{
					// The separator keeps value sequences apart: "1","23" and "12","3" build
					// different keys.
					strPrefix.Append("!_$%^&_");
					strPrefix.Append(objValues[i].ToString());

					if (!hashPrefixes.ContainsKey(strPrefix.ToString()))
					{
						if (item == null)
						{
							// add first item
							item = hierarchy.Items.Add(objValues[i].ToString());
						}
						else
						{
							// Records the row on the parent before descending. With no value
							// fields, the parent already got the row in the previous pass, and
							// AddSourceRecordToPivotItem drops the repeat.
							AddSourceRecordToPivotItem(item, gridRowIndex);
							item = item.Items.Add(objValues[i].ToString());
						}

						item.BoundPivotValue = objValues[i];

						// boundFields[i] matches objValues[i] because GetBoundFieldsValues keeps
						// nulls and field order.
						ApplyBoundFieldProperties(boundFields[i], item);

						hashPrefixes.Add(strPrefix.ToString(), item);
					}
					else
					{
						item = hashPrefixes[strPrefix.ToString()];
					}

					// With no value fields, the row is tracked on the dimension item itself. With
					// value fields, it is tracked on a summary item per value field under this
					// item; this happens at every level, so each level gets its own subtotal
					// items.
					if (boundValueFields == null || boundValueFields.Count == 0)
					{
						AddSourceRecordToPivotItem(item, gridRowIndex);
					}
					else if (boundValueFields != null)
					{
						AttachValueFieldAsSummaryItem(gridRowIndex, hashPrefixes, item, strPrefix.ToString(), boundValueFields);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// For each value field, finds or creates the summary item keyed by the level prefix plus
		/// the field's hash code, then records the row on it. A null parent item means the
		/// grand-total level. Its summaries go on ColumnsHierarchy, or on RowsHierarchy when
		/// PivotValuesOnRows is true. Properties are reapplied and the row recorded on every call,
		/// for existing items too.
		/// </summary>
		private void AttachValueFieldAsSummaryItem(int tableRow, Dictionary<string, HierarchyItem> hashPrefixes, HierarchyItem item, string strPrefix, BoundItemsCollection<BoundValueField> boundValueFields)
		{
			HierarchyItem itm;
			string strPrefixToValueField;
			foreach (BoundValueField boundValFld in boundValueFields)
			{
				itm = null;
				// The value field's hash code tells apart several value fields that share the same
				// level prefix.
				strPrefixToValueField = strPrefix.ToString() + boundValFld.GetHashCode().ToString();
				if (hashPrefixes.ContainsKey(strPrefixToValueField))
				{
					itm = hashPrefixes[strPrefixToValueField];
				}
				else
				{
					if (item != null)
					{
						itm = item.SummaryItems.Add(boundValFld.Text);
					}
					else
					{
						Hierarchy hierarchy;

						if (PivotValuesOnRows == false)
						{
							hierarchy = ColumnsHierarchy;
						}
						else
						{
							hierarchy = RowsHierarchy;
						}

						itm = hierarchy.SummaryItems.Add(boundValFld.Text);
					}

					hashPrefixes.Add(strPrefixToValueField, itm);
				}

				itm.boundField = boundValFld;

				ApplyBoundFieldProperties(boundValFld, itm);

				AddSourceRecordToPivotItem(itm, tableRow);

				// fire binding override event
				if (this.q != null)
					this.q(this, new BoundFieldEventArgs(itm, itm.boundField, this));
			}
		}

		/// <summary>
		/// Appends rowNumber to the item's list, creating the list on first use. Only a repeat of
		/// the latest entry is dropped. Lists therefore stay ascending and free of duplicates only
		/// when rows arrive in non-decreasing order, which SortedArrayIntersectAndDedup needs.
		/// </summary>
		private void AddSourceRecordToPivotItem(HierarchyItem item, int rowNumber)
		{
			List<int> associatedRows = null;

			if (hashPivotItemsToTableRows.ContainsKey(item))
			{
				associatedRows = hashPivotItemsToTableRows[item];
			}
			else
			{
				associatedRows = new List<int>();
				hashPivotItemsToTableRows.Add(item, associatedRows);
			}

			// dedup
			if (associatedRows.Count > 0 && associatedRows[associatedRows.Count - 1] == rowNumber)
				return;

			associatedRows.Add(rowNumber);
		}

		// array out is sorted as the in arrays are sorted ( merge sorted output), it is also dedup-ed
		private void SortedArrayIntersectAndDedup(List<int> arr1, List<int> arr2, ref List<int> arrOut)
		{
			// Walks both ascending lists, advancing the smaller side and emitting on equality.
			// {1,3,3,5} and {3,5,7} give {3,5}: the second 3 is compared only against 5. Results
			// are appended, and duplicates are checked only against the last emitted value.
			int i = 0, j = 0;

			while (i < arr1.Count && j < arr2.Count)
			{
				if (arr1[i] < arr2[j])
				{
					i++;
				}
				else if (arr1[i] > arr2[j])
				{
					j++;
				}
				else
				{
					if (arrOut.Count == 0 || arrOut[arrOut.Count - 1] != arr1[i])
						arrOut.Add(arr1[i]);
					i++;
					j++;
				}
			}
		}

		/// <summary>
		/// Collects source-row indices for an item into arr. An item with its own row list, such as
		/// a leaf or summary item, adds that list. A total without its own list gathers rows from
		/// its entries in hashRefItems, recursing but skipping filtered items, other totals and
		/// itself, then sorts them. Overlapping children leave adjacent duplicates, which the
		/// intersection removes. A non-total item without a list adds nothing.
		/// </summary>
		private void GetSortedItemTableRows(HierarchyItem item, ref List<int> arr, bool excludeFiltered)
		{
			if (excludeFiltered)
			{
				if (item.Filtered)
					return;
			}

			if (hashPivotItemsToTableRows.ContainsKey(item))
			{
				List<int> associatedRows = hashPivotItemsToTableRows[item];
				arr.AddRange(associatedRows);
				return;
			}

			if (item.IsTotal)
			{
				// A total that has neither a parent nor a hierarchy has nothing to gather.
				if (item.ParentItem == null && item.Hierarchy == null)
				{
					return;
				}

				if (hashRefItems.ContainsKey(item) == false)
				{
					return;
				}

				List<HierarchyItem> arrItms = this.hashRefItems[item];

				foreach (HierarchyItem itm in arrItms)
				{
					if (itm.Filtered == false && itm != item && itm.IsTotal == false)
						GetSortedItemTableRows(itm, ref arr, excludeFiltered);
				}

				arr.Sort();
			}
		}

		/// <summary>
		/// Returns the indices of the data source records that make up a pivot cell
		/// </summary>
		public int[] DrillThroughPivotCell(HierarchyItem rowItem, HierarchyItem columnItem)
		{
			// Filtered items are included here. ToArray copies the shared buffer, so the caller
			// keeps its result after later drill-throughs overwrite it.
			this.InternalDrillThroughPivotCell(rowItem, columnItem, false);

			return this.drillThroughResults.ToArray();
		}

		/// <summary>
		/// A record belongs to the cell only if both the column item and the row item claim it, so
		/// the result is the sorted, deduplicated intersection of their row lists. The three member
		/// lists are cleared and refilled on each call.
		/// </summary>
		private void InternalDrillThroughPivotCell(HierarchyItem rowItem, HierarchyItem columnItem, bool excludeFilteredItems)
		{
			drillThroughResults.Clear();

			this.arrColItemTableRows.Clear();
			GetSortedItemTableRows(columnItem, ref this.arrColItemTableRows, excludeFilteredItems);

			this.arrRowItemTableRows.Clear();
			GetSortedItemTableRows(rowItem, ref arrRowItemTableRows, excludeFilteredItems);

			SortedArrayIntersectAndDedup(arrColItemTableRows, arrRowItemTableRows, ref drillThroughResults);
		}

		/// <summary>
		/// Non-pivot read: the row item's BoundFieldIndex is the record's position, and the column
		/// item's index or DataField picks the value. Returns null when either item is unbound
		/// (-1). For primitive data the record itself is the value. A bracket path uses the indexer
		/// found on the declared data type. A dotted path returns its nested value even when that
		/// is null. Otherwise the property at the column's index is read.
		/// </summary>
		internal object GetCellValueFromDataSourceNonPivot(HierarchyItem rowItem, HierarchyItem columnItem)
		{
			if (rowItem.BoundFieldIndex == -1 || columnItem.BoundFieldIndex == -1)
			{
				return null;
			}

			if (DataConnection.DataIsPrimitive && DataConnection.Count > 0)
			{
				return DataConnection.GetDataItem(rowItem.BoundFieldIndex);
			}

			PropertyInfo[] propCollection = DataConnection.DataProperties;
			object obj = DataConnection.GetDataItem(rowItem.BoundFieldIndex);

			if (!string.IsNullOrEmpty(columnItem.BoundField.DataField))
			{
				if (columnItem.BoundField.DataField.Length > 0 && columnItem.BoundField.DataField[0] == '[')
				{
					object[] index;
					PropertyInfo p = GetIndexer(DataConnection.DataType, columnItem.BoundField.DataField, out index);

					if (p != null)
					{
						return p.GetValue(obj, index);
					}
				}
				else
				{
					var lastDotIndex = columnItem.BoundField.DataField.LastIndexOfAny(new char[] { '.' });

					if (lastDotIndex >= 0)
					{
						object value = GetSubPropertyValue(obj, columnItem.BoundField.DataField);

						return value;
					}
				}
			}

			PropertyInfo pi = propCollection[columnItem.BoundFieldIndex];

			if (pi == null)
			{
				return null;
			}

			return pi.GetValue(obj, null);
		}

		/// <summary>
		/// Writes a value into the source record, resolving the path the same way as the read.
		/// Throws when either item is unbound. A bracket path uses the runtime type's indexer, if
		/// it has a setter. For a dotted path such as "Address.City", City is set on obj.Address;
		/// nothing happens when Address is null. Otherwise the property at the column's index is
		/// set, and a read-only property is left unchanged without error.
		/// </summary>
		internal void SetCellValueFromDataSourceNonPivot(HierarchyItem rowItem, HierarchyItem columnItem, object value)
		{
			if (rowItem.BoundFieldIndex == -1 || columnItem.BoundFieldIndex == -1)
			{
				throw new Exception("Invalid BoundField index.");
			}

			PropertyInfo[] propCollection = DataConnection.DataProperties;

			object obj = DataConnection.GetDataItem(rowItem.BoundFieldIndex);

			if (columnItem.BoundField.DataField.Length > 0 && columnItem.BoundField.DataField[0] == '[')
			{
				object[] index;
				PropertyInfo p = GetIndexer(obj.GetType(), columnItem.BoundField.DataField, out index);

				if (p != null && p.CanWrite)
				{
					p.SetValue(obj, value, index);
					return;
				}
			}
			else
			{
				var lastDotIndex = columnItem.BoundField.DataField.LastIndexOfAny(new char[] { '.' });

				if (lastDotIndex >= 0)
				{
					PropertyInfo p = GetSubProperty(DataConnection.DataType, columnItem.BoundField.DataField);

					if (p != null && p.CanWrite)
					{
						object owner = GetSubPropertyValue(obj, columnItem.BoundField.DataField.Substring(0, lastDotIndex));
						if (owner != null)
							p.SetValue(owner, value, null);
						return;
					}
				}
			}

			PropertyInfo pi = propCollection[columnItem.BoundFieldIndex];

			if (pi == null)
			{
				throw new Exception("Invalid grid column index");
			}

			try
			{
				if (pi.CanWrite)
				{
					pi.SetValue(obj, value, null);
				}
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		internal object GetCellValueFromDataSource(HierarchyItem rowItem, HierarchyItem colItem)
		{
			if (this.DataConnection == null || this.DataConnection.DataSource == null)
			{
				return "";
			}

			// Totals skip filtered items, so a total cell reflects only the visible items.
			bool excludeFiltered = rowItem.IsTotal || colItem.IsTotal;

			this.drillThroughResults.Clear();

			InternalDrillThroughPivotCell(rowItem, colItem, excludeFiltered);

			// The value field sits on whichever axis carries the values: the row item when
			// PivotValuesOnRows is true, otherwise the column item.
			BoundField bf = PivotValuesOnRows ? rowItem.BoundField : colItem.BoundField;

			if (!(bf != null && bf is BoundValueField))
			{
				return "";
			}

			BoundValueField boundValue = (BoundValueField)bf;

			// With no matching rows, only Custom gets a chance to fill the cell, through
			// OnCellDataAggregation with null items and values. Every other function shows "".
			if (drillThroughResults.Count == 0)
			{
				if (boundValue.Function == PivotFieldFunction.Custom)
				{
					CellDataAggregationEventArgs ev1 = new CellDataAggregationEventArgs(rowItem, colItem, null, null);
					this.OnCellDataAggregation(ev1);

					if (ev1.Value != null)
					{
						return ev1.Value;
					}
				}

				return "";
			}

			PropertyInfo[] propCollection = this.DataConnection.DataProperties;

			// min and max start at the opposite extremes, so the first value replaces them.
			double total = 0;
			double product = 0;

			int nItemCount = 0;

			double min = double.MaxValue;
			double max = double.MinValue;

			List<object> value = new List<object>();
			List<object> items = new List<object>();
			List<double> numericValues = new List<double>();

			try
			{
				foreach (int index in drillThroughResults)
				{
					object item = this.DataConnection.GetDataItem(index);
					object cellValue = GetBoundFieldValue(item, propCollection, boundValue);

					nItemCount++;

					switch (boundValue.Function)
					{
						case PivotFieldFunction.Sum:
						case PivotFieldFunction.Average:
						case PivotFieldFunction.StDev:
						case PivotFieldFunction.StDevP:
						case PivotFieldFunction.Var:
						case PivotFieldFunction.VarP:
							total += Convert.ToDouble(cellValue);
							numericValues.Add(Convert.ToDouble(cellValue));
							break;
						case PivotFieldFunction.Product:
							// The first value seeds the product, so it is not multiplied into the
							// starting 0.
							if (nItemCount == 1)
							{
								product = Convert.ToDouble(cellValue);
							}
							else
							{
								product = product * Convert.ToDouble(cellValue);
							}
							break;
						case PivotFieldFunction.Min:
							if (min > Convert.ToDouble(cellValue)) min = Convert.ToDouble(cellValue);
							break;
						case PivotFieldFunction.Max:
							if (max < Convert.ToDouble(cellValue)) max = Convert.ToDouble(cellValue);
							break;
						case PivotFieldFunction.Custom:
							{
								value.Add(cellValue);
								items.Add(item);
								break;
							}
					}
				}
			}
			catch (Exception)
			{
				return null;
			}

			if (boundValue.Function == PivotFieldFunction.Count)
			{
				return nItemCount;
			}

			if (boundValue.Function == PivotFieldFunction.Sum)
			{
				return total;
			}

			if (boundValue.Function == PivotFieldFunction.Average)
			{
				// nItemCount is at least 1 here, because an empty result returned earlier.
				return total / nItemCount;
			}

			if (boundValue.Function == PivotFieldFunction.Max)
			{
				return max;
			}

			if (boundValue.Function == PivotFieldFunction.Min)
			{
				return min;
			}

			if (boundValue.Function == PivotFieldFunction.Product)
			{
				return product;
			}

			// statistical functions
			if (boundValue.Function == PivotFieldFunction.StDev || boundValue.Function == PivotFieldFunction.StDevP
				|| boundValue.Function == PivotFieldFunction.Var || boundValue.Function == PivotFieldFunction.VarP)
			{
				// The sample forms StDev and Var divide by n−1; the population forms StDevP and
				// VarP divide by n. For 2, 4, 6: mean 4, squared deviations 8, Var 8/2 = 4, StDev
				// 2, VarP 8/3 ≈ 2.67. With one value, n−1 = 0 becomes 1, giving 0.
				double avgValue = (double)total / (double)nItemCount;

				double result = 0.0;
				for (int i = 0; i < numericValues.Count; i++)
				{
					result += (numericValues[i] - avgValue) * (numericValues[i] - avgValue);
				}

				int n = (boundValue.Function == PivotFieldFunction.StDevP || boundValue.Function == PivotFieldFunction.VarP) ? nItemCount : nItemCount - 1;
				if (n == 0)
				{
					n = 1;
				}

				if (boundValue.Function == PivotFieldFunction.Var || boundValue.Function == PivotFieldFunction.VarP)
				{
					return result / n;
				}
				else
				{
					return Math.Sqrt(result / n);
				}
			}

			// Passes the matching records and their field values, in the same order, to
			// OnCellDataAggregation and returns the Value set on the args. Any other outcome
			// returns null.
			if (boundValue.Function == PivotFieldFunction.Custom)
			{
				CellDataAggregationEventArgs ev = new CellDataAggregationEventArgs(rowItem, colItem, items.ToArray(), value.ToArray());
				this.OnCellDataAggregation(ev);

				if (ev.Value != null)
				{
					return ev.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects the DependencyProperty objects held in public static fields of the element's
		/// runtime type, including fields inherited from base classes through FlattenHierarchy.
		/// Properties exposed only in other ways are not found. A null element gives an empty list.
		/// </summary>
		internal List<DependencyProperty> GetDependencyProperties(FrameworkElement element)
		{
			List<DependencyProperty> retVal = new List<DependencyProperty>();

			if (element != null)
			{
				Type type = element.GetType();

				var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				foreach (FieldInfo field in fields)
				{
					if (field.FieldType == typeof(DependencyProperty))
					{
						retVal.Add((DependencyProperty)field.GetValue(null));
					}
				}
			}

			return retVal;
		}

		#endregion

		/// <summary>
		/// Gets or sets the cells highlight mode.
		/// </summary>
		/// <value>The cells highlight mode.</value>
		[CategoryAttribute("Behavior.CellsHighlight")]
		public CELLS_HIGHLIGHT_MODE CellsHighlightMode
		{
			get
			{
				return this.cellsHighlightMode;
			}
			set
			{
				// Returning on an unchanged value means PropertyChanged fires only on a real
				// change.
				if (this.cellsHighlightMode == value)
					return;
				this.cellsHighlightMode = value;

				this.OnPropertyChanged("CellsHighlightMode");
			}
		}

		/// <summary>
		/// Occurs when cell is about to key down
		/// </summary>
		[CategoryAttribute("Action")]
		public event DataGrid.CellKeyEventHandler CellKeyDown
		{
			add
			{
				this.aa += value;
			}
			remove
			{
				this.aa -= value;
			}
		}

		/// <summary>
		/// Occurs when a cell value is formatted for export
		/// </summary>
		[CategoryAttribute("Action")]
		public event DataGrid.CellDataExportFormatEventHandler CellDataExportFormat
		{
			add
			{
				this.z += value;
			}
			remove
			{
				this.z -= value;
			}
		}

		/// <summary>
		/// Occurs when the data for a pivot table cell needs to be calculated
		/// </summary>
		[CategoryAttribute("Action")]
		public event EventHandler<CellDataAggregationEventArgs> CellDataAggregation
		{
			add
			{
				this.w += value;
			}
			remove
			{
				this.w -= value;
			}
		}

		/// <summary>
		/// Gets or sets the brush that is used to highlight the cells that their corresponding Hierarchy item is selected
		/// </summary>
		[CategoryAttribute("Appearance.CellsHighlight")]
		public System.Windows.Media.Brush CellsHighlightBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(DataGrid.CellsHighlightBrushProperty); }
			set
			{
				// Brush has no equality operator, so this is a reference comparison. A new brush
				// instance with the same colour is still stored and still raises PropertyChanged.
				if ((System.Windows.Media.Brush)GetValue(DataGrid.CellsHighlightBrushProperty) == value) return;
				SetValue(DataGrid.CellsHighlightBrushProperty, value);
				this.OnPropertyChanged("CellsHighlightBrush");
			}
		}

		/// <summary>
		/// Gets or sets whether cells highlighting capabilities are enabled
		/// </summary>
		[CategoryAttribute("Behavior.CellsHighlight")]
		public bool CellsHighlightOnHierarchyItemMoveEnabled
		{
			get
			{
				return this.cellsHighlightOnHierarchyItemMoveEnabled;
			}
			set
			{
				// The early return keeps a repeated assignment of the same value from raising
				// PropertyChanged.
				if (this.cellsHighlightOnHierarchyItemMoveEnabled == value)
					return;
				this.cellsHighlightOnHierarchyItemMoveEnabled = value;

				this.OnPropertyChanged("CellsHighlightOnHierarchyItemMoveEnabled");
			}
		}
	}

	#endregion
}
