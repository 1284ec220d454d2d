using System;

namespace Beldelin.PromotionalOffice.Common.RightsManagement
{
    [Flags]
    public enum CompanyRight // if a company right is added replace licensing code
    {
        None = 0x00,
        Storage = 0x01,
        PromotionalContent = 0x02,
        AddPackageWithEnvelope = 0x04,
        RestrictionsAndAutomaticalInsert = 0x08,
        AddPackageWithEnvelopeAndMwStSplitting = 0x10,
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
        UnitSystem = 0x1_0000
    }
}
