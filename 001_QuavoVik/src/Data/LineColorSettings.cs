/*
 * Keeps the ten chart line colours, whose defaults come in pairs of a dark and a light shade, and
 * converts each colour to and from six hex digits for storage. Only red, green and blue are
 * stored, so a colour read back is always fully opaque.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms;

namespace QuavoVik.Data
{
    internal class LineColorSettings
    {
        private readonly Color[] _colors;

        public LineColorSettings()
        {
            _colors = new[]
            {
                Colors.Blue, Colors.LightBlue,
                Colors.Green, Colors.LightGreen,
                Colors.Red, Colors.Pink,
                Colors.Brown, Colors.Orange,
                Colors.Black, Colors.Gray
            };
        }

        /// <summary>
        /// Valid indexes are 0 to 9, matching the ten default colours.
        /// </summary>
        public Color GetColor(int index)
        {
            return _colors[index];
        }

        public void SetColor(int index, Color color)
        {
            _colors[index] = color;
        }

        public IEnumerable<Color> LineColors
        {
            get
            {
                return _colors;
            }
        }

        /// <summary>
        /// The text needs at least six hex digits, and any characters after the first six are
        /// ignored. For example, "FF0010" gives R 255, G 0, B 16.
        /// </summary>
        public static Color ReadColor(string colorText)
        {
            byte r = byte.Parse(colorText.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(colorText.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(colorText.Substring(4, 2), NumberStyles.HexNumber);
            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Writes each channel as two uppercase hex digits, so R 255, G 0, B 16 becomes "FF0010".
        /// </summary>
        public static string WriteColor(Color color)
        {
            return $"{color.R:X2}{color.G:X2}{color.B:X2}";
        }
    }
}
