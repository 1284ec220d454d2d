/*
 * Enumerates four insert parameters, from PositionTotalBuyingPrice at 0 to MarginCalculationId at
 * 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_MarginCalculation_InsertParameter
    {
        PositionTotalBuyingPrice,
        WantedMargin,
        TIMESTAMP,
        MarginCalculationId
    }
}
