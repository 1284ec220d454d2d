/*
 * Holds the per-language ProductGroupText children of a product group and looks them up by
 * Language or by culture string. The duplicate-language rule on each item relies on GetText
 * returning the first match. Items arrive either from a reader, one per row, or through data
 * binding via AddNewCore.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [System.Serializable]
    public class ProductGroupTextCollection : BusinessBindingListBase<ProductGroupTextCollection, ProductGroupText>
    {
        private ProductGroupTextCollection()
        {
            // use factory methods instead
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }
        protected override object AddNewCore()
        {
            // A new row starts with the default language and empty texts, so the Required rules
            // flag it until it is filled in, and it is also flagged if the default language is
            // already present.
            ProductGroupText item = ProductGroupText.CreateNew(Language.DefaultLanguage, @"", @"");
            Add(item);
            return item;
        }

        public ProductGroupText this[Language culture]
        {
            // Unlike the string indexer, which returns null when nothing matches, this passes the
            // lookup result through Guard.IsNotNull.
            get { return Guard.IsNotNull(GetText(culture)); }
        }

        public ProductGroupText this[string culture]
        {
            get
            {
                foreach (var text in this)
                {
                    if (text.Language == Language.GetLanguage(culture))
                        return text;
                }
                return null;
            }
        }

        private void Child_Fetch(SafeDataReader reader)
        {
            // suspend event
            var raiseListChangedEvents = RaiseListChangedEvents;
            // List-changed notifications are switched off during the bulk load, and the earlier
            // setting is restored afterwards.
            RaiseListChangedEvents = false;
            while (reader.Read())
            {
                Add(ProductGroupText.Load(reader));
            }
            // resume event
            RaiseListChangedEvents = raiseListChangedEvents;
        }
        public ProductGroupText GetText(Language language)
        {
            Guard.IsNotNull(language, "language");

            // Returns the earliest item whose Language equals the argument, or null if there is
            // none.
            foreach (var item in Items)
            {
                if (item.Language.Equals(language))
                    return item;
            }
            return null;
        }

        internal static ProductGroupTextCollection CreateNew()
        {
            return DataPortal.CreateChild<ProductGroupTextCollection>();
        }

        internal static ProductGroupTextCollection Load(SafeDataReader reader)
        {
            return DataPortal.FetchChild<ProductGroupTextCollection>(reader);
        }
    }
}
