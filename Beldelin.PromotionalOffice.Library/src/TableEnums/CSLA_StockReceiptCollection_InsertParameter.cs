/*
 * Declares eleven constants numbered 0 to 10. The last, NewTIMESTAMP, is written in upper case,
 * and Enum.ToString returns exactly that spelling.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StockReceiptCollection_InsertParameter
    {
        Notice,
        DeliveryReceiptNummer,
        PrimaryReferenceTypeId,
        TargetId,
        SupplierNameBackup,
        SupplierCreditNumber,
        StorageLocationId,
        StorageLocationNameBackup,
        OrderId,
        NewStockReceiptCollectionId,
        NewTIMESTAMP,
    }
}
