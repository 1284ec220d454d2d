/*
 * Chooses between the default file manager view and one view per business entity kind.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem
{
    public enum FileManagerMode
    {
        Default,
        CustomerView,
        ArticleView,
        SupplierView,
        TenderView,
        IndentView
    }
}
