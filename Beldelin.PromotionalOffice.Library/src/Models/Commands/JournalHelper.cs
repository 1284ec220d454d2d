using System;

namespace Beldelin.PromotionalOffice.Library.Models.Commands
{
    static class JournalHelper
    {
		/// <summary>
        /// Adds an entry to Journal
        /// </summary>
        public static void AddEntry(string reporter, string entryText, Guid companyId)
        {
            // Runs through the data portal, so the call blocks until the row is written.
            AddToJournalCommand.Execute(reporter, entryText, companyId);
        }
    }
    
}
