/*
 * Describes one ordered article line: an article number, a decimal quantity with its unit, prices
 * and discount, an optional delivery window, flags, supplier and customer texts. Each position
 * owns a list of betterments of nearly the same shape. It also holds two relay lists, for selling
 * and buying, each entry a whole-number quantity with a selling price per unit.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.XmlSchemas {
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(Namespace = "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14", AnonymousType = false, IncludeInSchema = true)]
    public class TenderIndentImporterPositionData{
        public List<TenderIndentImporterBettermentData> BettermentList {get;set;}
        public string MyArticleNumber {get;set;}
        /// <summary>
        /// Unlike most numbers here, this is not nullable, so a missing quantity reads as 0. It is
        /// decimal, while relay quantities are int.
        /// </summary>
        public decimal Quantity{get;set;}
        public string QuantityUnit{get;set;}
        public decimal? BuyingPricePerUnit{get;set;}
        public decimal? SellingPricePerUnit {get;set;}
        public decimal? Discount {get;set;}
        /// <summary>
        /// Either date may be null, which leaves that end of the delivery window open.
        /// </summary>
        public DateTime? EarliestDeliveryDate{get;set;}
        public DateTime? LatestDeliveryDate{get;set;}
        public bool? DirectDispatch{get;set;}
        public bool? PrintPosition{get;set;}
        public bool? PrintPricePerUnit{get;set;}
        public bool? IsStockArticle{get;set;}
        public List<TenderIndentImporterRelayData> SellingRelayList  {get;set;}
        public List<TenderIndentImporterRelayData> BuyingRelayList  {get;set;}
        public string CustomerArticleName {get;set;}
        public string CustomerArticleDescription {get;set;}
        public string CustomerArticleTextIntern {get;set;}
        public string CustomerArticleTenderText {get;set;}
        public string CustomerArticleIndentText {get;set;}
        public string CustomerArticleDeliverynoteText {get;set;}
        public string SupplierName {get;set;}
    }
}
