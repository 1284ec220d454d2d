/*
 * Declares two constants, StorageLocationId valued 0 and CountryId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageLocation_GetCountryIdParameter
    {
        StorageLocationId,
        CountryId,
    }
}
