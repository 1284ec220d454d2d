namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// Prices belong to one article variant at one quantity.
    /// </summary>
    public enum CSLA_Article_PriceToCalculateParameter {
        LinkArticleColorSizeId,
        Quantity,
        BuyingPrice,
        SellingPrice
    }
}
