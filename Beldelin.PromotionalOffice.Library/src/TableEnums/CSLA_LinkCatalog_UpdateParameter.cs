/*
 * Enumerates six update parameters with the values 0 to 5, in which Timestamp (1) and NewTimestamp
 * (4) are separate members.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkCatalog_UpdateParameter
    {
        LinkCatalogId,
        Timestamp,
        CatalogId,
        Notice,
        NewTimestamp,
        NewLinkCatalogId
    }
}
