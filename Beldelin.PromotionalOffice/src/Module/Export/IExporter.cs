using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Export
{
    /// <summary>
    /// export interface
    /// </summary>
    public interface IExporter
    {
        /// <summary>
        /// Starts an export with given data
        /// </summary>
        /// <param name="exportTarget">Properties where the data sould be uploaded</param>
        /// <param name="exportDataSource"></param>
        /// <param name="language">Language</param>
        /// <param name="productGroupMapping"></param>
        void Export(IExportTarget exportTarget, long[] exportDataSource, Language language, int? productGroupMapping);
    }
}
