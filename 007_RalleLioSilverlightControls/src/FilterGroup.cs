using System;
using System.Collections.Generic;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A list of filters joined left to right by AND/OR: the operator stored with each filter
    /// joins it to the result of those before it (the first one's operator is not used). An empty
    /// group lets every value pass.
    /// </summary>
    public class FilterGroup<T> : IFilterBase
    {
        private List<IFilterBase> filters = new List<IFilterBase>();
        private List<FilterOperator> operators = new List<FilterOperator>();

        public void AddFilter(FilterOperator filterOperator, IFilter<T> filter)
        {
            operators.Add(filterOperator);
            filters.Add(filter);
        }

        public int FiltersCount
        {
            get { return filters.Count; }
        }

        public IFilter<T> GetFilterAt(int index)
        {
            return (IFilter<T>)filters[index];
        }

        public FilterOperator GetOperatorAt(int index)
        {
            return operators[index];
        }

        public bool Evaluate(object value)
        {
            if (filters.Count == 0)
                return true;
            bool result = filters[0].Evaluate(value);
            for (int i = 1; i < filters.Count; i++)
            {
                if (operators[i] == FilterOperator.AND)
                    result = result && filters[i].Evaluate(value);
                else
                    result = result || filters[i].Evaluate(value);
            }
            return result;
        }
    }

    /// <summary>
    /// A set of values, each with a state: a listed value passes when its state is true; a value
    /// that is not listed passes.
    /// </summary>
    public class SetFilter<T> : IFilterBase
    {
        private Dictionary<object, bool> states = new Dictionary<object, bool>();
        private static readonly object NullKey = new object();

        public void AddItem(T item)
        {
            object key = Key(item);
            if (!states.ContainsKey(key))
                states[key] = true;
        }

        public void SetItemState(T item, bool state)
        {
            states[Key(item)] = state;
        }

        public bool Evaluate(object value)
        {
            bool state;
            if (value == DBNull.Value)
                value = null;
            try
            {
                return !states.TryGetValue(Key(value), out state) || state;
            }
            catch (Exception)
            {
                // a value that can't be read as T is not in the set
                return true;
            }
        }

        // values are compared as T's underlying type, null standing for itself
        private static object Key(object value)
        {
            if (value == null)
                return NullKey;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return value.ToString();
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
