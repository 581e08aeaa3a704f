/*
 * Converts a DateTimeData or a boxed DateTime into text for a binding, and parses text back into a
 * DateTime. When the value is a DateTimeData, its own Culture is used instead of the binding
 * culture. A converter parameter, when given, is used as the format string.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Provides custom formatting by applying IFormatProvider.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value,
                      Type targetType,
                      object parameter,
                      CultureInfo culture)
        {
            DateTimeData data = value as DateTimeData;
            // This is the fallback used when the value is null, so a null binding shows the
            // current time.
            DateTime date = DateTime.Now;
            if (data != null)
                date = data.Date;
            else
            {
                if (value != null)
                {
                    Type t = value.GetType();
                    date = (DateTime)value;
                }
                if (parameter != null)
                    return date.ToString(parameter.ToString(), culture);
                else return date.ToString(culture);
            }

            // Without a format parameter, a set Culture gives a string in that Culture, and
            // no Culture returns the DateTime itself.
            if ((parameter == null) && (data.Culture != null))
                return date.ToString(data.Culture);
            else if ((parameter == null) && (data.Culture == null))
                return date;
            // This line is reached only with a format parameter. For example, the format "dd MMM"
            // with a null Culture formats with the current culture.
            return date.ToString(parameter.ToString(), data.Culture);
        }

        public object ConvertBack(object value,
                                Type targetType,
                                object parameter,
                                CultureInfo culture)
        {
            string val = value.ToString();
            DateTime date;

            // Text that does not parse is returned unchanged instead of raising an error.
            if (DateTime.TryParse(val, out date))
                return date;
            else
                return value;
        }

        #endregion
    }
}
