namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// Indent categories the code tells apart by id (IndentCategories rows).
    /// </summary>
    public enum IndentCategoryTypes
    {
        /// <summary>
        /// Sample (model) indents, as created by Indent.CreateSampleFromTender.
        /// </summary>
        Model = 2
    }
}
