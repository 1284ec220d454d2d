/*
 * Enumerates six insert parameters, from FromLacsId at 0 to LinkLacsForAutomaticalInsertId at 5.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkLacsForAutomaticalInsert_InsertParameter
    {
        FromLacsId,
        ToLacsId,
        Quantity,
        ToArticleId,
        Timestamp,
        LinkLacsForAutomaticalInsertId
    }
}
