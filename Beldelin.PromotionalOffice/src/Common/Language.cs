/*
 * Wraps a CultureInfo as an application language identified by its culture name, such as "de" or
 * "en". Instances come from GetLanguage, the named static properties, or implicit conversion from
 * a string. Each of these builds a new object, so equality goes by culture and not by reference.
 * The culture name is also the string form, the serialized form and the value
 * LanguageTypeConverter produces for strings, and ordering compares culture names.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

namespace Beldelin.PromotionalOffice.Common
{
    [Serializable]
    [TypeConverter(typeof (LanguageTypeConverter))]
    public class Language :
        IComparable,
        IConvertible,
        ISerializable
    {
        /// <summary>
        /// Yields the culture name, so German becomes "de". A null Language makes the member access
        /// throw NullReferenceException.
        /// </summary>
        public static implicit operator string(Language language)
        {
            return language.LanguageName;
        }

        /// <summary>
        /// Lets a culture name stand wherever a Language is expected, as in GetOldList in
        /// LanguageList. The name is resolved through GetLanguage like any other lookup.
        /// </summary>
        public static implicit operator Language(string lang)
        {
            return Language.GetLanguage(lang);
        }

        // the following constructor is for internal use only
        internal Language(CultureInfo cultureInfo)
        {
            Guard.IsNotNull(cultureInfo, "cultureInfo");
            Culture = cultureInfo;
        }

        /// <summary>
        /// Deserialization constructor that rebuilds the culture from the name GetObjectData stored
        /// under "CultureName".
        /// </summary>
        internal Language(SerializationInfo info, StreamingContext context)
        {
            String cultureName = info.GetString("CultureName");
            Culture = CultureInfo.GetCultureInfo(cultureName);
        }

        /// <summary>
        /// Returns a language from its culture name
        /// </summary>
        public static Language GetLanguage(string cultureName)
        {
            try
            {
                // CultureInfo.GetCultureInfo returns a cached read-only culture, so repeated
                // lookups of one name share a CultureInfo even though each Language object is new.
                return new Language(CultureInfo.GetCultureInfo(cultureName));
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(String.Format("Language {0} not found.", cultureName));
            }
        }

        /// <summary>
        /// Returns the language's unique name (Culturename)
        /// </summary>
        public string LanguageName
        {
            get { return Culture.Name; }
        }

        /// <summary>
        /// Gets the CultureInfo represented by the Language.
        /// </summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Follows the current thread's culture, so threads with different cultures see different
        /// defaults. The value is rebuilt from the culture name on every read.
        /// </summary>
        public static Language DefaultLanguage
        {
            get { return Language.GetLanguage(Thread.CurrentThread.CurrentCulture.Name); }
            // Changes the culture of the calling thread only, which also changes what the getter
            // returns on that thread.
            private set { Thread.CurrentThread.CurrentCulture = value.Culture; }
        }

        /// <summary>
        /// Each named language is built from a two-letter code and created anew on every read, so
        /// compare it with == or Equals rather than by reference.
        /// </summary>
        public static Language Dutch
        {
            get { return Language.GetLanguage("nl"); }
        }

        public static Language German
        {
            get { return Language.GetLanguage("de"); }
        }

        public static Language Empty
        {
            get { return Language.GetLanguage(""); }
        }

        /// <summary>
        /// Two nulls are equal, and a null on only one side is unequal; otherwise Equals decides by
        /// culture. The casts to object make the null tests compare references instead of calling
        /// this operator again.
        /// </summary>
        public static bool operator ==(Language lang1, Language lang2)
        {
            if ((object)lang1 == null && (object)lang2 == null)
            {
                return true;
            }
            return (object)lang1 != null && lang1.Equals(lang2);
        }

        public static bool operator !=(Language lang1, Language lang2)
        {
            return !(lang1 == lang2);
        }

        public static Language English
        {
            get { return Language.GetLanguage("en"); }
        }

        /// <summary>
        /// Returns the language name translated to the current culture.
        /// </summary>
        public string LanguageNameTranslated
        {
            get { return Culture.DisplayName; }
        }

        public static Language French
        {
            get { return Language.GetLanguage("fr"); }
        }

        public static Language Spanish
        {
            get { return Language.GetLanguage("es"); }
        }
        
        public static Language Italian
        {
            get { return Language.GetLanguage("it"); }
        }

        #region IComparable Members

        /// <summary>
        /// Orders by culture name using string.CompareTo, which compares culture-sensitively under
        /// the current culture. A string argument is compared directly as a name, and any other
        /// object, including null, yields 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            Language lang;
            if (obj is Language)
            {
                lang = (Language)obj;
                return LanguageName.CompareTo(lang.LanguageName);
            }
            String stringToCheck = obj as string;
            if (stringToCheck != null)
            {
                return LanguageName.CompareTo(stringToCheck);
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Returns true for another Language or a CultureInfo with an equal culture, and false for
        /// anything else, including null. Equality with a CultureInfo holds only in this direction,
        /// because CultureInfo.Equals accepts only CultureInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            Language lang;
            if (obj is Language)
            {
                lang = (Language)obj;
                return lang.Culture.Equals(Culture);
            }
            CultureInfo info = obj as CultureInfo;
            if (info != null)
            {
                return info.Equals(Culture);
            }
            return false;
        }

        /// <summary>
        /// Hashes the same culture that Equals compares, so equal languages give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return Culture.GetHashCode();
        }

        #region ISerializable Members

        /// <summary>
        /// Stores only the culture name, which the serialization constructor turns back into a
        /// CultureInfo.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CultureName", this.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        /// <summary>
        /// CultureInfo.ToString returns the culture name, so this matches LanguageName.
        /// </summary>
        public override string ToString()
        {
            return Culture.ToString();
        }

        /// <summary>
        /// Reports Object so that IConvertible callers do not treat a Language as a primitive type.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignores the provider because the culture name is the same under any format culture, so
        /// GetObjectData gets the plain name even though it passes the invariant culture.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return Culture.Name;
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new NotImplementedException();
        }
    }
}
