/*
 * Distinguishes tree nodes: plain directories and files, template directories, one directory kind
 * per business entity, position and betterment directories for tenders and indents, and link
 * nodes.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem
{
    public enum TreeNodeType
    {
        /// <summary>
        /// None is the first member and so has value zero, the default for an unset field.
        /// </summary>
        None,
        Directory,
        File,
        TemplateDirectory,
        CustomerDirectory,
        SupplierDirectory,
        ArticleDirectory,
        OfferDirectory,
        IndentDirectory,
        LinkedNode,
        TenderPositionDirectory,
        TenderBettermentDirectory,
        IndentPositionDirectory,
        IndentBettermentDirectory
    }
}
