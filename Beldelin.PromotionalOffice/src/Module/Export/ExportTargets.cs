/*
 * Lists export destinations with fixed integer values, where zero means none.
 */
namespace Beldelin.PromotionalOffice.Module.Export
{
    public enum ExportTargets
    {
        None = 0,
        MagentoShop = 1,
        PSIDatabase = 2,
        BeldelinWebshop = 3,
    }
}
