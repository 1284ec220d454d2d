namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// The kind of process in which the expenses are placed in positions that cannot calculate themselves
    /// </summary>
    public enum PositionPackageMode
    {
        /// <summary>
        /// Expenses are included in the unit calculation
        /// </summary>
        NotAsPackage,

        /// <summary>
        /// Expenses are combined into one item, but differences between the packaging units are allowed.
        /// </summary>
        NotAsPackageButWithCostArticleBoxing
    }
}
