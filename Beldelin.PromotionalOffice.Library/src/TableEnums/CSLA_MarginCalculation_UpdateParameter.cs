/*
 * Enumerates five update parameters, from MarginCalculationId at 0 to NewTIMESTAMP at 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_MarginCalculation_UpdateParameter
    {
        MarginCalculationId,
        TIMESTAMP,
        PositionTotalBuyingPrice,
        WantedMargin,
        NewTIMESTAMP
    }
}
