/*
 * Settable discount pair: a bool type flag and a decimal value.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    public interface IDiscount
    {
        bool SellingPriceDiscountType { get; set; }
        decimal SellingPriceDiscountValue { get; set; }
    }
}
