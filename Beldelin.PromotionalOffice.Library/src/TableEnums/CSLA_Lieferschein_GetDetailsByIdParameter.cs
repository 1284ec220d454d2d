/*
 * Declares a single member, LieferscheinId, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Lieferschein_GetDetailsByIdParameter
    {
        LieferscheinId
    }
}
