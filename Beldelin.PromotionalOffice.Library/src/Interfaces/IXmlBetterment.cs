/*
 * Contract for a betterment on an XML-built position. It has settable prices, discount, dispatch
 * and print flags, setup costs, customer texts and article number, read-only relay lists and
 * article id, and a supplier change.
 */
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IXmlBetterment
    {
        decimal BuyingPricePosition { get; set; }
        decimal SellingPricePosition { get; set; }
        decimal SellingPriceDiscountValue { get; set; }
        bool DirectDispatch { get; set; }
        bool PrintPosition { get; set; }
        bool PrintPositionOnlyPrice { get; set; }
        string SetupCostDescription { get; set; }
        /// <summary>
        /// Setup cost is held as separate EK and VK amounts that share one description.
        /// </summary>
        decimal SetupCostEK { get; set; }
        decimal SetupCostVK { get; set; }
        SmallRelayList SellingRelays { get; }
        SmallRelayList BuyingRelays { get; }
        long ArticleId { get; }
        string ArticleNumber { get; set; }
        /// <summary>
        /// Takes an ISupplier, which supplies the id, name, name affix and currency id.
        /// </summary>
        void ChangeSupplier(ISupplier supplier);
        string CustomerTextArticleName { get; set; }
        string CustomerTextArticleDescription { get; set; }
        string CustomerTextInternText { get; set; }
        string CustomerTextTenderPositionText { get; set; }
        string CustomerTextIndentConfirmationText { get; set; }
        string CustomerTextPackingListInvoiceText { get; set; }

    }
}
