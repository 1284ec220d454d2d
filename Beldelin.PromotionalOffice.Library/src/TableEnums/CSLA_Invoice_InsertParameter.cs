/*
 * Enumerates the invoice insert parameters with the values 0 to 22 in declaration order, starting
 * with InvoiceNumberPrefix at 0. ToString returns each name with its exact casing, so
 * hasBeenPrinted and stornoInvoiceId keep their lowercase first letter. NewTimestamp (21) and
 * NewInvoiceId (22) close the list.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Invoice_InsertParameter
    {
        InvoiceNumberPrefix,
        InvoiceNumberSuffix,
        SellingPrice,
        StorageLocationId,
        StorageLocationNameBackup,
        CreatorId,
        CreatorFirstName,
        CreatorLastName,
        CustomerLanguageId,
        AgentLanguageId,
        InvoiceSuccessor,
        PaymentTotal,
        hasBeenPrinted,
        SellingPriceWithTax,
        LieferscheinIds,
        IsStorno,
        stornoInvoiceId,
        stornoInvoiceNumberString,
        AdvanceInvoiceUsedSellingPriceTotal,
        AdvanceInvoiceUsedSellingPriceWithTaxTotal,
        DateInsert,
        NewTimestamp,
        NewInvoiceId
    }
}
