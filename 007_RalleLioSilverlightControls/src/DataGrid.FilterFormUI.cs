/*
 * Drives the grid's filter window. It fills the operator combo boxes and value editors from a
 * stored filter, switches between the checked-list basic view and the two-condition custom view,
 * and on OK turns the window's state back into a filter object. DeserializeCustomFilterAndLoadUI
 * reads up to two conditions from a hierarchy filter group and hands them to
 * LoadFilterFormCustomUI, which calls LoadComboBoxes and then UpdateValueInputVisibility. On OK,
 * SerializeBasicFilter or SerializeCustomFilter builds a SetFilter or FilterGroup, which replaces
 * the existing filter of a hierarchy item or a bound field before the grid refreshes. A combo box
 * position is always one more than its operator value, because position 0 holds the Select
 * placeholder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Browser;
using System.Windows.Resources;
using System.ComponentModel;
using System.Linq;
using RalleLio.Silverlight.ContextMenu;
using System.Globalization;
using System.Text;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation;

namespace RalleLio.Silverlight.Controls
{
    public partial class DataGrid : UserControl,
        INotifyPropertyChanged,
        IDisposable
    {
        /// <summary>
        /// Fills both operator combo boxes with the same localized list for the given type and sets
        /// each box's default selection. Only DateTime, double and string are matched. For any
        /// other type both boxes end up empty with SelectedIndex -1, so no entry is selected.
        /// </summary>
        private void LoadComboBoxes(Type type)
        {
            List<string> operators = new List<string>();
            // -1 clears the selection, and it stays -1 for unmatched types.
            int index1 = -1,
                index2 = -1;
            if (type == typeof(DateTime))
            {
                // Position 0 is the Select placeholder, so position n stands for operator n-1 when
                // the filter is saved and read back.
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorSelect));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorNotEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorLessThan));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorLessThanOrEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorGreaterThan));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorGreaterThanOrEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNull));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNotNull));
                // DateTime defaults to a range. With all strings present, position 6 is the
                // greater-than-or-equal entry for the first condition and position 4 the
                // less-than-or-equal entry for the second.
                index1 = 6;
                index2 = 4;
            }
            else if (type == typeof(double))
            {
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorSelect));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorNotEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorLessThan));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorLessThanOrEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorGreaterThan));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorGreaterThanOrEqual));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNull));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNotNull));
                // Numbers and text start on the Select placeholder, which means no condition.
                index1 = 0;
                index2 = 0;
            }
            else if (type == typeof(string))
            {
                // The string list has its own order, distinct from the DateTime and double list.
                // For example, position 5 is Contains here but the greater-than entry there.
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorSelect));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsEmpty));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNotEmpty));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNull));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorIsNotNull));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorContains));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorDoesNotContain));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorStartsWith));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorEndsWith));
                operators.Add(this.Localization.GetString(LocalizationNames.FilterOperatorRegularExpression));
                index1 = 0;
                index2 = 0;
            }
            // Both boxes are cleared first so that repeated loads don't pile up entries.
            this.comboBoxFilters1.Items.Clear();
            this.comboBoxFilters2.Items.Clear();
            foreach (string filterOperator in operators)
            {
                // Entries whose localized text is null or empty are skipped. The positions, and
                // the default indexes set below, only match the operator order when every string
                // is present.
                if (!String.IsNullOrEmpty(filterOperator))
                {
                    this.comboBoxFilters1.Items.Add(filterOperator);
                    this.comboBoxFilters2.Items.Add(filterOperator);
                }
            }
            this.comboBoxFilters1.SelectedIndex = index1;
            this.comboBoxFilters2.SelectedIndex = index2;
        }
        /// <summary>
        /// Sets the custom view's captions, value editors, operators and AND/OR choice for the
        /// column's type, then lets UpdateValueInputVisibility decide which value editor shows. An
        /// operator of -1 means no stored condition and keeps the defaults from LoadComboBoxes. A
        /// stored operator k selects position k+1.
        /// </summary>
        private void LoadFilterFormCustomUI(string filterBy,
            Type recordType, object filter1Value, int filter1Operator,
            object filter2Value, int filter2Operator, object recordMinValue,
            object recordMaxValue, bool filterGroupOperator)
        {
            this.radioButtonFilterAND.Content = this.Localization.GetString(LocalizationNames.FilterWindowAndRadioButton);
            this.radioButtonFilterOR.Content = this.Localization.GetString(LocalizationNames.FilterWindowOrRadioButton);
            this.btnFilterWindowOk.Content = this.Localization.GetString(LocalizationNames.FilterWindowOkButton);
            this.btnFilterWindowCancel.Content = this.Localization.GetString(LocalizationNames.FilterWindowCancelButton);
            // All four editors start hidden. The type branches and UpdateValueInputVisibility
            // decide which are shown again.
            this.textBoxValue1.Visibility = Visibility.Collapsed;
            this.textBoxValue2.Visibility = Visibility.Collapsed;
            this.dateTimeEditorValue1.Visibility = Visibility.Collapsed;
            this.dateTimeEditorValue2.Visibility = Visibility.Collapsed;
            if ((recordType == typeof(DateTime)) ||
                (recordType == typeof(Nullable<DateTime>)))
            {
                // Date editors first get the given start values, and a stored condition value
                // below overrides them.
                this.dateTimeEditorValue1.Value = (DateTime)recordMinValue;
                this.dateTimeEditorValue2.Value = (DateTime)recordMaxValue;
                this.radioButtonFilterAND.IsChecked = filterGroupOperator;
                this.LoadComboBoxes(typeof(DateTime));
                // A stored operator of 2, for example, selects position 3, the less-than entry for
                // dates. The value is only applied when one was stored, since null-check
                // conditions store none.
                if (filter1Operator != -1)
                {
                    this.comboBoxFilters1.SelectedIndex = filter1Operator + 1;
                    if (filter1Value != null)
                    {
                        this.dateTimeEditorValue1.Value = (DateTime)filter1Value;
                    }
                }
                if (filter2Operator != -1)
                {
                    this.comboBoxFilters2.SelectedIndex = filter2Operator + 1;
                    if (filter2Value != null)
                    {
                        this.dateTimeEditorValue2.Value = (DateTime)filter2Value;
                    }
                }
            }
            else if ((recordType == typeof(double)) ||
                (recordType == typeof(Nullable<double>)))
            {
                this.radioButtonFilterAND.IsChecked = filterGroupOperator;
                // Number boxes show "0" when no value is stored.
                this.textBoxValue1.Text = "0";
                this.textBoxValue2.Text = "0";
                this.LoadComboBoxes(typeof(double));
                if (filter1Operator != -1)
                {
                    this.comboBoxFilters1.SelectedIndex = filter1Operator + 1;
                    if (filter1Value != null)
                    {
                        // The "#.##" format keeps at most two decimals, so 3.14159 shows as "3.14"
                        // and 2.5 as "2.5". A stored 0 shows as an empty box, because # digits
                        // drop a lone zero.
                        this.textBoxValue1.Text = String.Format(CultureInfo.CurrentCulture, "{0:#.##}", filter1Value);
                        this.textBoxValue1.Visibility = Visibility.Visible;
                    }
                }
                if (filter2Operator != -1)
                {
                    this.comboBoxFilters2.SelectedIndex = filter2Operator + 1;
                    if (filter2Value != null)
                    {
                        this.textBoxValue2.Text = String.Format(CultureInfo.CurrentCulture, "{0:#.##}", filter2Value);
                        this.textBoxValue2.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                this.radioButtonFilterAND.IsChecked = filterGroupOperator;
                // Text records start with the stored AND/OR choice selected.
                this.textBoxValue1.Text = "";
                this.textBoxValue2.Text = "";
                this.LoadComboBoxes(typeof(string));
                if (filter1Operator != -1)
                {
                    this.comboBoxFilters1.SelectedIndex = filter1Operator + 1;
                    // The stored value is cast straight to string, so it must be a string or null;
                    // null shows as an empty box.
                    this.textBoxValue1.Text = filter1Value == null ? "" : (string)filter1Value;
                }
                if (filter2Operator != -1)
                {
                    this.comboBoxFilters2.SelectedIndex = filter2Operator + 1;
                    this.textBoxValue2.Text = filter2Value == null ? "" : (string)filter2Value;
                }
            }
            // OR always mirrors AND, including the null (indeterminate) state.
            this.radioButtonFilterOR.IsChecked = this.radioButtonFilterAND.IsChecked == null ? (bool?)null : !this.radioButtonFilterAND.IsChecked.Value;
            // Runs last, after the operators are chosen, because visibility depends on the
            // selected operator and on the filter type.
            this.UpdateValueInputVisibility();
        }
        /// <summary>
        /// Reads the filter of one hierarchy item, at filterIndex in filteredHierarchy.Filters,
        /// into up to two operator/value pairs and the AND/OR flag, then loads them into the custom
        /// view. A filterIndex of -1 leaves the defaults: no conditions and AND. So does a stored
        /// filter that is not a FilterGroup of the matching type, such as a SetFilter from the
        /// basic view.
        /// </summary>
        private void DeserializeCustomFilterAndLoadUI(HierarchyItem filterItem, Hierarchy filteredHierarchy, int filterIndex, Type filterType)
        {
            object filter1Value = null;
            int filter1Operator = -1;
            object filter2Value = null;
            int filter2Operator = -1;
            object minValue = null;
            object maxValue = null;
            // true means AND, which stays the default when there is no second condition.
            bool filterGroupOperator = true;
            if ((filterType == typeof(DateTime)) ||
                (filterType == typeof(Nullable<DateTime>)))
            {
                DateTime maxDate = DateTime.MaxValue;
                DateTime minDate = DateTime.MinValue;
                // Searches the grid's cells for this item's dates by ref. The dates found become
                // the editors' starting values.
                filterItem.GridControl.cellsArea.GetCellsMinMaxDate(filterItem, typeof(DateTime), ref maxDate, ref minDate);
                minValue = maxDate;
                maxValue = minDate;
                if (filterIndex != -1)
                {
                    // Only a FilterGroup of nullable DateTime is read here; other filter kinds are
                    // ignored.
                    if (filteredHierarchy.Filters[filterIndex].Filter is FilterGroup<Nullable<DateTime>>)
                    {
                        FilterGroup<Nullable<DateTime>> filterGroup = (FilterGroup<Nullable<DateTime>>)
                            filteredHierarchy.Filters[filterIndex].Filter;
                        if (filterGroup.FiltersCount > 0)
                        {
                            // The first condition has no joining operator in the UI, so only its
                            // comparison and value are read.
                            DateTimeFilter filter = (DateTimeFilter)filterGroup.GetFilterAt(0);
                            filter1Operator = (int)filter.ComparisonOperator;
                            // A null value, as stored by null-check conditions, leaves
                            // filter1Value null so the editor keeps its start date.
                            if (filter.Value != null)
                                filter1Value = filter.Value.Value;
                        }
                        if (filterGroup.FiltersCount > 1)
                        {
                            // The operator stored with the second condition joins it to the first,
                            // so it sets the AND/OR choice.
                            filterGroupOperator = filterGroup.GetOperatorAt(1) == FilterOperator.AND;
                            DateTimeFilter filter = (DateTimeFilter)filterGroup.GetFilterAt(1);
                            filter2Operator = (int)filter.ComparisonOperator;
                            if (filter.Value != null)
                                filter2Value = filter.Value.Value;
                        }
                    }
                }
            }
            else if ((filterType == typeof(double)) ||
                (filterType == typeof(Nullable<double>)))
            {
                if (filterIndex != -1)
                {
                    if (filteredHierarchy.Filters[filterIndex].Filter is FilterGroup<Nullable<double>>)
                    {
                        FilterGroup<Nullable<double>> filterGroup = (FilterGroup<Nullable<double>>)
                            filteredHierarchy.Filters[filterIndex].Filter;
                        if (filterGroup.FiltersCount > 0)
                        {
                            NumericFilter filter = (NumericFilter)filterGroup.GetFilterAt(0);
                            filter1Operator = (int)filter.ComparisonOperator;
                            // Boxing a non-null nullable double gives a plain double, which
                            // LoadFilterFormCustomUI formats for display.
                            if (filter.Value != null)
                                filter1Value = filter.Value;
                        }
                        if (filterGroup.FiltersCount > 1)
                        {
                            filterGroupOperator = filterGroup.GetOperatorAt(1) == FilterOperator.AND;
                            NumericFilter filter = (NumericFilter)filterGroup.GetFilterAt(1);
                            filter2Operator = (int)filter.ComparisonOperator;
                            if (filter.Value != null)
                                filter2Value = filter.Value;
                        }
                    }
                }
            }
            else
            {
                if (filterIndex != -1)
                {
                    if (filteredHierarchy.Filters[filterIndex].Filter is FilterGroup<string>)
                    {
                        FilterGroup<string> filterGroup = (FilterGroup<string>)
                            filteredHierarchy.Filters[filterIndex].Filter;
                        if (filterGroup.FiltersCount > 0)
                        {
                            StringFilter filter = (StringFilter)filterGroup.GetFilterAt(0);
                            filter1Operator = (int)filter.ComparisonOperator;
                            // String values are copied even when null; LoadFilterFormCustomUI
                            // turns null into an empty box.
                            filter1Value = filter.Value;
                        }
                        if (filterGroup.FiltersCount > 1)
                        {
                            filterGroupOperator = filterGroup.GetOperatorAt(1) == FilterOperator.AND;
                            StringFilter filter = (StringFilter)filterGroup.GetFilterAt(1);
                            filter2Operator = (int)filter.ComparisonOperator;
                            filter2Value = filter.Value;
                        }
                    }
                }
            }
            // The item's Text is passed as filterBy, and the min/max values are non-null only on
            // the date path.
            this.LoadFilterFormCustomUI(filterItem.Text, filterType, filter1Value, filter1Operator, filter2Value, filter2Operator, minValue, maxValue, filterGroupOperator);
        }
        /// <summary>
        /// Delegates to ToggleCustomFilterUI, which reads the toggle's current state rather than
        /// the event data.
        /// </summary>
        private void OnSwitchFilterUI(object sender, EventArgs e)
        {
            ToggleCustomFilterUI();
        }
        /// <summary>
        /// Shows one of the two views according to buttonCustomFilter.IsChecked. The button's text
        /// names the other view, the one a click switches to. IsChecked must not be null here,
        /// since .Value is read.
        /// </summary>
        void ToggleCustomFilterUI()
        {
            if (!buttonCustomFilter.IsChecked.Value)
            {
                buttonCustomFilter.Text = Localization.GetString(LocalizationNames.FilterButtonCustomFilter);
                this.customFilter.Visibility = Visibility.Collapsed;
                this.simpleFilter.Visibility = Visibility.Visible;
            }
            else
            {
                buttonCustomFilter.Text = Localization.GetString(LocalizationNames.FilterButtonBasicFilter);
                this.customFilter.Visibility = Visibility.Visible;
                this.simpleFilter.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Hides the window without changing any filter, then refreshes the grid.
        /// </summary>
        private void btnFilterWindowCancel_Click(object sender, RoutedEventArgs e)
        {
            this.filteringWindow.Hide();
            this.InternalRefresh();
        }
        /// <summary>
        /// Runs when the filter window closes. It detaches the handlers for both operator boxes,
        /// the checked list and both buttons, so none of them fire while the window is closed, and
        /// any code that opens the window again has to attach them again. It then refreshes the
        /// grid.
        /// </summary>
        private void filteringWindow_Close(object sender, EventArgs e)
        {
            this.comboBoxFilters1.SelectionChanged -= new SelectionChangedEventHandler(comboBoxFilters1_SelectionChanged);
            this.comboBoxFilters2.SelectionChanged -= new SelectionChangedEventHandler(comboBoxFilters2_SelectionChanged);
            this.filterCheckedListBox.CheckedChanged -= new EventHandler<CheckedChangedEventArgs>(filterCheckedListBox_CheckedChanged);
            this.btnFilterWindowOk.Click -= new RoutedEventHandler(btnFilterWindowOk_Click);
            this.btnFilterWindowCancel.Click -= new RoutedEventHandler(btnFilterWindowCancel_Click);
            this.InternalRefresh();
        }
        /// <summary>
        /// A change in either combo box recomputes both rows, so the two handlers behave the same.
        /// </summary>
        private void comboBoxFilters2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateValueInputVisibility();
        }
        private void comboBoxFilters1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateValueInputVisibility();
        }
        /// <summary>
        /// Shows or hides the value editors. A row's editors are hidden when the text of its
        /// selected operator contains "null" and shown otherwise. Then only the editor kind that
        /// matches this.filterType stays visible: date editors for DateTime, text boxes for every
        /// other type. A row with no selection keeps its current visibility.
        /// </summary>
        private void UpdateValueInputVisibility()
        {
            if (this.comboBoxFilters1.SelectedItem != null)
            {
                // The check runs on the lowercased localized caption. It relies on both null-check
                // captions containing "null" and on no other caption containing it. Here visible
                // being true means the editors get hidden.
                bool visible = this.comboBoxFilters1.SelectedItem.ToString().ToLower().Contains("null");
                this.textBoxValue1.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
                this.dateTimeEditorValue1.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
            }
            if (this.comboBoxFilters2.SelectedItem != null)
            {
                bool visible = this.comboBoxFilters2.SelectedItem.ToString().ToLower().Contains("null");
                this.textBoxValue2.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
                this.dateTimeEditorValue2.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
            }
            // Second pass: a row left visible above keeps only the editor that fits the type.
            if ((this.filterType == typeof(Nullable<DateTime>))
                || (this.filterType == typeof(DateTime)))
            {
                if (textBoxValue1.Visibility == Visibility.Visible)
                {
                    textBoxValue1.Visibility = Visibility.Collapsed;
                }
                if (textBoxValue2.Visibility == Visibility.Visible)
                {
                    textBoxValue2.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (dateTimeEditorValue1.Visibility == Visibility.Visible)
                {
                    dateTimeEditorValue1.Visibility = Visibility.Collapsed;
                }
                if (dateTimeEditorValue2.Visibility == Visibility.Visible)
                {
                    dateTimeEditorValue2.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Builds a filter from whichever view is showing and stores it as the only filter of its
        /// target, then hides the window and refreshes. With no filterBoundField, the target is the
        /// hierarchy item kept in textBlockFilterBy.Tag. Otherwise it is the bound-field entry
        /// matched by DataField, and the data is bound again before the refresh.
        /// </summary>
        private void btnFilterWindowOk_Click(object sender, RoutedEventArgs e)
        {
            // A checked toggle means the custom view is showing; unchecked means the checked-list
            // basic view.
            bool basic = !this.buttonCustomFilter.IsChecked.Value;
            IFilterBase filter = basic ? this.SerializeBasicFilter() : this.SerializeCustomFilter();

            if (filterBoundField == null)
            {
                if (this.filteringWindow.Tag == null) return;
                HierarchyItem item = (HierarchyItem)this.textBlockFilterBy.Tag;
                Hierarchy hierarchy = !item.IsColumnsHierarchyItem ? (Hierarchy)this.ColumnsHierarchy : this.RowsHierarchy;
                // Removes the first existing filter for this item, so the new one replaces it
                // instead of adding a second.
                for (int i = 0; i < hierarchy.Filters.Count; i++)
                {
                    if (hierarchy.Filters[i].Item == item)
                    {
                        hierarchy.Filters.RemoveAt(i);
                        break;
                    }
                }
                HierarchyItemFilter itemFilter = new HierarchyItemFilter
                {
                    Filter = filter,
                    Item = item
                };
                // The new filter is appended, so a replaced filter moves to the end of the list.
                hierarchy.Filters.Add(itemFilter);
                this.filteringWindow.Hide();
                this.InternalRefresh();
            }
            else
            {
                BoundFieldFilter setItemFilter = null;
                // Looks for an existing entry with the same DataField, and only the first match is
                // used.
                for (int i = 0; i < boundFieldFilters.Count; i++)
                {
                    if (filterBoundField.DataField == boundFieldFilters[i].DataField)
                    {
                        setItemFilter = boundFieldFilters[i];
                        break;
                    }
                }
                // With no match a new entry is created. DataField is set in either case.
                if (setItemFilter == null) setItemFilter = new BoundFieldFilter();
                setItemFilter.DataField = filterBoundField.DataField;
                // Clearing first leaves exactly one filter on the field, the one just built.
                setItemFilter.Filters.Clear();
                setItemFilter.Filters.Add(filter);
                // The entry is added to BoundFieldsFilters only when it is not already there, so a
                // reused entry is not listed twice.
                if (-1 == BoundFieldsFilters.IndexOf(setItemFilter))
                {
                    BoundFieldsFilters.Add(setItemFilter);
                }
                this.filteringWindow.Hide();
                // Unlike the hierarchy path, this path binds the data again before refreshing.
                this.DataBind();
                this.InternalRefresh();
            }
        }
        /// <summary>
        /// Turns the basic view's checked list into a SetFilter that lists each unchecked value
        /// with state false; checked values are left out. The value type comes from the second
        /// ';'-separated part of filteringWindow.Tag. It is compared with Type.ToString() names
        /// such as "System.Double" or "System.Nullable`1[System.Double]". An unmatched type returns
        /// null.
        /// </summary>
        private IFilterBase SerializeBasicFilter()
        {
            // Items whose text equals the localized blanks or nulls caption stand for null values.
            string filterBlank = this.Localization.GetString(LocalizationNames.FilterItemsBlanksText);
            string filterNull = this.Localization.GetString(LocalizationNames.FilterItemsNullsText);
            string[] innerTag = ((string)this.filteringWindow.Tag).Split(';');
            // index counts the items so that the first list item, at position 0, is skipped.
            int index = 0;
            if ((innerTag[1] == typeof(double).ToString())
                || (innerTag[1] == typeof(Nullable<double>).ToString()))
            {
                SetFilter<Nullable<double>> filterItemNumber = new SetFilter<Nullable<double>>();
                foreach (CheckedListBoxItem item in this.filterCheckedListBox.Items)
                {
                    // With the post-increment the check sees 0 only for the first item, and index
                    // then moves on.
                    if (index++ != 0)
                    {
                        if (!item.IsChecked.Value)
                        {
                            object value = item.Tag;
                            // The match is on display text, not on Tag, so a blank or null entry
                            // becomes a null member of the set.
                            if (item.Text == filterBlank || item.Text == filterNull)
                            {
                                filterItemNumber.AddItem(null);
                                filterItemNumber.SetItemState(null, false);
                            }
                            else
                            {
                                double d = 0;
                                // The Tag text is parsed with the current culture, so a Tag of 3.5
                                // under a culture using '.' as separator comes back as 3.5. If
                                // parsing fails, d is 0, and the entry adds 0 to the set instead.
                                double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out d);
                                filterItemNumber.AddItem(d);
                                filterItemNumber.SetItemState(d, false);
                            }
                        }
                    }
                }
                return filterItemNumber;
            }
            else if ((innerTag[1] == typeof(bool).ToString())
                || (innerTag[1] == typeof(Nullable<bool>).ToString()))
            {
                SetFilter<Nullable<bool>> filterItemBool = new SetFilter<Nullable<bool>>();
                foreach (CheckedListBoxItem item in this.filterCheckedListBox.Items)
                {
                    if (index++ != 0)
                    {
                        if (!item.IsChecked.Value)
                        {
                            object value = item.Tag;
                            if (item.Text == filterBlank || item.Text == filterNull)
                            {
                                filterItemBool.AddItem(null);
                                filterItemBool.SetItemState(null, false);
                            }
                            else
                            {
                                bool d = false;
                                // bool.TryParse accepts "True" or "False" in any letter case; any
                                // other text yields false.
                                bool.TryParse(value.ToString(), out d);
                                filterItemBool.AddItem(d);
                                filterItemBool.SetItemState(d, false);
                            }
                        }
                    }
                }
                return filterItemBool;
            }
            else if ((innerTag[1] == typeof(DateTime).ToString())
                || (innerTag[1] == typeof(Nullable<DateTime>).ToString()))
            {
                SetFilter<Nullable<DateTime>> filterItemDate = new SetFilter<Nullable<DateTime>>();
                foreach (CheckedListBoxItem item in this.filterCheckedListBox.Items)
                {
                    if (index++ != 0)
                    {
                        if (!item.IsChecked.Value)
                        {
                            object value = item.Tag;
                            if (item.Text == filterBlank || item.Text == filterNull)
                            {
                                filterItemDate.AddItem(null);
                                filterItemDate.SetItemState(null, false);
                            }
                            else
                            {
                                DateTime d = DateTime.MinValue;
                                // A failed date parse leaves DateTime.MinValue as the value added.
                                DateTime.TryParse(value.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out d);
                                filterItemDate.AddItem(d);
                                filterItemDate.SetItemState(d, false);
                            }
                        }
                    }
                }
                return filterItemDate;
            }
            else if (innerTag[1] == typeof(string).ToString())
            {
                SetFilter<string> filterItemString = new SetFilter<string>();
                foreach (CheckedListBoxItem item in this.filterCheckedListBox.Items)
                {
                    if (index++ != 0)
                    {
                        if (!item.IsChecked.Value)
                        {
                            object value = item.Tag;
                            if (item.Text == filterBlank || item.Text == filterNull)
                            {
                                filterItemString.AddItem(null);
                                filterItemString.SetItemState(null, false);
                            }
                            else
                            {
                                // Strings go into the set as their Tag text, without parsing.
                                filterItemString.AddItem(value.ToString());
                                filterItemString.SetItemState(value.ToString(), false);
                            }
                        }
                    }
                }
                return filterItemString;
            }
            return null;
        }
        /// <summary>
        /// Turns the custom view into a FilterGroup of up to two conditions for the type named in
        /// filteringWindow.Tag: double, DateTime, or string for any other type. Combo position p
        /// becomes operator p-1, so position 3 saves operator 2, the inverse of
        /// LoadFilterFormCustomUI. A row on the Select placeholder or with nothing selected adds no
        /// condition, and the second row counts only when the first has one.
        /// </summary>
        private IFilterBase SerializeCustomFilter()
        {
            string[] innerTag = ((string)this.filteringWindow.Tag).Split(';');
            if ((innerTag[1] == typeof(double).ToString())
                || (innerTag[1] == typeof(Nullable<double>).ToString()))
            {
                FilterGroup<Nullable<double>> filter = new FilterGroup<Nullable<double>>();
                if (this.comboBoxFilters1.SelectedIndex > 0)
                {
                    NumericFilter filter1 = new NumericFilter();
                    // The cast binds before the minus, and enum minus int gives the enum value one
                    // lower, so the result equals casting position minus one.
                    filter1.ComparisonOperator = (NumericComparisonOperator)this.comboBoxFilters1.SelectedIndex - 1;
                    // A null-check operator stores a null value whatever the text box holds.
                    if (this.comboBoxFilters1.SelectedItem.ToString().ToLower().Contains("null"))
                    {
                        filter1.Value = null;
                    }
                    else
                    {
                        double value = 0;
                        // An unparseable entry saves 0, and so does the empty box that "#.##"
                        // shows for 0.
                        double.TryParse(this.textBoxValue1.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out value);
                        filter1.Value = value;
                    }
                    // The first condition is always added with AND. Only the second condition's
                    // operator joins the two.
                    filter.AddFilter(FilterOperator.AND, filter1);
                }

                // A second condition without a first is dropped.
                if (this.comboBoxFilters1.SelectedIndex > 0 && this.comboBoxFilters2.SelectedIndex > 0)
                {
                    NumericFilter filter2 = new NumericFilter();
                    filter2.ComparisonOperator = (NumericComparisonOperator)this.comboBoxFilters2.SelectedIndex - 1;
                    if (this.comboBoxFilters2.SelectedItem.ToString().ToLower().Contains("null"))
                    {
                        filter2.Value = null;
                    }
                    else
                    {
                        double value = 0;
                        double.TryParse(this.textBoxValue2.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out value);
                        filter2.Value = value;
                    }
                    // IsChecked == true treats an unchecked or indeterminate AND button as OR.
                    filter.AddFilter(this.radioButtonFilterAND.IsChecked == true ? FilterOperator.AND : FilterOperator.OR, filter2);
                }
                return filter;
            }
            else if ((innerTag[1] == typeof(DateTime).ToString())
                || (innerTag[1] == typeof(Nullable<DateTime>).ToString()))
            {
                FilterGroup<Nullable<DateTime>> filter = new FilterGroup<Nullable<DateTime>>();
                if (this.comboBoxFilters1.SelectedIndex > 0)
                {
                    DateTimeFilter filter1 = new DateTimeFilter();
                    filter1.ComparisonOperator = (DateTimeComparisonOperator)this.comboBoxFilters1.SelectedIndex - 1;
                    if (this.comboBoxFilters1.SelectedItem.ToString().ToLower().Contains("null"))
                    {
                        filter1.Value = null;
                    }
                    else
                    {
                        // The date editor's current value is saved as it is.
                        filter1.Value = this.dateTimeEditorValue1.Value;
                    }
                    filter.AddFilter(FilterOperator.AND, filter1);
                }

                if (this.comboBoxFilters1.SelectedIndex > 0 && this.comboBoxFilters2.SelectedIndex > 0)
                {
                    DateTimeFilter filter2 = new DateTimeFilter();
                    filter2.ComparisonOperator = (DateTimeComparisonOperator)this.comboBoxFilters2.SelectedIndex - 1;
                    if (this.comboBoxFilters2.SelectedItem.ToString().ToLower().Contains("null"))
                    {
                        filter2.Value = null;
                    }
                    else
                    {
                        filter2.Value = this.dateTimeEditorValue2.Value;
                    }
                    filter.AddFilter(this.radioButtonFilterAND.IsChecked == true ? FilterOperator.AND : FilterOperator.OR, filter2);
                }
                return filter;
            }
            else
            {
                FilterGroup<string> filter = new FilterGroup<string>();
                if (this.comboBoxFilters1.SelectedIndex > 0)
                {
                    StringFilter filter1 = new StringFilter();
                    filter1.ComparisonOperator = (StringFilterComparisonOperator)this.comboBoxFilters1.SelectedIndex - 1;
                    // String conditions keep the box text even for null-check and emptiness
                    // operators.
                    filter1.Value = this.textBoxValue1.Text;
                    filter.AddFilter(FilterOperator.AND, filter1);
                }

                if (this.comboBoxFilters1.SelectedIndex > 0 && this.comboBoxFilters2.SelectedIndex > 0)
                {
                    StringFilter filter2 = new StringFilter();
                    filter2.ComparisonOperator = (StringFilterComparisonOperator)this.comboBoxFilters2.SelectedIndex - 1;
                    filter2.Value = this.textBoxValue2.Text;
                    filter.AddFilter(this.radioButtonFilterAND.IsChecked == true ? FilterOperator.AND : FilterOperator.OR, filter2);
                }
                // With neither row set, the group is returned with no filters, and it still
                // replaces the previous filter of its target.
                return filter;
            }
        }
    }
}
