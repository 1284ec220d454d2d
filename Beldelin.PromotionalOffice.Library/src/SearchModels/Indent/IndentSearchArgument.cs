/*
 * Builds preset search arguments for indents. CreateNonRestricted fills four filters (open,
 * closed, all, sample indents) with open as the default. Most restricted factories go through the
 * private CreateNonRestrictedDefaultAll, which reuses that list and moves the selection to All,
 * then set a restriction naming the source record: a tender, article, delivery note, invoice or
 * order. Customer restrictions instead keep the open-only default, and HistoryRestricted builds
 * its own single-filter list. The advanced option object lives as long as the argument and is
 * filled through its getter.
 */
using System.Text;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Library.SearchModels.Order;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    [System.Serializable]
    public class IndentSearchArgument : SearchBaseArgument
    {
        /// <summary>
        /// Created once per instance and never replaced; callers change its properties in place.
        /// </summary>
        private readonly IndentAdvancedSearchOption advancedSearchOption = new IndentAdvancedSearchOption();

        /// <summary>
        /// Private so the static factories are the only way to get an instance with a populated
        /// filter list.
        /// </summary>
        private IndentSearchArgument()
        {
        }

        public IndentAdvancedSearchOption AdvancedSearchOption
        {
            get
            {
                return advancedSearchOption;
            }
        }


        /// <summary>
        /// Index 0 is OnlyOpen. The other factories rely on All sitting at index 2, so inserting a
        /// filter before it changes their default.
        /// </summary>
        public static IndentSearchArgument CreateNonRestricted()
        {
            IndentSearchArgument searchArgument = new IndentSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("IndentFilterOption_OnlyOpen"));
            searchArgument.FilterList.Add(new FilterOptionItem("IndentFilterOption_OnlyClosed"));
            searchArgument.FilterList.Add(new FilterOptionItem("IndentFilterOption_All"));
            searchArgument.FilterList.Add(new FilterOptionItem("IndentFilterOption_OnlySampleIndents"));
            searchArgument.SelectedFilter = searchArgument.FilterList[0];
            return searchArgument;
        }

        /// <summary>
        /// Private parameterless variant; the public overload below adds a search string. It reuses
        /// CreateNonRestricted and only moves the selection, so both share one list definition.
        /// </summary>
        private static IndentSearchArgument CreateNonRestrictedDefaultAll()
        {
            IndentSearchArgument searchArgument = CreateNonRestricted();
            searchArgument.SelectedFilter = searchArgument.FilterList[2];
            return searchArgument;
        }

        /// <summary>
        /// Sets SearchString on top of the All selection; no restriction is attached.
        /// </summary>
        public static IndentSearchArgument CreateNonRestrictedDefaultAll(string searchString)
        {
            IndentSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.SearchString = searchString;
            return searchArgument;
        }

        public static IndentSearchArgument CreateCustomerRestricted(long customerId, string customerName)
        {
            // Starts from CreateNonRestricted, so a customer-restricted search selects OnlyOpen
            // rather than All, unlike the other restricted factories in this class.
            IndentSearchArgument searchArgument = CreateNonRestricted();

            // For example customerId 17 gives RestrictionValue "17"; the customer name only feeds
            // the untranslated display text.
            searchArgument.Restriction.RestrictionType = "Customer";
            searchArgument.Restriction.RestrictionValue = customerId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForCustomer";
            searchArgument.Restriction.ShowTextNonTranslated = customerName;
            return searchArgument;
        }

        public static IndentSearchArgument CreateTenderRestricted(long tenderId, string tenderNumberFull)
        {
            IndentSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Tender";
            searchArgument.Restriction.RestrictionValue = tenderId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForTender";
            searchArgument.Restriction.ShowTextNonTranslated = tenderNumberFull;
            return searchArgument;
        }

        /// <summary>
        /// Bypasses the shared filter list: the only filter is IndentHistory, selected at index 0.
        /// The indent number serves both as RestrictionValue and as display text, so no id is
        /// converted here.
        /// </summary>
        public static IndentSearchArgument HistoryRestricted(string indentNumber)
        {
            var searchArgument = new IndentSearchArgument();
            searchArgument.FilterList.Add(new FilterOptionItem("IndentFilterOption_IndentHistory"));
            searchArgument.SelectedFilter = searchArgument.FilterList[0];

            searchArgument.Restriction.RestrictionType = "HistorySearch";
            searchArgument.Restriction.RestrictionValue = indentNumber;
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForIndentHistory";
            searchArgument.Restriction.ShowTextNonTranslated = indentNumber;

            return searchArgument;
        }

        /// <summary>
        /// One line per advanced option in "name = 'value'" form; a null id and an empty string
        /// both appear as ''. Lines follow the order below, not the property order.
        /// </summary>
        protected internal override string GetAdvancedSearchOptionExceptionString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.ArticleText = '{0}'", AdvancedSearchOption.ArticleText));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.BettermentDetailName = '{0}'", AdvancedSearchOption.BettermentDetailName));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.DebitorNumber = '{0}'", AdvancedSearchOption.DebitorNumber));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.SupplierName = '{0}'", AdvancedSearchOption.SupplierName));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.CollectionInvoiceId = '{0}'", AdvancedSearchOption.CollectionInvoiceId));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.AddressText = '{0}'", AdvancedSearchOption.AddressText));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.ArticleNumbers = '{0}'", AdvancedSearchOption.ArticleNumbers));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.PaymentModeId = '{0}'", AdvancedSearchOption.PaymentModeId));
            stringBuilder.AppendLine(string.Format("AdvancedSearchOption.NumberRangeId = '{0}'", AdvancedSearchOption.NumberRangeId));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The restriction value is the ArticleId, while the display text comes from ArticleNumber.
        /// </summary>
        public static IndentSearchArgument CreateArticleRestricted(ArticleSearchResultItem articleSearchResultItem)
        {
            IndentSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Article";
            searchArgument.Restriction.RestrictionValue = articleSearchResultItem.ArticleId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForArticle";
            searchArgument.Restriction.ShowTextNonTranslated = articleSearchResultItem.ArticleNumber;
            return searchArgument;
        }

        /// <summary>
        /// Delegates to the id-and-name overload, so it also keeps the OnlyOpen default.
        /// </summary>
        public static IndentSearchArgument CreateCustomerRestricted(CustomerSearchResultItem customerSearchResultItem)
        {
            return CreateCustomerRestricted(customerSearchResultItem.CustomerId,customerSearchResultItem.Name);
        }

        /// <summary>
        /// Restricts to the indents of one delivery note by its PrimaryId; the display text is the
        /// note's LieferscheinNumber.
        /// </summary>
        public static IndentSearchArgument Create(DeliveryNoteSearchResultItem deliveryNoteSearchResultItem)
        {
            IndentSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "DeliveryNote";
            searchArgument.Restriction.RestrictionValue = deliveryNoteSearchResultItem.PrimaryId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForDeliveryNote";
            searchArgument.Restriction.ShowTextNonTranslated = deliveryNoteSearchResultItem.LieferscheinNumber;
            return searchArgument;
        }

        /// <summary>
        /// Invoice items restrict as "Invoice"; every other reference type is treated as
        /// "AdvancedInvoice".
        /// </summary>
        public static IndentSearchArgument Create(InvoiceSearchResultItem invoiceSearchResultItem)
        {
            // RestrictionValue is PrimaryId for both restriction types, so only the type tag
            // separates invoice from advanced invoice; for example PrimaryReferenceType.Invoice
            // with PrimaryId 5 gives type "Invoice" and value "5".
            IndentSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = invoiceSearchResultItem.PrimaryReferenceType == PrimaryReferenceType.Invoice ? "Invoice" : "AdvancedInvoice";
            searchArgument.Restriction.RestrictionValue = invoiceSearchResultItem.PrimaryId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForInvoice";
            searchArgument.Restriction.ShowTextNonTranslated = invoiceSearchResultItem.InvoiceNumber;
            return searchArgument;
        }

        /// <summary>
        /// The order restriction uses OrderId as the value and OrderNumber as the display text.
        /// </summary>
        public static IndentSearchArgument Create(OrderSearchResultItem orderSearchResultItem)
        {
            IndentSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
            searchArgument.Restriction.RestrictionType = "Order";
            searchArgument.Restriction.RestrictionValue = orderSearchResultItem.OrderId.ToString();
            searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForOrder";
            searchArgument.Restriction.ShowTextNonTranslated = orderSearchResultItem.OrderNumber;
            return searchArgument;
        }
    }
}
