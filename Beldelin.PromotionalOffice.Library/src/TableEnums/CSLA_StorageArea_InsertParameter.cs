namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageArea_InsertParameter
    {
        /// <summary>
        /// There is no Timestamp or new-id member in this enum.
        /// </summary>
        StorageLocationId,
        Name,
        Notice,
    }
}
