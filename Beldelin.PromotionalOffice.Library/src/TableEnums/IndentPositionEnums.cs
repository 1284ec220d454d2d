/*
 * Declares fourteen constants numbered 0 to 13 and marks the enum obsolete, so any use draws a
 * compiler warning whose message points to IndentPositionColumns or plain strings; System supplies
 * the attribute.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    [Obsolete("Veraltet, bitte die IndentPositionColumns oder string nehmen")]
    public enum IndentPositionEnums
    {
        Quantity,
        ArticleNumber,
        SupplierName,
        ArticleText1,
        MyArticleNumber,
        ColorSizeName,
        AvailableStockQuantity,
        SellingPricePosition,
        BuyingPricePosition,
        BuyingPricePositionTotal,
        SellingPricePositionTotal,
        SellingPriceDiscountValue,
        Margin,
        Tax,
    }
}
