/*
 * Lists two delete parameters: PositionId is 0 and Timestamp is 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Position_DeleteParameter
    {
        PositionId,
        Timestamp
    }
}
