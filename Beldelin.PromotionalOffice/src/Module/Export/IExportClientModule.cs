using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Module.Export
{
    /// <summary>
    /// client-side module for doing exports of data
    /// </summary>
    public interface IExportClientModule
    {
        /// <summary>
        /// opens the dialog for editing the product group mapping of the export target
        /// </summary>
        void EditProductGroupMapping();

        /// <summary>
        /// gathers data for export from a callback method and starts the export with the provided data. upon completion, the provided callback handler gets called
        /// </summary>
        /// <param name="getArticleForExport">
        /// callback method for fetching the data, provided as <see cref="ExportDataItem"/> entries, which are exported.
        /// </param>
        /// <param name="callback">callback method that handles the result of the export</param>
        void ExportArticle(Func<IEnumerable<ExportDataItem>> getArticleForExport, EventHandler<ExportResult> callback);
    }
}
