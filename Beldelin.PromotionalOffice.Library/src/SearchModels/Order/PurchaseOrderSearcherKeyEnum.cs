/*
 * Keys for purchase order search, ranging from supplier name and creditor number to closed and
 * state checks.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    public enum PurchaseOrderSearcherKeyEnum
    {
        SupplierName,
        CreditorNumber,
        IsClosed,
        HasState,
        HasNotState
    }
}
