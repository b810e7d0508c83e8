/*
 * Maps a bound value to true when it equals the converter parameter, and writes that parameter
 * back to the source when the target turns true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OpenRoadsQuadri.UI
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source value yields null rather than false.
            return value?.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false or null target returns Binding.DoNothing, so unchecking leaves the source
            // unchanged.
            return value?.Equals(true) != true ? Binding.DoNothing : parameter;
        }
    }
}
