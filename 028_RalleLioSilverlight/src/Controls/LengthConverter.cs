using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A class to convert length to other values
    /// </summary>
    public class LengthConverter : TypeConverter
    {
        /// <summary>
        /// Maps each unit suffix to pixels per unit. The static constructor fills it once and
        /// nothing writes it afterwards. No suffix is the tail of another, so the order of
        /// enumeration cannot change which one matches.
        /// </summary>
        private static Dictionary<string, double> UnitToPixelConversions;

        #region ' Static Constructor '

        /// <summary>
        /// Everything is based on 96 px per inch, so a centimetre is 96/2.54 ≈ 37.795 px and a
        /// point is 96/72 ≈ 1.333 px.
        /// </summary>
        static LengthConverter()
        {
            Dictionary<string, double> conversions = new Dictionary<string, double>();
            conversions.Add("px", 1);
            conversions.Add("in", 96);
            conversions.Add("cm", 96.0 / 2.54);
            conversions.Add("pt", 96.0 / 72.0);
            UnitToPixelConversions = conversions;
        }

        #endregion ' Static Constructor '

        #region ' Public Methods '

        /// <summary>
        /// Checks whether a converter can convert an object from some source type
        /// </summary>
        /// <param name="typeDescriptorContext">The context</param>
        /// <param name="sourceType">The source type</param>
        /// <returns>
        /// Boolean value indicating whether the converter can convert
        /// the specified source type
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext typeDescriptorContext, Type sourceType)
        {
            // Accepts the 16-, 32- and 64-bit integers, signed and unsigned, plus Single, Double,
            // Decimal and String. Byte, SByte, Char, Boolean and every other type code return
            // false.
            switch (Type.GetTypeCode(sourceType))
            {
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.String:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }

        }

        /// <summary>
        /// Converts the value from some type to double
        /// </summary>
        /// <param name="typeDescriptorContext">The context</param>
        /// <param name="cultureInfo">The culture info</param>
        /// <param name="source">The source</param>
        /// <returns>
        /// Converted value
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext typeDescriptorContext, System.Globalization.CultureInfo cultureInfo, object source)
        {
            // A null source throws NotSupportedException rather than yielding zero or NaN.
            if (source == null)
            {
                var sNull = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} can not be converted from null.", this.GetType().Name, "null");
                throw new NotSupportedException(sNull);
            }

            string s = source as string;

            if (s != null)
            {
                // The match ignores case, so "auto" and "AUTO" also give NaN, which ConvertTo
                // writes back as "Auto".
                if (string.Compare(s, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return double.NaN;
                }

                string sValue = s;
                double scale = 1.0;
                // The suffix match is ordinal and case-sensitive, and the first match sets the
                // scale and strips the suffix. With no match the scale stays 1, so bare numbers
                // are pixels. For example, "2in" gives scale 96 and text "2", so the result is
                // 192. "12PT" keeps its suffix and fails to parse.
                foreach (KeyValuePair<string, double> pair in UnitToPixelConversions)
                {
                    if (sValue.EndsWith(pair.Key, StringComparison.Ordinal))
                    {
                        scale = pair.Value;
                        sValue = s.Substring(0, sValue.Length - pair.Key.Length);
                        break;
                    }
                }

                // Parsing follows the supplied culture, for example in its decimal separator. A
                // FormatException is rethrown with a message naming this converter and the
                // original text, suffix included.
                try
                {
                    return (scale * Convert.ToDouble(sValue, cultureInfo));
                }
                catch (FormatException)
                {
                    string sError = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} is unable to convert '{1}' to a {2}.", new object[] { this.GetType().Name, s, "Double" });

                    throw new FormatException(sError);
                }
            }

            // Non-string sources are converted with the culture and without any unit scaling.
            return (Convert.ToDouble(source, cultureInfo));
        }

        /// <summary>
        /// Checks whether a converter can convert an object to some destination type
        /// </summary>
        /// <param name="typeDescriptorContext">The context</param>
        /// <param name="destinationType">The destination type</param>
        /// <returns>
        /// Boolean value indicating whether the converter can convert
        /// the specified type to the destination one
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext typeDescriptorContext, Type destinationType)
        {
            // String is always accepted. Otherwise the destination must be a type a double can be
            // assigned to, such as double or object.
            return TypeConverters.CanConvertTo<double>(destinationType);
        }

        /// <summary>
        /// Converts from double to some other type
        /// </summary>
        /// <param name="typeDescriptorContext">The context</param>
        /// <param name="cultureInfo">The culture info</param>
        /// <param name="value">The value</param>
        /// <param name="destinationType">The destination type</param>
        /// <returns>The converted value</returns>
        public override object ConvertTo(ITypeDescriptorContext typeDescriptorContext, System.Globalization.CultureInfo cultureInfo, object value, Type destinationType)
        {
            // Only the double-to-string case is handled here. NaN becomes "Auto", and any other
            // value is formatted with the culture and no unit, so 192 becomes "192", not "2in".
            // Every other case goes to TypeConverters.ConvertTo, which returns the value unchanged
            // when it is assignable.
            if (value is double)
            {
                double num = (double)value;
                if (destinationType == typeof(string))
                {
                    return (!NumericExtensions.IsNaN(num)) ? Convert.ToString(num, cultureInfo) : "Auto";
                }
            }

            return TypeConverters.ConvertTo(this, value, destinationType);
        }

        #endregion ' Public Methods '
    }

    /// <summary>
    /// Generic helpers for converters. They only check assignability and never change how a value
    /// is represented.
    /// </summary>
    internal static class TypeConverters
    {
        /// <summary>
        /// A null type throws. String is always accepted. Otherwise T must be assignable from
        /// sourceType, so for T = double, a source of double passes and a source of int does not.
        /// </summary>
        internal static bool CanConvertFrom<T>(Type sourceType)
        {
            if (sourceType == null)
            {
                throw new ArgumentNullException("sourceType");
            }

            if (sourceType == typeof(string))
            {
                return true;
            }
            else
            {
                return typeof(T).IsAssignableFrom(sourceType);
            }
        }

        /// <summary>
        /// Returns the value unchanged only when it already is a T. Anything else, null included,
        /// throws NotSupportedException naming the value's full type or "(null)".
        /// </summary>
        internal static object ConvertFrom<T>(TypeConverter converter, object value)
        {
            if (value is T)
            {
                return value;
            }

            throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} is unable to convert '{1}'.", new object[] { converter.GetType().Name, (value != null) ? value.GetType().FullName : "(null)" }));
        }

        /// <summary>
        /// A null type throws. String is always accepted. Otherwise T must be assignable to the
        /// destination, so double passes for object but not for int.
        /// </summary>
        internal static bool CanConvertTo<T>(Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (destinationType == typeof(string))
            {
                return true;
            }

            return destinationType.IsAssignableFrom(typeof(T));
        }

        internal static object ConvertTo(TypeConverter converter, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            // Null is returned as null for reference types. Null headed for a value type falls
            // through to the throw below.
            if (value == null && !destinationType.IsValueType)
            {
                return null;
            }

            // The value is returned as it is, with no conversion. A boxed 5.0 asked for as object
            // returns 5.0, while the same value asked for as int throws NotSupportedException.
            if ((value != null) && destinationType.IsAssignableFrom(value.GetType()))
            {
                return value;
            }

            throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} is unable to convert '{1}' to {2}.", new object[] { converter.GetType().Name, (value != null) ? value.GetType().FullName : "(null)", destinationType.Name }));
        }
    }
}
