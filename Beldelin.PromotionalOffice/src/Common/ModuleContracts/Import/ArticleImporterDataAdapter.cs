/*
 * Declares two public string constants, each holding the same text as its own name.
 */
namespace Beldelin.PromotionalOffice.Common.ModuleContracts.Import
{
    public static class ArticleImporterDataAdapter
    {
        public const string PromotionalContent = "PromotionalContent";
        public const string PromotionalWebshop = "PromotionalWebshop";
    }
}
