/*
 * Enumerates seven insert parameters with the values 0 to 6; OrderedAmount is 2, DeliveredAmount
 * is 3 and OriginalOrderedQuantity is 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkIndentPositionOrderPosition_InsertParameter
    {
        IndentPositionId,
        OrderPositionId,
        OrderedAmount,
        DeliveredAmount,
        OriginalOrderedQuantity,
        LinkIndentPositionOrderPositionId,
        Timestamp
    }
}
