/*
 * Defines company rights as a 64-bit flags enumeration. Each named right holds its own single bit,
 * so any set of rights is combined with bitwise OR and tested with AND or HasFlag; None is zero
 * and means no rights. For example, Storage | SpecialPrice gives 0x41, and testing that value
 * against PromotionalContent (0x02) gives zero.
 */
using System;

namespace Beldelin.PromotionalOffice.Common.RightsManagement
{
    /// <summary>
    /// Flags makes ToString list combined values by member name. The long base type allows rights
    /// above bit 31.
    /// </summary>
    [Flags]
    public enum CompanyRight : long // if a company right is added replace licensing code
    {
        None = 0x00,
        Storage = 0x01,
        PromotionalContent = 0x02,
        AddPackageWithEnvelope = 0x04,
        RestrictionsAndAutomaticalInsert = 0x08,
        AddPackageWithEnvelopeAndMwStSplitting = 0x10,
        /// <summary>
        /// The true argument makes any use of this member a compile error. Bit 0x20 stays defined,
        /// and no other member uses it.
        /// </summary>
        [Obsolete("Mailingsystem mit 2.14 ausgebaut", true)]
        MailingSystem = 0x20,
        SpecialPrice = 0x40,
        CanUseXMLImportExportModul = 0x80,
        CanUseProductionArticle = 0x100,
        CanUseKonfigurator = 0x200,
        UseTwinfield = 0x400,
        UseVlog = 0x800,
        CanUseWebshopExport = 0x1000,
        BackOffice = 0x2000,
        SmallBusinessRestrictions = 0x4000,
        DataAggregationSystem = 0x8000,
        UnitSystem = 0x1_0000,
        Agent = 0x2_0000,
        Connector = 0x4_0000,
        ZeroCanceling = 0x8_0000,
        ShowEmptyPriceAtIndentAtPrint = 0x10_0000,
        UseTenderTemplate = 0x20_0000,
        AddOrderIndentsCompositeArticlesWithSinglePriceForPackage = 0x40_0000,
        OrderIndentsWithMinimumPurchaseOrderQuantityOrPurchaseOrderBaseQuantityWithDirectDispatchMissmatch = 0x80_0000,
        UseAdditionalValidationRulesForMattO = 0x100_0000,
        UseAdvancedStockForceAreaManually = 0x200_0000,
        UsePackPackingListModule = 0x400_0000,
        CheckDeliverOnPackingList = 0x800_0000,
        CanSetSecondaryCompanyToSameName = 0x1000_0000,
        AllowDirectDispatches = 0x2000_0000,
        AlterIndentPositionsWhereLacsExists = 0x4000_0000,
        /// <summary>
        /// This is bit 31, which stays a positive value because the base type is long.
        /// </summary>
        UnreserveInvisibleIndentPositions = 0x8000_0000,
        /// <summary>
        /// This is bit 32, the first right that does not fit in 32 bits; storing rights in an int
        /// would lose it and every right after it.
        /// </summary>
        EnableDelivery = 0x1_0000_0000,
        DirectipPoolAsDefault = 0x2_0000_0000,
        AllowToCreateIndentPositionsInMission = 0x4_0000_0000,
        Has_StockArticle_StockPrice = 0x8_0000_0000,
        PositionsForBettermentAvailable = 0x10_0000_0000,
        InvoicingExport = 0x20_0000_0000
    }
}
