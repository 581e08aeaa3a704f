using System;
using System.Globalization;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Converts colours to and from their HTML notation.
    /// </summary>
    public static class ColorUtility
    {
        /// <summary>
        /// Reads "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        /// <param name="html">The colour in HTML notation.</param>
        public static Color FromHtml(string html)
        {
            string hex = html.TrimStart('#');
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            if (hex.Length != 8)
            {
                throw new FormatException("Not an HTML colour: " + html);
            }
            uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        /// <summary>
        /// Writes "#RRGGBB"; HTML colours have no alpha.
        /// </summary>
        /// <param name="color">The colour.</param>
        public static string ToHtml(Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
    }
}
