using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Module.Report
{
    public enum ReportType
    {
        Empty = 0,
        ReportTemplate = 42,
        CustomerSummary = 2,
        SupplierSummary = 3,
        QuotationReport = 5,
        Production = 6,
        PurchaseOrder = 7,
        ArticleSummary =8,
        Invoice = 11,
        Indent = 15,
        StockReceipt = 17,
        PackingList = 33,
        DeliveryNote = 35,
        [Description("Gutschrift")]
        CreditNote = 37,
        IndentSummary = 38,
        Reminder = 39,
        InvoiceList = 40,
        AdvancedInvoice = 41,
        AdvancedInvoiceReminder = 43,
        TenderSummary = 44,
        CustomerInfoList = 45,
        CustomerAdvancedInfo = 46,
        IndentEmailReport,
        InvoiceAbstract,
        InvoiceWithoutFreeText,
        BorderedAdvancedInvoice,
        ArticleSearchResult,
        UsedForReporting,
        CustomerSearch,
        IndentSearchResultItem,
        IndentSearchResultList,
        InvoiceSearchResult,
        OrderOverview,
        PackingListOverview,
        StockReceiptOverview,
        Supplier,
        ListEntry,
        ListEntryExport,
        ExportList,
    }
}
