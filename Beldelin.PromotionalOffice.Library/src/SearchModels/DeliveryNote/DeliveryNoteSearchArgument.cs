/*
 * Builds preset search arguments for delivery notes. Each factory fills the inherited filter list
 * with the same three cancellation filters, picks a default, and can attach a restriction that
 * narrows results to one indent, invoice or article. The restricted factories all start from
 * CreateNonRestrictedDefaultAll, so a restricted search selects the All filter and shows canceled
 * and non-canceled notes alike. The advanced option object is created once per instance and
 * changed through its getter rather than replaced.
 */
using System.Text;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
    [System.Serializable]
    public class DeliveryNoteSearchArgument : SearchBaseArgument
    {
        /// <summary>
        /// Readonly and created with the argument, so the getter never returns null and callers set
        /// advanced options on this same instance.
        /// </summary>
        private readonly DeliveryNoteAdvancedSearchOption advancedSearchOption = new DeliveryNoteAdvancedSearchOption();

        /// <summary>
        /// Private so instances come only from the static factories, which are what populate
        /// FilterList and SelectedFilter.
        /// </summary>
        private DeliveryNoteSearchArgument()
        {
        }

        public DeliveryNoteAdvancedSearchOption AdvancedSearchOption
        {
            get
            {
                return advancedSearchOption;
            }
        }

        /// <summary>
        /// The default is the first entry, OnlyNotCanceled. SelectedFilter is an entry of
        /// FilterList, so the order of the three Add calls decides what indices 0 and 2 mean.
        /// </summary>
        public static DeliveryNoteSearchArgument CreateNonRestricted()
        {
            DeliveryNoteSearchArgument searchArgument = new DeliveryNoteSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("DeliveryNoteFilterOption_OnlyNotCanceled"));
            searchArgument.FilterList.Add(new FilterOptionItem("DeliveryNoteFilterOption_OnlyCanceled"));
            searchArgument.FilterList.Add(new FilterOptionItem("DeliveryNoteFilterOption_All"));
            searchArgument.SelectedFilter = searchArgument.FilterList[0];
            return searchArgument;
        }

        /// <summary>
        /// Same three filters in the same order, but index 2 selects All. The two lists are written
        /// out separately, so adding or reordering a filter in one factory must be repeated in the
        /// other or the indices pick different options.
        /// </summary>
        public static DeliveryNoteSearchArgument CreateNonRestrictedDefaultAll()
        {
            DeliveryNoteSearchArgument searchArgument = new DeliveryNoteSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("DeliveryNoteFilterOption_OnlyNotCanceled"));
            searchArgument.FilterList.Add(new FilterOptionItem("DeliveryNoteFilterOption_OnlyCanceled"));
            searchArgument.FilterList.Add(new FilterOptionItem("DeliveryNoteFilterOption_All"));
            searchArgument.SelectedFilter = searchArgument.FilterList[2];
            return searchArgument;
        }

        public static DeliveryNoteSearchArgument CreateIndentRestricted(long indentId, string indentNumberFull)
        {
            DeliveryNoteSearchArgument searchArgument = CreateNonRestrictedDefaultAll();

            // The restriction pairs a type tag and the id as text with a translation key and the
            // raw indent number for display; for example indentId 42 gives RestrictionValue "42".
            searchArgument.Restriction.RestrictionType = "Indent";
            searchArgument.Restriction.RestrictionValue = indentId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForIndent";
            searchArgument.Restriction.ShowTextNonTranslated = indentNumberFull;
            return searchArgument;
        }

        /// <summary>
        /// Renders the advanced options as "name = 'value'" lines, one per option; only the
        /// production-supplier setting is written here.
        /// </summary>
        protected internal override string GetAdvancedSearchOptionExceptionString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.ShowDeliveryNotesAtProductionSuppliers = '{0}'", AdvancedSearchOption.ShowDeliveryNotesAtProductionSuppliers));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Restricts by the invoice's PrimaryId and shows its InvoiceNumber as the untranslated
        /// text.
        /// </summary>
        public static DeliveryNoteSearchArgument CreateInvoiceRestricted(InvoiceSearchResultItem invoiceSearchResultItem)
        {
            DeliveryNoteSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Invoice";
            searchArgument.Restriction.RestrictionValue = invoiceSearchResultItem.PrimaryId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForInvoice";
            searchArgument.Restriction.ShowTextNonTranslated = invoiceSearchResultItem.InvoiceNumber;
            return searchArgument;
        }

        public static DeliveryNoteSearchArgument CreateArticleRestricted(ArticleSearchResultItem articleSearchResultItem)
        {
            DeliveryNoteSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Article";
            searchArgument.Restriction.RestrictionValue = articleSearchResultItem.ArticleId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForArticle";
            searchArgument.Restriction.ShowTextNonTranslated = articleSearchResultItem.MyArticleNumber;
            return searchArgument;
        }

        /// <summary>
        /// Reads IndentId and IndentNumberFull from the result item and delegates, so both
        /// overloads yield identical arguments.
        /// </summary>
        public static DeliveryNoteSearchArgument CreateIndentRestricted(IndentSearchResultItem indentSearchResultItem)
        {
           return  CreateIndentRestricted(indentSearchResultItem.IndentId,indentSearchResultItem.IndentNumberFull);
        }
    }
}
