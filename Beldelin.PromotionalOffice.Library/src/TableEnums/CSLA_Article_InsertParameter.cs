/*
 * Parameters for inserting an article: numbers, flags, weight, five self-defined fields, tax and
 * duty, stock and import data, and margin and package settings.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_InsertParameter {
        ArticleNumber,
        MyArticleNumber,
        IsBetterment,
        ShowBetterment,
        IsActive,
        CatalogPage,
        WeightValue,
        WeightUnitId,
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
        PrintPosition,
        PrintPositionOnlyPrice,
        IsComposite,
        IsImported,
        IsExpense,
        UseNoDetailsOnDefault,
        StockType,
        ImportSourceId,
        ExternId,
        UseMarginCalculation,
        PackageExpenseUnit,
        /// <summary>
        /// Unlike the update list, Timestamp and ArticleId come after the data values here. Only
        /// IsProductionArticle follows them, at value 32.
        /// </summary>
        Timestamp,
        ArticleId,
        IsProductionArticle
    }
}
