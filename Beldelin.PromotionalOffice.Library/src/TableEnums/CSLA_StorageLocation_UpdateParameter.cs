/*
 * Declares five constants numbered 0 to 4, from StorageLocationId to IsDefault.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageLocation_UpdateParameter
    {
        StorageLocationId,
        Timestamp,
        IsActiv,
        Name,
        IsDefault,
    }
}
