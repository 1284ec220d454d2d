/*
 * Holds an article's import information, built once in the constructor from a source id and an
 * external id through ImportInformation.Fetch and exposed read-only afterwards.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleImportDetails
    {
        private readonly ImportInformation importSource;


        public ArticleImportDetails(int importSource, string externId)
        {
            this.importSource = ImportInformation.Fetch(importSource, externId);
        }

        public ImportInformation ImportSource
        {
            get { return importSource; }
        }
    }
}
