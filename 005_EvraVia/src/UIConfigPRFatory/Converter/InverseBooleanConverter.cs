using System;
using System.Globalization;
using System.Windows.Data;

namespace EvraVia.UIConfigPRFatory.Converter
{
    /// <summary>
    /// Turns true into false and false into true (App resource "InverseBooleanConv").
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool bValue ? !bValue : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool bValue ? !bValue : value;
        }
    }
}
