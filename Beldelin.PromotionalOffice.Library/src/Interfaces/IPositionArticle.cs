/*
 * Contract for an article on a position. It gives read-only list, position and total prices for
 * buying and selling, plus margin, discount and supplier data, while colour, size and text sync
 * are settable.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IPositionArticle
    {
        long ArticleId { get; }
        string ArticleText1 { get; }
        decimal BuyingPriceList { get; }
        decimal BuyingPricePosition { get; }
        decimal BuyingPricePositionTotal { get; }
        long ColorId { get; set; }
        bool IsBetterment { get; }
        decimal Margin { get; }
        decimal SellingPrice { get; }
        /// <summary>
        /// The discount type is a bool and pairs with SellingPriceDiscountValue, the same shape
        /// IDiscount uses.
        /// </summary>
        bool SellingPriceDiscountType { get; }
        decimal SellingPriceDiscountValue { get; }
        decimal SellingPriceList { get; }
        decimal SellingPricePosition { get; }
        decimal SellingPricePositionTotal { get; }
        long SizeId { get; set; }
        long SupplierId { get; }
        string SupplierName { get; }
        bool SyncArticleText { get; set; }
    }
}
