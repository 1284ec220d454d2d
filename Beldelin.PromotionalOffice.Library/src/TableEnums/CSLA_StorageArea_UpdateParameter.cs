/*
 * Declares six constants numbered 0 to 5, from StorageLocationId through Timestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageArea_UpdateParameter
    {
        StorageLocationId,
        StorageAreaId,
        Name,
        IsActiv,
        Notice,
        Timestamp,
    }
}
