/*
 * Ten counter kinds numbered implicitly from 0 (Supplier) to 9 (Customer), so inserting a member
 * shifts the values of every later member.
 */
namespace Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement
{
    public enum NumberRangeCounterTypeEnum
    {
        Supplier,
        StorageArea,
        CreditNote,
        SalesOrder,
        PurchaseOrder,
        Offer,
        PackingList,
        Invoice,
        DeliveryNote,
        Customer
    }
}
