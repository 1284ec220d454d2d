/*
 * Declares a single member, FromLacsId, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkLacsForAutomaticalInsert_GetByFromLacsIdParameter
    {
        FromLacsId
    }
}
