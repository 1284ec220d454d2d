/*
 * Builds collections of Language objects: a list filtered from the cultures .NET reports, and a
 * fixed list of six languages. CreateLanguageList gathers cultures of the requested types, orders
 * them by display name, keeps those that are also framework cultures and drops two ISO language
 * codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Beldelin.PromotionalOffice.Common
{
    [Serializable]
    public sealed class LanguageList : System.Collections.ObjectModel.Collection<Language>
    {
        private static LanguageList CreateLanguageList(System.Globalization.CultureTypes cultureTypes)
        {
            var langList = new LanguageList();
            CultureInfo[] cultures = CultureInfo.GetCultures(cultureTypes);
            var cultureDict = new SortedList<string, CultureInfo>();
            foreach (CultureInfo ci in cultures)
            {
                // When two cultures share a display name, the first one wins. The SortedList then
                // yields its entries ordered by display name, and that becomes the order of the
                // list.
                if (!cultureDict.ContainsKey(ci.DisplayName))
                {
                    cultureDict.Add(ci.DisplayName, ci);
                }
            }

            var list = new List<string>();
            // Only cultures whose names appear among the framework cultures pass the filter below,
            // so other culture types can narrow the result but never add cultures outside this
            // set.
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.FrameworkCultures))
            {
                list.Add(ci.Name);
            }

            foreach (var item in cultureDict)
            {
                if (list.Contains(item.Value.Name) && item.Value.TwoLetterISOLanguageName != "zh" && item.Value.TwoLetterISOLanguageName != "iv")
                {
                    langList.Add(new Language(item.Value));
                }
            }
            return langList;
        }

        public static LanguageList GetList(System.Globalization.CultureTypes cultureTypes)
        {
            return CreateLanguageList(cultureTypes);
        }

        public static LanguageList GetList()
        {
            return CreateLanguageList(System.Globalization.CultureTypes.FrameworkCultures);
        }

        public static Language GetLanguage(CultureInfo cultureInfo)
        {
            return Language.GetLanguage(cultureInfo.Name);
        }


        public static LanguageList GetOldList()
        {
            // Each string becomes a Language through the implicit operator before Add runs. The
            // list keeps the order written here and is not sorted.
            var langList = new LanguageList()
            {
                "de",
                "nl",
                "en",
                "fr",
                "es",
                "it"                  
            };
            return langList;
        }
    }
}
