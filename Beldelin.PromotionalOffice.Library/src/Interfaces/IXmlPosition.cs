/*
 * Contract for one position on an XML-created tender or indent. Article number, supplier data,
 * delivery dates, prices, discount, quantity, stock flag and print and dispatch flags are
 * settable, as are the customer texts. Identity and type flags are read-only. Betterments can be
 * added and the supplier swapped.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IXmlPosition
    {       
        string ArticleNumber { get; set; }      
        string SupplierCurrencyDialogSign { get; set; }      
        /// <summary>
        /// The latest and earliest delivery dates are plain DateTime values, and both can be set.
        /// </summary>
        DateTime LatestDeliveryDate { get; set; }       
        decimal SellingPricePosition { get; set; }       
        Quantity Quantity { get; set; }       
        string SupplierName { get; set; }       
        DateTime EarlyDeliveryDate { get; set; }       
        decimal BuyingPricePosition { get; set; }     
        decimal SellingPriceDiscountValue { get; set; }       
        bool DirectDispatch { get; set; }        
        bool PrintPosition { get; set; }        
        bool PrintPositionOnlyPrice { get; set; }      
        bool IsStockArticle { get; set; }   
        SmallRelayList SellingRelays { get; }
        SmallRelayList BuyingRelays { get; }
        long ArticleId { get; }
        /// <summary>
        /// Read-only, along with ArticleId and the expense and production flags.
        /// </summary>
        long LinkArticleColorSizeId { get; }
        bool IsExpense { get; }
        bool IsProductionArticle { get; }
        string CustomerTextArticleName { get; set; }
        string CustomerTextArticleDescription { get; set; }
        string CustomerTextInternText { get; set; }
        string CustomerTextTenderPositionText { get; set; }
        string CustomerTextIndentConfirmationText { get; set; }
        string CustomerTextPackingListInvoiceText { get; set; }


        /// <summary>
        /// Takes a LacsID and returns the new IXmlBetterment, so the caller can set its prices and
        /// texts.
        /// </summary>
        IXmlBetterment AddNewBetterment(long lacsId);
        void ChangeSupplier(ISupplier supplier);
    }
}
