/*
 * Holds the culture names that choose a language resource file; as compile-time constants, their
 * values are copied into any assembly that uses them.
 */
namespace CynoNia.Defines
{
    /// <summary>
    /// Culture names of the language resource files (StringResources.&lt;name&gt;.xaml).
    /// </summary>
    public static class LanguageString
    {
        /// <summary>
        /// Same value as Language_En, so the default and English give the same string.
        /// </summary>
        public const string Language_Default = "en";
        public const string Language_En = "en";
        public const string Language_Zh = "zh-cht";
        public const string Language_ZhCHS = "zh-chs";
        public const string Language_It = "it";
        public const string Language_Nl = "nl";
        public const string Language_Pl = "pl";
        public const string Language_De = "de";
        public const string Language_Fr = "fr";
        public const string Language_Es = "es";
        public const string Language_Ar = "ar";
        public const string Language_ArA = "ar-sa";
        /// <summary>
        /// Unlike the other entries, this value stops at the hyphen and has no region part.
        /// </summary>
        public const string Language_ArOther = "ar-";
    }
}
