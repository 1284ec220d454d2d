/*
 * Describes one changed field as an old and a new string, with a label built from two translation
 * keys. simpleCompareValues compares two values and adds an item to the given list only when they
 * differ. ChangedName translates both keys on every read and joins them with " - ", and ToString
 * writes "label: old ->new".
 */
using System;
using System.ComponentModel;

using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class ChangedDataItem
    {
        private readonly string changedNamePrefix;
        private readonly string changedNameSuffix;
        private readonly string oldValue;
        private readonly string newValue;

        public string ChangedName
        {
            get
            {
                // For prefix key P and suffix key S this gives "<translation of P> - <translation
                // of S>", recomputed on every call.
                return string.Format("{0} - {1}", TranslatorClass.GetLanguageString(changedNamePrefix), TranslatorClass.GetLanguageString(changedNameSuffix));
            }
        }
        public string OldValue
        {
            get { return oldValue; }
        }
        public string NewValue
        {
            get { return newValue; }
        }

        public ChangedDataItem(string changedNamePrefix, string changedNameSuffix,string oldValue, string newValue)
        {
            this.changedNamePrefix = changedNamePrefix;
            this.changedNameSuffix = changedNameSuffix;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public override string ToString()
        {
            // No space follows the arrow, so old 5 and new 7 give "label: 5 ->7".
            return ChangedName + ": " + oldValue + " ->" + newValue;
        }



        public static void simpleCompareValues<T>(T firstString, T lastString, BindingList<ChangedDataItem> changedDataItemList, string labelPrefix, string labelSuffix) where T : IComparable
        {
            // Uses Equals, not CompareTo; firstString must be non-null. For example, 5 and 7 add
            // an item with "5" and "7", while 5 and 5 add nothing.
            if (!firstString.Equals(lastString))
            {
                changedDataItemList.Add(new ChangedDataItem(labelPrefix, labelSuffix, firstString.ToString(), lastString.ToString()));
            }
        }
       
    }
}
