using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;

namespace Beldelin.PromotionalOffice.Module.Import
{
    /// <remarks>The new Importwizard is the inhertitant of the ContentImporter from the PostsharpOption</remarks>
    public interface IClientProductImporter
    {
        void StartPromotionalContentImportWizard();
        /// <summary>
        /// Starts the wizard for a given source and a set of article guid strings.
        /// </summary>
        void StartPromotionalContentImportWizard(IImportSource importSource, IEnumerable<string> guids);
        /// <summary>
        /// Builds the URL from source, article number and language.
        /// </summary>
        Uri GetPromotionalContentArticleWebpageUrl(IImportSource importSource, string articleNumber, Language language); 
    }
}
