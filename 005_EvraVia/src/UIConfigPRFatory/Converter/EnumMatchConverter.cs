using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvraVia.UIConfigPRFatory.Converter
{
    /// <summary>
    /// Visible (or true) while an enum value is one of the names in the parameter ("LiveBar",
    /// "NVRPath,LocalPath"); a checked toggle sets the first name back (App resource "EnumMatchConv").
    /// </summary>
    public class EnumMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bIsMatch = value != null && parameter != null &&
                Array.IndexOf(parameter.ToString().Split(','), value.ToString()) >= 0;
            if (targetType == typeof(Visibility))
            {
                return bIsMatch ? Visibility.Visible : Visibility.Collapsed;
            }
            return bIsMatch;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool bValue) || !bValue || parameter == null)
            {
                return Binding.DoNothing;
            }
            return Enum.Parse(targetType, parameter.ToString().Split(',')[0]);
        }
    }
}
