/*
 * Defines a named filter option and a typed list for it. Each item stores a filter name that
 * serves as the translation key and as the item's id, plus an availability flag that starts true.
 * The list subclass adds no members of its own.
 */
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument
{
    [System.Serializable]
    public class FilterOptionItem : Models.DisposableBusinessBase<FilterOptionItem>
    {
        #region member variables

        private string filterName = string.Empty;
        
        private bool filterAvailable = true;

        #endregion

        public FilterOptionItem(string filterName)
        {
            this.filterName = filterName;
            // Marks the item as a child object, matching its use as an entry inside a list.
            MarkAsChild();
        }
        public string FilterName
        {
            get
            {
                return filterName;
            }
            set
            {
                filterName = value;
            }
        }

        /// <summary>
        /// Translated on every read by passing the name as the key; nothing is cached here.
        /// </summary>
        public string FilterNameTranslated
        {
            get { return TranslatorClass.GetLanguageString(filterName); }
        }

        public bool FilterAvailable
        {
            get
            {
                return filterAvailable;
            }
            set
            {
                filterAvailable = value;
            }
        }

        /// <summary>
        /// The name is the identity, so two items with the same filter name have equal ids.
        /// </summary>
        protected override object GetIdValue()
        {
            return filterName;
        }
    }

    [System.Serializable]
    public class FilterOptionList : Models.DisposableBusinessListBase<FilterOptionList, FilterOptionItem>
    {
    }
}
