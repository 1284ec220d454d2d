/*
 * Lists two delete parameters: MarginCalculationId is 0 and TIMESTAMP is 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_MarginCalculation_DeleteParameter
    {
        MarginCalculationId,
        TIMESTAMP
    }
}
