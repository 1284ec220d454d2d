/*
 * Names the columns of an advanced invoice row: ids and split number parts, dates, prices with
 * tax, customer and creator details, texts, and a TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum AdvancedInvoiceColumns
    {
        /// <summary>
        /// Members run from 0 to 39 in declared order, so inserting one renumbers every later
        /// member.
        /// </summary>
        AdvancedInvoiceId,
        IndentId,
        IndentNumberPrefix,
        /// <summary>
        /// Indent numbers and invoice numbers are each held as separate prefix, number and suffix
        /// columns.
        /// </summary>
        IndentNumber,
        IndentNumberSuffix,
        InvoiceNumberPrefix,
        InvoiceNumber,
        InvoiceNumberSuffix,
        DateInsert,
        UpdateTime,
        PaymentModeArray,
        IsClosed,
        HasBeenPrinted,
        IndentSellingPrice,
        AdvancedInvoiceValue,
        AdvancedInvoiceType,
        InvoiceSellingPrice,
        InvoiceSaleTaxPercent,
        InvoiceSellingPriceWithTax,
        InvoiceBereitsBezahlt,
        IsStorno,
        StornoInvoiceId,
        StornoInvoiceNumberFull,
        CustomerId,
        CustomerDebitorNumber,
        CustomerName,
        CustomerNameAffex,
        CustomerLanguageId,
        CustomerPhoneContactDetailId,
        CustomerPhoneContactDetailValue,
        CustomerSalesTax,
        CreatorId,
        CreatorFirstName,
        CreatorLastName,
        HeaderText,
        FooterText,
        CustomerText,
        OwnText,
        ExportDate,
        TIMESTAMP
    }
}
