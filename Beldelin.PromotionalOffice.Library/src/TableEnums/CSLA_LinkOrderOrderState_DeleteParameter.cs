/*
 * Declares a single member, LinkOrderOrderStateId, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkOrderOrderState_DeleteParameter
    {
        LinkOrderOrderStateId
    }
}
