/*
 * Builds preset search arguments for invoices. Two factories fill the same five filters (open,
 * closed, storno only, all without storno, all) and differ only in the selected index, 0 or 4. The
 * restricted factories start from the All variant and add a restriction by customer, indent,
 * article, document kind or related items. CreateOnlyOpenExported and CreateOnlyOpenInvoices build
 * one-entry lists instead, so their filter cannot be switched to another option. Overloads taking
 * result items read the id and display text from the item and delegate to the id-based versions.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
    [System.Serializable]
    public class InvoiceSearchArgument : SearchBaseArgument
    {
        /// <summary>
        /// Created with the argument and exposed read-only; criteria are set on its properties.
        /// </summary>
        private readonly InvoiceAdvancedSearchOption advancedSearchOption = new InvoiceAdvancedSearchOption();

        /// <summary>
        /// Private so every instance comes from a factory that has filled FilterList and
        /// SelectedFilter.
        /// </summary>
        private InvoiceSearchArgument()
        {
        }

        public InvoiceAdvancedSearchOption AdvancedSearchOption
        {
            get
            {
                return advancedSearchOption;
            }
        }


        /// <summary>
        /// Selects index 0, OnlyOpen.
        /// </summary>
        public static InvoiceSearchArgument CreateNonRestricted()
        {
            InvoiceSearchArgument searchArgument = new InvoiceSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyOpen"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyClosed"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyStorno"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_AllWithoutStorno"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_All"));
            searchArgument.SelectedFilter = searchArgument.FilterList[0];
            return searchArgument;
        }

        /// <summary>
        /// A list with OnlyOpenExported as its only filter, selected at index 0; no restriction is
        /// set.
        /// </summary>
        public static InvoiceSearchArgument CreateOnlyOpenExported()
        {
            InvoiceSearchArgument searchArgument = new InvoiceSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyOpenExported"));
            searchArgument.SelectedFilter = searchArgument.FilterList[0];
            return searchArgument;
        }
        

        /// <summary>
        /// Same list as CreateNonRestricted in the same order, with index 4 being All. The lists
        /// are written out separately, so a filter added to one must go into the other at the same
        /// position; inserting a sixth filter before All would move All to index 5 and leave index
        /// 4 selecting AllWithoutStorno.
        /// </summary>
        public static InvoiceSearchArgument CreateNonRestrictedDefaultAll()
        {
            InvoiceSearchArgument searchArgument = new InvoiceSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyOpen"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyClosed"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyStorno"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_AllWithoutStorno"));
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_All"));
            searchArgument.SelectedFilter = searchArgument.FilterList[4];
            return searchArgument;
        }

        /// <summary>
        /// Unlike the indent customer restriction, this one starts from the All selection.
        /// </summary>
        public static InvoiceSearchArgument CreateCustomerRestricted(long customerId, string customerName)
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Customer";
            searchArgument.Restriction.RestrictionValue = customerId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForCustomer";
            searchArgument.Restriction.ShowTextNonTranslated = customerName;
            return searchArgument;
        }

        public static InvoiceSearchArgument CreateIndentRestricted(long indentId, string indentNumberFull)
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Indent";
            searchArgument.Restriction.RestrictionValue = indentId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForIndent";
            searchArgument.Restriction.ShowTextNonTranslated = indentNumberFull;
            return searchArgument;
        }

        /// <summary>
        /// Restrictions by document kind carry no value: RestrictionValue and the display text are
        /// empty strings, and only the type tag and translation key distinguish them.
        /// </summary>
        public static InvoiceSearchArgument CreateOnlyInvoices()
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "ShowOnlyInvoices";
            searchArgument.Restriction.RestrictionValue = string.Empty;
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForOnlyInvoices";
            searchArgument.Restriction.ShowTextNonTranslated = string.Empty;
            return searchArgument;
        }


        /// <summary>
        /// Shares the translation key with CreateOnlyInvoices; only RestrictionType
        /// "ShowOnlyAdvancedInvoice" sets it apart.
        /// </summary>
        public static InvoiceSearchArgument CreateOnlyAdvancedInvoice()
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "ShowOnlyAdvancedInvoice";
            searchArgument.Restriction.RestrictionValue = string.Empty;
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForOnlyInvoices";
            searchArgument.Restriction.ShowTextNonTranslated = string.Empty;
            return searchArgument;
        }

        public static InvoiceSearchArgument CreateOnlyCreditNote()
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "ShowOnlyCreditNote";
            searchArgument.Restriction.RestrictionValue = string.Empty;
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForOnlyCreditNote";
            searchArgument.Restriction.ShowTextNonTranslated = string.Empty;
            return searchArgument;
        }

        /// <summary>
        /// infoText is shown untranslated beside the article key; the result-item overload passes
        /// MyArticleNumber.
        /// </summary>
        public static InvoiceSearchArgument CreateArticleRestricted(long articleId, string infoText)
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Article";
            searchArgument.Restriction.RestrictionValue = articleId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForArticle";
            searchArgument.Restriction.ShowTextNonTranslated = infoText;
            return searchArgument;
        }

        public static InvoiceSearchArgument CreateArticleRestricted(ArticleSearchResultItem articleSearchResultItem)
        {
            return CreateArticleRestricted(articleSearchResultItem.ArticleId, articleSearchResultItem.MyArticleNumber);
        }

        public static InvoiceSearchArgument CreateCustomerRestricted(CustomerSearchResultItem customerSearchResultItem)
        {
            return CreateCustomerRestricted(customerSearchResultItem.CustomerId, customerSearchResultItem.Name);
        }

        public static InvoiceSearchArgument CreateIndentRestricted(IndentSearchResultItem indentSearchResultItem)
        {
            return CreateIndentRestricted(indentSearchResultItem.IndentId, indentSearchResultItem.IndentNumberFull);
        }

        /// <summary>
        /// RestrictionValue is not set here; the item's Identifier goes into RestrictionObject
        /// instead.
        /// </summary>
        public static InvoiceSearchArgument CreateAllRelatedFiltered(InvoiceSearchResultItem invoiceSearchResultItem)
        {
            InvoiceSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "AllRelatedSearch";
            // The key is built from the enum name, for example PrimaryReferenceType.Invoice gives
            // "AllRelatedItemsForSearchForInvoice", so each reference type maps to its own key.
            searchArgument.Restriction.ShowTextTranslated = string.Format("AllRelatedItemsForSearchFor{0}", invoiceSearchResultItem.PrimaryReferenceType); ;
            searchArgument.Restriction.ShowTextNonTranslated = invoiceSearchResultItem.InvoiceNumber;
            searchArgument.Restriction.RestrictionObject = invoiceSearchResultItem.Identifier;
            return searchArgument;
        }

        /// <summary>
        /// Combines a one-entry OnlyOpen filter list with the ShowOnlyInvoices restriction used by
        /// CreateOnlyInvoices, so both the open state and the document kind are fixed.
        /// </summary>
        public static InvoiceSearchArgument CreateOnlyOpenInvoices()
        {
            InvoiceSearchArgument searchArgument = new InvoiceSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("InvoiceFilterOption_OnlyOpen"));
            searchArgument.SelectedFilter = searchArgument.FilterList[0];
            searchArgument.Restriction.RestrictionType = "ShowOnlyInvoices";
            searchArgument.Restriction.RestrictionValue = string.Empty;
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForOnlyInvoices";
            searchArgument.Restriction.ShowTextNonTranslated = string.Empty;
           return searchArgument;
        }
    }
}
