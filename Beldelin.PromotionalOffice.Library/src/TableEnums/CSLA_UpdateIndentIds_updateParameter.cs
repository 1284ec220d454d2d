/*
 * Declares two constants, OldIntendId valued 0 and NewIntendId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_UpdateIndentIds_updateParameter
    {
        OldIntendId,
        NewIntendId,
    }
}
