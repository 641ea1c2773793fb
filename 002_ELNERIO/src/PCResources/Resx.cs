using System.Globalization;
using System.Resources;
using TELRINEX.Common.Clss;

namespace PCResources
{
    /// <summary>
    /// The plug-in's texts, in English, with the language's own where it has one.
    /// </summary>
    public static class Resx
    {
        private static readonly ResourceManager strings = new ResourceManager("PCResources.Strings", typeof(Resx).Assembly);

        /// <summary>
        /// The text of the key in the language (English, Deutsch or 中文); an empty language means
        /// the one in the settings. A key without a text gives the key.
        /// </summary>
        public static string GetString(string key, string language = "")
        {
            if (string.IsNullOrEmpty(language))
            {
                language = TELRINEXSettings.ReadSettings()?.Language;
            }
            CultureInfo culture;
            switch (language)
            {
                case "Deutsch":
                    culture = CultureInfo.GetCultureInfo("de");
                    break;
                case "中文":
                    culture = CultureInfo.GetCultureInfo("zh");
                    break;
                default:
                    culture = CultureInfo.InvariantCulture;
                    break;
            }
            return strings.GetString(key, culture) ?? key;
        }
    }
}
