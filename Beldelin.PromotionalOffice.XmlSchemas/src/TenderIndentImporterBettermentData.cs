/*
 * Describes one betterment attached to a position through its BettermentList. Each betterment has
 * its own article number, prices, discount, setup cost, print and dispatch flags, supplier and
 * customer texts. It repeats most position fields but has no quantity, unit, delivery dates or
 * stock flag. Nullable values stay null when unset, which keeps an absent value apart from zero or
 * false.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.XmlSchemas {
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(Namespace = "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14", AnonymousType = false, IncludeInSchema = true)]
    public class TenderIndentImporterBettermentData{
        public string MyArticleNumber {get;set;}
        public decimal? BuyingPricePerUnit{get;set;}
        public decimal? SellingPricePerUnit {get;set;}
        public decimal? Discount {get;set;}
        public bool? DirectDispatch{get;set;}
        public bool? PrintPosition{get;set;}
        public bool? PrintPricePerUnit{get;set;}
        public string SetupCostDescription {get;set;}
        public decimal? SetupCostBuyingPrice {get;set;}
        public decimal? SetupCostSellingPrice {get;set;}
        /// <summary>
        /// Both relay lists have no initializer, so they are null until assigned.
        /// </summary>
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
