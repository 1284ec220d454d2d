/*
 * Builds a read-only list pairing each value of enum T with a translated display name.
 * GetEnumBindingList asks the CSLA data portal for the list, DataPortal_Fetch adds one pair per
 * enum value while the list is briefly writable, and GetDescription picks the text handed to the
 * translator. Remove(T) drops a value with the same unlock and relock.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    [Serializable]
    public class POEnumBindingListBase<T> : NameValueListBase<T, string>
    {
        protected POEnumBindingListBase()
        {
        }
        public static POEnumBindingListBase<T> GetEnumBindingList()
        {
            // The criteria carries typeof(T), which is the enum that DataPortal_Fetch enumerates.
            return DataPortal.Fetch<POEnumBindingListBase<T>>(new EnumBindingListCriteria(typeof(T)));
        }
        private class EnumBindingListCriteria
        {
            public EnumBindingListCriteria(Type type)
            {
                ObjectType = type;
            }
            public Type ObjectType { get; private set; }
        }
        [RunLocal]
        protected override void DataPortal_Fetch(object criteria)
        {
            EnumBindingListCriteria enumBindingListCriteria = (EnumBindingListCriteria)criteria;
            // Add is refused while IsReadOnly is true, so the flag is cleared for filling and set
            // again afterwards.
            IsReadOnly = false;
            var translator = DefaultApplicationContext.Current.GetService<Module.Translator.ITranslatorModule>();
            foreach (T value in Enum.GetValues(enumBindingListCriteria.ObjectType))
            {
                Add(new NameValuePair(value, translator.GetLanguageString(GetDescription(value))));
            }
            IsReadOnly = true;
        }
        private static string GetDescription(object enumname)
        {
            if (enumname == null)
            {
                throw new ArgumentNullException("enumname");
            }
            FieldInfo fi = typeof(T).GetField(enumname.ToString());
            // A DescriptionAttribute's text wins; without one, the member's own name becomes the
            // translation key.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            string desc;
            if (attributes.Length > 0)
            {
                desc = attributes[0].Description;
            }
            else
            {
                desc = Enum.GetName(typeof(T), enumname);
            }
            return desc;
        }
        public void Remove(T removeValue)
        {
            NameValuePair removeitem = null;
            foreach (var item in this)
            {
                if (item.Key.Equals(removeValue))
                {
                    // If a key matched more than once, the last match is the one removed.
                    removeitem = item;
                }
            }
            if (removeitem != null)
            {
                IsReadOnly = false;
                Remove(removeitem);
                IsReadOnly = true;
            }
        }
    }
}
