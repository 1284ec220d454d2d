/*
 * Declares two constants, OldIndentPositionId valued 0 and NewIndentPositionId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_UpdateIndentPositionIds_updateParameter
    {
        OldIndentPositionId,
        NewIndentPositionId,
    }
}
