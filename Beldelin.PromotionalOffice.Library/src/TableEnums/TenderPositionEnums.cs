/*
 * Fourteen members, numbered 0 to 13. Some share names with TenderPositionColumns but have
 * different values: ArticleNumber is 1 here and 5 there. Others, such as the two Total members,
 * Margin and Tax, do not appear in TenderPositionColumns.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderPositionEnums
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

        Tax
    }
}
