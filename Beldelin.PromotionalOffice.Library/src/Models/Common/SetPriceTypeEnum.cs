namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    public enum SetPriceTypeEnum
    {
        /// <summary>
        /// Extra Line can be used to set complete
        /// </summary>
        SetCompletePrice,
        /// <summary>
        /// This and the two members below act on the position discounts rather than on the set's
        /// complete price.
        /// </summary>
        SetPositionDiscoutsTo,
        AddPercentValueToPositionDiscounts,
        RaisePositionDiscounts
    }
}
