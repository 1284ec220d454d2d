/*
 * Declares six constants numbered 0 to 5 in declaration order, running from TargetId to
 * TenderBettermentIdArray.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderBettermentTenderDetails_CheckAndSetParameter
    {
        TargetId,
        PrimeryreferenceId,
        BettermentIds,
        PositionIds,
        DetailsIds,
        TenderBettermentIdArray,
    }
}
