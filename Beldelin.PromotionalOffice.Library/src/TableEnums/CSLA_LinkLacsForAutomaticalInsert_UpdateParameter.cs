/*
 * Holds the same six names as the insert enum, but LinkLacsForAutomaticalInsertId moves to the
 * front, which raises every other member's value by one.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkLacsForAutomaticalInsert_UpdateParameter
    {
        LinkLacsForAutomaticalInsertId,
        FromLacsId,
        ToLacsId,
        Quantity,
        ToArticleId,
        Timestamp
    }
}
