using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// The languages the program has texts for: English, the neutral resources, and each
    /// Properties\Resources.&lt;code&gt;.resx it ships.
    /// </summary>
    public static class Languages
    {
        private static ReadOnlyCollection<LanguageTemplate> _languagesList;

        /// <summary>
        /// English first; the ends of the list are marked IsFirst and IsLast.
        /// </summary>
        public static ReadOnlyCollection<LanguageTemplate> LanguagesList
        {
            get
            {
                if (_languagesList == null)
                {
                    List<LanguageTemplate> languages = new List<LanguageTemplate>
                        {
                            new LanguageTemplate("English", "English", "en", "en-US"),
                            new LanguageTemplate("German", "Deutsch", "de", "de-DE"),
                        };
                    languages[0].IsFirst = true;
                    languages[languages.Count - 1].IsLast = true;
                    _languagesList = new ReadOnlyCollection<LanguageTemplate>(languages);
                }
                return _languagesList;
            }
        }

        /// <summary>
        /// The language with the ISO code, English when the code is unknown or empty.
        /// </summary>
        public static LanguageTemplate GetLanguage(string isoCode)
        {
            foreach (LanguageTemplate language in LanguagesList)
                if (String.Equals(language.ISOCode, isoCode, StringComparison.OrdinalIgnoreCase))
                    return language;
            return LanguagesList[0];
        }
    }
}
