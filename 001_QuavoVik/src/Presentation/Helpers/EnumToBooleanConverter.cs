using System;
using System.Globalization;
using System.Windows.Data;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Converts an enum to a boolean
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This throws when value is null. The parameter must be the enum value itself, not its
            // name, or Equals is false.
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unchecked radio button writes nothing back, so only the checked button sets the
            // enum value.
            if (!value.Equals(true))
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            return parameter;
        }
    }
}
