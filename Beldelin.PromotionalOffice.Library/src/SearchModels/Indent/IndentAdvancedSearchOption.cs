/*
 * Holds the free-text and id criteria for an advanced indent search. The constructor starts every
 * text property as an empty string and the ids as null, so no text property is null on a fresh
 * instance; NumberRangeId is not set there but is null by default as well.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    [System.Serializable]
    public class IndentAdvancedSearchOption
    {
        public IndentAdvancedSearchOption()
        {
            AddressText = string.Empty;
            BettermentDetailName = string.Empty;
            DebitorNumber = string.Empty;
            SupplierName = string.Empty;
            ArticleText = string.Empty;
            CollectionInvoiceId = default(int?);
            ArticleNumbers = string.Empty;
            PaymentModeId = default(long?);
        }
        
        public int? CollectionInvoiceId { get; set; }
        public string ArticleText { get; set; }
        public string SupplierName { get; set; }
        public string DebitorNumber { get; set; }
        public string BettermentDetailName { get; set; }
        public string AddressText { get; set; }
        public string ArticleNumbers { get; set; }
        public long? PaymentModeId { get; set; }
        public Guid? NumberRangeId { get; set; }
    }
}
