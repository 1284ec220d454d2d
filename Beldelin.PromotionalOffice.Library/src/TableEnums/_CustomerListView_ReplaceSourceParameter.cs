/*
 * TargetIdArray is 0, SourceName 1, SourceIdOld 2 and SourceIdNew 3; the enum's name adds
 * Parameter to a StoredProcedures member.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum _CustomerListView_ReplaceSourceParameter
    {
        TargetIdArray,

        SourceName,

        SourceIdOld,

        SourceIdNew,
    }
}
