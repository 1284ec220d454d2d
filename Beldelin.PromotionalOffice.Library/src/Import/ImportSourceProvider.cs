using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Import
{
    /// <summary>
    /// Looks up a stored import source by its id, its name, or the import information that refers
    /// to it.
    /// </summary>
    public class ImportSourceProvider
    {
        public IImportSource GetImportSource(int importSourceId)
        {
            return ImportSourceEdit.GetImportSource(importSourceId);
        }

        public IImportSource GetImportSource(string name)
        {
            return ImportSourceEdit.GetImportSource(name);
        }

        public IImportSource GetImportSource(ImportInformation importInformation)
        {
            return GetImportSource(importInformation.ImportSourceId);
        }
    }
}
