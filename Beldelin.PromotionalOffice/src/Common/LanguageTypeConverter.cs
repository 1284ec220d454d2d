using System;
using System.ComponentModel;
using System.Globalization;

namespace Beldelin.PromotionalOffice.Common
{
    /// <summary>
    /// Turns strings, CultureInfo and Language into Language, and Language into its culture name
    /// string.
    /// </summary>
    public class LanguageTypeConverter : TypeConverter
    {
        public LanguageTypeConverter()
            : base()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(Language) || sourceType == typeof(CultureInfo))
            {
                return true;
            }
            bool retVal = base.CanConvertFrom(context, sourceType);
            if (sourceType == typeof(string))
            {
                return true;
            }
            return retVal;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Allowed so ConvertTo can hand back the Language itself.
            if (destinationType == typeof(object))
            {
                return true;
            }
            if(destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A Language passes through unchanged; strings and cultures go through
        /// Language.GetLanguage, so an unknown name throws instead of giving null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is Language)
            {
                return value;
            }
            if (value is CultureInfo)
            {
                return LanguageList.GetLanguage((value as CultureInfo));
            }
            if (value is string)
            {
                return Language.GetLanguage(value as string);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// The string branch casts and reads the name, so the value must be a non-null Language or
        /// this throws.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(object))
            {
                return value;
            }
            if(destinationType == typeof(string))
            {
                return ((Language)value).LanguageName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Creates an instance of the type that this <see cref="T:System.ComponentModel.TypeConverter"/> is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="propertyValues">An <see cref="T:System.Collections.IDictionary"/> of new property values.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> representing the given <see cref="T:System.Collections.IDictionary"/>, or null if the object cannot be created. This method always returns null.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="propertyValues"/> is null.</exception>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            //New objects are immutable in our world
            return base.CreateInstance(context, propertyValues);
        }
    }
}
