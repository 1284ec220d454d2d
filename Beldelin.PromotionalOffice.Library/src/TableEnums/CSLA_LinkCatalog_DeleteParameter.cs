/*
 * Lists two delete parameters, LinkCatalogId at 0 and TimeStamp at 1, and ToString returns
 * TimeStamp with a capital S.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkCatalog_DeleteParameter
    {
        LinkCatalogId,
        TimeStamp
    }
}
