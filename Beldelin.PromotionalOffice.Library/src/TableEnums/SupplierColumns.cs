/*
 * Gives 28 names the implicit values 0 to 27 in declaration order. SupplierId is 0, which is also
 * default(SupplierColumns), and TIMESTAMP is 17, keeping its uppercase spelling in ToString().
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum SupplierColumns
    {
        SupplierId,

        CreditorNumber,

        Name,

        NameAffex,

        ArticleInfo,

        CustomerNumber,

        IsPrintPrice,

        DateInsert,

        ShowWarning,

        IsActive,

        SelfDefined1,

        SelfDefined2,

        SelfDefined3,

        UpdateTime,

        Language,

        IsBase,

        BaseId,

        TIMESTAMP,

        MarginValue,

        PromotionalContentANumber,

        WebCompanyLogin,

        WebUserName,

        WebKeyword,

        WebBrowserId,

        TreeNodeId,

        IsProductionSupplier,

        DeliveryCorrectionDaysForOrder,

        /// <summary>
        /// As the last member, this is 27; adding new members after it leaves all the earlier
        /// values unchanged.
        /// </summary>
        UseOwnDeliveryCorrectionDaysForOrder,
    }
}
