/*
 * Holds OwnerId at 0, PrimaryReferenceTypeId at 1 and SourceId at 2, the same values as the link
 * enum, yet it is a separate type that needs a cast to convert.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PMSColor_UnLinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId
    }
}
