using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using CynoNia.Model.Wins;

namespace EvraVia.UIConfigPRFatory.Font
{
    /// <summary>
    /// Passes theme values to the view without changing their text or font: a colour text or
    /// colour bound to a brush property becomes a brush, every other value is given as it is.
    /// </summary>
    public class DynFontNotConvConverter : IValueConverter
    {
        #region Properties
        /// <summary>
        /// Path of the font pool entry in the theme file.
        /// </summary>
        public string XPath { get; set; }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (targetType != null && typeof(Brush).IsAssignableFrom(targetType))
                {
                    if (value is string sColor && sColor.Length > 0)
                    {
                        return new BrushConverter().ConvertFromString(sColor);
                    }
                    if (value is Color objColor)
                    {
                        return new SolidColorBrush(objColor);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
