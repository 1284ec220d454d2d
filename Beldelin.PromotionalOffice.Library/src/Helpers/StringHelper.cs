/*
 * Converts between "[;]"-separated strings and row lists, builds person names and localized letter
 * greetings and address lines, and maps a few connecting words into five languages. GetArray and
 * CreateFromArray work in opposite directions: one splits a separated string into fixed-width
 * rows, the other joins items with the same separator. The salutation methods use the default
 * language when none is given and take their fixed wording from TranslatorClass.
 * GetStaticTranslation returns hard-coded words and falls back to English.
 */
using System;
using System.Collections;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Splits on "[;]" and groups the pieces into rows of columnCount items, dropping any
        /// leftover pieces that cannot fill a whole row. For example, "a[;]b[;]c[;]d[;]e" with
        /// columnCount 2 gives [[a,b],[c,d]], and "e" is lost. columnCount must be positive. An
        /// empty string splits into one empty piece, so columnCount 1 yields a single row holding
        /// "".
        /// </summary>
        public static ArrayList GetArray(string myString, int columnCount)
        {
            var retVal = new ArrayList();
            var resultArray = myString.Split(new string[] { "[;]" }, StringSplitOptions.None);

            // The loop condition only lets a row start when all of its columnCount pieces exist,
            // which is why a partial final row is skipped.
            for (var position = 0; position + columnCount <= resultArray.Length; position = position + columnCount)
            {
                var row = new ArrayList();
                for (var i = 0; i < columnCount; i++)
                {
                    row.Add(resultArray[position + i]);
                }

                retVal.Add(row);
            }
            return retVal;
        }


        /// <summary>
        /// Joins the items with "[;]" so that GetArray can split them again. Convert.ToString turns
        /// null items into empty strings. An item that itself contains "[;]" splits into extra
        /// pieces when it is read back.
        /// </summary>
        public static string CreateFromArray(this ArrayList array)
        {
            var result = string.Empty;
            var first = true;
            foreach (var item in array)
            {
                // Every item after the first is preceded by a separator, so ["", "a"] gives
                // "[;]a".
                if (!first)
                    result += "[;]";
                first = false;

                result += Convert.ToString(item);
            }

            return result;
        }

        /// <summary>
        /// Produces "last, first" when both parts are present, and otherwise returns the part that
        /// is present. For example, ("Ann", "Lee") gives "Lee, Ann", and ("", "Lee") gives "Lee".
        /// When firstName is empty, lastName is returned as given, even if it is null or empty.
        /// </summary>
        public static string CreateFullName(string firstName, string lastName)
        {
            string fullName;

            if (string.IsNullOrEmpty(firstName))
                fullName = lastName;
            else if (string.IsNullOrEmpty(lastName))
                fullName = firstName;
            else
                fullName = string.Format("{0}, {1}", lastName, firstName);

            return fullName;
        }

        /// <summary>
        /// Works the same way as CreateFullName, but puts the first name first and uses no comma,
        /// so ("Ann", "Lee") gives "Ann Lee".
        /// </summary>
        public static string CreateFullNameWithoutComma(string firstName, string lastName)
        {
            string fullName;

            if (string.IsNullOrEmpty(firstName))
                fullName = lastName;
            else if (string.IsNullOrEmpty(lastName))
                fullName = firstName;
            else
                fullName = string.Format("{0} {1}", firstName, lastName);

            return fullName;
        }

        /// <summary>
        /// A non-empty alternativSalutation replaces the whole greeting and gets a trailing comma.
        /// An empty lastName gives an empty string. Otherwise the greeting is the translated
        /// "DearMale" for GenderType.Male and "DearFemale" for every other gender value, followed
        /// by the salutation and last name and a comma. For example, with greeting text G,
        /// salutation "Dr." and last name "Lee", the result is "G Dr. Lee,".
        /// </summary>
        public static string CreateReportSalutation(string salutation, string lastName, GenderType gender, string alternativSalutation, Language language)
        {
            if (language == null)
               language = Language.GetLanguage(Language.DefaultLanguage.Culture.TwoLetterISOLanguageName);

            if (!string.IsNullOrEmpty(alternativSalutation))
            {
                return string.Format("{0},", alternativSalutation);
            }

            if (string.IsNullOrEmpty(lastName)) //also alternativ anrede
                return string.Empty;

            string retVal;

            if (gender == GenderType.Male)
            {
                retVal = TranslatorClass.GetLanguageString("DearMale", language);
            }
            else
            {
                retVal = TranslatorClass.GetLanguageString("DearFemale", language);
            }

            if (!string.IsNullOrEmpty(salutation))
            {
                retVal += string.Format(" {0}", salutation);
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                retVal += string.Format(" {0}", lastName);
            }
            
            retVal = string.Format("{0},", retVal);
	
            return retVal;
        }

        /// <summary>
        /// Uses initials in place of the first name when firstName is null or empty.
        /// </summary>
        public static string CreateReportAddressSalutation(string salutation, string firstName, string lastName, Language language, string initials)
        {
            if (!string.IsNullOrEmpty(firstName))
            {
                return CreateReportAddressSalutation(salutation, firstName, lastName, language);
            }
            else
            {
                return CreateReportAddressSalutation(salutation, initials, lastName, language);
            }
        }

        /// <summary>
        /// Builds an address line from the translated "ToHandle" text followed by the salutation,
        /// first name and last name, each separated by a space. A salutation with no names still
        /// gives an empty string. The language defaults in the same way as in
        /// CreateReportSalutation.
        /// </summary>
        public static string CreateReportAddressSalutation(string salutation, string firstName, string lastName, Language language)
        {
            if (language == null)
                language = Language.GetLanguage(Language.DefaultLanguage.Culture.TwoLetterISOLanguageName);

            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
                return string.Empty;

            string retVal = TranslatorClass.GetLanguageString("ToHandle", language);

            if (!string.IsNullOrEmpty(salutation))
            {
                string used = salutation;
                // These replacements only match exact, case-sensitive values. For example, "heer"
                // becomes "de heer" and "Herr" becomes "Herrn", while "herr" stays unchanged.
                if (used == "heer")
                {
                    used = "de heer";
                }
                if (used == "Herr")
                {
                    used = "Herrn";
                }
                retVal += string.Format(" {0}", used);
            }
            
            if (!string.IsNullOrEmpty(firstName))
            {
                retVal += string.Format(" {0}", firstName);
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                retVal += string.Format(" {0}", lastName);
            }

            return retVal;
        }

        public static string GetStaticTranslation(StaticTranslationTag tag, Language languages)
        {
            // A specific culture is reduced to its neutral two-letter language, so that the Equals
            // checks compare against the plain language objects.
            var language = languages.Culture.IsNeutralCulture ? languages : Language.GetLanguage(languages.Culture.TwoLetterISOLanguageName);
            switch (tag)
            {
                case StaticTranslationTag.mit:
                    if (language.Equals(Language.German))
                        return "mit";
                    if (language.Equals(Language.Dutch))
                        return "met";
                    if (language.Equals(Language.English))
                        return "with";
                    if (language.Equals(Language.French))
                        return "avec";
                    if (language.Equals(Language.Spanish))
                        return "con";
                    break;
                case StaticTranslationTag.auf:
                    if (language.Equals(Language.German))
                        return "auf";
                    if (language.Equals(Language.Dutch))
                        return "op";
                    if (language.Equals(Language.English))
                        return "on";
                    if (language.Equals(Language.French))
                        return "le";
                    if (language.Equals(Language.Spanish))
                        return "en";
                    break;
                case StaticTranslationTag.und:
                    if (language.Equals(Language.German))
                        return "und";
                    if (language.Equals(Language.Dutch))
                        return "en";
                    if (language.Equals(Language.English))
                        return "and";
                    if (language.Equals(Language.French))
                        return "et";
                    if (language.Equals(Language.Spanish))
                        return "y";
                    break;
            }
            // Runs for any language not matched above, by calling this method again with
            // Language.English.
            return GetStaticTranslation(tag, Language.English);
        }

        public enum StaticTranslationTag
        {
            mit,
            und,
            auf
        }
    }
}
