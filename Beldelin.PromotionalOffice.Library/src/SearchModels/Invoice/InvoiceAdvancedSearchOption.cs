/*
 * Holds optional advanced invoice criteria: a debitor number, article text and three nullable ids,
 * all null until a caller sets them.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
    [System.Serializable]
    public class InvoiceAdvancedSearchOption
    {
        public string DebitorNumber { get; set; }
        public long? IndentAgentId { get; set; }
        public long? CustomerSignId { get; set; }
        public long? CustomerSecondarySignId { get; set; }
        public string ArticleText { get; set; }
    }
}
