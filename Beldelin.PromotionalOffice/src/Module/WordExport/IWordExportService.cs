/*
 * Creates a Word document from the given export set.
 */
namespace Beldelin.PromotionalOffice.Module.WordExport
{
    public interface IWordExportService
    {
        void CreateDocument(WordExportSet wordExportSet);
    }
}
