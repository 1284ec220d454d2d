/*
 * Declares 57 constants numbered 0 to 56, from InvoiceId to ExportDate, each value set only by its
 * position.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum InvoiceColumns
    {
        InvoiceId,
        InvoiceNumberPrefix,
        InvoiceNumber,
        InvoiceNumberSuffix,
        DateInsert,
        BuyingPrice,
        SellingPrice,
        IsClosed,
        HeaderText,
        FooterText,
        CustomerText,
        OwnText,
        UpdateTime,
        WishDeliveryDate,
        StorageLocationId,
        CustomerId,
        DebitorNumber,
        CustomerName,
        CustomerNameAffex,
        CustomerCreditTotal,
        CreatorId,
        CreatorFirstName,
        CreatorLastName,
        AgentId,
        AgentFirstName,
        AgentLastName,
        DeliveryTermId,
        Show,
        Description,
        /// <summary>
        /// Six contact kinds each take an id member followed by a value member, running from Phone
        /// at 29 and 30 to HomePage at 39 and 40.
        /// </summary>
        PhoneContactDetailId,
        PhoneValue,
        FaxContactDetailId,
        FaxValue,
        MobilContactDetailId,
        MobilValue,
        SkypeContactDetailId,
        SkypeValue,
        EMailContactDetailId,
        EMailValue,
        HomePageContactDetailId,
        HomePageValue,
        CustomerLanguage,
        AgentLanguage,
        /// <summary>
        /// TIMESTAMP sits at 43, not last; the dispatch members and every later one follow it, so
        /// inserting a member before it shifts them all.
        /// </summary>
        TIMESTAMP,
        DispatchTypeId,
        DispatchTypeShow,
        DispatchTypeUpdateTime,
        hasBeenPrinted,
        BereitsBezahlt,
        SellingPriceWithTax,
        GutschriftSumme,
        GutschriftSummeBrutto,
        LieferscheinIds,
        IsStorno,
        stornoInvoiceId,
        stornoInvoiceNumberString,
        /// <summary>
        /// ExportDate has no trailing comma, so appending a member needs one added here first.
        /// </summary>
        ExportDate
    }
}
