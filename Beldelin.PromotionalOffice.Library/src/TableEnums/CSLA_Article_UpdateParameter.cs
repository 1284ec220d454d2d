/*
 * Parameters for updating an article. ArticleId and Timestamp come first and the data values
 * follow, with NewTimestamp and NewArticleId placed mid-list.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_UpdateParameter {
        ArticleId,
        Timestamp,
        ArticleNumber,
        MyArticleNumber,
        IsBetterment,
        ShowBetterment,
        IsActive,
        CatalogPage,
        WeightValue,
        WeightUnitId,
        /// <summary>
        /// QuantityPriceValue and QuantityPackValue appear in this list but not in the article
        /// insert list.
        /// </summary>
        QuantityPriceValue,
        QuantityPackValue,
        SelfDefined1,
        SelfDefined2,
        SelfDefined3,
        SelfDefined4,
        SelfDefined5,
        IsStockArticle,
        PremiumAllowed,
        DiscountArticle,
        IsTemp,
        SaleTaxId,
        DutyId,
        NewTimestamp,
        NewArticleId,
        PrintPosition,
        PrintPositionOnlyPrice,
        IsComposite,
        UseNoDetailsOnDefault,
        StockType,
        UseMarginCalculation,
        PackageExpenseUnit,
        IsProductionArticle
    }
}
