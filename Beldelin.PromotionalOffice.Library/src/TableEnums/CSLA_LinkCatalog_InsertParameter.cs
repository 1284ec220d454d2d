/*
 * Enumerates the link-catalog insert parameters from OwnerId at 0 to NewLinkCatalogId at 5, with
 * NewTimestamp at 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkCatalog_InsertParameter
    {
        OwnerId,
        OwnerReferenceTypeId,
        CatalogId,
        Notice,
        NewTimestamp,
        NewLinkCatalogId
    }
}
