using System.Windows;

namespace EvraVia.UIConfigPRFatory.Theme
{
    /// <summary>
    /// Attached theme names: Language holds the text ids of a themed element (for example
    /// "22,{4},23,{5}"), kept on the element for the theme to read.
    /// </summary>
    public static class Name
    {
        public static readonly DependencyProperty LanguageProperty = DependencyProperty.RegisterAttached(
            "Language", typeof(string), typeof(Name), new PropertyMetadata(null));

        public static string GetLanguage(DependencyObject objElement)
        {
            return (string)objElement.GetValue(LanguageProperty);
        }

        public static void SetLanguage(DependencyObject objElement, string sLanguage)
        {
            objElement.SetValue(LanguageProperty, sLanguage);
        }
    }
}
