/*
 * Contract holding three parallel text sets (supplier, customer and own), each with an article
 * name, description, intern text, document texts and its own Language, plus a text sync flag.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ILanguageEdit
    {
        /// <summary>
        /// The supplier set has a purchase-order text but no tender, packing-list or confirmation
        /// texts.
        /// </summary>
        string SupplierTextArticleName { get; set; }
        string SupplierTextArticleDescription { get; set; }
        string SupplierTextInternText { get; set; }
        string SupplierTextPurchaseOrderText { get; set; }
        Language SupplierTextLanguage { get; set; }
        /// <summary>
        /// The customer set has tender, packing-list and confirmation texts but no purchase-order
        /// text.
        /// </summary>
        string CustomerTextArticleName { get; set; }
        string CustomerTextArticleDescription { get; set; }
        string CustomerTextInternText { get; set; }
        string CustomerTextTenderPositionText { get; set; }
        string CustomerTextPackingListInvoiceText { get; set; }
        string CustomerTextIndentConfirmationText { get; set; }
        Language CustomerTextLanguage { get; set; }
        /// <summary>
        /// The own set is the only one that carries both the purchase-order text and all customer
        /// document texts.
        /// </summary>
        string OwnTextArticleName { get; set; }
        string OwnTextArticleDescription { get; set; }
        string OwnTextPurchaseOrderText { get; set; }
        string OwnTextInternText { get; set; }
        string OwnTextTenderPositionText { get; set; }
        string OwnTextPackingListInvoiceText { get; set; }
        string OwnTextIndentConfirmationText { get; set; }
        Language OwnTextLanguage { get; set; }

        bool SyncArticleText { get; set; }
    }
}
