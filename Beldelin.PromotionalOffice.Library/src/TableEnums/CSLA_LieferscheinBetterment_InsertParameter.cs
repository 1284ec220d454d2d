/*
 * Enumerates the insert parameters for a Lieferschein betterment. Its 49 members take the values 0
 * to 48 in declaration order, from LieferscheinPositionId at 0 to NewTIMESTAMP at 48. For example,
 * Quantity is 20 and SetupCostVK is 45.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LieferscheinBetterment_InsertParameter
    {
        LieferscheinPositionId,
        ArticleId,
        LinkArticleColorSizeId,
        SortNumber,
        ArticleNumber,
        MyArticleNumber,
        ShowBetterment,
        SelfDefined1,
        SelfDefined2,
        SelfDefined3,
        PremiumAllowed,
        DiscountArticle,
        ColorId,
        CustomerColorName,
        AgentColorName,
        ContactPersonColorName,
        SizeId,
        CustomerSizeName,
        AgentSizeName,
        ContactPersonSizeName,
        Quantity,
        BuyingPriceList,
        BuyingPricePosition,
        SellingPriceList,
        SellingPricePosition,
        SellingPriceDiscountValue,
        SellingPriceDiscountType,
        SupplierId,
        SupplierName,
        SupplierNameAffex,
        BettermentTime,
        MarginValue,
        SaleTaxId,
        SalePercent,
        SaleTaxIsActive,
        Relay,
        RelayComplete,
        PrintPosition,
        PrintPositionOnlyPrice,
        BettermentDetailsLinkLacsPositionId,
        DirectDispatch,
        DetailsId,
        /// <summary>
        /// ToString and Enum.Parse use this name exactly as written, BettermenpositionId, so any
        /// string lookup has to spell it the same way.
        /// </summary>
        BettermenpositionId,
        SetupCostDescription,
        SetupCostEK,
        SetupCostVK,
        RelayEK,
        /// <summary>
        /// NewLieferscheinBettermentId (47) and NewTIMESTAMP (48) are the last two members, so a
        /// member appended after them would take 49 without shifting any earlier value.
        /// </summary>
        NewLieferscheinBettermentId,
        NewTIMESTAMP
    }
}
