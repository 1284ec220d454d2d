/*
 * Two special-price kinds: Direct (0) and PriceGroupSign (1).
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    public enum SpecialPriceTypeEnum
    {
        Direct,
        PriceGroupSign

    }
}
