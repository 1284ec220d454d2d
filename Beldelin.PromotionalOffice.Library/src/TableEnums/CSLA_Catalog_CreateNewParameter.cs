/*
 * Parameters for creating a catalog. CatalogId is placed after Timestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Catalog_CreateNewParameter
    {
        Show,
        PrimaryReferenceTypeId,
        Timestamp,
        CatalogId
    }
}
